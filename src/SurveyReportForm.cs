/*
 * Shows a six-option survey dialog and sends the ticked answers through the plugin's web API
 * before closing. An Apply click checks that at least one box is ticked, disables the button and
 * starts a background worker that is created on first use. DoWork sends the survey id, session
 * values and the six flags, and records any failure in working_error and error_text.
 * RunWorkerCompleted either restores the button and shows the error, or sets DialogResult to OK,
 * which closes the dialog. FormClosing keeps the dialog open while the worker runs and while no
 * box is ticked.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Printing;

using System.Data;

using DevExpress.XtraGrid.Views.Grid;
using System.Data.SqlClient;


using EBarimt_Staffs;

using Newtonsoft.Json;
using FOnlineFileStaffs;
using EMD_Staffs;
using FQPay_staffs;

namespace AdsPanel
{
    public class SurveyReportForm : PluginInterface.FormPlugin
    {
        #region EXCLUSIVE
        /// <summary>
        /// Error text from the web call, or of a DoWork that threw. It is written on the worker
        /// thread (a throw's in RunWorkerCompleted) and read in RunWorkerCompleted, so nothing
        /// else should touch it while the worker runs.
        /// </summary>
        string error_text = string.Empty;
        #endregion

        #region BASIC
        /// <summary>
        /// Created on the first Apply click and reused after that, so its two handlers are attached
        /// only once.
        /// </summary>
        System.ComponentModel.BackgroundWorker backgroundWorker_Main;
        /// <summary>
        /// Set on failure by DoWork or by RunWorkerCompleted, and cleared before each run;
        /// RunWorkerCompleted reads it to choose between allowing a retry and closing.
        /// </summary>
        bool working_error = false;

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.CheckEdit checkEdit_Choice_1;
        private DevExpress.XtraEditors.LabelControl labelControl_Title;
        private DevExpress.XtraEditors.SimpleButton simpleButton_Apply;

        private DevExpress.XtraEditors.LabelControl labelControl_Title_0;
        private DevExpress.XtraEditors.CheckEdit checkEdit_Choice_2;
        private DevExpress.XtraEditors.CheckEdit checkEdit_Choice_3;
        private DevExpress.XtraEditors.CheckEdit checkEdit_Choice_4;
        private DevExpress.XtraEditors.CheckEdit checkEdit_Choice_5;
        private DevExpress.XtraEditors.LabelControl labelControl_Title_1;
        private DevExpress.XtraEditors.CheckEdit checkEdit_Choice_6;
        public SurveyReportForm()
        {
            InitializeComponent();
        }

        private void SurveyReportForm_Load(object sender, EventArgs e)
        {

        }

        private void SurveyReportForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (backgroundWorker_Main != null)
            {
                if (backgroundWorker_Main.IsBusy)
                {
                    this.Text = global::AdsPanel.Resources.Messages.sys_msg_1288;
                    // Cancelling the close keeps the form open, so the caller never treats an
                    // in-flight submit as finished.
                    e.Cancel = true;
                    return;
                }
                else
                {
                }
            }
            else
            {
            }

            // This is the same all-unchecked test that Apply uses, so the dialog cannot be closed,
            // even from the title bar, until an answer is chosen; after a successful submit a box
            // is ticked, so the OK close gets through.
            if (checkEdit_Choice_1.Checked == false && checkEdit_Choice_2.Checked == false && checkEdit_Choice_3.Checked == false && checkEdit_Choice_4.Checked == false && checkEdit_Choice_5.Checked == false && checkEdit_Choice_6.Checked == false)
            {
                MessageBox.Show(this, global::AdsPanel.Resources.Messages.sys_msg_1245);
                e.Cancel = true;
                return;
            }
            else
            {
            }
        }
        #endregion

        #region CRITERIA
        private void simpleButton_Apply_Click(object sender, EventArgs e)
        {
            // Tested on the UI thread before the worker starts, so a submit begins only when at
            // least one flag is true.
            if (checkEdit_Choice_1.Checked == false && checkEdit_Choice_2.Checked == false && checkEdit_Choice_3.Checked == false && checkEdit_Choice_4.Checked == false && checkEdit_Choice_5.Checked == false && checkEdit_Choice_6.Checked == false)
            {
                MessageBox.Show(this, global::AdsPanel.Resources.Messages.sys_msg_1286);
                return;
            }
            else
            {
            }

            // Disabling the button stops a second click from calling RunWorkerAsync on a busy
            // worker, which throws InvalidOperationException; RunWorkerCompleted turns it back on
            // only on failure.
            simpleButton_Apply.Enabled = false;
            simpleButton_Apply.Text = global::AdsPanel.Resources.Messages.fadsdef1_msg_1098;

            if (backgroundWorker_Main == null)
            {
                backgroundWorker_Main = new System.ComponentModel.BackgroundWorker();
                backgroundWorker_Main.DoWork += new System.ComponentModel.DoWorkEventHandler(backgroundWorker_Main_DoWork);
                backgroundWorker_Main.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(backgroundWorker_Main_RunWorkerCompleted);
            }

            // Cleared before each run so that an earlier failure does not mark a later successful
            // attempt as failed.
            working_error = false;
            backgroundWorker_Main.RunWorkerAsync();
        }
        /// <summary>
        /// Runs on a worker thread and reads each check box's Checked value directly from that
        /// thread.
        /// </summary>
        private void backgroundWorker_Main_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.Data.DataSet ds_ads = new System.Data.DataSet();

            // Each call registers a named, typed parameter that the webapi_dbres_fill call below
            // sends with the request.
            webapi_add_sql_param("sudalgaa_id",   "System.Int32",   0).value  = SurveyId;
            webapi_add_sql_param("register",   "System.String",   50).value = PluginInterface.FormPlugin.com_regno;
            webapi_add_sql_param("db_name",   "System.String",   50).value = Conn.Database;

            webapi_add_sql_param("is_db_online",   "System.Boolean",   0).value = PluginInterface.FormPlugin.is_db_online;

            webapi_add_sql_param("search_warehouse_id",   "System.Int32",   0).value = PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id;

            // The six flags go in the same order as the check boxes, so choice_1 through choice_6
            // match checkEdit_Choice_1 through checkEdit_Choice_6.
            webapi_add_sql_param("choice_1",   "System.Boolean",   0).value = checkEdit_Choice_1.Checked;
            webapi_add_sql_param("choice_2",   "System.Boolean",   0).value = checkEdit_Choice_2.Checked;
            webapi_add_sql_param("choice_3",   "System.Boolean",   0).value = checkEdit_Choice_3.Checked;
            webapi_add_sql_param("choice_4",   "System.Boolean",   0).value = checkEdit_Choice_4.Checked;
            webapi_add_sql_param("choice_5",   "System.Boolean",   0).value = checkEdit_Choice_5.Checked;
            webapi_add_sql_param("choice_6",   "System.Boolean",   0).value = checkEdit_Choice_6.Checked;

            webapi_add_sql_param("suulgats_id",   "System.Int32",   0).value = PluginInterface.FormPlugin.DefaultSettings.suulgats_id;

            webapi_add_sql_param("user_login_name",   "System.String",   50).value = PluginInterface.FormPlugin.UserLoginName;

            // Only is_succeeded and msg are read from the result; a success leaves working_error
            // false, and the dialog then closes.
            PluginInterface.FormPlugin.Common_Output result = webapi_dbres_fill(ds_ads, "Exclusive/Ad/PanelAdsFillList", "get", "ResultMessage", "ResultDataSet");

            if (result.is_succeeded == false)
            {
                working_error = true;

                // An empty msg leaves error_text as it is, so RunWorkerCompleted shows a message
                // only when some text is present.
                if (result.msg != string.Empty)
                {
                    error_text = result.msg;
                }
                else
                {
                }

                return;
            }
            else
            {
            }
        }
        private void backgroundWorker_Main_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // A DoWork that threw failed too; its message is shown as the web call's would be.
            if (e.Error != null)
            {
                working_error = true;
                error_text = e.Error.Message;
            }

            if (working_error == true)
            {
                // The button gets its original caption back, the same text that
                // InitializeComponent gives it.
                simpleButton_Apply.Enabled = true;
                simpleButton_Apply.Text = global::AdsPanel.Resources.Messages.sys_msg_1283;

                if(error_text != string.Empty) {
                    MessageBox.Show(this, error_text);
                }
                else
                {
                }

                // The form stays open so the answers can be sent again; success below gives OK,
                // which closes it.
                return;
            }
            else
            {
            }

            // Setting DialogResult closes a dialog shown with ShowDialog and passes through
            // FormClosing; the worker is no longer busy at this point and a box is ticked, so the
            // close goes ahead.
            this.DialogResult = DialogResult.OK;
        }
        #endregion

        #region GENERATED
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
            this.checkEdit_Choice_1 = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl_Title_0 = new DevExpress.XtraEditors.LabelControl();
            this.simpleButton_Apply = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl_Title = new DevExpress.XtraEditors.LabelControl();
            this.checkEdit_Choice_2 = new DevExpress.XtraEditors.CheckEdit();
            this.checkEdit_Choice_3 = new DevExpress.XtraEditors.CheckEdit();
            this.checkEdit_Choice_4 = new DevExpress.XtraEditors.CheckEdit();
            this.checkEdit_Choice_5 = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl_Title_1 = new DevExpress.XtraEditors.LabelControl();
            this.checkEdit_Choice_6 = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_Choice_1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_Choice_2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_Choice_3.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_Choice_4.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_Choice_5.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_Choice_6.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // checkEdit_Choice_1
            // 
            this.checkEdit_Choice_1.Location = new System.Drawing.Point(41, 86);
            this.checkEdit_Choice_1.Name = "checkEdit_Choice_1";
            this.checkEdit_Choice_1.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.checkEdit_Choice_1.Properties.Appearance.ForeColor = System.Drawing.Color.Navy;
            this.checkEdit_Choice_1.Properties.Appearance.Options.UseFont = true;
            this.checkEdit_Choice_1.Properties.Appearance.Options.UseForeColor = true;
            this.checkEdit_Choice_1.Properties.Appearance.Options.UseTextOptions = true;
            this.checkEdit_Choice_1.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.checkEdit_Choice_1.Properties.Caption = global::AdsPanel.Resources.Messages.sudalgaa_msg_1113;
            this.checkEdit_Choice_1.Size = new System.Drawing.Size(103, 20);
            this.checkEdit_Choice_1.TabIndex = 0;
            // 
            // labelControl_Title_0
            // 
            this.labelControl_Title_0.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.labelControl_Title_0.Appearance.ForeColor = System.Drawing.Color.Indigo;
            this.labelControl_Title_0.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControl_Title_0.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelControl_Title_0.LineColor = System.Drawing.Color.Red;
            this.labelControl_Title_0.LineLocation = DevExpress.XtraEditors.LineLocation.Left;
            this.labelControl_Title_0.LineOrientation = DevExpress.XtraEditors.LabelLineOrientation.Horizontal;
            this.labelControl_Title_0.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            this.labelControl_Title_0.Location = new System.Drawing.Point(144, 17);
            this.labelControl_Title_0.Name = "labelControl_Title_0";
            this.labelControl_Title_0.Size = new System.Drawing.Size(121, 16);
            this.labelControl_Title_0.TabIndex = 58;
            this.labelControl_Title_0.Text = global::AdsPanel.Resources.Messages.sudalgaa_msg_1114;
            // 
            // simpleButton_Apply
            // 
            this.simpleButton_Apply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButton_Apply.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.simpleButton_Apply.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.simpleButton_Apply.Appearance.Options.UseBackColor = true;
            this.simpleButton_Apply.Appearance.Options.UseFont = true;
            this.simpleButton_Apply.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.simpleButton_Apply.Location = new System.Drawing.Point(130, 216);
            this.simpleButton_Apply.Name = "simpleButton_Apply";
            this.simpleButton_Apply.Size = new System.Drawing.Size(153, 23);
            this.simpleButton_Apply.TabIndex = 0;
            this.simpleButton_Apply.Text = global::AdsPanel.Resources.Messages.sys_msg_1283;
            this.simpleButton_Apply.Click += new System.EventHandler(this.simpleButton_Apply_Click);
            // 
            // labelControl_Title
            // 
            this.labelControl_Title.Appearance.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.labelControl_Title.Appearance.ForeColor = System.Drawing.Color.Navy;
            this.labelControl_Title.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControl_Title.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelControl_Title.LineColor = System.Drawing.Color.Red;
            this.labelControl_Title.LineLocation = DevExpress.XtraEditors.LineLocation.Left;
            this.labelControl_Title.LineOrientation = DevExpress.XtraEditors.LabelLineOrientation.Horizontal;
            this.labelControl_Title.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            this.labelControl_Title.Location = new System.Drawing.Point(50, 42);
            this.labelControl_Title.Name = "labelControl_Title";
            this.labelControl_Title.Size = new System.Drawing.Size(309, 16);
            this.labelControl_Title.TabIndex = 61;
            this.labelControl_Title.Text = global::AdsPanel.Resources.Messages.sudalgaa_msg_1115;
            // 
            // checkEdit_Choice_2
            // 
            this.checkEdit_Choice_2.Location = new System.Drawing.Point(161, 86);
            this.checkEdit_Choice_2.Name = "checkEdit_Choice_2";
            this.checkEdit_Choice_2.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.checkEdit_Choice_2.Properties.Appearance.ForeColor = System.Drawing.Color.Navy;
            this.checkEdit_Choice_2.Properties.Appearance.Options.UseFont = true;
            this.checkEdit_Choice_2.Properties.Appearance.Options.UseForeColor = true;
            this.checkEdit_Choice_2.Properties.Caption = global::AdsPanel.Resources.Messages.sudalgaa_msg_1116;
            this.checkEdit_Choice_2.Size = new System.Drawing.Size(174, 20);
            this.checkEdit_Choice_2.TabIndex = 62;
            // 
            // checkEdit_Choice_3
            // 
            this.checkEdit_Choice_3.Location = new System.Drawing.Point(41, 122);
            this.checkEdit_Choice_3.Name = "checkEdit_Choice_3";
            this.checkEdit_Choice_3.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.checkEdit_Choice_3.Properties.Appearance.ForeColor = System.Drawing.Color.Navy;
            this.checkEdit_Choice_3.Properties.Appearance.Options.UseFont = true;
            this.checkEdit_Choice_3.Properties.Appearance.Options.UseForeColor = true;
            this.checkEdit_Choice_3.Properties.Caption = global::AdsPanel.Resources.Messages.sudalgaa_msg_1117;
            this.checkEdit_Choice_3.Size = new System.Drawing.Size(103, 20);
            this.checkEdit_Choice_3.TabIndex = 63;
            // 
            // checkEdit_Choice_4
            // 
            this.checkEdit_Choice_4.Location = new System.Drawing.Point(161, 122);
            this.checkEdit_Choice_4.Name = "checkEdit_Choice_4";
            this.checkEdit_Choice_4.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.checkEdit_Choice_4.Properties.Appearance.ForeColor = System.Drawing.Color.Navy;
            this.checkEdit_Choice_4.Properties.Appearance.Options.UseFont = true;
            this.checkEdit_Choice_4.Properties.Appearance.Options.UseForeColor = true;
            this.checkEdit_Choice_4.Properties.Caption = global::AdsPanel.Resources.Messages.sudalgaa_msg_1118;
            this.checkEdit_Choice_4.Size = new System.Drawing.Size(103, 20);
            this.checkEdit_Choice_4.TabIndex = 64;
            // 
            // checkEdit_Choice_5
            // 
            this.checkEdit_Choice_5.Location = new System.Drawing.Point(287, 122);
            this.checkEdit_Choice_5.Name = "checkEdit_Choice_5";
            this.checkEdit_Choice_5.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.checkEdit_Choice_5.Properties.Appearance.ForeColor = System.Drawing.Color.Navy;
            this.checkEdit_Choice_5.Properties.Appearance.Options.UseFont = true;
            this.checkEdit_Choice_5.Properties.Appearance.Options.UseForeColor = true;
            this.checkEdit_Choice_5.Properties.Caption = global::AdsPanel.Resources.Messages.sudalgaa_msg_1119;
            this.checkEdit_Choice_5.Size = new System.Drawing.Size(103, 20);
            this.checkEdit_Choice_5.TabIndex = 66;
            // 
            // labelControl_Title_1
            // 
            this.labelControl_Title_1.Appearance.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Italic);
            this.labelControl_Title_1.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labelControl_Title_1.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControl_Title_1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControl_Title_1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelControl_Title_1.LineColor = System.Drawing.Color.Red;
            this.labelControl_Title_1.LineLocation = DevExpress.XtraEditors.LineLocation.Left;
            this.labelControl_Title_1.LineOrientation = DevExpress.XtraEditors.LabelLineOrientation.Horizontal;
            this.labelControl_Title_1.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            this.labelControl_Title_1.Location = new System.Drawing.Point(0, 184);
            this.labelControl_Title_1.Name = "labelControl_Title_1";
            this.labelControl_Title_1.Size = new System.Drawing.Size(418, 16);
            this.labelControl_Title_1.TabIndex = 67;
            this.labelControl_Title_1.Text = global::AdsPanel.Resources.Messages.sudalgaa_msg_1120;
            // 
            // checkEdit_Choice_6
            // 
            this.checkEdit_Choice_6.Location = new System.Drawing.Point(287, 152);
            this.checkEdit_Choice_6.Name = "checkEdit_Choice_6";
            this.checkEdit_Choice_6.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.checkEdit_Choice_6.Properties.Appearance.ForeColor = System.Drawing.Color.Navy;
            this.checkEdit_Choice_6.Properties.Appearance.Options.UseFont = true;
            this.checkEdit_Choice_6.Properties.Appearance.Options.UseForeColor = true;
            this.checkEdit_Choice_6.Properties.Caption = global::AdsPanel.Resources.Messages.sudalgaa_msg_1121;
            this.checkEdit_Choice_6.Size = new System.Drawing.Size(103, 20);
            this.checkEdit_Choice_6.TabIndex = 68;
            // 
            // SurveyReportForm
            // 
            this.Appearance.BackColor = System.Drawing.Color.White;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(415, 247);
            this.Controls.Add(this.checkEdit_Choice_6);
            this.Controls.Add(this.simpleButton_Apply);
            this.Controls.Add(this.labelControl_Title_1);
            this.Controls.Add(this.checkEdit_Choice_5);
            this.Controls.Add(this.checkEdit_Choice_4);
            this.Controls.Add(this.checkEdit_Choice_3);
            this.Controls.Add(this.checkEdit_Choice_2);
            this.Controls.Add(this.labelControl_Title);
            this.Controls.Add(this.labelControl_Title_0);
            this.Controls.Add(this.checkEdit_Choice_1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FSudalgaa1";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = global::AdsPanel.Resources.Messages.sudalgaa_msg_1000;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SurveyReportForm_FormClosing);
            this.Load += new System.EventHandler(this.SurveyReportForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_Choice_1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_Choice_2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_Choice_3.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_Choice_4.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_Choice_5.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_Choice_6.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        #endregion
        /// <summary>
        /// DoWork sends this as sudalgaa_id; it stays -1 unless it is set from outside before Apply
        /// is clicked.
        /// </summary>
        public int SurveyId = -1;
    }
}
