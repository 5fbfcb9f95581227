// Stand-in for the DevExpress data editors (DevExpress.XtraEditors: TextEdit, MemoEdit, DateEdit, CheckEdit,
// LookUpEdit) and their repository items (Properties): thin subclasses of TextBox, CheckBox and ComboBox.
// EditValue and EditValueChanged behave as in DevExpress; designer-only properties hold their values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.Utils
{
    public enum FormatType { None, Numeric, DateTime, Custom }

    public class FormatInfo
    {
        public string FormatString { get; set; } = string.Empty;
        public FormatType FormatType { get; set; }
    }
}

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, Custom }

    public class MaskProperties
    {
        public string EditMask { get; set; } = string.Empty;
        public MaskType MaskType { get; set; }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Glyph, Close, Right, Left, Up, Down, OK, Plus, Minus, Ellipsis, Delete, Undo, Redo, Combo, DropDown, Search, Clear }

    public class EditorButton
    {
        public EditorButton() { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; set; }
    }

    public class EditorButtonCollection : List<EditorButton> { }

    public class LookUpColumnInfo
    {
        public LookUpColumnInfo(string fieldName, string caption)
        {
            FieldName = fieldName;
            Caption = caption;
        }
        public string FieldName { get; set; }
        public string Caption { get; set; }
    }

    public class LookUpColumnInfoCollection : List<LookUpColumnInfo> { }
}

namespace DevExpress.XtraEditors.ViewInfo
{
    /// <summary>The editors' view information (FSeePrice imports this namespace).</summary>
    public class BaseEditViewInfo
    {
        public object EditValue { get; set; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>An editor's settings; its appearance passes font and colours on to the editor.</summary>
    public class RepositoryItem : ISupportInitialize
    {
        protected readonly Control owner;

        public RepositoryItem(Control owner)
        {
            this.owner = owner;
            Appearance = new AppearanceObject(owner);
        }

        public AppearanceObject Appearance { get; }
        public BorderStyles BorderStyle { get; set; }
        public bool AutoWidth { get; set; }

        public bool ReadOnly
        {
            get { return (owner as TextBoxBase)?.ReadOnly ?? !owner.Enabled; }
            // In this stub, editors that are not text boxes, such as CheckEdit and LookUpEdit,
            // become disabled when read-only. In DevExpress, a read-only editor stays enabled and
            // can still take focus.
            set { if (owner is TextBoxBase box) box.ReadOnly = value; else owner.Enabled = !value; }
        }

        /// <summary>
        /// BeginInit and EndInit do nothing in this stub, unlike DevExpress, which holds back
        /// property-change updates until EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public RepositoryItemTextEdit(Control owner) : base(owner) { }
        /// <summary>
        /// The mask is only stored in this stub, so typed text is never checked or shaped by it,
        /// unlike DevExpress, which enforces the edit mask.
        /// </summary>
        public MaskProperties Mask { get; } = new MaskProperties();
        /// <summary>
        /// NullText is never displayed in this stub, unlike DevExpress, which shows it when the
        /// value is null.
        /// </summary>
        public string NullText { get; set; } = string.Empty;
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        public RepositoryItemMemoEdit(Control owner) : base(owner) { }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit(Control owner) : base(owner) { }
        /// <summary>
        /// The buttons are only stored in this stub and none is drawn, unlike DevExpress, which
        /// draws each one inside the editor.
        /// </summary>
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
    }

    public class RepositoryItemDateEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemDateEdit(Control owner) : base(owner) { CalendarTimeProperties = new RepositoryItemButtonEdit(owner); }
        public RepositoryItemButtonEdit CalendarTimeProperties { get; }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public RepositoryItemCheckEdit(Control owner) : base(owner) { }

        public string Caption
        {
            get { return owner.Text; }
            set { owner.Text = value; }
        }
    }

    /// <summary>The lookup's list: setting its data source or members refills the editor's items.</summary>
    public class RepositoryItemLookUpEdit : RepositoryItemButtonEdit
    {
        private object dataSource;
        private string displayMember = string.Empty, valueMember = string.Empty;

        public RepositoryItemLookUpEdit(LookUpEdit owner) : base(owner) { }

        /// <summary>
        /// The columns are only stored in this stub, and the drop-down shows one DisplayMember text
        /// per row, unlike DevExpress, whose pop-up lists every column given here.
        /// </summary>
        public LookUpColumnInfoCollection Columns { get; } = new LookUpColumnInfoCollection();

        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; ((LookUpEdit)owner).RefillItems(); }
        }
        public string DisplayMember
        {
            get { return displayMember; }
            set { displayMember = value ?? string.Empty; ((LookUpEdit)owner).RefillItems(); }
        }
        public string ValueMember
        {
            get { return valueMember; }
            set { valueMember = value ?? string.Empty; ((LookUpEdit)owner).RefillItems(); }
        }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>A text editor: EditValue is the value set in code, or the typed text once the user edits.</summary>
    public class TextEdit : TextBox
    {
        private object editValue;
        private bool settingText;

        public TextEdit() { Properties = CreateProperties(); }

        protected virtual RepositoryItemTextEdit CreateProperties() => new RepositoryItemTextEdit(this);

