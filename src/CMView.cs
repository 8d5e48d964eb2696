using System;
using System.Windows.Forms;
using System.ComponentModel;

using N5120 = Agilent.BasebandStudio.N5103;
using N5120Utility = Agilent.BasebandStudio.N5103.CommonUtilities;
using Hw = Agilent.BasebandStudio.N5103.Hardware;
using CAndM = Agilent.BasebandStudio.N5103.CAndM;

namespace Agilent.BasebandStudio.N5103
{
	/// <summary>
	/// User control hosting the C&amp;M property grid and button panel.
	/// </summary>
	public class CMView : UserControl
	{
		private CMGrid cmGrid1;
		private System.Windows.Forms.Panel panel1;
		private CMButtonPanel cmButtonPanel1;

		private RETest _reTest;

		private CMForm _cmForm;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Hosts the C&amp;M grid and buttons. It routes button presses to the controller and
		/// toggles button enablement from the controller's events.
		/// </summary>
		public CMView(RETest reTest)
		{
			_reTest = reTest;

			// This must run before the event hookups because it creates cmButtonPanel1, and the
			// grid inside it reads _reTest, which is set above.
			InitializeComponent();

			_cmForm = new CMForm(_reTest.GetCAndMController());

			cmButtonPanel1.CMButtonPressed += new CMButtonPressedEventHandler(this.OnCMButtonPressed);

			_reTest.GetCAndMController().OnCAndMSendCompleted += new CAndM.CAndMSendCompletedHandler(this.OnCAndMSendCompleted);
			_reTest.GetCAndMController().CAndMReceiveActiveChanged += new CAndM.CAndMReceiveActiveChangedHandler(CAndMReceiveActiveChanged);
			
			// Send buttons start disabled and are enabled only by OnCAndMSendCompleted or after a
			// failed or refused send.
			this.EnableSendButtons(false);
		}

		private void OnCAndMSendCompleted(object sender, EventArgs e)
		{
			this.EnableSendButtons(true);
		}

