/*
 * A read-only detail form for one send. The caller fills the date, key and count boxes before
 * showing it. Every editor is set to ReadOnly, so the user can only read the values and close the
 * form. The Close button and the Escape key both end the dialog with DialogResult.Cancel.
 */
using PluginInterface;
using System;
using System.Windows.Forms;

namespace AdsPanel
{
    /// <summary>
    /// Detail dialog of one send to the ministry: the caller fills the log's date, send date, key and row
    /// counts, and reloads its list when IsDBChanged is true after the dialog closes.
    /// </summary>
    public class FSendDataToEMYaamRows : FormPlugin
    {
        public int send_id = -1;
        public bool IsDBChanged = false;

        public DevExpress.XtraEditors.DateEdit deDate;
        public DevExpress.XtraEditors.DateEdit deSendDate;
        public DevExpress.XtraEditors.TextEdit tbKey;
        public DevExpress.XtraEditors.TextEdit tbRowCountSent;
        public DevExpress.XtraEditors.TextEdit tbSuccededRowCount;
        private DevExpress.XtraEditors.LabelControl labelDate;
        private DevExpress.XtraEditors.LabelControl labelSendDate;
        private DevExpress.XtraEditors.LabelControl labelKey;
        private DevExpress.XtraEditors.LabelControl labelRowCountSent;
        private DevExpress.XtraEditors.LabelControl labelSuccededRowCount;
        private DevExpress.XtraEditors.SimpleButton buttonClose;

        public FSendDataToEMYaamRows()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The log date shows only as year-month-day, and the send date shows with its time to the
        /// second. These formats change only how the values are displayed.
        /// </summary>
        private void InitializeComponent()
        {
            this.deDate = new DevExpress.XtraEditors.DateEdit();
            this.deSendDate = new DevExpress.XtraEditors.DateEdit();
            this.tbKey = new DevExpress.XtraEditors.TextEdit();
            this.tbRowCountSent = new DevExpress.XtraEditors.TextEdit();
            this.tbSuccededRowCount = new DevExpress.XtraEditors.TextEdit();
            this.labelDate = new DevExpress.XtraEditors.LabelControl();
            this.labelSendDate = new DevExpress.XtraEditors.LabelControl();
            this.labelKey = new DevExpress.XtraEditors.LabelControl();
            this.labelRowCountSent = new DevExpress.XtraEditors.LabelControl();
            this.labelSuccededRowCount = new DevExpress.XtraEditors.LabelControl();
            this.buttonClose = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // labels and fields, one row each
            // 
            this.labelDate.Location = new System.Drawing.Point(12, 15);
            this.labelDate.Text = "Огноо:";
            this.deDate.Location = new System.Drawing.Point(230, 12);
            this.deDate.Properties.DisplayFormat.FormatString = "yyyy-MM-dd";
            this.deDate.Properties.ReadOnly = true;
            this.labelSendDate.Location = new System.Drawing.Point(12, 41);
            this.labelSendDate.Text = "Илгээсэн огноо:";
            this.deSendDate.Location = new System.Drawing.Point(230, 38);
            this.deSendDate.Properties.DisplayFormat.FormatString = "yyyy.MM.dd HH:mm:ss";
            this.deSendDate.Properties.ReadOnly = true;
            this.labelKey.Location = new System.Drawing.Point(12, 67);
            this.labelKey.Text = "key:";
            this.tbKey.Location = new System.Drawing.Point(230, 64);
            this.tbKey.Properties.ReadOnly = true;
            this.labelRowCountSent.Location = new System.Drawing.Point(12, 93);
            this.labelRowCountSent.Text = "Илгээсэн мөрийн тоо:";
            this.tbRowCountSent.Location = new System.Drawing.Point(230, 90);
            this.tbRowCountSent.Properties.ReadOnly = true;
            this.labelSuccededRowCount.Location = new System.Drawing.Point(12, 119);
            this.labelSuccededRowCount.Text = "Амжилттай хүлээн авсан мөрийн тоо:";
            this.tbSuccededRowCount.Location = new System.Drawing.Point(230, 116);
            this.tbSuccededRowCount.Properties.ReadOnly = true;
            foreach (Control label in new Control[] { this.labelDate, this.labelSendDate, this.labelKey, this.labelRowCountSent, this.labelSuccededRowCount })
                label.Size = new System.Drawing.Size(212, 16);
            foreach (Control box in new Control[] { this.deDate, this.deSendDate, this.tbKey, this.tbRowCountSent, this.tbSuccededRowCount })
                box.Size = new System.Drawing.Size(240, 20);
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Location = new System.Drawing.Point(395, 152);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.Text = "Цонх хаах";
            // 
            // FSendDataToEMYaamRows
            // 
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(484, 187);
            this.Controls.AddRange(new Control[] { this.labelDate, this.deDate, this.labelSendDate, this.deSendDate, this.labelKey, this.tbKey,
                this.labelRowCountSent, this.tbRowCountSent, this.labelSuccededRowCount, this.tbSuccededRowCount, this.buttonClose });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FSendDataToEMYaamRows";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Илгээлтийн дэлгэрэнгүй";
            this.ResumeLayout(false);
        }
    }
}
