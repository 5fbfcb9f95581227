/*
 * Lets the user enter a login name and password for each row of t_warehouse_point_cred in the
 * active warehouse, then checks and saves them. Load fills a DataSet table that the lookup binds
 * to. Picking a row copies its pair into the text boxes, and edits in the boxes are written
 * straight back into that DataRow, so the table holds every pair. OK tries each row's pair, saves
 * all rows only if every login succeeds, copies a pair into DefaultSettings and closes with OK.
 */
using PluginInterface;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.IO;
using DevExpress.Utils;
using System.Collections.Generic;

namespace AdsPanel
{
    public class FSetNDCred : FormPlugin
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.SimpleButton okBtn;
        private DevExpress.XtraEditors.SimpleButton cancelBtn;
        private System.Windows.Forms.Panel bottomPanel;
        private DevExpress.XtraEditors.TextEdit usernameBox;
        private DevExpress.XtraEditors.LabelControl usernameLbl;
        private DevExpress.XtraEditors.LabelControl passwLbl;
        private DevExpress.XtraEditors.TextEdit passwBox;
        private DevExpress.XtraEditors.LabelControl infoLbl;
        private DevExpress.XtraEditors.LookUpEdit warehousesBtn;
        private DevExpress.XtraEditors.LabelControl warehouseNameLbl;

        /// <summary>
        /// Holds the one table named by table_name, the working copy of every row's pair until OK
        /// writes it back.
        /// </summary>
        private DataSet ds = new DataSet();
        private string table_name = "t_warehouse_point_cred";

        public FSetNDCred()
        {
            InitializeComponent();
        }

        void FSetNDCred_Load(object sender, EventArgs e)
        {
            // Only rows of the active warehouse are loaded, sorted by name, so the later Select on
            // warehouse_id matches every row.
            DBRes.Fill(ds, "select id, name, nd_staff_reg_no, warehouse_id, nd_username, nd_password from t_warehouse_point_cred where warehouse_id = " + DefaultSettings.active_warehouse_id.ToString() + " order by name", table_name);
            warehousesBtn.Properties.DataSource = ds.Tables[table_name];
            // Selecting the first row fires warehouses_btnEditValueChanged, which fills the boxes;
            // with no rows the value is null and the box handlers skip their write-back.
            warehousesBtn.EditValue = ds.Tables[table_name].Rows.Count > 0 ? ds.Tables[table_name].Rows[0]["id"] : null;
            // With exactly one row there is nothing to choose, so the lookup and its label are
            // hidden while that row stays selected.
            if (ds.Tables[table_name].Rows.Count == 1)
            {
                warehouseNameLbl.Visible = warehousesBtn.Visible = false;
            }
        }

        /// <summary>
        /// Setting the boxes also fires their change handlers, which write the same values back,
        /// trimmed, into the newly selected row.
        /// </summary>
        void warehouses_btnEditValueChanged(object sender, EventArgs e)
        {
            usernameBox.EditValue = warehousesBtn.GetColumnValue("nd_username");
            passwBox.EditValue = warehousesBtn.GetColumnValue("nd_password");
        }

        private void username_box_EditValueChanged(object sender, EventArgs e)
        {
            if (NULL.Contains(warehousesBtn.EditValue)) return;
            // Finds the row by id, for example the filter id=7, and stores the trimmed text in the
            // first match.
            ds.Tables[table_name].Select("id=" + warehousesBtn.EditValue.ToString())[0]["nd_username"] = usernameBox.EditValue.ToString().Trim();
        }

        private void password_box_EditValueChanged(object sender, EventArgs e)
        {
            if (NULL.Contains(warehousesBtn.EditValue)) return;
            ds.Tables[table_name].Select("id=" + warehousesBtn.EditValue.ToString())[0]["nd_password"] = passwBox.EditValue.ToString().Trim();
        }

