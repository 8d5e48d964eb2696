/*
 * Shows a BER grid beneath a button panel, sends Start/Stop presses to the BER controller, and
 * redraws the grid and button states whenever the BER state machine reports a change. The grid and
 * the button panel are built in InitializeComponent, which needs _reTest to be set first. The
 * uplink controller, BER controller and state machine are reached through _reTest on every call.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Agilent.BasebandStudio.N5103.BER;

namespace Agilent.BasebandStudio.N5103
{
	/// <summary>
	/// Summary description for BerView.
	/// </summary>
	public class BerView : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel panel1;
		private RETest _reTest;
		private BERButtonPanel _berButtonPanel;
		private BERGrid _berGrid;
		private System.ComponentModel.Container components = null;

		public BerView(RETest reTest)
		{
			// _reTest must be set before InitializeComponent, because that method builds the
			// BERGrid from it.
			_reTest = reTest;
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			_berButtonPanel.BERButtonPressed+= new BERButtonPressedEventHandler(OnBERButtonPressed);
			// Both buttons start disabled and stay that way until the state machine reports Ready
			// or Run.
			this._berButtonPanel.EnableButtons(false);
			// The handler ignores the event arguments and reads the current state back from this
			// same state machine.
			_reTest.GetUplinkController().GetBerController().GetBerStateMachine().BERStateChanged += new Agilent.BasebandStudio.N5103.BER.BERStateChangedEventHandler(OnBERStateChanged);
			
		}
		
		public void PlayView()
		{
			
		}
		/// <summary>
		/// Puts the view in the same state as the OutOfSync case: out-of-sync grid and both buttons
		/// disabled.
		/// </summary>
		public void StopView()
		{
			this._berGrid.BerOutOfSyncView();
			this._berButtonPanel.EnableButtons(false);
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._berGrid = new BERGrid(this._reTest);
			this.panel1 = new System.Windows.Forms.Panel();
			this._berButtonPanel = new Agilent.BasebandStudio.N5103.BERButtonPanel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmGrid1
			// 
			this._berGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this._berGrid.HintVisible = true;
			this._berGrid.Location = new System.Drawing.Point(0, 32);
			this._berGrid.Name = "cmGrid1";
			this._berGrid.Size = new System.Drawing.Size(600, 504);
			this._berGrid.TabIndex = 0;

			this.panel1.Controls.Add(this._berButtonPanel);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(600, 32);
			this.panel1.TabIndex = 1;

			// 
			// cmButtonPanel1
			// 
			this._berButtonPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this._berButtonPanel.Location = new System.Drawing.Point(0, 0);
			this._berButtonPanel.Name = "cmButtonPanel1";
			this._berButtonPanel.Size = new System.Drawing.Size(600, 32);
			this._berButtonPanel.TabIndex = 0;
			// 
			// BerView
			// 
			this.Controls.Add(this._berGrid);
			this.Controls.Add(this.panel1);
			this.Name = "BERView";
			this.Size = new System.Drawing.Size(600, 536);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		private void OnBERButtonPressed(object sender,BERButtonPressedEventArgs e)
		{
			// Any button type other than StartBER or StopBER is ignored.
			switch(e.BERButtonPressed)
			{
				case BERButtonType.StartBER :
					_reTest.GetUplinkController().GetBerController().StartBerMeasurement();
					break;
				case BERButtonType.StopBER :
					_reTest.GetUplinkController().GetBerController().StopBerMeasurement();
					break;
			}
		}		

		private void OnBERStateChanged(object sender, System.EventArgs e)
		{
			BerStateMachine berStateMachine= _reTest.GetUplinkController().GetBerController().GetBerStateMachine();

			switch(berStateMachine.GetState())
			{
				case BerInternalState.OutOfSync :
					_berGrid.BerOutOfSyncView();
					_berButtonPanel.EnableButtons(false);

					break;
				// In Sync the grid shows the ready view only when SyncRequest is set, but the
				// buttons stay disabled either way, so a measurement can start only from Ready.
				case BerInternalState.Sync :

					if(berStateMachine.SyncRequest)
					{
						_berGrid.BerReadyView();
					}
					else
					{
						_berGrid.BerOutOfSyncView();
					}

					_berButtonPanel.EnableButtons(false);

					break;
				// Ready allows Start but not Stop.
				case BerInternalState.Ready :

					_berGrid.BerReadyView();
					_berButtonPanel.StartButtonEnabled=true;
					_berButtonPanel.StopButtonEnabled=false;
					break;
					
				case BerInternalState.Run :

					//method to draw grid when BER measurment is going on
					_berGrid.BerRunningView();
					// Run allows stopping but not a second start.
					_berButtonPanel.StartButtonEnabled=false;
					_berButtonPanel.StopButtonEnabled=true;
					break;
			
			}
			// Goes through the override below, so the grid is also redrawn.
			this.Refresh();
		}
		/// <summary>
		/// Redraws this control and then the BER grid itself.
		/// </summary>
		public override void Refresh() 
		{
			base.Refresh();
			this._berGrid.Refresh();
		}
	}
}
