// Stand-in for the DevExpress grid (DevExpress.XtraGrid): GridControl hosts a DataGridView; its view
// (GridView, BandedGridView, LayoutView) binds the data through a DataView and keeps the columns, the
// focused row, the filter (ActiveFilterString as the DataView's row filter), the selection, the footer
// summaries and the RowCellStyle/KeyDown events on that DataGridView. Row handles are the grid's row
// indexes. Designer-only options and appearances hold their values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.Data
{
    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }
}

namespace DevExpress.Data.Filtering
{
    /// <summary>A filter criteria; its text (e.g. "[Name] like '%a%'") is also a DataView row filter.</summary>
    public class CriteriaOperator
    {
        private readonly string text;
        private CriteriaOperator(string text) { this.text = text; }
        /// <summary>
        /// The text is kept as written, and only blank text gives null. This stub checks no syntax,
        /// unlike DevExpress, which parses the criteria language and throws on malformed text.
        /// </summary>
        public static CriteriaOperator Parse(string criteria) =>
            string.IsNullOrWhiteSpace(criteria) ? null : new CriteriaOperator(criteria);
        public override string ToString() => text;
    }
}

namespace DevExpress.XtraGrid
{
    public enum ColumnFilterMode { Value, DisplayText }

    public class GridSummaryItem
    {
        public SummaryItemType SummaryType { get; set; }
        public string FieldName { get; set; }
        public string DisplayFormat { get; set; }

        /// <summary>The summary over the given values, written with DisplayFormat.</summary>
        internal string GetText(IList<object> values)
        {
            List<decimal> numbers = values.Where(v => v != null && v != DBNull.Value)
                .Select(v => { decimal d; return decimal.TryParse(Convert.ToString(v), out d) ? (decimal?)d : null; })
                .Where(d => d.HasValue).Select(d => d.Value).ToList();
            object value;
            switch (SummaryType)
            {
                case SummaryItemType.Count: value = values.Count; break;
                case SummaryItemType.Sum: value = numbers.Sum(); break;
                // Min, Max and Average use only values that parse as decimals, so a date or text
                // column gives an empty result in this stub. DevExpress instead compares any
                // comparable values, such as dates.
                case SummaryItemType.Min: value = numbers.Count == 0 ? (object)null : numbers.Min(); break;
                case SummaryItemType.Max: value = numbers.Count == 0 ? (object)null : numbers.Max(); break;
                case SummaryItemType.Average: value = numbers.Count == 0 ? (object)null : numbers.Average(); break;
                // A Custom summary gives empty text in this stub, unlike DevExpress, which raises
                // an event for code to compute the value.
                default: return string.Empty;
            }
            return string.Format(string.IsNullOrEmpty(DisplayFormat) ? "{0}" : DisplayFormat, value);
        }
    }

    public class GridColumnSummaryItem : GridSummaryItem
    {
        public GridColumnSummaryItem(SummaryItemType summaryType, string fieldName, string displayFormat)
        {
            SummaryType = summaryType;
            FieldName = fieldName;
            DisplayFormat = displayFormat;
        }
    }

    public class GridColumnSummaryItemCollection : List<GridSummaryItem> { }

    /// <summary>The grid control: a DataGridView shown through its main view, with a footer for summaries.</summary>
    public class GridControl : UserControl, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue;

        private BaseView mainView;
        private object dataSource;
        internal readonly DataGridView Grid;
        internal readonly Label Footer;

