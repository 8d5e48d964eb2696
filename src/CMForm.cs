/*
 * Shows received C&M data as text lines from the controller's received-data model and rewrites
 * them whenever the model raises OnModelChanged. The File menu saves the data through the
 * controller as text or binary. The View menu redraws on demand. Closing the window or choosing
 * Close hides the form. The Dispose override is empty, so resources are released only through
 * DisposeMe, which also detaches the model handler.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Agilent.BasebandStudio.N5103.CAndM;
using Agilent.BasebandStudio.N5103.CommonUtilities; 
namespace Agilent.BasebandStudio.N5103
{
	/// <summary>
	/// A form that displays the C&M received
	/// </summary>
	public class CMForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Shows placeholder text until the first update replaces it.
		/// </summary>
		private System.Windows.Forms.RichTextBox _textBox;
		private System.Windows.Forms.MainMenu _menuBar;
		private System.Windows.Forms.MenuItem _fileMenu;
		private System.Windows.Forms.MenuItem _saveMenuItem;
		private System.Windows.Forms.MenuItem _closeMenuItem;
		private System.Windows.Forms.SaveFileDialog _saveFileDialog;

		private System.Windows.Forms.MenuItem _viewMenu;
		private System.Windows.Forms.MenuItem _refreshMenuItem;

		private CAndMController _cmController =null;

		public CMForm(CAndMController c)
		{
			InitializeComponent();

			_cmController = c;
			_cmController.GetCAndMReceivedModel().OnModelChanged+=new ModelChangedHandler(UpdateCAndMDisplay);
		}

		/// <summary>
		/// Updates the C&M received data in the display
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="ev">event</param>
		private void UpdateCAndMDisplay(object sender, System.EventArgs ev)
		{
			// Redraws only when the arguments equal EventArgs.Empty; any other arguments leave the
			// text unchanged.
			if (EventArgs.Empty.Equals(ev))
			{
				this._textBox.Clear();
				// Replaces the whole text, placeholder included, with the model's current
				// ReceivedData lines.
				this._textBox.Lines=_cmController. GetCAndMReceivedModel().ReceivedData;		
				this._textBox.Update();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
		}

		/// <summary>
		/// Dispose'es the current form.
		/// </summary>
		public void DisposeMe()
		{
			// A new delegate for the same target and method counts as equal, so this removes the
			// handler added in the constructor.
			_cmController.GetCAndMReceivedModel().OnModelChanged-=new ModelChangedHandler(UpdateCAndMDisplay);
			// Calls the base Dispose directly, because this class's own override does nothing.
			base.Dispose(true);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CMForm));
			this._textBox = new System.Windows.Forms.RichTextBox();
			this._menuBar = new System.Windows.Forms.MainMenu();
			this._fileMenu = new System.Windows.Forms.MenuItem();
			this._saveMenuItem = new System.Windows.Forms.MenuItem();
			this._closeMenuItem = new System.Windows.Forms.MenuItem();
			this._viewMenu = new System.Windows.Forms.MenuItem();
			this._refreshMenuItem = new System.Windows.Forms.MenuItem();
			this._saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.SuspendLayout();
			// 
			// _textBox
			// 
			this._textBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this._textBox.Location = new System.Drawing.Point(0, 0);
			this._textBox.Name = "_textBox";
			this._textBox.Size = new System.Drawing.Size(492, 573);
			this._textBox.TabIndex = 0;
			this._textBox.Text = "No data available.";
			this._textBox.WordWrap = false;
			// 
			// _menuBar
			// 
			this._menuBar.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this._fileMenu,
																					  this._viewMenu});
			// 
			// _fileMenu
			// 
			this._fileMenu.Index = 0;
			this._fileMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this._saveMenuItem,
																					  this._closeMenuItem});
			this._fileMenu.Text = "File";
			// 
			// _saveMenuItem
			// 
			this._saveMenuItem.Index = 0;
			this._saveMenuItem.Text = "Save...";
			this._saveMenuItem.Click += new System.EventHandler(this.SaveMenuItem_Clicked);
			// 
			// _closeMenuItem
			// 
			this._closeMenuItem.Index = 1;
			this._closeMenuItem.Text = "Close";
			this._closeMenuItem.Click += new System.EventHandler(this.CloseMenuItem_Clicked);
			// 
			// _viewMenu
			// 
			this._viewMenu.Index = 1;
			this._viewMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this._refreshMenuItem});
			this._viewMenu.Text = "View";
			// 
			// _refreshMenuItem
			// 
			this._refreshMenuItem.Index = 0;
			this._refreshMenuItem.Text = "Refresh";
			this._refreshMenuItem.Click += new System.EventHandler(this._refreshMenuItem_Click);
			// 
			// CMForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(492, 573);
			this.Controls.Add(this._textBox);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this._menuBar;
			this.Name = "CMForm";
			this.Text = "CMForm";
			this.Closing+=new System.ComponentModel.CancelEventHandler(CMForm_Closing);
			this.ResumeLayout(false);
		}
	
		private void CloseMenuItem_Clicked(object sender, System.EventArgs e)
		{
			// Hides rather than closes, so the form and its model subscription stay alive and it
			// can be shown again.
			this.Hide();			
		}

		/// <summary>
		/// Open a save dialog to save the received C&M data
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SaveMenuItem_Clicked(object sender, System.EventArgs e)
		{
			// FilterIndex counts from 1, so 1 selects the text filter and 2 the binary one.
			_saveFileDialog.Filter= "Text files (*.txt)|*.txt|Binary files (*.cmbin)|*.cmbin";			

			if(this._saveFileDialog.ShowDialog()==System.Windows.Forms.DialogResult.OK)
			{
				String fileName=_saveFileDialog.FileName;

				if (_saveFileDialog.FilterIndex==1)
				{
					//text files extn. txt
					_cmController.SaveTxtDataToFile(fileName);	
				}
				else if (_saveFileDialog.FilterIndex==2)
				{
					_cmController.SaveBinDataToFile(fileName);					
				}				
				else
				{
					// Any other filter index throws, and nothing is saved.
					throw new Exception("Invalid file extension for saving C&M data.");
				}
			}
		}

		private void CMForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this.Hide();	
		}
	
		private void _refreshMenuItem_Click(object sender, System.EventArgs e)
		{
			// Passes the click's arguments on to the update handler, which redraws only if they
			// equal EventArgs.Empty.
			UpdateCAndMDisplay(sender,e);
		}

	}
}
