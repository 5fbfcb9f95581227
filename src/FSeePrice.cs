/*
 * Shows a price list in a banded, read-only grid and lets the user choose one row. The public ds
 * can be filled by the caller before the form opens; otherwise the Shown handler queries the
 * database through LoadPrices and FillPrices. Load binds any table that is already present and
 * attaches the cell-style and copy handlers, and typing in teWord filters on GoodsName. btnOk, the
 * Enter key and a double-click all return DialogResult.OK, but only when a data row is focused.
 */
using System;
using System.Windows.Forms;
using PluginInterface;
using DevExpress.XtraEditors;
using System.Data.SqlClient;
using System.Data;
using DevExpress.XtraGrid.Views.Grid;
using System.Drawing;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid;
using DevExpress.Data.Filtering;
using DevExpress.XtraGrid.Views.Layout;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.Utils;


namespace AdsPanel
{
    public partial class FSeePrice : FormPlugin
    {
        /// <summary>
        /// Only Tables[0] is ever bound. If the caller already added a table, the stored procedure
        /// is not called.
        /// </summary>
        public DataSet ds = new DataSet();

        public FSeePrice()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds clipboard text with rows joined by CRLF and each row's selected cells joined by
        /// tab, using display text. A delimiter is added only after a non-empty value. For example,
        /// row cells "A","B" and "C" give "A\tB\r\nC".
        /// </summary>
        String GridView_Copy(GridView view)
        {
            string result;
            string col;
            int row;
            string rowValue;
            const string rowDelimiter = "\r\n", colmnDelimiter = "\t";

            // Store the values of the selected cells to a string
            // that can be exported to the Clipboard.
            result = String.Empty;
            for (row = 0; row < view.SelectedRowsCount; row++)
            {
                //Store the handle of the current row to a variable:
                int rowHandle = view.GetSelectedRows()[row];
                rowValue = String.Empty;
                foreach (GridColumn coll in view.GetSelectedCells(rowHandle))
                    // Concatenate the cells' original values (strings) in the current row:
                    rowValue = rowValue + (rowValue != String.Empty ? colmnDelimiter : String.Empty) + view.GetRowCellDisplayText(rowHandle, coll);
                result = result + (result != String.Empty ? rowDelimiter : String.Empty) + rowValue;
            }
            return result;
        }

        /// <summary>
        /// Selected cells are drawn white on blue. Otherwise, for rows with a non-negative handle
        /// only, a Quantity cell is tinted light green when its value is not in NULL and is
        /// nonzero. For example, 1500 is tinted and 0 keeps the default colour.
        /// </summary>
        private void View_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            GridView View = sender as GridView;
            if (View.IsCellSelected(e.RowHandle, e.Column))
            {
                e.Appearance.BackColor = Color.Blue;
                e.Appearance.ForeColor = Color.White;
            }
            else
            {
                if (e.RowHandle < 0) return;
                // The NULL check runs first, so Convert.ToDecimal only sees values outside NULL.
                if (e.Column.FieldName == "Quantity" && !NULL.Contains(View.GetRowCellValue(e.RowHandle, "Quantity")) && Convert.ToDecimal(View.GetRowCellValue(e.RowHandle, "Quantity")) != 0)
                    e.Appearance.BackColor = Color.FromArgb(192, 255, 192);
            }
        }

