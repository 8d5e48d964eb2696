/*
 * Shows one editable row per antenna carrier and keeps each row in step with the carrier's data in
 * the downlink controller. The table is built once with a fixed number of rows, one per carrier,
 * and the grid cannot add or delete rows. Edits in a cell pass through OnTableColumnChanged into
 * the matching carrier, and a rejected value is rolled back. In the other direction, the
 * controller's W/B change event, each row's waveform chooser and UpdateDisplay push model values
 * into the cells. UpdateDisplay detaches the change handler so its writes are not sent back to the
 * model.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Resources;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.FrameBuilder;
using Agilent.BasebandStudio.N5103.Downlink;
namespace Agilent.BasebandStudio.N5103
{
	/// <summary>
	/// Summary description for DownlinkTable.
	/// </summary>
	public class DownlinkTable : System.Windows.Forms.UserControl
	{
		// UI components
		private System.Windows.Forms.DataGrid _dataGrid;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		// DataTable members and columns
		private DataTable _table = null;
		/// <summary>
		/// The column fields identify which column changed in OnTableColumnChanged, and they
		/// address cells when writing.
		/// </summary>
		private DataColumn _carrierColumn = null;
		private DataColumn _isEnabledColumn = null;
		private DataColumn _fileColumn = null;
		private DataColumn _wColumn = null;
		private DataColumn _bColumn = null;
		private DataColumn _alignColumn = null;
		private DataColumn _scaleColumn = null;

		// Downlink model
		private DownlinkController _c = null;
		
		// Waveform file choosers
		private DownlinkWaveformChooser[] _choosers = null;

		/// <summary>
		/// The handler delegate is kept so UpdateDisplay can detach and reattach this exact
		/// instance.
		/// </summary>
		private DataColumnChangeEventHandler _columnChangedHandler = null;

		public DownlinkTable(DownlinkController c)
		{
			_c = c;
			// One chooser per carrier, filled by InitTable in row order.
			_choosers = new DownlinkWaveformChooser[FrameBuilder.FrameBuilder.MAX_NUM_CARRIERS];
			
			// InitializeComponent must run first, because InitTable adds its style to the grid it
			// creates.
			InitializeComponent();
			InitTable();
			_c.OnWBChanged += new WBChangedHandler(OnWBChanged);
		}

		/// <summary>
		/// Rewrites the W and B cells of every row from the controller, using row i for carrier i.
		/// The change handler stays attached, so each write also runs OnTableColumnChanged, which
		/// stores the same value back into the carrier.
		/// </summary>
		private void OnWBChanged(object sender, EventArgs e)
		{
			for ( int i = 0; i < FrameBuilder.FrameBuilder.MAX_NUM_CARRIERS; i++ )
			{
				ACData data = _c.GetCarrier(i);
				_table.Rows[i][_wColumn] = data.WAddress;
				_table.Rows[i][_bColumn] = data.BAddress;
			}
		}

		#region Table initialization
		/// <summary>
		/// Builds the columns, the grid styles and one row per carrier, then binds the table and
		/// attaches the change handler.
		/// </summary>
		private void InitTable()
		{
			// Create table
			_table = new DataTable("AxC Setup");
			DataColumnCollection cols = _table.Columns;
			_carrierColumn = cols.Add("AxC", typeof(System.Int32));
			_isEnabledColumn = cols.Add("Enable", typeof(System.Boolean));
			_fileColumn = cols.Add("Waveform File", typeof(System.String));
			_wColumn = cols.Add("W Address", typeof(System.Int32));
			_bColumn = cols.Add("B Address", typeof(System.Int32));
			_scaleColumn = cols.Add("Power Scaling", typeof(System.Double));
			_alignColumn = cols.Add("Alignment", typeof(AlignOption));

			// Create table style
			DataGridTableStyle style = new DataGridTableStyle();
			// The style applies only when its mapping name equals the table name. Each column
			// style is likewise matched to a column by its column name.
			style.MappingName = _table.TableName;
			style.RowHeadersVisible = true;
			style.RowHeaderWidth = 10;
			style.ReadOnly = false;
			style.AllowSorting = false;

			// Create column styles and add to the table style
			DataGridColumnStyle carrierCol = new DataGridTextBoxColumn();
			carrierCol.MappingName = _carrierColumn.ColumnName;
			carrierCol.Width = 35;
			carrierCol.HeaderText = "AxC";
			carrierCol.ReadOnly = true;

			DataGridBoolColumn isEnabledBoolCol = new DataGridBoolColumn();
			isEnabledBoolCol.AllowNull = false;
			isEnabledBoolCol.MappingName = _isEnabledColumn.ColumnName;
			isEnabledBoolCol.Width = 80;
			isEnabledBoolCol.HeaderText = "Enable";
			isEnabledBoolCol.ReadOnly = false;
			
			DataGridControlButtonColumn fileCol = new DataGridControlButtonColumn();
			fileCol.OnButtonClicked += new GridButtonClickedHandler(OnGridButtonClicked);
			fileCol.MappingName = _fileColumn.ColumnName;
			fileCol.Width = 275;
			fileCol.HeaderText = "Waveform File";
			fileCol.ReadOnly = false;

			DataGridColumnStyle wCol = new DataGridTextBoxColumn();
			wCol.MappingName = _wColumn.ColumnName;
			wCol.Width = 78;
			wCol.HeaderText = "Word Address";
			wCol.ReadOnly = false;

			DataGridColumnStyle bCol = new DataGridTextBoxColumn();
			bCol.MappingName = _bColumn.ColumnName;
			bCol.Width = 70;
			bCol.HeaderText = "Bit Address";
			bCol.ReadOnly = false;

			DataGridColumnStyle scaleCol = new DataGridTextBoxColumn();
			scaleCol.MappingName = _scaleColumn.ColumnName;
			scaleCol.Width = 105;
			scaleCol.HeaderText = "Power Scaling (dB)";
			scaleCol.ReadOnly = false;

			DataGridComboBoxColumn alignCol = new DataGridAlignmentColumn();
			alignCol.Width = 85;
			alignCol.MappingName = _alignColumn.ColumnName;
			alignCol.HeaderText = "Alignment";
			// The combo shows the lookup table's Display text and stores its ReferenceType value
			// in the Alignment column.
			alignCol.DataSource = DataGridAlignmentColumn._alignmentTypeLookUpTable;
			alignCol.DisplayMember = "Display";
			alignCol.ValueMember = "ReferenceType";

			// Add column styles to table style
			style.GridColumnStyles.Add(carrierCol);
			style.GridColumnStyles.Add(isEnabledBoolCol);
			style.GridColumnStyles.Add(fileCol);
			style.GridColumnStyles.Add(wCol);
			style.GridColumnStyles.Add(bCol);
			style.GridColumnStyles.Add(scaleCol);
			style.GridColumnStyles.Add(alignCol);

			// Add table style to grid
			_dataGrid.TableStyles.Add(style);

			// Populate rows of table with initial values from the downlink model
			DataRowCollection rows = _table.Rows;
			
			// Rows are added in carrier order, so row index i holds carrier i. The file cell
			// starts empty until a chooser or UpdateDisplay fills it.
			for ( int i = 0; i < FrameBuilder.FrameBuilder.MAX_NUM_CARRIERS; i++)
			{
				DataRow new_row = _table.NewRow();
				ACData data = _c.GetCarrier(i);
				new_row[_carrierColumn] = data.CarrierID;
				new_row[_isEnabledColumn] = data.IsEnabled;
				new_row[_fileColumn] = "";
				new_row[_wColumn] = data.WAddress;
				new_row[_bColumn] = data.BAddress;
				new_row[_scaleColumn] = data.PowerScaling;
				new_row[_alignColumn] = data.AlignOption;
				rows.Add(new_row);

				// Each chooser is tied to its carrier ID and reports file changes back through
				// OnWaveformFileChanged.
				_choosers[i] = new DownlinkWaveformChooser( _c, data.CarrierID);
				_choosers[i].OnWaveformFileChanged += new WaveformFileChangedHandler(OnWaveformFileChanged);
			}
            
			_dataGrid.DataSource = _table;

			//disable user to add new rows, and delete existing rows
			_table.DefaultView.AllowDelete = false;
			_table.DefaultView.AllowNew = false;

			// Set event handling chain
			_columnChangedHandler = new DataColumnChangeEventHandler(OnTableColumnChanged);
			_table.ColumnChanged += _columnChangedHandler;
		}

		/// <summary>
		/// The sender must be the carrier's ACData. Its CarrierID is used directly as the row
		/// index. AcceptChanges then marks the row unchanged. The file column has no branch in
		/// OnTableColumnChanged, so this write is not passed on.
		/// </summary>
		private void OnWaveformFileChanged(object sender, EventArgs e)
		{
			ACData data = sender as ACData;
			_table.Rows[data.CarrierID][_fileColumn] = data.WaveformData.FileName;
			_table.AcceptChanges();
		}

		private void OnTableColumnChanged(object sender, DataColumnChangeEventArgs e)
		{
			// The carrier is found from the row's AxC cell, not from its position in the table.
			int carrierID = (int)e.Row[_carrierColumn];
			ACData data = _c.GetCarrier(carrierID);
			try
			{
				if ( e.Column == _wColumn )
				{
					data.WAddress = (int)e.Row[_wColumn];
				}
				else if ( e.Column == _bColumn )
				{
					data.BAddress = (int)e.Row[_bColumn];
				}
				else if ( e.Column == _scaleColumn )
				{
					data.PowerScaling = (double)e.Row[_scaleColumn];
				}
				else if ( e.Column == _isEnabledColumn )
				{
					data.IsEnabled = (bool)e.Row[_isEnabledColumn];
					// Refreshing the parent lets a view that redraws the settings grid show the
					// new enabled-carrier count.
					this.Parent.Refresh();
				}
				else if ( e.Column == _alignColumn )
				{
					data.AlignOption = (AlignOption)e.Row[_alignColumn];
				}
			}
			catch ( ArgumentOutOfRangeException exception )
			{
				// Only out-of-range errors are handled. The carrier keeps its old value, so the
				// cell is reset from it. For example, a W address the carrier rejects reappears as
				// the previous address. The reset write raises this handler again, this time with
				// the accepted value.
				_c.MessageMonitorModel.PostMessage(new CommonUtilities.Message( this, exception.Message, System.DateTime.Now, MessageType.WARNING));
				//Revert datagrid back to actual settings
				if ( e.Column == _wColumn )
				{
					e.Row[_wColumn] = data.WAddress;
				}
				else if ( e.Column == _bColumn )
				{
					e.Row[_bColumn] = data.BAddress;
				}
				else if ( e.Column == _scaleColumn )
				{
					e.Row[_scaleColumn] = data.PowerScaling;
				}
				this.Refresh();
			}
		}
		#endregion
		#region Public functions
		/// <summary>
		/// Copies every carrier's state into its row. A carrier with no waveform data gets an empty
		/// file cell.
		/// </summary>
		public void UpdateDisplay()
		{
            System.Console.WriteLine("DownlinkTable::UpdateDisplay");
			// The handler is detached so these writes reach only the cells and not the carriers.
			// It is reattached at the end.
			_table.ColumnChanged -= _columnChangedHandler;
			for (int i = 0; i < FrameBuilder.FrameBuilder.MAX_NUM_CARRIERS; i++ )
			{
				DataRow row = _table.Rows[i];
				ACData data = _c.GetCarrier(i);
				row[_carrierColumn] = data.CarrierID;
				row[_isEnabledColumn] = data.IsEnabled;
				if ( data.WaveformData != null )
				{
					row[_fileColumn] = data.WaveformData.FileName;
				}
				else
				{
					row[_fileColumn] = "";
				}
				row[_wColumn] = data.WAddress;
				row[_bColumn] = data.BAddress;
				row[_alignColumn] = data.AlignOption;
				row[_scaleColumn] = data.PowerScaling;
			}
			_table.ColumnChanged += _columnChangedHandler;
		}
		/// <summary>
		/// The clicked row index selects the chooser, so it relies on row i belonging to carrier i.
		/// </summary>
		private void OnGridButtonClicked(object sender, GridButtonClickedEventArgs e)
		{
			int row = e.WhichRow();
			_choosers[row].ShowDialog();
		}

		public void AcceptChanges()
		{
			_table.AcceptChanges();
		}
		#endregion
		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				// Each chooser is released through DisposeMe, and only on an explicit dispose.
				for ( int i = 0; i < _choosers.Length; i++ )
				{
					_choosers[i].DisposeMe();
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
			this._dataGrid = new System.Windows.Forms.DataGrid();
			((System.ComponentModel.ISupportInitialize)(this._dataGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// _dataGrid
			// 
			this._dataGrid.DataMember = "";
			this._dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this._dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this._dataGrid.Location = new System.Drawing.Point(0, 0);
			this._dataGrid.Name = "_dataGrid";
			this._dataGrid.Size = new System.Drawing.Size(384, 368);
			this._dataGrid.TabIndex = 0;
			// 
			// DownlinkTable
			// 
			this.Controls.Add(this._dataGrid);
			this.Name = "DownlinkTable";
			this.Size = new System.Drawing.Size(384, 368);
			((System.ComponentModel.ISupportInitialize)(this._dataGrid)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
