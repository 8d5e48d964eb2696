using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;

using Agilent.BasebandStudio.N5103.CommonUtilities;

namespace Agilent.BasebandStudio.N5103
{
    /// <summary>
    /// DataGridImageColumn is meant to be used with the DataGrid control.
    /// It displays an image depending on the type of message in the filter.
    /// </summary>
    public class DataGridImageColumn : DataGridColumnStyle
    {

        private ImageList _imageList = null;
        private DataTable _table = null;
        private DataColumn _msgTypeColumn = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="imageList">An ImageList control to use to actually draw the image</param>
        /// <param name="table">The DataTable containing the image data</param>
        /// <param name="col">The DataColumn specifiying which image to show</param>
        public DataGridImageColumn(ImageList imageList, DataTable table, DataColumn col)
        {
            // Grid row numbers are used directly as indexes into _table.Rows. The table's row
            // order must therefore match the grid's row order.
            _imageList = imageList;
            _table = table;
            _msgTypeColumn = col;
        }

        #region Override Methods

        /// <summary>
        /// Called when the cell loses focus
        /// </summary>
        /// <param name="RowNum">Row of the cell that loses its focus</param>
        protected override void Abort(int RowNum)
        {

        }


        /// <summary>
        /// Called when the value in the cell is changed
        /// </summary>
        /// <param name="DataSource">Datasource of the cell</param>
        /// <param name="RowNum">Row of the cell that is changed</param>
        /// <returns>Always return true as it is not editable</returns>
        protected override bool Commit(CurrencyManager DataSource, int RowNum)
        {
            // no processing needed for this mode.
            return true;
        }


        /// <summary>
        /// Not used.
        /// </summary>
        protected override void Edit(CurrencyManager Source, int Rownum, Rectangle Bounds, bool ReadOnly, string InstantText, bool CellIsVisible)
        {

        }

        /// <summary>
        /// gets the preferred height of the row.
        /// </summary>
        /// <returns>returns the image size.</returns>
        protected override int GetMinimumHeight()
        {
            // 16 pixels matches the icon height, so an icon fits in the row without clipping.
            return 16;
        }


        /// <summary>
        /// gets the preferred height of the row
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="Value">Value of the cell</param>
        /// <returns>The preferred size of the row</returns>
        protected override int GetPreferredHeight(Graphics g, object Value)
        {
            return 16;
        }


        /// <summary>
        /// Gets the prefered size of the cell
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="Value">Value of the cell</param>
        /// <returns>Returns the image size</returns>
        protected override Size GetPreferredSize(Graphics g, object Value)
        {
            return new Size(16, 16);
        }


        /// <summary>
        /// Called to display the value in the cell
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="Bounds">Bounds of the cell</param>
        /// <param name="Source">CurrencyManager source of the cell</param>
        /// <param name="RowNum">Row number of the cell</param>
        protected override void Paint(Graphics g, Rectangle Bounds, CurrencyManager Source, int RowNum)
        {
            // This overload always fills with white. It ignores the grid's selection colours.
            SolidBrush b = new SolidBrush(Color.White);

            // An index of -1 means no icon, so the cell is only filled.
            int indx = GetImageIndex(RowNum);
            if (indx != -1)
            {
                Bitmap bmp = new Bitmap(_imageList.Images[indx]);

                // paint backgroud first
                g.FillRectangle(b, Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
                // The icon is centred horizontally and top-aligned. For example, a 40 px cell with
                // a 16 px image gives an offset of (40 - 16) >> 1 = 12. If the image is wider than
                // the cell, the offset is negative and the image overhangs to the left.
                g.DrawImage(bmp, Bounds.X + ((Bounds.Width - bmp.Width) >> 1), Bounds.Y, bmp.Width, bmp.Height);
                bmp.Dispose();
            }
            else
            {
                g.FillRectangle(b, Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
            }
            b.Dispose();

            return;
        }

        /// <summary>
        /// Called to display the value in the cell
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="Bounds">Bounds of the cell</param>
        /// <param name="Source">CurrencyManager source of the cell</param>
        /// <param name="RowNum">Row number of the cell</param>
        /// <param name="AlignToRight">Align to right</param>        
        protected override void Paint(Graphics g, Rectangle Bounds, CurrencyManager Source, int RowNum, bool AlignToRight)
        {
            SolidBrush b = new SolidBrush(Color.White);

            int indx = GetImageIndex(RowNum);
            // GetImageIndex returns only 0, 1, 2 or -1, so this test matches the != -1 test above.
            if (indx >= 0)
            {
                Bitmap bmp = new Bitmap(_imageList.Images[indx]);

                // paint backgroud first
                g.FillRectangle(b, Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
                g.DrawImage(bmp, Bounds.X + ((Bounds.Width - bmp.Width) >> 1), Bounds.Y, bmp.Width, bmp.Height);
                bmp.Dispose();
            }
            else
            {
                g.FillRectangle(b, Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
            }
            b.Dispose();
            return;
        }


        /// <summary>
        /// Called to display the value in the cell
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="Bounds">Bounds of the cell</param>
        /// <param name="Source">CurrencyManager source of the cell</param>
        /// <param name="RowNum">Row number of the cell</param>
        /// <param name="BackBrush">Back brush</param>
        /// <param name="ForeBrush">Fore brush</param>
        /// <param name="AlignToRight">Align to right</param>
        protected override void Paint(Graphics g, Rectangle Bounds, CurrencyManager Source, int RowNum, Brush BackBrush, Brush ForeBrush, bool AlignToRight)
        {
            // This overload uses the grid's BackBrush, so selected rows keep their highlight
            // behind the icon.
            int indx = GetImageIndex(RowNum);
            if (indx >= 0)
            {
                Bitmap bmp = new Bitmap(_imageList.Images[indx]);

                // paint backgroud first
                g.FillRectangle(BackBrush, Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
                g.DrawImage(bmp, Bounds.X + ((Bounds.Width - bmp.Width) >> 1), Bounds.Y, bmp.Width, bmp.Height);
                bmp.Dispose();
            }
            else
            {
                g.FillRectangle(BackBrush, Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
            }

            return;
        }



        #endregion

        #region Helper Methods

        /// <summary>
        /// Find out which image to draw based on MessageType in the specified row
        /// </summary>
        /// <param name="row">Row number</param>
        /// <returns>Image index, or -1 for none</returns>
        private int GetImageIndex(int row)
        {
            // Rows past the end of the table, such as the grid's new-row line, get no icon.
            if (row < _table.Rows.Count)
            {
                // The cell must hold a non-null string. A DBNull value makes this cast throw, and
                // a null value makes the Equals call below throw.
                string val = (string)_table.Rows[row][_msgTypeColumn];

                // The match is against the enum member's name and is case-sensitive. Indexes 0, 1
                // and 2 must follow the ImageList's image order, and the list needs at least three
                // images for KEYWORD.
                if (val.Equals(MessageType.RAW.ToString()))
                    return 0;
                else if (val.Equals(MessageType.IQ.ToString()))
                    return 1;
                else if (val.Equals(MessageType.KEYWORD.ToString()))
                    return 2;
                else
                    return -1;
            }
            else
            {
                return -1;
            }
		}
		#endregion
	}
}