        private void View_KeyDown(object sender, KeyEventArgs e)
        {
            GridView View = sender as GridView;
            if (e.Control)
            {
                if (e.KeyCode == Keys.C || e.KeyCode == Keys.Insert)
                {
                    // e.Handled is set only when the copy happens, so other keys reach the grid
                    // unchanged.
                    if (!View.IsEditing)
                    {
                        Clipboard.SetDataObject(GridView_Copy(View));
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// The handlers are attached here rather than in InitializeComponent. BarcodName is hidden
        /// only when a caller-supplied table is bound at load time.
        /// </summary>
        private void FSeePrice_Load(object sender, EventArgs e)
        {
            if (ds.Tables.Count > 0)
            {
                gcGrid.DataSource = ds.Tables[0];
                gvGrid.Columns["BarcodName"].Visible = false;
            }
            gvGrid.RowCellStyle += View_RowCellStyle;
            gvGrid.KeyDown += View_KeyDown;
            
        }

        private void FSeePrice_Shown(object sender, EventArgs e)
        {
            teWord.Select();
            teWord.SelectAll();
            // Runs after the form is visible, and only when no table was supplied.
            if (ds.Tables.Count == 0) LoadPrices();
        }

        private void FillPrices()
        {
            SqlDataAdapter command;
            command = new SqlDataAdapter("EPPA_Sun_Employee_Tree_SeePrice", Conn);
            command.SelectCommand.CommandType = CommandType.StoredProcedure;
            command.SelectCommand.Parameters.Add("@Planid", SqlDbType.Int).Value = UserID;

            try
            {
                command.Fill(ds, "EPPA_Sun_Employee_Tree_SeePrice");
            }
            catch (SqlException ex)
            {
                MessageBox.Show("EPPA_Sun_Employee_Tree_SeePrice алдаа гарлаа: " + ex.Message);
                command.Dispose();
                return;
            }

            command.Dispose();
        }

        private void LoadPrices()
        {
            ShowLoading(FillPrices);
            // Runs after ShowLoading returns. If the fill failed, ds has no table and the grid
            // stays empty.
            if (ds.Tables.Count > 0) gcGrid.DataSource = ds.Tables[0];
        }

        private void gcGrid_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The double-click acts only when _MouseCheck accepts the click on gvGrid, and then it
            // behaves exactly like the OK button.
            if (!PluginInterface._static._MouseCheck(e, gvGrid)) return;
            btnOk_Click(null, null);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // A negative handle means no data row is focused, for example when the grid or the
            // current filter is empty.
            if (gvGrid.FocusedRowHandle < 0)
            {
                MessageBox.Show("Сонгоогүй байна !");
                return;
            }
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Matches the trimmed text anywhere in GoodsName, and doubles single quotes so they stay
        /// inside the filter literal. For example, Tom's becomes [GoodsName] like '%Tom''s%'. Empty
        /// or blank text clears the filter.
        /// </summary>
        private void teWord_EditValueChanged(object sender, EventArgs e)
        {
            if (teWord.Text.Trim().Length > 0)
                gvGrid.ActiveFilterString = "[GoodsName] like '%" + teWord.Text.Trim().Replace("'", "''") + "%'";
            else
                gvGrid.ActiveFilterString = string.Empty;
        }

        /// <summary>
        /// Holds the key code from KeyDown so that the KeyPress that follows for the same key can
        /// read it.
        /// </summary>
        private Keys _keys;
        private void teWord_KeyDown(object sender, KeyEventArgs e)
        {
            _keys = e.KeyCode;
        }

        private void teWord_KeyPress(object sender, KeyPressEventArgs e)
        {
            // For the top-row digit keys D0–D9 the typed character is replaced with that digit
            // whatever the keyboard layout produces.
            if (_keys >= Keys.D0 && _keys <= Keys.D9)
                switch (_keys)
                {
                    case Keys.D0: e.KeyChar = '0'; break;
                    case Keys.D1: e.KeyChar = '1'; break;
                    case Keys.D2: e.KeyChar = '2'; break;
                    case Keys.D3: e.KeyChar = '3'; break;
                    case Keys.D4: e.KeyChar = '4'; break;
                    case Keys.D5: e.KeyChar = '5'; break;
                    case Keys.D6: e.KeyChar = '6'; break;
                    case Keys.D7: e.KeyChar = '7'; break;
                    case Keys.D8: e.KeyChar = '8'; break;
                    case Keys.D9: e.KeyChar = '9'; break;
                    default: break;
                }
        }




    }
}
