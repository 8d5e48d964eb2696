/*
 * A four-button toolbar that turns clicks into a CMButtonPressed event carrying the matching
 * CMButtonType. Owners subscribe to the event and act on the button type. They also switch the two
 * send buttons and the two receive buttons on or off as separate pairs.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Agilent.BasebandStudio.N5103
{
	/// <summary>
	/// Summary description for CMButtonPanel.
	/// </summary>
	/// 
	
	public class CMButtonPanel : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel _panel;
		/// <summary>
		/// Clicks on this toolbar reach _toolbar_ButtonClick, which InitializeComponent attaches to
		/// ButtonClick.
		/// </summary>
		private System.Windows.Forms.ToolBar _toolbar;
		private System.Windows.Forms.ToolBarButton _sendCMFileButton;
		private System.Windows.Forms.ToolBarButton _sendHDLCButton;
		private System.Windows.Forms.ToolBarButton _viewReceivedCM;
		private System.Windows.Forms.ToolBarButton _receiveCM;
		
		private System.ComponentModel.Container components = null;
		#region Constructor
		public CMButtonPanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		#endregion Constructor

		#region Component Designer generated code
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._panel = new System.Windows.Forms.Panel();
			this._toolbar = new System.Windows.Forms.ToolBar();
			this._sendCMFileButton = new System.Windows.Forms.ToolBarButton();
			this._sendHDLCButton = new System.Windows.Forms.ToolBarButton();
			this._viewReceivedCM = new System.Windows.Forms.ToolBarButton();
			this._receiveCM = new System.Windows.Forms.ToolBarButton();
			this._panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _panel
			// 
			this._panel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._panel.Controls.Add(this._toolbar);
			this._panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._panel.Location = new System.Drawing.Point(0, 0);
			this._panel.Name = "_panel";
			this._panel.Size = new System.Drawing.Size(600, 32);
			this._panel.TabIndex = 0;
			// 
			// _toolbar
			// 
			this._toolbar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this._sendCMFileButton,
																						this._sendHDLCButton,
																						this._viewReceivedCM,
																						this._receiveCM});
			this._toolbar.ButtonSize = new System.Drawing.Size(145, 22);
			this._toolbar.DropDownArrows = true;
			this._toolbar.Location = new System.Drawing.Point(0, 0);
			this._toolbar.Name = "_toolbar";
			this._toolbar.ShowToolTips = true;
			this._toolbar.Size = new System.Drawing.Size(596, 28);
			this._toolbar.TabIndex = 0;
			this._toolbar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this._toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this._toolbar_ButtonClick);
			// 
			// _sendCMFileButton
			// 
			this._sendCMFileButton.Text = "Send C&M File";
			this._sendCMFileButton.ToolTipText = "Send the C&M data specified in the file.";
			// 
			// _sendHDLCButton
			// 
			this._sendHDLCButton.Text = "Send HDLC Command";
			this._sendHDLCButton.ToolTipText = "Send the specified HDLC data.";
			// 
			// _viewReceivedCM
			// 
			this._viewReceivedCM.Text = "View Received C&M";
			this._viewReceivedCM.ToolTipText = "Open a window that displays C&M data received on uplink";
			// 
			// _receiveCM
			// 
			this._receiveCM.Text = "Receive C&M";
			this._receiveCM.ToolTipText = "Used in immediate mode, to start receiving C&M.";
			// 
			// CMButtonPanel
			// 
			this.Controls.Add(this._panel);
			this.Name = "CMButtonPanel";
			this.Size = new System.Drawing.Size(600, 32);
			this._panel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Event handling
		/// <summary>
		/// Internal, so only code in the same assembly can subscribe; the event arguments carry the
		/// pressed button's type.
		/// </summary>
		internal event CMButtonPressedEventHandler CMButtonPressed;

		private void OnButtonPressed(CMButtonType buttonPressed)
		{
			// When no handler is attached, the press is dropped and nothing is raised.
			if (CMButtonPressed != null)
			{
				CMButtonPressed(this,new CMButtonPressedEventArgs(buttonPressed));
			}
		}
		#endregion Event handling
		/// <summary>
		/// The clicked button is compared by reference with each of the four fields; a click that
		/// matches none of them raises no event.
		/// </summary>
		private void _toolbar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (e.Button==this._sendCMFileButton)
			{
				OnButtonPressed(CMButtonType.SendCMFile);
			}
			else if (e.Button==this._sendHDLCButton)
			{
				OnButtonPressed(CMButtonType.SendHDLC);
			}
			else if (e.Button==this._viewReceivedCM)
			{
				OnButtonPressed(CMButtonType.ViewReceivedCM);
			}
			else if (e.Button==this._receiveCM)
			{
				OnButtonPressed(CMButtonType.ReceiveCM);
			}			
		}

		/// <summary>
		/// The C&amp;M file and HDLC buttons are always enabled or disabled together.
		/// </summary>
		internal void EnableSendButtons(bool val)
		{
			this._sendCMFileButton.Enabled=val;
			this._sendHDLCButton.Enabled=val;
		}

		/// <summary>
		/// Switches the view and receive pair, independently of the send buttons.
		/// </summary>
		internal void EnableReceiveButtons(bool v)
		{
			this._viewReceivedCM.Enabled=v;
			this._receiveCM.Enabled=v;
		}
	}
}
