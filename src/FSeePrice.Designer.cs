namespace AdsPanel
{
    partial class FSeePrice
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel = new System.Windows.Forms.Panel();
            this.btnRefuse = new DevExpress.XtraEditors.SimpleButton();
            this.btnOk = new DevExpress.XtraEditors.SimpleButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.teWord = new DevExpress.XtraEditors.TextEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.gcGrid = new DevExpress.XtraGrid.GridControl();
            this.gvGrid = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridView();
            this.gridBand6 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
            this.BarCod = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.Barcod = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.WasteVode = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.GoodsName = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.BarcodName = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.IkpuName = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.UnitOfMeasure = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.BarcodValidPeriod = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.Quantity = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.ProducerName = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.ProducePeriod = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.gridBand3 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
            this.gridBand5 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
            this.panel.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.teWord.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.panel.BackColor = System.Drawing.Color.White;
            this.panel.Controls.Add(this.btnRefuse);
            this.panel.Controls.Add(this.btnOk);
            this.panel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel.Location = new System.Drawing.Point(0, 394);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(902, 45);
            this.panel.TabIndex = 3;
            // 
            // btnRefuse
            // 
            this.btnRefuse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRefuse.Location = new System.Drawing.Point(713, 11);
            this.btnRefuse.Name = "btnRefuse";
            this.btnRefuse.Size = new System.Drawing.Size(96, 23);
            this.btnRefuse.TabIndex = 1;
            this.btnRefuse.Text = "Үнэ өгөхгүй";
            this.btnRefuse.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            this.btnOk.Location = new System.Drawing.Point(815, 11);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "Сонгох";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.teWord);
            this.panel1.Controls.Add(this.labelControl1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(902, 42);
            this.panel1.TabIndex = 4;
            // 
            // teWord
            // 
            this.teWord.Location = new System.Drawing.Point(73, 12);
            this.teWord.Name = "teWord";
            this.teWord.Size = new System.Drawing.Size(168, 20);
            this.teWord.TabIndex = 5;
            this.teWord.EditValueChanged += new System.EventHandler(this.teWord_EditValueChanged);
            this.teWord.KeyDown += new System.Windows.Forms.KeyEventHandler(this.teWord_KeyDown);
            this.teWord.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.teWord_KeyPress);
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(26, 15);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(41, 13);
            this.labelControl1.TabIndex = 4;
            this.labelControl1.Text = "Үг угтвар";
            // 
            // gcGrid
            // 
            this.gcGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcGrid.Location = new System.Drawing.Point(0, 42);
            this.gcGrid.MainView = this.gvGrid;
            this.gcGrid.Name = "gcGrid";
            this.gcGrid.Size = new System.Drawing.Size(902, 352);
            this.gcGrid.TabIndex = 22;
            this.gcGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvGrid});
            this.gcGrid.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.gcGrid_MouseDoubleClick);
            // 
            // gvGrid
            // 
            this.gvGrid.Appearance.OddRow.BackColor = System.Drawing.Color.AliceBlue;
            this.gvGrid.Appearance.OddRow.Options.UseBackColor = true;
            this.gvGrid.Bands.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.GridBand[] {
            this.gridBand6,
            this.gridBand3,
            this.gridBand5});
            this.gvGrid.ColumnPanelRowHeight = 35;
            this.gvGrid.Columns.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn[] {
            this.BarCod,
            this.Barcod,
            this.WasteVode,
            this.GoodsName,
            this.BarcodValidPeriod,
            this.BarcodName,
            this.IkpuName,
            this.Quantity,
            this.UnitOfMeasure,
            this.ProducerName,
            this.ProducePeriod});
            this.gvGrid.GridControl = this.gcGrid;
            this.gvGrid.Name = "gvGrid";
            this.gvGrid.OptionsBehavior.Editable = false;
            this.gvGrid.OptionsLayout.Columns.StoreAllOptions = true;
            this.gvGrid.OptionsLayout.Columns.StoreAppearance = true;
            this.gvGrid.OptionsLayout.StoreAllOptions = true;
            this.gvGrid.OptionsLayout.StoreAppearance = true;
            this.gvGrid.OptionsMenu.EnableFooterMenu = false;
            this.gvGrid.OptionsSelection.MultiSelect = true;
            this.gvGrid.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CellSelect;
            this.gvGrid.OptionsView.AnimationType = DevExpress.XtraGrid.Views.Base.GridAnimationType.AnimateAllContent;
            this.gvGrid.OptionsView.ColumnAutoWidth = false;
            this.gvGrid.OptionsView.EnableAppearanceOddRow = true;
            this.gvGrid.OptionsView.ShowAutoFilterRow = true;
            this.gvGrid.OptionsView.ShowFooter = true;
            this.gvGrid.OptionsView.ShowGroupPanel = false;
            // 
            // gridBand6
            // 
            this.gridBand6.Columns.Add(this.BarCod);
            this.gridBand6.Columns.Add(this.Barcod);
            this.gridBand6.Columns.Add(this.WasteVode);
            this.gridBand6.Columns.Add(this.GoodsName);
            this.gridBand6.Name = "gridBand6";
            this.gridBand6.VisibleIndex = 0;
            this.gridBand6.Width = 470;
            // 
            // BarCod
            // 
            this.BarCod.AppearanceHeader.Options.UseTextOptions = true;
            this.BarCod.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.BarCod.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.BarCod.Caption = "Мэдээлснээр";
            this.BarCod.FieldName = "BarCod";
            this.BarCod.Name = "BarCod";
            this.BarCod.Visible = true;
            this.BarCod.Width = 100;
            // 
            // Barcod
            // 
            this.Barcod.AppearanceHeader.Options.UseTextOptions = true;
            this.Barcod.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.Barcod.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.Barcod.Caption = "Бараа код";
            this.Barcod.FieldName = "Barcod1";
            this.Barcod.Name = "Barcod";
            this.Barcod.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Count, "Barcod1", "Нийт : {0}")});
            this.Barcod.Visible = true;
            this.Barcod.Width = 100;
            // 
            // WasteVode
            // 
            this.WasteVode.AppearanceHeader.Options.UseTextOptions = true;
            this.WasteVode.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.WasteVode.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.WasteVode.Caption = "Агуулагдах болзошгүй аюултай бараа эсэх код";
            this.WasteVode.FieldName = "WasteVode";
            this.WasteVode.Name = "WasteVode";
            this.WasteVode.Visible = true;
            this.WasteVode.Width = 120;
            // 
            // GoodsName
            // 
            this.GoodsName.AppearanceHeader.Options.UseTextOptions = true;
            this.GoodsName.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.GoodsName.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.GoodsName.Caption = "Бараа, ажил, үйлчилгээний төрөл";
            this.GoodsName.FieldName = "GoodsName";
            this.GoodsName.Name = "GoodsName";
            this.GoodsName.Visible = true;
            this.GoodsName.Width = 150;
            // 
            // BarcodName
            // 
            this.BarcodName.AppearanceHeader.Options.UseTextOptions = true;
            this.BarcodName.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.BarcodName.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.BarcodName.Caption = "Харилцагчийн бараа үйлчилгээний код";
            this.BarcodName.FieldName = "BarcodName";
            this.BarcodName.Name = "BarcodName";
            this.BarcodName.Visible = true;
            this.BarcodName.Width = 100;
            // 
            // IkpuName
            // 
            this.IkpuName.AppearanceHeader.Options.UseTextOptions = true;
            this.IkpuName.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.IkpuName.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.IkpuName.Caption = "Төрөлжсөн анги";
            this.IkpuName.DisplayFormat.FormatString = "#,#";
            this.IkpuName.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.IkpuName.FieldName = "IkpuName";
            this.IkpuName.Name = "IkpuName";
            this.IkpuName.Visible = true;
            // 
            // UnitOfMeasure
            // 
            this.UnitOfMeasure.AppearanceHeader.Options.UseTextOptions = true;
            this.UnitOfMeasure.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.UnitOfMeasure.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.UnitOfMeasure.Caption = "Хэмжих нэгжийн код";
            this.UnitOfMeasure.DisplayFormat.FormatString = "#,#";
            this.UnitOfMeasure.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.UnitOfMeasure.FieldName = "UnitOfMeasure";
            this.UnitOfMeasure.Name = "UnitOfMeasure";
            this.UnitOfMeasure.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "UnitOfMeasure", "Нийт : {0}")});
            this.UnitOfMeasure.Width = 100;
            // 
            // BarcodValidPeriod
            // 
            this.BarcodValidPeriod.AppearanceHeader.Options.UseTextOptions = true;
            this.BarcodValidPeriod.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.BarcodValidPeriod.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.BarcodValidPeriod.Caption = "Хуучрах өдрийн тоо";
            this.BarcodValidPeriod.FieldName = "BarcodValidPeriod";
            this.BarcodValidPeriod.Name = "BarcodValidPeriod";
            this.BarcodValidPeriod.Visible = true;
            this.BarcodValidPeriod.Width = 40;
            // 
            // Quantity
            // 
            this.Quantity.AppearanceHeader.Options.UseTextOptions = true;
            this.Quantity.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.Quantity.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.Quantity.Caption = "Үнэ";
            this.Quantity.DisplayFormat.FormatString = "c";
            this.Quantity.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.Quantity.FieldName = "Quantity";
            this.Quantity.Name = "Quantity";
            this.Quantity.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "Quantity", "Нийт : {0:#,#.00}")});
            this.Quantity.Visible = true;
            // 
            // ProducerName
            // 
            this.ProducerName.AppearanceHeader.Options.UseTextOptions = true;
            this.ProducerName.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.ProducerName.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.ProducerName.Caption = "Үйлдвэрлэсэн";
            this.ProducerName.FieldName = "ProducerName";
            this.ProducerName.Name = "ProducerName";
            this.ProducerName.Visible = true;
            this.ProducerName.Width = 100;
            // 
            // ProducePeriod
            // 
            this.ProducePeriod.AppearanceHeader.Options.UseTextOptions = true;
            this.ProducePeriod.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.ProducePeriod.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.ProducePeriod.Caption = "Үйлдвэрлэсэн өдөр";
            this.ProducePeriod.FieldName = "ProducePeriod";
            this.ProducePeriod.Name = "ProducePeriod";
            this.ProducePeriod.Visible = true;
            this.ProducePeriod.Width = 100;
            // 
            // gridBand3
            // 
            this.gridBand3.AppearanceHeader.Options.UseTextOptions = true;
            this.gridBand3.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridBand3.Caption = "Нөөц хязгаарлалт";
            this.gridBand3.Columns.Add(this.BarcodName);
            this.gridBand3.Columns.Add(this.Quantity);
            this.gridBand3.Columns.Add(this.IkpuName);
            this.gridBand3.Columns.Add(this.UnitOfMeasure);
            this.gridBand3.Name = "gridBand3";
            this.gridBand3.VisibleIndex = 1;
            this.gridBand3.Width = 250;
            // 
            // gridBand5
            // 
            this.gridBand5.Columns.Add(this.BarcodValidPeriod);
            this.gridBand5.Columns.Add(this.ProducerName);
            this.gridBand5.Columns.Add(this.ProducePeriod);
            this.gridBand5.Name = "gridBand5";
            this.gridBand5.VisibleIndex = 2;
            this.gridBand5.Width = 240;
            // 
            // FSeePrice
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnRefuse;
            this.ClientSize = new System.Drawing.Size(902, 439);
            this.Controls.Add(this.gcGrid);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FSeePrice";
            this.Text = "Бараа үнэ харах үйлчилгээ";
            this.Load += new System.EventHandler(this.FSeePrice_Load);
            this.Shown += new System.EventHandler(this.FSeePrice_Shown);
            this.panel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.teWord.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvGrid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Panel panel;
        private DevExpress.XtraEditors.SimpleButton btnRefuse;
        private DevExpress.XtraEditors.SimpleButton btnOk;
        private System.Windows.Forms.Panel panel1;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraGrid.GridControl gcGrid;
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn BarcodValidPeriod;
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn Quantity;
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn IkpuName;
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn UnitOfMeasure;
        private DevExpress.XtraEditors.TextEdit teWord;
        public DevExpress.XtraGrid.Views.BandedGrid.BandedGridView gvGrid;
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn GoodsName;
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn BarcodName;
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn WasteVode;
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn Barcod;
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn ProducerName;
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn ProducePeriod;
        private DevExpress.XtraGrid.Views.BandedGrid.GridBand gridBand6;
        private DevExpress.XtraGrid.Views.BandedGrid.GridBand gridBand3;
        private DevExpress.XtraGrid.Views.BandedGrid.GridBand gridBand5;
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn BarCod;
    }
}
