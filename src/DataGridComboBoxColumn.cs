// The combo box column of the DataGrid: a value chosen from a list while the cell is edited.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.BasebandStudio.N5103
{
	/// <summary>
	/// DataGridComboBoxColumn is meant to be used with the DataGrid control. The cell holds the
	/// ValueMember of an item of DataSource and shows its DisplayMember; while the cell is edited
	/// the combo is shown over it.
	/// </summary>
	public class DataGridComboBoxColumn : DataGridColumnStyle
	{
		/// <summary>
		/// Combo control to be used when editing the cell
		/// </summary>
		protected DataGridComboBox combo = null;
		private object _dataSource = null;
		private string _displayMember = "";
		private string _valueMember = "";
		/// <summary>
		/// A value of -1 means no row is being edited.
		/// </summary>
		private int rowNum = -1;

		/// <summary>
		/// Constructor
		/// </summary>
		public DataGridComboBoxColumn()
		{
			combo = new DataGridComboBox();
			combo.Visible = false;
		}

		/// <summary>
		/// The list of items the value is chosen from.
		/// </summary>
		public object DataSource
		{
			get { return _dataSource; }
			set { _dataSource = value; }
		}

		/// <summary>
		/// The item property shown in the cell.
		/// </summary>
		public string DisplayMember
		{
			get { return _displayMember; }
			set { _displayMember = value; }
		}

		/// <summary>
		/// The item property stored in the cell.
		/// </summary>
		public string ValueMember
		{
			get { return _valueMember; }
			set { _valueMember = value; }
		}

		/// <summary>
		/// The index in DataSource of the item whose ValueMember is value, or -1. A DataTable keeps
		/// the values of an enum column as the underlying integer, so such a number matches the
		/// enum item of the same value.
		/// </summary>
		private int IndexOf(object value)
		{
			IList list = _dataSource as IList;
			if((list == null) || (value == null) || (value == System.DBNull.Value))
				return -1;

			for(int i = 0; i < list.Count; i++)
			{
				object itemValue = TypeDescriptor.GetProperties(list[i])[_valueMember].GetValue(list[i]);
				object cellValue = value;
				if((itemValue is Enum) && !(value is Enum))
					cellValue = Enum.ToObject(itemValue.GetType(), value);
				if(cellValue.Equals(itemValue))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// The DisplayMember of the item whose ValueMember is value, or the value itself.
		/// </summary>
		private string GetDisplayText(object value)
		{
			if((value == null) || (value == System.DBNull.Value))
				return this.NullText;

			int index = IndexOf(value);
			if(index >= 0)
			{
				object item = ((IList)_dataSource)[index];
				return Convert.ToString(TypeDescriptor.GetProperties(item)[_displayMember].GetValue(item));
			}
			return value.ToString();
		}

		#region Override methods

		protected override void Abort(int rowNum)
		{
			combo.Visible = false;
			this.rowNum = -1;
		}

		/// <summary>
		/// Writes the chosen item's ValueMember to the cell.
		/// </summary>
		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			if(combo.Visible && combo.SelectedIndex >= 0)
			{
				SetColumnValueAtRow(dataSource, rowNum, combo.SelectedValue);
			}
			combo.Visible = false;
			this.rowNum = -1;
			return true;
		}

		/// <summary>
		/// Shows the combo over the cell with the cell's value chosen.
		/// </summary>
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			if(readOnly)
				return;

			if(combo.DataSource != _dataSource)
			{
				combo.DataSource = _dataSource;
				combo.DisplayMember = _displayMember;
				combo.ValueMember = _valueMember;
			}
			int index = IndexOf(this.GetColumnValueAtRow(source, rowNum));
			if(index >= 0)
				combo.SelectedIndex = index;

			combo.Bounds = bounds;
			combo.Visible = true;
			combo.Focus();
			this.rowNum = rowNum;
		}

		protected override void ConcedeFocus()
		{
			combo.Visible = false;
		}

		protected override int GetMinimumHeight()
		{
			return combo.PreferredHeight;
		}

		protected override int GetPreferredHeight(Graphics g, object value)
		{
			return combo.PreferredHeight;
		}

		protected override Size GetPreferredSize(Graphics g, object value)
		{
			return new Size(combo.Width, combo.PreferredHeight);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum)
		{
			Paint(g, bounds, source, rowNum, false);
		}

		/// <summary>
		/// The overload the grid paints cells with; Mono's base implementation draws nothing.
		/// </summary>
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			Paint(g, bounds, source, rowNum, alignToRight);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, bool alignToRight)
		{
			// While editing, the combo covers this cell.
			if((this.rowNum == rowNum) && (combo.Visible == true))
				return;

			string str = GetDisplayText(this.GetColumnValueAtRow(source, rowNum));
			Brush b = new SolidBrush(DataGridTableStyle.BackColor);
			Brush s = new SolidBrush(DataGridTableStyle.ForeColor);

			g.FillRectangle(b, bounds);
			g.DrawString(str, this.DataGridTableStyle.DataGrid.Font, s, bounds);
		}

		/// <summary>
		/// The combo belongs to one grid at most.
		/// </summary>
		protected override void SetDataGridInColumn(DataGrid grid)
		{
			if(combo.Parent != grid)
			{
				if(combo.Parent != null)
					combo.Parent.Controls.Remove(combo);
				if(grid != null)
					grid.Controls.Add(combo);
			}
		}
		#endregion
	}
}