        private void ok_btn_Click(object sender, EventArgs e)
        {
            // Only the pair shown in the boxes is checked for blanks; other rows are tested only
            // by their login attempt.
            if(usernameBox.Text.Trim() == string.Empty || passwBox.Text.Trim() == string.Empty) 
            {
                MessageBox.Show("Мэдээллээ бүрэн оруулна уу.");
                return;
            }

            #region login
            bool success = true;

            // Every row is tried even after a failure, so a message appears for each row whose
            // login fails.
            foreach (DataRow drow in ds.Tables[table_name].Rows)
            {
                EMD_Staffs.FEMD_loading fl = new EMD_Staffs.FEMD_loading();
                fl.Conn = this.Conn;
                fl.which_action = "login";
                fl.nd_uname = drow["nd_username"].ToString().Trim();
                fl.nd_upass = drow["nd_password"].ToString().Trim();
                DialogResult res = fl.ShowDialog();
                fl.Dispose();

                // Any dialog result other than OK counts as a failed login for this row.
                if (res != DialogResult.OK)
                {
                     success = false;

                    // With internet but no answer from the service, the generic error is shown;
                    // only a reachable service points at this row's name and password.
                    if(!CheckForInternetConnection()) 
                        MessageBox.Show("Байршил харгалзаж холболт тогтоож чадсангүй. Интернэт холболтныгоо шалгана уу.");
                    else if (IsServiceReachable())
                        MessageBox.Show("Таны '" + drow["name"].ToString() + "' байршилд оруулсан '" +
                            drow["nd_username"].ToString() +
                            "' нэвтрэх нэр болон нууц үг хүчинтэй эсэхийг баталгаажуулна уу.\n\nАсуудал гарвал нийлүүлэгчтэй харилцаарай.");
                    else
                        MessageBox.Show("Холболт үүсгэх явцад алдаа гарлаа.");
                }
            }

            #endregion login
            
            if(success) 
            {
                #region save
    
                // One command is reused; its parameters are cleared at the start of each row.
                SqlCommand cmd = new SqlCommand("update " + table_name + " set nd_username=@u, nd_password=@p where id=@id", Conn);

                foreach (DataRow drow in ds.Tables[table_name].Rows)
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@id", SqlDbType.Int).Value = drow["id"];

                    // Null or blank values are stored as database NULL.
                    if (!NULL.Contains(drow["nd_username"]) && drow["nd_username"].ToString().Trim() != string.Empty)
                        cmd.Parameters.Add("@u", SqlDbType.NVarChar, 200).Value = drow["nd_username"].ToString().Trim();
                    else cmd.Parameters.Add("@u", SqlDbType.NVarChar, 200).Value = DBNull.Value;

                    if (!NULL.Contains(drow["nd_password"]) && drow["nd_password"].ToString().Trim() != string.Empty)
                        cmd.Parameters.Add("@p", SqlDbType.NVarChar, 200).Value = drow["nd_password"].ToString().Trim();
                    else cmd.Parameters.Add("@p", SqlDbType.NVarChar, 200).Value = DBNull.Value;

                    // Each row is its own statement, so when one fails, rows updated before it
                    // keep their new values and the form stays open.
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SqlException ex)
                    {
                        MessageBox.Show("Холболтын мэдээллийг бүртгэх явцад алдаа гарлаа. Алдааны зурваст: " + ex.Message);
                        cmd.Dispose();
                        return;
                    }
                }

                cmd.Dispose();

                // All loaded rows share the active warehouse id, so drows[0] is the first row in
                // name order.
                DataRow[] drows = ds.Tables[table_name].Select("warehouse_id=" + DefaultSettings.active_warehouse_id.ToString());
                if (drows.Length > 0)
                {
                    DefaultSettings.nd_username = drows[0]["nd_username"].ToString().Trim();
                    DefaultSettings.nd_password = drows[0]["nd_password"].ToString().Trim();
                }
                
                MessageBox.Show("Холболт хийгдлээ.");