        public RepositoryItemTextEdit Properties { get; }
        /// <summary>
        /// The tooltip text is only held in this stub and never shown, unlike DevExpress, which
        /// shows it as the editor's hint.
        /// </summary>
        public string ToolTip { get; set; }
        public event EventHandler EditValueChanged;

        public object EditValue
        {
            get { return editValue; }
            set
            {
                if (Equals(editValue, value)) return;
                editValue = value;
                settingText = true;
                Text = FormatValue(value);
                settingText = false;
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// In this stub, a plain TextEdit ignores its display format and shows the value through
        /// ToString, unlike DevExpress, which formats it with DisplayFormat while the editor is not
        /// focused.
        /// </summary>
        protected virtual string FormatValue(object value) => value == null || value == DBNull.Value ? string.Empty : value.ToString();
        protected virtual object ParseText(string text) => text;

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (settingText) return;
            editValue = ParseText(Text);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            Multiline = true;
            ScrollBars = ScrollBars.Vertical;
        }

        protected override RepositoryItemTextEdit CreateProperties() => new RepositoryItemMemoEdit(this);
        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;
    }

    /// <summary>A date editor: EditValue is a DateTime (or null), shown in the display format.</summary>
    public class DateEdit : TextEdit
    {
        protected override RepositoryItemTextEdit CreateProperties() => new RepositoryItemDateEdit(this);
        public new RepositoryItemDateEdit Properties => (RepositoryItemDateEdit)base.Properties;

        public DateTime DateTime
        {
            get { return EditValue is DateTime date ? date : DateTime.MinValue; }
            set { EditValue = value; }
        }

        protected override string FormatValue(object value)
        {
            if (value is DateTime date)
                return string.IsNullOrEmpty(Properties.DisplayFormat.FormatString) ? date.ToShortDateString() : date.ToString(Properties.DisplayFormat.FormatString);
            return base.FormatValue(value);
        }

        protected override object ParseText(string text)
        {
            DateTime date;
            string format = Properties.EditFormat.FormatString;
            if (!string.IsNullOrEmpty(format) && DateTime.TryParseExact(text, format, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
                return date;
            if (DateTime.TryParse(text, out date))
                return date;
            return null;
        }
    }

    public class CheckEdit : CheckBox
    {
        public CheckEdit() { Properties = new RepositoryItemCheckEdit(this); }
        public RepositoryItemCheckEdit Properties { get; }
    }

    /// <summary>
    /// A lookup editor over a list (a DataTable, DataView or other list): it shows the DisplayMember of each
    /// row; EditValue is the ValueMember of the chosen row. As in DevExpress, EditValue stays what code set
    /// when the list changes, and a value no row holds shows as empty.
    /// </summary>
    public class LookUpEdit : ComboBox
    {
        private readonly List<object> rows = new List<object>();
        private IBindingList watchedList;
        private object editValue;
        private bool selecting;

        public LookUpEdit()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            Properties = new RepositoryItemLookUpEdit(this);
        }

        public RepositoryItemLookUpEdit Properties { get; }
        public event EventHandler EditValueChanged;

        public object EditValue
        {
            get { return editValue; }
            set
            {
                if (Equals(editValue, value)) return;
                editValue = value;
                SelectEditValue();
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The value of the named column in the row EditValue chooses; null when no row matches.</summary>
        public object GetColumnValue(string fieldName)
        {
            int index = IndexOfValue(editValue);
            return index < 0 ? null : ReadMember(rows[index], fieldName);
        }

        internal void RefillItems()
        {
            if (watchedList != null) watchedList.ListChanged -= List_ListChanged;
            IList list = Properties.DataSource == null ? null : ListBindingHelper.GetList(Properties.DataSource) as IList;
            watchedList = list as IBindingList;
            if (watchedList != null) watchedList.ListChanged += List_ListChanged;
            ReadRows(list);
        }

        private void List_ListChanged(object sender, ListChangedEventArgs e) => ReadRows((IList)sender);

        private void ReadRows(IList list)
        {
            rows.Clear();
            selecting = true;
            BeginUpdate();
            Items.Clear();
            if (list != null)
                foreach (object row in list)
                {
                    rows.Add(row);
                    Items.Add(Convert.ToString(ReadMember(row, Properties.DisplayMember)));
                }
            EndUpdate();
            selecting = false;
            SelectEditValue();
        }

        private static object ReadMember(object row, string member)
        {
            if (row == null) return null;
            if (string.IsNullOrEmpty(member)) return row;
            PropertyDescriptor property = TypeDescriptor.GetProperties(row).Find(member, true);
            return property?.GetValue(row);
        }

        private int IndexOfValue(object value)
        {
            if (value == null || value == DBNull.Value) return -1;
            for (int i = 0; i < rows.Count; i++)
            {
                object rowValue = ReadMember(rows[i], Properties.ValueMember);
                if (Equals(rowValue, value) || (rowValue != null && rowValue.ToString() == value.ToString()))
                    return i;
            }
            return -1;
        }

        private void SelectEditValue()
        {
            selecting = true;
            SelectedIndex = IndexOfValue(editValue);
            selecting = false;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (selecting || SelectedIndex < 0 || SelectedIndex >= rows.Count) return;
            object value = ReadMember(rows[SelectedIndex], Properties.ValueMember);
            if (Equals(editValue, value)) return;
            editValue = value;
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public partial class SimpleButton
    {
        public string ToolTip { get; set; }
    }
}
