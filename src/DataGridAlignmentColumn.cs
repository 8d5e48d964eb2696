using System;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.BasebandStudio.N5103
{
	/// <summary>
	/// DataGridAlignmentColumn is meant to be used with the DataGrid control.
	/// It allows user to select the alignment via dropdown.
	/// </summary>
	public class DataGridAlignmentColumn : DataGridComboBoxColumn
	{
        /// <summary>
        /// The base class supplies the combo and shows it over the cell while editing. Here it is
        /// hidden and bound to the shared alignment table, with no item selected.
        /// </summary>
        public DataGridAlignmentColumn()
            : base()
        {
            this.combo.Visible = false;

            // The dropdown binds by property name. "Display" and "ReferenceType" must match
            // property names on AlignmentType, or the binding fails at runtime.
            this.combo.DataSource = _alignmentTypeLookUpTable;
            this.combo.DisplayMember = "Display";
            this.combo.ValueMember = "ReferenceType";
            this.combo.DropDownStyle = ComboBoxStyle.DropDownList;
            // Setting DataSource selects the first item. Resetting the index to -1 afterwards
            // stops "Trailing Zeros" from showing as a default.
            this.combo.SelectedIndex = -1;
        }

        /// <summary>
        /// This array is static, so every column shares it. Its order sets the dropdown order.
        /// Trailing zeros map to Left alignment and leading zeros map to Right.
        /// </summary>
        public static AlignmentType[] _alignmentTypeLookUpTable = { new AlignmentType("Trailing Zeros", FrameBuilder.AlignOption.Left),
																	 new AlignmentType("Leading Zeros", FrameBuilder.AlignOption.Right)};

	}

	/// <summary>
	/// for a combo column this is used to add the combo
	/// to the data grid.
	/// </summary>
	public class DataGridComboBox : ComboBox
	{
		/// <summary>
		/// constructor
		/// </summary>
		public DataGridComboBox() { }
		/// <summary>
		/// get for the combo data manager this is needed 
		/// to add and remove the combo to the datagrid.
		/// </summary>
		internal CurrencyManager ComboBoxCurrencyManager
		{
			get
			{
				return DataManager;
			}
		}
	}

	/// <summary>
	/// DataGridControlButtonColumn is meant to be used with the DataGrid control.
	/// </summary>
	public class DataGridControlButtonColumn : DataGridColumnStyle
	{
		private DataGrid grid;
		/// <summary>
		/// A value of -1 means no row is being edited. Paint compares against this field to decide
		/// whether to skip drawing a cell.
		/// </summary>
		private int rowNum = -1;
		/// <summary>
		/// Button control to be used when editing the cell
		/// </summary>
		public Button Button = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public DataGridControlButtonColumn()
		{
			// Initialize the Button control.
			Button = new Button();
			Button.BackColor = Color.Silver;
			Button.Visible = false;
			Button.Click += new EventHandler(Button_Click);
		}

		private void Button_Click(object src, EventArgs e)
		{
           
            
            // The event is null when nothing has subscribed, so it is only raised when a handler
            // exists.
            if (OnButtonClicked != null)
            {
                // This reports the row recorded in Edit. Commit and Abort reset it to -1 and also
                // hide the button.
                OnButtonClicked(this, new GridButtonClickedEventArgs(rowNum));
            }
			
		}
        public event GridButtonClickedHandler OnButtonClicked;


		#region Override methods

		/// <summary>
		/// Called when the cell loses focus
		/// </summary>
		/// <param name="rowNum"></param>
		protected override void Abort(int rowNum)
		{
			Button.Visible = false;
			this.rowNum = -1;
		}
		/// <summary>
		/// Called when the value in the cell is changed
		/// </summary>
		/// <param name="dataSource"></param>
		/// <param name="rowNum"></param>
		/// <returns></returns>
		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			Button.Visible = false;
			this.rowNum = -1;
			// Nothing is written back to the data source, so committing always succeeds.
			return true;
		}
		/// <summary>
		/// Called when the cell is in focus
		/// </summary>
		/// <param name="source"></param>
		/// <param name="rowNum"></param>
		/// <param name="bounds"></param>
		/// <param name="readOnly"></param>
		/// <param name="instantText"></param>
		/// <param name="cellIsVisible"></param>
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			object value = this.GetColumnValueAtRow(source, rowNum);

			// Only null shows NullText here. Paint also shows NullText for DBNull.
			if (value == null)
				Button.Text = this.NullText;
			else
				Button.Text = value.ToString();

			// Assign the bounds to the Button control.
			Button.Bounds = bounds;
			Button.Visible = true;
			// Focus goes to the button so the next click or key press reaches it.
			Button.Focus();

			// The row is recorded after the button is shown. While the button stays visible, Paint
			// skips this row.
			this.rowNum = rowNum;
		}
		/// <summary>
		/// Called when the cell has lost focus
		/// </summary>
		protected override void ConcedeFocus()
		{
			// This hides the button but keeps rowNum. Because the button is no longer visible,
			// Paint draws this row's text again.
			Button.Visible = false;
		}
		/// <summary>
		/// gets the preferred height of the row
		/// </summary>
		/// <returns></returns>
		protected override int GetMinimumHeight()
		{
			return 10;
		}
		/// <summary>
		/// gets the preferred height of the row
		/// </summary>
		/// <param name="g"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		protected override int GetPreferredHeight(Graphics g, object value)
		{
			return 10;
		}
		/// <summary>
		/// Gets the prefered size of the cell
		/// </summary>
		/// <param name="g"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		protected override Size GetPreferredSize(Graphics g, object value)
		{
			return new Size(10, 20);
		}
		/// <summary>
		/// Called to display the value in the cell
		/// </summary>
		/// <param name="g"></param>
		/// <param name="bounds"></param>
		/// <param name="source"></param>
		/// <param name="rowNum"></param>
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum)
		{
			Paint(g, bounds, source, rowNum, false);
		}
		/// <summary>
		/// Called to display the value in the cell
		/// </summary>
		/// <param name="g"></param>
		/// <param name="bounds"></param>
		/// <param name="source"></param>
		/// <param name="rowNum"></param>
		/// <param name="alignToRight"></param>
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, bool alignToRight)
		{
			// While editing, the button covers this cell, so its text is not drawn underneath.
			if ((this.rowNum == rowNum) && (Button.Visible == true))
				return;

			object value = this.GetColumnValueAtRow(source, rowNum);
			string str;

			if ((value == null) || (value == System.DBNull.Value))
				str = this.NullText;
			else
				str = value.ToString();

			Brush b = new SolidBrush(DataGridTableStyle.BackColor);
			Brush s = new SolidBrush(DataGridTableStyle.ForeColor);

			g.FillRectangle(b, bounds);
			g.DrawString(str, this.DataGridTableStyle.DataGrid.Font, s, bounds);
			b.Dispose();
			s.Dispose();
		}
		/// <summary>
		/// The overload the grid paints cells with; Mono's base implementation draws nothing.
		/// </summary>
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			Paint(g, bounds, source, rowNum, alignToRight);
		}
		/// <summary>
		/// Called when data grid is set for the style
		/// </summary>
		/// <param name="value"></param>
		protected override void SetDataGrid(DataGrid value)
		{
			grid = value;
		}
		/// <summary>
		/// Called when the DataGridStyle is set for the column
		/// </summary>
		/// <param name="grid"></param>
		protected override void SetDataGridInColumn(DataGrid grid)
		{
			// The button is moved out of the previous grid's Controls and into the new one, so it
			// belongs to one grid at most. A null grid only detaches it.
			if (Button.Parent != grid)
			{
				if (Button.Parent != null)
					Button.Parent.Controls.Remove(Button);
				if (grid != null)
					grid.Controls.Add(Button);
			}
			this.grid = grid;
		}
		#endregion
	}

	/// <summary>
	/// Argument for the GridButtonClickedHandler delegate
	/// </summary>
	public class GridButtonClickedEventArgs : EventArgs
	{
		int _rowNum = -1;
		/// <summary>
		/// constructor for the grid button clicked event arguments
		/// it saves the rownum of a selected grid.
		/// </summary>
		/// <param name="rowNum"></param>
		public GridButtonClickedEventArgs(int rowNum)
		{
			_rowNum = rowNum;
		}
		/// <summary>
		/// gets the grid number where the event got triggered
		/// </summary>
		/// <returns></returns>
		public int WhichRow()
		{
			return _rowNum;
		}
	}

}
