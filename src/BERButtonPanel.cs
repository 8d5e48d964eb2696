/*
 * Wraps a toolbar with start and stop buttons for BER measurement in a Windows Forms user control.
 * A toolbar click is matched against the two buttons and re-raised as the internal
 * BERButtonPressed event, whose arguments say which button fired. The owner turns the buttons on
 * or off through internal properties, and each change also releases the button's pushed state.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Agilent.BasebandStudio.N5103
{
	/// <summary>
	/// Toolbar panel with the BER start and stop buttons.
	/// </summary>
    public class BERButtonPanel : UserControl
    {
        private ToolBar _toolbar;
        private ToolBarButton _startBERButton;
        #region constructor/destructor
        private System.ComponentModel.Container components = null;
        private ToolBarButton _stopBERButton;
        public BERButtonPanel()
		{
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
				// Stays null unless designer-created components are added, so the check guards the
				// dispose call.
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
            this._toolbar = new System.Windows.Forms.ToolBar();
            this._startBERButton = new System.Windows.Forms.ToolBarButton();
            this._stopBERButton = new System.Windows.Forms.ToolBarButton();
            this.SuspendLayout();
            // 
            // _toolbar
            // 
            this._toolbar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this._startBERButton,
            this._stopBERButton});
            this._toolbar.ButtonSize = new System.Drawing.Size(150, 22);
            this._toolbar.DropDownArrows = true;
            this._toolbar.Location = new System.Drawing.Point(0, 0);
            this._toolbar.Name = "_toolbar";
            this._toolbar.ShowToolTips = true;
            this._toolbar.Size = new System.Drawing.Size(596, 28);
            this._toolbar.TabIndex = 1;
            this._toolbar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
            this._toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this._toolbar_ButtonClick);
            // 
            // _startBERButton
            // 
            this._startBERButton.Text = "Start BER Measurement";
            // 
            // _stopBERButton
            // 
            this._stopBERButton.Text = "Stop BER Measurement";
            // 
            // BERButtonPanel
            // 
            this.Controls.Add(this._toolbar);
            this.Name = "BERButtonPanel";
            this.Size = new System.Drawing.Size(596, 28);
            this.ResumeLayout(false);

		}
		#endregion

        #region events
        internal event BERButtonPressedEventHandler BERButtonPressed;
        private void OnButtonPressed(BERButtonType buttonPressed)
        {
            // With no handler attached the click is dropped; the null check keeps the raise from
            // throwing.
            if (this.BERButtonPressed != null)
                this.BERButtonPressed(this, new BERButtonPressedEventArgs(buttonPressed));

        }
        #endregion

        #region UI Events
        private void _toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {		
            // Matches by reference against the instances built in InitializeComponent, so a click
            // on any other toolbar button raises no event.
            if (e.Button == _startBERButton)
                OnButtonPressed(BERButtonType.StartBER);

            if (e.Button == _stopBERButton)
                OnButtonPressed(BERButtonType.StopBER);
        }
        #endregion

        #region properties
        /// <summary>
        /// Gives both buttons one state; to enable start while disabling stop, set the two
        /// properties separately.
        /// </summary>
        internal void EnableButtons(bool val)
        {
            this.StartButtonEnabled = val;
            this.StopButtonEnabled = val;

        }
        internal bool StartButtonEnabled
        {
            get
            {
                return _startBERButton.Enabled;
            }
            set
            {
                // Releases the pushed look on every set, so a button disabled mid-press is not
                // left drawn pressed.
                _startBERButton.Pushed = false;
                _startBERButton.Enabled = value;
            }

        }
        internal bool StopButtonEnabled
        {
            get
            {
                return _stopBERButton.Enabled;
            }
            set
            {
                _stopBERButton.Pushed = false;
                _stopBERButton.Enabled = value;
            }
        }
        #endregion
    }
    #region event args
    public class BERButtonPressedEventArgs : EventArgs
    {  
        /// <summary>
        /// Fixed at construction and exposed read-only, so handlers cannot change which button is
        /// reported.
        /// </summary>
        BERButtonType m_berButtonType;    

        public BERButtonPressedEventArgs(BERButtonType berButtonType)
        {            
            this.m_berButtonType = berButtonType;     
        }
        public BERButtonType BERButtonPressed
        {
            get
            {
                return m_berButtonType;
            }
        }

    }      
    #endregion    
}
