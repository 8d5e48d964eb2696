/*
 * Hosts a link settings grid under a toolbar panel and passes refresh and display calls on to that
 * grid. When the panel raises its refresh event, the link controller re-reads its current status
 * before the grid redraws; the other public methods go straight to the grid.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Agilent.BasebandStudio.N5103
{
	/// <summary>
	/// Summary description for LinkSettingsView.
	/// </summary>
	public class LinkSettingsView : System.Windows.Forms.UserControl
	{
		private LinkSettingsGrid LinkSettingsGrid1;
		private LinkStatusButtonPanel linkStatusButtonPanel2;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private RETest _reTest = null;

		public LinkSettingsView(RETest reTest)
		{
			// Must be stored before InitializeComponent, which asks it for the link controller to
			// build the grid.
			_reTest = reTest;
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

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
			base.Dispose(disposing);
		}

		/// <summary>
		/// The controller's status is refreshed first so that the grid redraw shows the new values.
		/// </summary>
		private void OnRefreshButtonPressed(object sender, System.EventArgs e)
		{
			_reTest.GetLinkController().RefreshCurrentStatus();
			this.Refresh();
		}

		/// <summary>
		/// Redraws only the grid, without calling the base Refresh.
		/// </summary>
		public override void Refresh()
		{
			LinkSettingsGrid1.Refresh();
		}

		public void UpdateSfpModuleDisplay()
		{
			LinkSettingsGrid1.UpdateSfpModuleDisplay();
		}

		public void UpdateDisplay()
		{
			LinkSettingsGrid1.UpdateDisplay();
		}

		public void ParameterBlockingLink(bool val)
		{
			LinkSettingsGrid1.ParameterBlockingLink(val);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.LinkSettingsGrid1 = new LinkSettingsGrid(_reTest.GetLinkController());
			this.linkStatusButtonPanel2 = new LinkStatusButtonPanel();
			this.linkStatusButtonPanel2.RefreshButtonPressed += new LinkRefreshStatusEventHandler(this.OnRefreshButtonPressed);
			this.SuspendLayout();
			// 
			// LinkSettingsGrid1
			// 
			this.LinkSettingsGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.LinkSettingsGrid1.HintVisible = true;
			this.LinkSettingsGrid1.Location = new System.Drawing.Point(0, 32);
			this.LinkSettingsGrid1.Name = "LinkSettingsGrid1";
			this.LinkSettingsGrid1.Size = new System.Drawing.Size(600, 504);
			this.LinkSettingsGrid1.TabIndex = 0;
			// 
			// linkStatusButtonPanel2
			// 
			this.linkStatusButtonPanel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.linkStatusButtonPanel2.Location = new System.Drawing.Point(0, 0);
			this.linkStatusButtonPanel2.Name = "linkStatusButtonPanel2";
			this.linkStatusButtonPanel2.Size = new System.Drawing.Size(800, 32);
			this.linkStatusButtonPanel2.TabIndex = 0;
			// 
			// LinkSettingsView
			// 
			this.Controls.Add(this.LinkSettingsGrid1);
			this.Controls.Add(this.linkStatusButtonPanel2);
			this.Name = "LinkSettingsView";
			this.Size = new System.Drawing.Size(600, 536);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
