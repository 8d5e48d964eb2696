/*
 * Combines the downlink settings grid and the carrier table in one view, with a splitter between
 * them. Run and stop state, refreshing and display updates are passed on to both parts. The table
 * fills whatever space the grid and splitter leave.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Agilent.BasebandStudio.N5103.CommonUtilities;

namespace Agilent.BasebandStudio.N5103
{
	/// <summary>
	/// Summary description for DownlinkView.
	/// </summary>
	public class DownlinkView : System.Windows.Forms.UserControl	
	{
		private DownlinkGrid _downlinkGrid;
		private DownlinkTable _downlinkTable;
		protected System.Windows.Forms.Splitter splitter;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private RETest _reTest = null;
		#region Constructors
		public DownlinkView(RETest reTest)
		{
			// Must be set before InitializeComponent, which builds both child controls from it.
			_reTest = reTest;
			InitializeComponent();
		}

		#endregion
		#region Public functions
		/// <summary>
		/// During a run, the grid locks its editable rows and the whole table is disabled.
		/// </summary>
		public void PlayView()
		{
			_downlinkGrid.PlayView();
			_downlinkTable.Enabled = false;
		}
		public void StopView()
		{
			_downlinkGrid.StopView();
			_downlinkTable.Enabled = true;
		}
		#endregion
		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._downlinkGrid = new DownlinkGrid( _reTest );
			this._downlinkTable = new DownlinkTable(_reTest.GetDownlinkController());
			this.splitter = new System.Windows.Forms.Splitter();
			this.SuspendLayout();
			// 
			// _downlinkGrid
			// 
			this._downlinkGrid.Dock = System.Windows.Forms.DockStyle.Top;
			this._downlinkGrid.HintVisible = true;
			this._downlinkGrid.Location = new System.Drawing.Point(0, 0);
			this._downlinkGrid.Name = "_downlinkGrid";
			this._downlinkGrid.Size = new System.Drawing.Size(536, 320);
			this._downlinkGrid.TabIndex = 1;
			// 
			// splitter
			// 
			this.splitter.Location = new System.Drawing.Point(0, 315);
			this.splitter.Cursor = System.Windows.Forms.Cursors.HSplit;
			this.splitter.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(536, 3);
			this.splitter.TabIndex = 2;
			this.splitter.TabStop = false;
			// 
			// _downlinkTable
			// 
			this._downlinkTable.Dock = System.Windows.Forms.DockStyle.Fill;
			this._downlinkTable.Location = new System.Drawing.Point(0, 320);
			this._downlinkTable.Name = "_downlinkTable";
			this._downlinkTable.Size = new System.Drawing.Size(536, 304);
			this._downlinkTable.TabIndex = 3;
			// 
			// DownlinkView
			// 
			this.Controls.Add(this._downlinkTable);
			this.Controls.Add(this.splitter);
			this.Controls.Add( this._downlinkGrid );
			this.Name = "DownlinkView";
			this.Size = new System.Drawing.Size(536, 624);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Also refreshes both children. The table calls this through its Parent when a carrier is
		/// enabled or disabled.
		/// </summary>
		public override void Refresh()
		{
			base.Refresh();
			_downlinkGrid.Refresh();
			_downlinkTable.Refresh();
		}

		/// <summary>
		/// Pulls model values into the table first, then repaints both parts.
		/// </summary>
		public void UpdateDisplay()
		{
			_downlinkTable.UpdateDisplay();
			this.Refresh();
		}

		public void AcceptChangesInTable()
		{
			_downlinkTable.AcceptChanges();
		}
	}
}