        public GridControl()
        {
            Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                BackgroundColor = SystemColors.Window,
                RowHeadersWidth = 24,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false
            };
            // All summaries share this one label, joined left to right, unlike DevExpress, which
            // shows each summary in the footer cell under its own column.
            Footer = new Label { Dock = DockStyle.Bottom, Height = 20, Visible = false, TextAlign = ContentAlignment.MiddleLeft };
            Controls.Add(Grid);
            Controls.Add(Footer);
            Grid.MouseDoubleClick += (s, e) => OnMouseDoubleClick(e);
        }

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        public BaseView MainView
        {
            get { return mainView; }
            set
            {
                mainView = value;
                if (value != null && value.GridControl != this) value.GridControl = this;
                mainView?.SetDataSource(dataSource);
            }
        }

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                mainView?.SetDataSource(value);
            }
        }

        protected override void OnContextMenuStripChanged(EventArgs e)
        {
            base.OnContextMenuStripChanged(e);
            Grid.ContextMenuStrip = ContextMenuStrip;
        }

        /// <summary>
        /// BeginInit does nothing in this stub and EndInit only reapplies the main view's options,
        /// unlike DevExpress, which defers layout updates between the two calls.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() => mainView?.ApplyOptions();
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        private bool visible;
        private int width = 75;
        private string caption;

        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        /// <summary>
        /// FilterMode is only stored in this stub, and the filter always runs against the
        /// DataView's raw values. In DevExpress, DisplayText mode filters by the text the cells
        /// show.
        /// </summary>
        public ColumnFilterMode FilterMode { get; set; }
        public GridColumnSummaryItemCollection Summary { get; } = new GridColumnSummaryItemCollection();
        public string FieldName { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public int VisibleIndex { get; set; } = -1;
        public ColumnView View { get; internal set; }

        public string Caption
        {
            get { return caption ?? FieldName; }
            set { caption = value; View?.RefreshColumns(); }
        }
        public bool Visible
        {
            get { return visible; }
            set { visible = value; View?.RefreshColumns(); }
        }
        public int Width
        {
            get { return width; }
            set { width = value; View?.RefreshColumns(); }
        }
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        private readonly ColumnView view;
        internal GridColumnCollection(ColumnView view) { this.view = view; }

        /// <summary>The column bound to the field (or named so); null when there is none.</summary>
        public GridColumn this[string fieldName] =>
            this.FirstOrDefault(c => c.FieldName == fieldName) ?? this.FirstOrDefault(c => c.Name == fieldName);

        public void AddRange(params GridColumn[] columns)
        {
            foreach (GridColumn column in columns) Add(column);
        }

        protected override void InsertItem(int index, GridColumn item)
        {
            item.View = view;
            base.InsertItem(index, item);
            view.RefreshColumns();
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum GridAnimationType { Default, AnimateAllContent, AnimateFocusedItem, NeverAnimate }

    public abstract class BaseView : Component, ISupportInitialize
    {
        private GridControl gridControl;

        public string Name { get; set; }
        public event KeyEventHandler KeyDown;

        public GridControl GridControl
        {
            get { return gridControl; }
            set
            {
                if (gridControl == value) return;
                gridControl = value;
                if (value == null) return;
                value.Grid.KeyDown += (s, e) => { if (gridControl?.MainView == this) KeyDown?.Invoke(this, e); };
                Attach(value.Grid);
                if (value.MainView == null) value.MainView = this;
            }
        }

        protected DataGridView Grid => gridControl?.Grid;

        protected virtual void Attach(DataGridView grid) { }
        internal abstract void SetDataSource(object dataSource);
        internal virtual void ApplyOptions() { }

        public void BeginInit() { }
        public void EndInit() => ApplyOptions();
    }

    /// <summary>A view of rows and columns: data binding, the focused row and the filter.</summary>
    public abstract class ColumnView : BaseView
    {
        private DataView dataView;
        private IList list;
        private CriteriaOperator filter;

        protected ColumnView() { Columns = new GridColumnCollection(this); }

        public GridColumnCollection Columns { get; }
        protected IList List => list;

        public CriteriaOperator ActiveFilterCriteria
        {
            get { return filter; }
            set { filter = value; ApplyFilter(); }
        }

        public string ActiveFilterString
        {
            get { return filter?.ToString() ?? string.Empty; }
            set { ActiveFilterCriteria = CriteriaOperator.Parse(value); }
        }

        public int RowCount => Grid?.Rows.Count ?? 0;

        public int FocusedRowHandle
        {
            get
            {
                if (Grid == null || Grid.Rows.Count == 0) return GridControl.InvalidRowHandle;
                return Grid.CurrentCellAddress.Y >= 0 ? Grid.CurrentCellAddress.Y : 0;
            }
            set
            {
                if (Grid == null || value < 0 || value >= Grid.Rows.Count) return;
                DataGridViewColumn first = Grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).FirstOrDefault();
                if (first == null) return;
                Grid.CurrentCell = Grid.Rows[value].Cells[first.Index];
                if (Grid.SelectionMode == DataGridViewSelectionMode.FullRowSelect)
                    Grid.Rows[value].Selected = true;
            }
        }

        public bool IsEditing => Grid != null && Grid.IsCurrentCellInEditMode;

        public DataRow GetDataRow(int rowHandle) => (GetRow(rowHandle) as DataRowView)?.Row;
        public DataRow GetFocusedDataRow() => GetDataRow(FocusedRowHandle);

        public object GetRow(int rowHandle) =>
            Grid == null || rowHandle < 0 || rowHandle >= Grid.Rows.Count ? null : Grid.Rows[rowHandle].DataBoundItem;

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            object row = GetRow(rowHandle);
            if (row == null) return null;
            PropertyDescriptor property = TypeDescriptor.GetProperties(row).Find(fieldName, true);
            return property?.GetValue(row);
        }

        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            DataGridViewColumn gridColumn = GridColumnOf(column);
            if (gridColumn == null || rowHandle < 0 || rowHandle >= Grid.Rows.Count)
                return Convert.ToString(GetRowCellValue(rowHandle, column.FieldName));
            return Convert.ToString(Grid.Rows[rowHandle].Cells[gridColumn.Index].FormattedValue);
        }

        internal override void SetDataSource(object dataSource)
        {
            if (dataView != null) dataView.ListChanged -= DataView_ListChanged;
            list = dataSource == null ? null : ListBindingHelper.GetList(dataSource) as IList;
            dataView = dataSource as DataView ?? (dataSource is DataTable table ? new DataView(table) : list as DataView);
            if (dataView != null)
            {
                list = dataView;
                dataView.ListChanged += DataView_ListChanged;
            }
            if (Grid == null) return;
            if (Columns.Count == 0 && list != null)
                foreach (PropertyDescriptor property in ListBindingHelper.GetListItemProperties(list))
                    Columns.Add(new GridColumn { FieldName = property.Name, Name = "col" + property.Name, Visible = true });
            Grid.DataSource = null;
            RefreshColumns();
            Grid.DataSource = list;
            ApplyFilter();
            ApplyOptions();
        }

        private void DataView_ListChanged(object sender, ListChangedEventArgs e) => OnDataChanged();

        protected virtual void OnDataChanged() { }

        private void ApplyFilter()
        {
            if (dataView == null) return;
            try
            {
                dataView.RowFilter = filter?.ToString() ?? string.Empty;
            }
            catch (Exception ex) when (ex is EvaluateException || ex is SyntaxErrorException)
            {
                // A criteria the data cannot answer (e.g. a field it lacks) matches no row.
                dataView.RowFilter = "1 = 0";
            }
            OnDataChanged();
        }

        /// <summary>The columns in the order they are shown: visible ones first.</summary>
        protected virtual IEnumerable<GridColumn> DisplayOrder() =>
            Columns.Select((c, i) => new { c, key = c.VisibleIndex >= 0 ? c.VisibleIndex : 100000 + i })
                .OrderBy(x => x.c.Visible ? 0 : 1).ThenBy(x => x.key).Select(x => x.c);

        protected DataGridViewColumn GridColumnOf(GridColumn column) =>
            Grid?.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Tag == column);

        protected GridColumn ColumnOf(DataGridViewColumn gridColumn) => gridColumn?.Tag as GridColumn;

        /// <summary>Rebuilds the DataGridView's columns from the view's columns.</summary>
        internal void RefreshColumns()
        {
            if (Grid == null) return;
            PropertyDescriptorCollection properties = list == null ? null : ListBindingHelper.GetListItemProperties(list);
            Grid.Columns.Clear();
            foreach (GridColumn column in DisplayOrder())
            {
                PropertyDescriptor property = properties?.Find(column.FieldName, true);
                DataGridViewColumn gridColumn = property != null && property.PropertyType == typeof(bool)
                    ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
                gridColumn.Name = string.IsNullOrEmpty(column.Name) ? column.FieldName : column.Name;
                gridColumn.DataPropertyName = column.FieldName;
                gridColumn.HeaderText = column.Caption;
                gridColumn.Width = column.Width;
                gridColumn.Visible = column.Visible;
                gridColumn.Tag = column;
                if (!string.IsNullOrEmpty(column.DisplayFormat.FormatString))
                    gridColumn.DefaultCellStyle.Format = column.DisplayFormat.FormatString;
                if (column.AppearanceHeader.TextOptions.WordWrap == WordWrap.Wrap)
                    gridColumn.HeaderCell.Style.WrapMode = DataGridViewTriState.True;
                Grid.Columns.Add(gridColumn);
            }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    /// <summary>What lies under a point of the grid.</summary>
    public class GridHitInfo
    {
        public int RowHandle { get; internal set; } = GridControl.InvalidRowHandle;
        public GridColumn Column { get; internal set; }
        public bool InRowCell { get; internal set; }
        public bool InRow { get; internal set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GridMultiSelectMode { RowSelect, CellSelect, CellMultiSelect }

    public class RowCellStyleEventArgs : EventArgs
    {
        public RowCellStyleEventArgs(int rowHandle, GridColumn column, AppearanceObject appearance)
        {
            RowHandle = rowHandle;
            Column = column;
            Appearance = appearance;
        }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public AppearanceObject Appearance { get; }
    }

    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

    public class GridViewAppearances
    {
        public AppearanceObject OddRow { get; } = new AppearanceObject();
        public AppearanceObject EvenRow { get; } = new AppearanceObject();
    }

    public class GridOptionsBehavior { public bool Editable { get; set; } = true; }

    public class OptionsColumnLayout
    {
        public bool StoreAllOptions { get; set; }
        public bool StoreAppearance { get; set; }
    }

    public class GridOptionsLayout
    {
        public bool StoreAllOptions { get; set; }
        public bool StoreAppearance { get; set; }
        public OptionsColumnLayout Columns { get; } = new OptionsColumnLayout();
    }

    public class GridOptionsMenu { public bool EnableFooterMenu { get; set; } = true; }

    public class GridOptionsSelection
    {
        public bool MultiSelect { get; set; }
        public GridMultiSelectMode MultiSelectMode { get; set; }
    }

    public class GridOptionsView
    {
        public GridAnimationType AnimationType { get; set; }
        public bool ColumnAutoWidth { get; set; } = true;
        public bool EnableAppearanceOddRow { get; set; }
        public bool ShowAutoFilterRow { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowGroupPanel { get; set; } = true;
    }

    /// <summary>The table view: options, selection, cell styles and footer summaries.</summary>
    public class GridView : ColumnView
    {
        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsLayout OptionsLayout { get; } = new GridOptionsLayout();
        public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public int ColumnPanelRowHeight { get; set; } = -1;
        public event RowCellStyleEventHandler RowCellStyle;

        protected override void Attach(DataGridView grid)
        {
            grid.CellFormatting += Grid_CellFormatting;
            ApplyOptions();
        }

        /// <summary>
        /// Only these options reach the DataGridView in this stub. ShowGroupPanel,
        /// ShowAutoFilterRow, AnimationType, the layout and menu options and the even-row
        /// appearance are held but have no effect. DevExpress, by contrast, shows the group panel
        /// and the auto filter row when they are on.
        /// </summary>
        internal override void ApplyOptions()
        {
            if (Grid == null) return;
            Grid.ReadOnly = !OptionsBehavior.Editable;
            Grid.MultiSelect = OptionsSelection.MultiSelect;
            Grid.SelectionMode = OptionsSelection.MultiSelect && OptionsSelection.MultiSelectMode != GridMultiSelectMode.RowSelect
                ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullRowSelect;
            Grid.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            if (OptionsView.EnableAppearanceOddRow && Appearance.OddRow.Options.UseBackColor)
                Grid.AlternatingRowsDefaultCellStyle.BackColor = Appearance.OddRow.BackColor;
            if (ColumnPanelRowHeight > 0)
            {
                Grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                Grid.ColumnHeadersHeight = ColumnPanelRowHeight;
            }
            GridControl.Footer.Visible = OptionsView.ShowFooter;
            OnDataChanged();
        }

        private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (RowCellStyle == null || e.RowIndex < 0 || e.ColumnIndex < 0 || GridControl?.MainView != this) return;
            GridColumn column = ColumnOf(Grid.Columns[e.ColumnIndex]);
            if (column == null) return;
            bool selected = Grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Selected;
            // Handlers get an empty appearance here, and only its back and fore colours are used,
            // so a font they set is ignored. DevExpress passes the cell's current appearance and
            // draws the cell with all of it.
            AppearanceObject appearance = new AppearanceObject();
            RowCellStyle(this, new RowCellStyleEventArgs(e.RowIndex, column, appearance));
            if (!appearance.BackColor.IsEmpty)
            {
                if (selected) e.CellStyle.SelectionBackColor = appearance.BackColor;
                else e.CellStyle.BackColor = appearance.BackColor;
            }
            if (!appearance.ForeColor.IsEmpty)
            {
                if (selected) e.CellStyle.SelectionForeColor = appearance.ForeColor;
                else e.CellStyle.ForeColor = appearance.ForeColor;
            }
        }

        /// <summary>Rewrites the footer's summaries over the rows the filter lets through.</summary>
        protected override void OnDataChanged()
        {
            if (GridControl == null || !OptionsView.ShowFooter) return;
            List<string> texts = new List<string>();
            foreach (GridColumn column in DisplayOrder().Where(c => c.Visible))
                foreach (GridSummaryItem item in column.Summary)
                {
                    string field = string.IsNullOrEmpty(item.FieldName) ? column.FieldName : item.FieldName;
                    List<object> values = new List<object>();
                    if (List != null)
                        foreach (object row in List)
                        {
                            PropertyDescriptor property = TypeDescriptor.GetProperties(row).Find(field, true);
                            values.Add(property?.GetValue(row));
                        }
                    texts.Add(column.Caption + ": " + item.GetText(values));
                }
            GridControl.Footer.Text = string.Join("     ", texts);
        }

        public int SelectedRowsCount => GetSelectedRows().Length;

        /// <summary>The rows that hold selected cells (or the focused row), top to bottom.</summary>
        public int[] GetSelectedRows()
        {
            if (Grid == null) return new int[0];
            int[] rows = Grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex)
                .Concat(Grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index))
                .Where(i => i >= 0).Distinct().OrderBy(i => i).ToArray();
            if (rows.Length == 0 && FocusedRowHandle >= 0) rows = new[] { FocusedRowHandle };
            return rows;
        }

        /// <summary>The columns whose cells are selected in the row, left to right.</summary>
        public GridColumn[] GetSelectedCells(int rowHandle)
        {
            if (Grid == null || rowHandle < 0 || rowHandle >= Grid.Rows.Count) return new GridColumn[0];
            return Grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible)
                .OrderBy(c => c.DisplayIndex).Where(c => Grid.Rows[rowHandle].Cells[c.Index].Selected)
                .Select(ColumnOf).Where(c => c != null).ToArray();
        }

        public bool IsCellSelected(int rowHandle, GridColumn column)
        {
            DataGridViewColumn gridColumn = GridColumnOf(column);
            if (gridColumn == null || rowHandle < 0 || rowHandle >= Grid.Rows.Count) return false;
            return Grid.Rows[rowHandle].Cells[gridColumn.Index].Selected;
        }

        public GridHitInfo CalcHitInfo(Point point)
        {
            GridHitInfo info = new GridHitInfo();
            if (Grid == null) return info;
            DataGridView.HitTestInfo hit = Grid.HitTest(point.X, point.Y);
            if (hit.RowIndex < 0) return info;
            info.RowHandle = hit.RowIndex;
            info.InRow = hit.Type == DataGridViewHitTestType.Cell || hit.Type == DataGridViewHitTestType.RowHeader;
            info.InRowCell = hit.Type == DataGridViewHitTestType.Cell;
            if (hit.ColumnIndex >= 0) info.Column = ColumnOf(Grid.Columns[hit.ColumnIndex]);
            return info;
        }
    }
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class BandedGridColumn : GridColumn
    {
        public GridBand OwnerBand { get; internal set; }
    }

    public class GridBandColumnCollection : Collection<BandedGridColumn>
    {
        private readonly GridBand band;
        internal GridBandColumnCollection(GridBand band) { this.band = band; }

        protected override void InsertItem(int index, BandedGridColumn item)
        {
            item.OwnerBand = band;
            base.InsertItem(index, item);
            item.View?.RefreshColumns();
        }
    }

    public class GridBand
    {
        public GridBand() { Columns = new GridBandColumnCollection(this); }
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public string Caption { get; set; } = string.Empty;
        public string Name { get; set; }
        public int VisibleIndex { get; set; }
        public int Width { get; set; }
        public GridBandColumnCollection Columns { get; }
    }

    public class GridBandCollection : List<GridBand> { }

    /// <summary>A grid view whose columns stand in bands: they are shown band by band.</summary>
    public class BandedGridView : GridView
    {
        public GridBandCollection Bands { get; } = new GridBandCollection();

        /// <summary>
        /// Bands only set the order of the columns in this stub. No band header row is drawn, and
        /// band captions and widths are ignored, unlike DevExpress, which draws each band's header
        /// above its columns.
        /// </summary>
        protected override IEnumerable<GridColumn> DisplayOrder()
        {
            List<GridColumn> inBands = Bands.OrderBy(b => b.VisibleIndex).SelectMany(b => b.Columns)
                .Where(c => Columns.Contains(c)).Cast<GridColumn>().ToList();
            return inBands.Where(c => c.Visible).Concat(base.DisplayOrder().Where(c => !inBands.Contains(c) && c.Visible))
                .Concat(Columns.Where(c => !c.Visible));
        }
    }
}

namespace DevExpress.XtraGrid.Views.Layout
{
    /// <summary>The card view; here its cards are the rows of the same grid.</summary>
    public class LayoutView : ColumnView { }
}
