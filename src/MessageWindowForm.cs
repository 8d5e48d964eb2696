/*
 * Shows posted messages as rows of a read-only grid in a log window. The constructor builds the
 * designer controls, then a three-column DataTable with its grid style, and only then subscribes
 * to the message model. Each posted message therefore finds the table ready and becomes a new row.
 * The Clear button empties the table, closing only hides the window, and DisposeMe is the teardown
 * path.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Message = Agilent.BasebandStudio.N5103.CommonUtilities.Message;

namespace Agilent.BasebandStudio.N5103
{
	/// <summary>
	/// Summary description for MessageWindowForm.
	/// </summary>
	public class MessageWindowForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList msgTypeImageList;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.DataGrid dataGrid1;

		/// <summary>
		/// Feeds the table through its change events; the subscription made in the constructor is
		/// removed in DisposeMe.
		/// </summary>
		private MessageMonitorModel _model = null;
		private DataColumn _typeColumn = null;
		private DataColumn _messageColumn = null;
		private System.Data.DataColumn _timeColumn = null;

		private DataTable _table = null;

		public MessageWindowForm(MessageMonitorModel m)
		{
			InitializeComponent();

			_model = m;
			initUI();
			_model.OnModelChanged +=new ModelChangedHandler(UpdateMessageWindow);
			
		}

		private void initUI()
		{
			// The table name is reused as the style's MappingName below, which is how the grid
			// finds the style for this table.
			_table = new DataTable("Error/Warning/Info Message Monitor");
			DataColumnCollection columns = _table.Columns;
			_typeColumn = columns.Add("Type", typeof(string));
			_messageColumn = columns.Add("Message", typeof(string));
			_timeColumn = columns.Add("Time Received", typeof(System.DateTime));

			//Bind our data grid to our table...
			dataGrid1.DataSource = _table;

			//Create a table style, which describes how our grid should look
			DataGridTableStyle tableStyle = new DataGridTableStyle();

			//We need to tell the grid which table our style is used for
			tableStyle.MappingName = _table.TableName;
			tableStyle.RowHeadersVisible = false;
			tableStyle.ReadOnly = true;

			// Set formatting for the Type column
			DataGridColumnStyle msgTypeStyle = new DataGridImageColumn(msgTypeImageList, _table, _typeColumn);
			msgTypeStyle.MappingName = _typeColumn.ColumnName;
			msgTypeStyle.Width = 75;
			msgTypeStyle.HeaderText = "Type";
			//Set formatting for the Message column
			DataGridColumnStyle messageStyle = new DataGridTextBoxColumn();
			messageStyle.MappingName = _messageColumn.ColumnName;
			messageStyle.Width = 250;
			messageStyle.HeaderText = "Message";

			//Set formatting for the time column
			DataGridColumnStyle timeStyle = new DataGridTextBoxColumn();
			timeStyle.MappingName = _timeColumn.ColumnName;
			timeStyle.Width = 95;
			timeStyle.HeaderText = "Time Received";


			//Add the column styles to the table
			tableStyle.GridColumnStyles.Add(msgTypeStyle);
			tableStyle.GridColumnStyles.Add(messageStyle);
			tableStyle.GridColumnStyles.Add(timeStyle);

			//And finally add the table style into the table styles collection of our grid

			dataGrid1.TableStyles.Add(tableStyle);
			// Made read-only once the style is in: Mono's DataGrid, made read-only before, leaves the
			// first row added out of its row count.
			dataGrid1.ReadOnly = true;

		}


		#region Component Designer generated code

		/// <summary>
		/// Left empty, so a normal Dispose call releases nothing here; DisposeMe does that work.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
		}
		public void DisposeMe()
		{
			// Unsubscribing first means the model no longer holds this form. A new delegate for
			// the same method and target compares equal, so it removes the one added in the
			// constructor.
			_model.OnModelChanged -=new ModelChangedHandler(UpdateMessageWindow);
			if (components != null) 
			{
				components.Dispose();
			}
			base.Dispose( true );
		}

		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MessageWindowForm));
			this.msgTypeImageList = new System.Windows.Forms.ImageList(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.button1 = new System.Windows.Forms.Button();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel2 = new System.Windows.Forms.Panel();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// msgTypeImageList
			// 
			this.msgTypeImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.msgTypeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("msgTypeImageList.ImageStream")));
			this.msgTypeImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.button1});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 541);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(457, 32);
			this.panel1.TabIndex = 1;
			// 
			// button1
			// 
			this.button1.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.button1.Location = new System.Drawing.Point(176, 8);
			this.button1.Name = "button1";
			this.button1.TabIndex = 0;
			this.button1.Text = "Clear";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// splitter1
			// 
			this.splitter1.Cursor = System.Windows.Forms.Cursors.HSplit;
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter1.Location = new System.Drawing.Point(0, 538);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(457, 3);
			this.splitter1.TabIndex = 2;
			this.splitter1.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel2.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.dataGrid1});
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(457, 538);
			this.panel2.TabIndex = 3;
			// 
			// dataGrid1
			// 
			this.dataGrid1.DataMember = "";
			this.dataGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(0, 0);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.Size = new System.Drawing.Size(453, 534);
			this.dataGrid1.TabIndex = 0;
			// 
			// MessageWindowForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(457, 573);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panel2,
																		  this.splitter1,
																		  this.panel1});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MessageWindowForm";
			this.Text = "Message Log";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MessageWindowForm_Closing);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void MessageWindowForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this.Hide();
		}

		/// <summary>
		/// Only MessagePostedEventArgs carry a message, so other model changes are ignored. Each
		/// message becomes one appended row holding its type, text and received time.
		/// </summary>
		private void UpdateMessageWindow(object sender, System.EventArgs ev)
		{
			if (ev is MessagePostedEventArgs)
			{
				Message msg = (ev as MessagePostedEventArgs).GetMessage();
				DataRow row = _table.NewRow();
				row[_typeColumn] = msg.MessageType;
				row[_messageColumn] = msg.MessageText;
				row[_timeColumn] = msg.Received;
				_table.Rows.Add(row);				
			}
		}

		/// <summary>
		/// Clears only the rows shown here; the model is not told.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			// Clear all the rows.
			_table.Rows.Clear();
		}
	}
}