                DialogResult = System.Windows.Forms.DialogResult.OK;
                #endregion save
            }
        }

        /// <summary>
        /// Posts to InsuranceCheckURL with a fresh random Guid as warehouse_id and reads the whole
        /// body; any exception, including the one GetResponse throws for an error status, gives
        /// false.
        /// </summary>
        private bool IsServiceReachable()
        {
            try
            {
                string url = FormPlugin.DefaultSettings.InsuranceCheckURL + "?warehouse_id=" + Guid.NewGuid().ToString();
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = WebRequestMethods.Http.Post;
                req.ContentType = "application/x-www-form-urlencoded";
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                {
                    Stream str = resp.GetResponseStream();
                    StreamReader msgStr = new StreamReader(str);
                    msgStr.ReadToEnd();
                    msgStr.Close();
                    msgStr.Dispose();
                    str.Close();
                    str.Dispose();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.cancelBtn = new DevExpress.XtraEditors.SimpleButton();
            this.okBtn = new DevExpress.XtraEditors.SimpleButton();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.usernameBox = new DevExpress.XtraEditors.TextEdit();
            this.usernameLbl = new DevExpress.XtraEditors.LabelControl();
            this.passwLbl = new DevExpress.XtraEditors.LabelControl();
            this.passwBox = new DevExpress.XtraEditors.TextEdit();
            this.infoLbl = new DevExpress.XtraEditors.LabelControl();
            this.warehousesBtn = new DevExpress.XtraEditors.LookUpEdit();
            this.warehouseNameLbl = new DevExpress.XtraEditors.LabelControl();
            this.bottomPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.usernameBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.passwBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.warehousesBtn.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // cancelBtn
            // 
            this.cancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelBtn.Appearance.BackColor = System.Drawing.Color.FromArgb(128, 255, 128);
            this.cancelBtn.Appearance.BackColor2 = System.Drawing.Color.FromArgb(128, 255, 128);
            this.cancelBtn.Appearance.BorderColor = System.Drawing.Color.FromArgb(128, 255, 128);
            this.cancelBtn.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.cancelBtn.Appearance.Options.UseBackColor = true;
            this.cancelBtn.Appearance.Options.UseBorderColor = true;
            this.cancelBtn.Appearance.Options.UseFont = true;
            this.cancelBtn.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBtn.Location = new System.Drawing.Point(265, 7);
            this.cancelBtn.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(79, 28);
            this.cancelBtn.TabIndex = 0;
            this.cancelBtn.Text = "Болих";
            // 
            // okBtn
            // 
            this.okBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.okBtn.Appearance.BackColor = System.Drawing.Color.FromArgb(128, 255, 128);
            this.okBtn.Appearance.BackColor2 = System.Drawing.Color.FromArgb(128, 255, 128);
            this.okBtn.Appearance.BorderColor = System.Drawing.Color.FromArgb(128, 255, 128);
            this.okBtn.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.okBtn.Appearance.Options.UseBackColor = true;
            this.okBtn.Appearance.Options.UseBorderColor = true;
            this.okBtn.Appearance.Options.UseFont = true;
            this.okBtn.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.okBtn.Location = new System.Drawing.Point(159, 7);
            this.okBtn.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(99, 28);
            this.okBtn.TabIndex = 1;
            this.okBtn.Text = "Хадгалах";
            this.okBtn.Click += new System.EventHandler(this.ok_btn_Click);
            // 
            // bottomPanel
            // 
            this.bottomPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.bottomPanel.Controls.Add(this.okBtn);
            this.bottomPanel.Controls.Add(this.cancelBtn);
            this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomPanel.Location = new System.Drawing.Point(0, 252);
            this.bottomPanel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Size = new System.Drawing.Size(353, 46);
            this.bottomPanel.TabIndex = 1;
            // 
            // usernameBox
            // 
            this.usernameBox.Location = new System.Drawing.Point(137, 66);
            this.usernameBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.usernameBox.Name = "usernameBox";
            this.usernameBox.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.usernameBox.Properties.Appearance.Options.UseFont = true;
            this.usernameBox.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.usernameBox.Size = new System.Drawing.Size(169, 22);
            this.usernameBox.TabIndex = 2;
            this.usernameBox.EditValueChanged += new System.EventHandler(this.username_box_EditValueChanged);
            // 
            // usernameLbl
            // 
            this.usernameLbl.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.usernameLbl.Location = new System.Drawing.Point(52, 69);
            this.usernameLbl.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.usernameLbl.Name = "usernameLbl";
            this.usernameLbl.Size = new System.Drawing.Size(79, 16);
            this.usernameLbl.TabIndex = 3;
            this.usernameLbl.Text = "Нэвтрэх нэр:";
            // 
            // passwLbl
            // 
            this.passwLbl.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.passwLbl.Location = new System.Drawing.Point(80, 94);
            this.passwLbl.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.passwLbl.Name = "passwLbl";
            this.passwLbl.Size = new System.Drawing.Size(51, 16);
            this.passwLbl.TabIndex = 5;
            this.passwLbl.Text = "Нууц үг:";
            // 
            // passwBox
            // 
            this.passwBox.Location = new System.Drawing.Point(137, 91);
            this.passwBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.passwBox.Name = "passwBox";
            this.passwBox.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.passwBox.Properties.Appearance.Options.UseFont = true;
            this.passwBox.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.passwBox.Size = new System.Drawing.Size(169, 22);
            this.passwBox.TabIndex = 4;
            this.passwBox.EditValueChanged += new System.EventHandler(this.password_box_EditValueChanged);
            // 
            // infoLbl
            // 
            this.infoLbl.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.infoLbl.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.infoLbl.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.infoLbl.Location = new System.Drawing.Point(53, 142);
            this.infoLbl.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.infoLbl.Name = "infoLbl";
            this.infoLbl.Size = new System.Drawing.Size(249, 96);
            this.infoLbl.TabIndex = 6;
            this.infoLbl.Text = "Нийгмийн даатгалын системд нэвтрэх нэр, нууц үгээ оруулна уу.";
            // 
            // warehousesBtn
            // 
            this.warehousesBtn.Location = new System.Drawing.Point(137, 41);
            this.warehousesBtn.Name = "warehousesBtn";
            this.warehousesBtn.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.warehousesBtn.Properties.Appearance.Options.UseFont = true;
            this.warehousesBtn.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.warehousesBtn.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.warehousesBtn.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("name", "Байршил")});
            this.warehousesBtn.Properties.DisplayMember = "name";
            this.warehousesBtn.Properties.NullText = string.Empty;
            this.warehousesBtn.Properties.ValueMember = "id";
            this.warehousesBtn.Size = new System.Drawing.Size(169, 22);
            this.warehousesBtn.TabIndex = 7;
            this.warehousesBtn.EditValueChanged += new System.EventHandler(this.warehouses_btnEditValueChanged);
            // 
            // warehouseNameLbl
            // 
            this.warehouseNameLbl.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.warehouseNameLbl.Location = new System.Drawing.Point(21, 44);
            this.warehouseNameLbl.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.warehouseNameLbl.Name = "warehouseNameLbl";
            this.warehouseNameLbl.Size = new System.Drawing.Size(110, 16);
            this.warehouseNameLbl.TabIndex = 8;
            this.warehouseNameLbl.Text = "Байршил:";
            // 
            // FSetNDCred
            // 
            this.AcceptButton = this.okBtn;
            this.Appearance.BackColor = System.Drawing.Color.FromArgb(128, 255, 128);
            this.Appearance.Options.UseBackColor = true;
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelBtn;
            this.ClientSize = new System.Drawing.Size(353, 298);
            this.Controls.Add(this.warehouseNameLbl);
            this.Controls.Add(this.warehousesBtn);
            this.Controls.Add(this.infoLbl);
            this.Controls.Add(this.passwLbl);
            this.Controls.Add(this.passwBox);
            this.Controls.Add(this.usernameLbl);
            this.Controls.Add(this.usernameBox);
            this.Controls.Add(this.bottomPanel);
            this.Font = new System.Drawing.Font("Tahoma", 10F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FSetNDCred";
            this.ShowIcon = false;
            this.Text = "Холболтын тохиргоо";
            this.Load += new System.EventHandler(this.FSetNDCred_Load);
            this.bottomPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.usernameBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.passwBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.warehousesBtn.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