		/// <summary>
		/// Receive buttons stay disabled while a receive is active, which prevents a second receive
		/// from starting.
		/// </summary>
		private void CAndMReceiveActiveChanged(object sender, N5120Utility.CAndMReceiveActiveChangedEventArgs e)
		{
			if (e.IsActive())
			{
				//Disable Receive Buttons
				this.EnableReceiveButtons(false);
			}
			else
			{
				this.EnableReceiveButtons(true);
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				_reTest.GetCAndMController().OnCAndMSendCompleted -= new CAndM.CAndMSendCompletedHandler(this.OnCAndMSendCompleted);
				_reTest.GetCAndMController().CAndMReceiveActiveChanged -= new CAndM.CAndMReceiveActiveChangedHandler(CAndMReceiveActiveChanged);
				if (_cmForm != null)
				{
					// DisposeMe lets the controller's model release this form's displayer before
					// the form goes away.
					_cmForm.DisposeMe(); // tell the cmform it will soon be going away and the model class needs to release its displayer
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
			this.cmGrid1          = new Agilent.BasebandStudio.N5103.CMGrid( _reTest );
			this.panel1			  = new System.Windows.Forms.Panel();
			this.cmButtonPanel1   = new Agilent.BasebandStudio.N5103.CMButtonPanel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmGrid1
			// 
			this.cmGrid1.Dock		= System.Windows.Forms.DockStyle.Fill;
			this.cmGrid1.HintVisible = true;
			this.cmGrid1.Location    = new System.Drawing.Point(0, 32);
			this.cmGrid1.Name        = "cmGrid1";
			this.cmGrid1.Size        = new System.Drawing.Size(600, 504);
			this.cmGrid1.TabIndex    = 0;
			// 
			// panel1
			// 
			this.panel1.Controls.Add( this.cmButtonPanel1);
			this.panel1.Dock         = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location     = new System.Drawing.Point(0, 0);
			this.panel1.Name         = "panel1";
			this.panel1.Size         = new System.Drawing.Size(600, 32);
			this.panel1.TabIndex     = 1;
			// 
			// cmButtonPanel1
			// 
			this.cmButtonPanel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.cmButtonPanel1.Location = new System.Drawing.Point(0, 0);
			this.cmButtonPanel1.Name = "cmButtonPanel1";
			this.cmButtonPanel1.Size = new System.Drawing.Size(600, 32);
			this.cmButtonPanel1.TabIndex = 0;
			// 
			// CMView
			// 
			this.Controls.Add( this.cmGrid1);
			this.Controls.Add( this.panel1);
			this.Name = "CMView";
			this.Size = new System.Drawing.Size(600, 536);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void OnCMButtonPressed(object sender, CMButtonPressedEventArgs e)
		{
			// Perform action associated with the button pressed.
			try
			{
				// A successful send keeps the send buttons disabled until OnCAndMSendCompleted
				// re-enables them. A refused send re-enables them at once.
				if( e.CMButtonPressed == CMButtonType.SendCMFile )
				{
					// send CMF
					if (_reTest.GetCAndMController().SendCAndMFile())
					{
						//Disable Send Buttons
						this.EnableSendButtons(false);
					}
					else
					{
						//Enable Send Buttons
						this.EnableSendButtons(true);
					}
				}
				else if( e.CMButtonPressed == CMButtonType.SendHDLC )
				{
					if (_reTest.GetCAndMController().SendHdlcCommand())
					{
						//Disable Send Buttons
						this.EnableSendButtons(false);
					}
					else
					{
						//Enable Send Buttons
						this.EnableSendButtons(true);
					}
				}
			}
			catch( Exception ex)
			{
				N5120Utility.Message message = new N5120Utility.Message(_reTest.GetCAndMController(), ex.Message, System.DateTime.Now, N5120Utility.MessageType.ActionIncomplete);
				_reTest.GetMessageMonitorModel().PostMessage( message );				

				//Enable Send Buttons
				this.EnableSendButtons(true);
			}

			//catch capture error exceptions
			try
			{
				// This second try block is separate from the send one, so a capture failure posts
				// its own message without touching the send buttons.
				if (e.CMButtonPressed == CMButtonType.ViewReceivedCM)
				{
					_cmForm.Show();
				}
				else if (e.CMButtonPressed == CMButtonType.ReceiveCM)
				{
					//Capture C&M
					_reTest.GetCAndMController().CaptureOnly = true;
					// While processing, only a buffer is allocated, and the receive is not started
					// from here.
					if (_reTest.GetCAndMController().IsProcessing)
					{
						_reTest.GetCAndMController().AllocateBufferIn();
					}
					else
					{
						//Stop the status monitors from disrupting chatter protection!
						_reTest.HwStatusThreadHoldoff(true);
						// The hold is released also when ReceiveCAndM throws.
						try
						{
							_reTest.GetCAndMController().ReceiveCAndM();
						}
						finally
						{
							_reTest.HwStatusThreadHoldoff(false);
						}
					}
				}
			}
			catch( Exception ex)
			{
				N5120Utility.Message message = new N5120Utility.Message(_reTest.GetCAndMController(), ex.Message, System.DateTime.Now, N5120Utility.MessageType.ActionIncomplete);
				_reTest.GetMessageMonitorModel().PostMessage( message );				
				return;
			}
		}

        public void EnableSendButtons(bool val)
        {
            cmButtonPanel1.EnableSendButtons(val);
        }

        public void EnableReceiveButtons(bool v)
        {
            cmButtonPanel1.EnableReceiveButtons(v);

        }
		/// <summary>
		/// This is called by the menu UPDATE routines to refresh the property grid
		/// used when a menu operation, such as BER start, might change the size
		/// of the Conf file.
		/// </summary>

		public override void Refresh()
		{
			base.Refresh();

			// refresh ui to update display
			cmGrid1.Refresh();

		}

		public void UpdateDisplay()
		{
			cmGrid1.UpdateDisplay();
		}

		public void ParameterBlockingLink( bool val )
		{
			cmGrid1.ParameterBlockingLink( val );
		}
	} // public class CMView : UserControl

}
