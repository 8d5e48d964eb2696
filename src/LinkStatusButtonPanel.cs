/*
 * Shows a toolbar with one button and turns a click on it into the RefreshButtonPressed event.
 * Subscribers are held in a private delegate field whose add and remove accessors are
 * synchronized. The click handler invokes that delegate with this control as sender and an empty
 * EventArgs.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace Agilent.BasebandStudio.N5103
{
	/// <summary>
	/// Summary description for LinkStatusButtonPanel.
	/// </summary>
	public class LinkStatusButtonPanel : System.Windows.Forms.UserControl
	{
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolBar toolBar1;
        private System.Windows.Forms.ToolBarButton refreshstats;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

		public LinkStatusButtonPanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();	
		}

        private LinkRefreshStatusEventHandler  refreshStatusEvent;
        /// <summary>
        /// Internal, so only code in the same assembly can subscribe; each add or remove locks on
        /// this instance.
        /// </summary>
        internal event LinkRefreshStatusEventHandler RefreshButtonPressed
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add{this.refreshStatusEvent += value;}
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove{this.refreshStatusEvent -= value;}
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.panel1 = new System.Windows.Forms.Panel();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.refreshstats = new System.Windows.Forms.ToolBarButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            this.panel1.Controls.Add(this.toolBar1);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(600, 32);
            this.panel1.TabIndex = 0;
            this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																																									 this.refreshstats});
            this.toolBar1.ButtonSize = new System.Drawing.Size(200, 24);
            this.toolBar1.DropDownArrows = true;
            this.toolBar1.Location = new System.Drawing.Point(0, 0);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ShowToolTips = true;
            this.toolBar1.Size = new System.Drawing.Size(600, 30);
            this.toolBar1.TabIndex = 0;
            this.toolBar1.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            //
            // refreshstats
            //
            this.refreshstats.Text = "Refresh Alarm Status";
            // 
            // LinkStatusButtonPanel
            // 
            this.Controls.Add(this.panel1);
            this.Name = "LinkStatusButtonPanel";
            this.Size = new System.Drawing.Size(800, 32);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The toolbar holds only one button, so the clicked button is not checked. With no
        /// subscribers the click does nothing.
        /// </summary>
        private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            if (refreshStatusEvent != null)
                refreshStatusEvent(this, new EventArgs());
        }

        
    }
}
