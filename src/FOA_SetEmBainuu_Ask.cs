/*
 * A fixed-size yes-or-no dialog: Yes closes it with DialogResult.OK, while No or the Escape key
 * closes it with DialogResult.Cancel, so the caller acts on the result of ShowDialog.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace AdsPanel
{
    /// <summary>
    /// Asks before FOA_SetEmBainuu removes the active warehouse's registration: OK means remove.
    /// </summary>
    public class FOA_SetEmBainuu_Ask : Form
    {
        public SqlConnection Conn;

        private DevExpress.XtraEditors.LabelControl questionLbl;
        private DevExpress.XtraEditors.SimpleButton yesBtn;
        private DevExpress.XtraEditors.SimpleButton noBtn;

        public FOA_SetEmBainuu_Ask()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.questionLbl = new DevExpress.XtraEditors.LabelControl();
            this.yesBtn = new DevExpress.XtraEditors.SimpleButton();
            this.noBtn = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // questionLbl
            // 
            this.questionLbl.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.questionLbl.Location = new System.Drawing.Point(20, 20);
            this.questionLbl.Name = "questionLbl";
            this.questionLbl.Size = new System.Drawing.Size(320, 40);
            this.questionLbl.Text = "Энэ байршлын бүртгэлийг устгах уу?";
            // 
            // yesBtn
            // 
            this.yesBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.yesBtn.Location = new System.Drawing.Point(180, 70);
            this.yesBtn.Name = "yesBtn";
            this.yesBtn.Size = new System.Drawing.Size(75, 25);
            this.yesBtn.Text = "Тийм";
            // 
            // noBtn
            // 
            this.noBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.noBtn.Location = new System.Drawing.Point(265, 70);
            this.noBtn.Name = "noBtn";
            this.noBtn.Size = new System.Drawing.Size(75, 25);
            this.noBtn.Text = "Үгүй";
            // 
            // FOA_SetEmBainuu_Ask
            // 
            this.CancelButton = this.noBtn;
            this.ClientSize = new System.Drawing.Size(360, 110);
            this.Controls.Add(this.questionLbl);
            this.Controls.Add(this.yesBtn);
            this.Controls.Add(this.noBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FOA_SetEmBainuu_Ask";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Бүртгэл устгах";
            this.ResumeLayout(false);
        }
    }
}
