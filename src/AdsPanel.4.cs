namespace AdsPanel
{
    using PluginInterface;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    public partial class AdsPanel : UserControl
    {
        /// <summary>
        /// Hands the file path to Process.Start, which uses shell execution by default. If the file
        /// is missing beside the executable, only a message over the parent form is shown.
        /// </summary>
        private void OpenEBarimtStaffs_Click(object sender, EventArgs e)
        {
            if (File.Exists(Application.StartupPath + "//EBarimt_Staffs.dll"))
            {
                Process.Start(new ProcessStartInfo { FileName = (Application.StartupPath + "//EBarimt_Staffs.dll") });
            }
            else
            {
                MessageBox.Show(base.ParentForm, "EBarimt_Staffs.dll олдсонгүй");
            }
        }

        /// <summary>
        /// Same pattern as above for EMD_Staffs.dll.
        /// </summary>
        private void OpenEmdStaffs_Click(object sender, EventArgs e)
        {
            if (File.Exists(Application.StartupPath + "//EMD_Staffs.dll"))
            {
                Process.Start(new ProcessStartInfo { FileName = (Application.StartupPath + "//EMD_Staffs.dll") });
            }
            else
            {
                MessageBox.Show(base.ParentForm, "EBarimt_Staffs.dll олдсонгүй");
            }
        }

        /// <summary>
        /// Background worker. It returns silently when offline, when the tax service finds nothing,
        /// or when the ERP connection cannot be opened.
        /// </summary>
        private void CheckTaxPayer_DoWork(object sender, DoWorkEventArgs e)
        {
            if (!FormPlugin.CheckForInternetConnection())
            {
                return;
            }
            // For these three register numbers the number is re-read from the database. The work
            // goes on only if the stored value is one of the same three. The query must return a
            // row, because Rows[0] throws on an empty table.
            if ((FormPlugin.com_regno.ToString() == "REGNO_PLACEHOLDER_1") || (FormPlugin.com_regno.ToString() == "REGNO_PLACEHOLDER_2") || (FormPlugin.com_regno.ToString() == "REGNO_PLACEHOLDER_3"))
            {
                string regno = string.Empty;
                DataSet regnoSet = new DataSet();
                FormPlugin.DBRes.Fill(regnoSet, "REGNO_QUERY_PLACEHOLDER", "tmpReturn");
                // A null or DBNull first cell leaves regno empty, which fails the check below and
                // ends the worker.
                if (!FormPlugin.NULL.Contains(regnoSet.Tables["tmpReturn"].Rows[0][0]))
                {
                    regno = regnoSet.Tables["tmpReturn"].Rows[0][0].ToString();
                }
                if ((regno != "REGNO_PLACEHOLDER_1") && (regno != "REGNO_PLACEHOLDER_2") && (regno != "REGNO_PLACEHOLDER_3"))
                {
                    return;
                }
            }
            // The register number is trimmed for the lookup. A null result or found == false
            // leaves dl and the settings untouched.
            FormPlugin.TaxNameServiceRes res = FormPlugin.GetCompanyNameFromServer2(FormPlugin.com_regno.ToString().Trim());
            if ((res == null) || !res.found)
            {
                return;
            }
            // dl is set before the database update, so it keeps the city-tax flag even if the
            // update fails. SendSyncLog sends it as @hand_olgogc.
            dl = res.citypayer;
            SqlConnection connection = OpenErpSconn();
            if (connection == null)
            {
                return;
            }
            SqlCommand command = new SqlCommand("Update dbo.Suhuudiinernemjiintalbar set Isdefault=1, is_vat_tulugch=@is_vat_tulugch, hand_olgogc=@hand_olgogc where @marketingregno=@marketingregno", connection);
            command.Parameters.Add("@marketingregno", SqlDbType.VarChar, 50).Value = FormPlugin.com_regno;
            command.Parameters.Add("@outputtype", SqlDbType.Int).Value = FormPlugin.DefaultSettings.active_warehouse_id;
            command.Parameters.Add("@is_vat_tulugch", SqlDbType.Bit).Value = res.vatpayer;
            command.Parameters.Add("@hand_olgogc", SqlDbType.Bit).Value = res.citypayer;
            command.Parameters.Add("@is_enable_VAT", SqlDbType.Bit).Value = FormPlugin.DefaultSettings.is_enable_VAT;
            // flag records a failed update, so the stored VAT setting is neither changed nor saved
            // after a SQL error.
            bool flag = false;
            try
            {
                command.ExecuteNonQuery();
            }
            catch (SqlException exception)
            {
                // The connection is closed here and again below, and close errors are ignored.
                // Closing an already closed SqlConnection does nothing.
                try
                {
                    connection.Close();
                }
                catch
                {
                }
                flag = true;
                cs("ERROR!!! Талбараас бүртгэлтэй этгээдийн ХХОА/НӨАТ төлөгч/ эсэх агуулга татахад алдаа гарлаа: " + exception.Message, FormPlugin.HomeMessageType.error, Color.Black, false, true, true, null, string.Empty, null);
            }
            try
            {
                connection.Close();
            }
            catch
            {
            }
            command.Parameters.Clear();
            command.Dispose();
            // The VAT flag is copied into DefaultSettings and logged only when the update
            // succeeded and the flag really changed. An unchanged status causes no write.
            if (!flag && (FormPlugin.DefaultSettings.is_VAT_tulugch != res.vatpayer))
            {
                FormPlugin.DefaultSettings.is_VAT_tulugch = res.vatpayer;
                WriteLog("SaveAPIsettings", FormPlugin.DBRes.conn);
            }
        }

        /// <summary>
        /// Public entry point that only forwards to SendSyncLog.
        /// </summary>
        public void SRLOG(string action_code, string log_msg)
        {
            SendSyncLog(action_code, log_msg);
        }

        /// <summary>
        /// Steps run in order. First, resolve the partner id once. Second, work out the time value
        /// in erpOhno. Third, push the terminal settings. Fourth, for action "2", send the
        /// statement detail. A failed step logs through WriteLog and returns.
        /// </summary>
        private void SendSyncLog(string actionCode, string syncNote)
        {
            // Every emptiness check below uses FormPlugin.NULL.Contains, so the list must hold
            // DBNull.Value and null before any check runs.
            if (FormPlugin.NULL.Count == 0)
            {
                FormPlugin.NULL.Add(DBNull.Value);
                FormPlugin.NULL.Add(null);
            }
            DataSet set = new DataSet();
            // One FormPlugin instance collects the parameters for every server call in this
            // method. It is disposed before each logged return and at the end.
            FormPlugin plugin = new FormPlugin();
            FormPlugin.Common_Output output = new FormPlugin.Common_Output();
            // -1 means the partner id has not been resolved yet. Once it is set, later calls skip
            // ads.pos_check_org.
            if (orion_partner_id == -1)
            {
                plugin.webapi_add_sql_param("@ORG_NAME", "in", 200, FormPlugin.NULLIF(cx, string.Empty));
                plugin.webapi_add_sql_param("@marketingregno", "in", 50, FormPlugin.com_regno);
                plugin.webapi_add_sql_param("@ADMIN_NAME", "in", 200, FormPlugin.NULLIF(cy, string.Empty));
                plugin.webapi_add_sql_param("@COMP_SERVER", "in", 500, FormPlugin.NULLIF(cz, string.Empty));
                plugin.webapi_add_sql_param("@is_db_online", "in", 0, FormPlugin.is_db_online);
                plugin.webapi_add_sql_param("@ADMIN_EMAIL", "in", 500, FormPlugin.NULLIF(da, string.Empty));
                plugin.webapi_add_sql_param("@is_admin_email_checked", "in", 0, FormPlugin.UserID);
                output = plugin.webapi_dbres_fill_full(set, @"ads.pos_check_org", true, "@RESULT_TABLE_NAME", "tbl", "orion_partner_id");
                if (!output.is_succeeded)
                {
                    plugin.Dispose();
                    WriteLog((output.msg != string.Empty) ? output.msg : "Контрагентыг шалгахад алдаа гарлаа", FormPlugin.DBRes.conn);
                    return;
                }
                output = null;
                // An empty table or a null first cell means the server gave no partner id.
                // orion_partner_id stays -1, so the next call tries again.
                if ((set.Tables["tbl"].Rows.Count == 0) || ((set.Tables["tbl"].Rows.Count > 0) && FormPlugin.NULL.Contains(set.Tables["tbl"].Rows[0][0])))
                {
                    plugin.Dispose();
                    WriteLog("Контрагентын дугааргүй байна", FormPlugin.DBRes.conn);
                    return;
                }
                // Convert.ToInt32 throws if the server returns a non-numeric id.
                orion_partner_id = Convert.ToInt32(set.Tables["tbl"].Rows[0][0]);
            }
            // These start as DBNull.Value so that empty cw columns reach the server as database
            // NULL.
            object posapiId = DBNull.Value;
            object merchantIn = DBNull.Value;
            object warehouseId = DBNull.Value;
            object erpOhno = DBNull.Value;
            if (!FormPlugin.NULL.Contains(cw["posapi_id"]))
            {
                posapiId = Convert.ToInt32(cw["posapi_id"]);
            }
            if (!FormPlugin.NULL.Contains(cw["merchant_in"]))
            {
                merchantIn = cw["merchant_in"].ToString();
            }
            if (!FormPlugin.NULL.Contains(cw["active_warehouse_id_warehouse"]))
            {
                warehouseId = Convert.ToInt32(cw["active_warehouse_id_warehouse"]);
            }
            // With no suulgats_heseg_id in cw, the time value is read through the OF_DB or ORION
            // linked server, chosen by is_OF_DB. If that query fails, the method returns before
            // sending any settings.
            if (FormPlugin.NULL.Contains(cw["suulgats_heseg_id"]))
            {
                if (!FillDataSet(set, FormPlugin.DefaultSettings.is_OF_DB ? @"
                            DECLARE @OPENQUERY nvarchar(4000)
                            SET @OPENQUERY = 'SELECT active FROM OPENQUERY(OF_DB, ''SELECT active FROM dbo.sales_issue_header WHERE id=' + ?ohno + @''')'
                            EXEC (@OPENQUERY)" : @"
                            DECLARE @OPENQUERY nvarchar(4000)
                            SET @OPENQUERY = 'SELECT active FROM OPENQUERY(ORION, ''SELECT active FROM dbo.sales_issue_header WHERE id=' + ?ohno + @''')'
                            EXEC (@OPENQUERY)", "OPENQUERY1", null, CommandType.Text))
                {
                    return;
                }
                if ((set.Tables["OPENQUERY1"].Rows.Count > 0) && !FormPlugin.NULL.Contains(set.Tables["OPENQUERY1"].Rows[0][0]))
                {
                    erpOhno = set.Tables["OPENQUERY1"].Rows[0][0];
                    if (!FormPlugin.NULL.Contains(erpOhno))
                    {
                        // Sets virtual_stock from 1 to 0 on history rows newer than the fetched
                        // value. The value is bound as DateTime, so it must convert to one. A SQL
                        // error here is only logged and the sync continues.
                        SqlCommand command = new SqlCommand(@"
                            Update products_history set virtual_stock=Cast(Cast(0 as bit) as int) 
                            Where time_actioned > ?time_actioned and virtual_stock=Cast(Cast(1 as bit) as int)", FormPlugin.DBRes.conn);
                        command.Parameters.Add("?time_actioned", SqlDbType.DateTime).Value = erpOhno;
                        try
                        {
                            command.ExecuteNonQuery();
                        }
                        catch (SqlException exception)
                        {
                            WriteLog("ERROR!!! products_history -с агуулахын түүх татахад алдаа гарлаа: " + exception.Message, FormPlugin.DBRes.conn);
                        }
                        command.Parameters.Clear();
                        command.Dispose();
                    }
                }
            }
            else
            {
                erpOhno = cw["suulgats_heseg_id"];
            }
            // suulgats_id is reset to -1 before the settings call. Every failure path below leaves
            // it at -1, and only a good SYNC_POS_SETTINGS_ row sets it again.
            FormPlugin.DefaultSettings.suulgats_id = -1;
            plugin.webapi_add_sql_param("@orion_partner_id", "in", 0, orion_partner_id);
            plugin.webapi_add_sql_param("@posapi_id_", "in", 200, FormPlugin.NULLIF(FormPlugin.DefaultSettings.posapi_id, string.Empty));
            plugin.webapi_add_sql_param("@pos_database", "in", 50, FormPlugin.DBRes.conn.Database);
            plugin.webapi_add_sql_param("@pos_server", "in", 50, FormPlugin.com_server);
            plugin.webapi_add_sql_param("@is_db_online", "in", 0, FormPlugin.is_db_online);
            plugin.webapi_add_sql_param("@active_warehouse_id_warehouse", "in", 0, FormPlugin.DefaultSettings.active_warehouse_id);
            plugin.webapi_add_sql_param("@merge_house_id_warehouse", "in", 0, dh);
            plugin.webapi_add_sql_param("@warehouse_name_code", "in", 50, FormPlugin.com_hdd_id);
            // @COMP_SERVER takes df first, then cz, each only when non-empty after trimming. If
            // both are empty it is sent as NULL.
            if (!FormPlugin.NULL.Contains(df) && (df.ToString().Trim() != string.Empty))
            {
                plugin.webapi_add_sql_param("@COMP_SERVER", "in", 500, FormPlugin.NULLIF(df, string.Empty));
            }
            else if (!FormPlugin.NULL.Contains(cz) && (cz.ToString().Trim() != string.Empty))
            {
                plugin.webapi_add_sql_param("@COMP_SERVER", "in", 500, FormPlugin.NULLIF(cz, string.Empty));
            }
            else
            {
                plugin.webapi_add_sql_param("@COMP_SERVER", "in", 500, DBNull.Value);
            }
            plugin.webapi_add_sql_param("@warehouse_name_merchant_tin", "in", 100, FormPlugin.NULLIF(dc, string.Empty));
            plugin.webapi_add_sql_param("@warehouse_name_merchant_mobile", "in", 100, FormPlugin.NULLIF(dd, string.Empty));
            // @ADMIN_NAME needs more than five characters and must not be "x x x". dg is compared
            // after trimming and cy is compared as is. If neither qualifies, NULL is sent.
            if (!FormPlugin.NULL.Contains(dg) && (dg.ToString().Length > 5) && (dg.ToString().Trim() != "x x x"))
            {
                plugin.webapi_add_sql_param("@ADMIN_NAME", "in", 100, FormPlugin.NULLIF(dg, string.Empty));
            }
            else if (!FormPlugin.NULL.Contains(cy) && (cy.ToString().Length > 5) && (cy.ToString() != "x x x"))
            {
                plugin.webapi_add_sql_param("@ADMIN_NAME", "in", 100, cy);
            }
            else
            {
                plugin.webapi_add_sql_param("@ADMIN_NAME", "in", 100, DBNull.Value);
            }
            plugin.webapi_add_sql_param("@warehouse_name_merchant_email", "in", 50, FormPlugin.NULLIF(di, string.Empty));
            // The warehouse API version is fixed at "3.0". @api_version comes from settings
            // separately.
            plugin.webapi_add_sql_param("@warehouse_name_api_version", "in", 10, "3.0");
            plugin.webapi_add_sql_param("@is_VAT", "in", 0, FormPlugin.DefaultSettings.is_VAT_tulugch);
            plugin.webapi_add_sql_param("@hand_olgogc", "in", 0, dl);
            plugin.webapi_add_sql_param("@is_enable_VAT", "in", 0, FormPlugin.DefaultSettings.is_enable_VAT);
            plugin.webapi_add_sql_param("@api_version", "in", 50, FormPlugin.DefaultSettings.posapi_Version.ToString());
            plugin.webapi_add_sql_param("@merchant_tin", "in", 50, FormPlugin.DefaultSettings.active_warehouse_merchantTin);
            plugin.webapi_add_sql_param("@district_code", "in", 50, FormPlugin.DefaultSettings.district_code);
            plugin.webapi_add_sql_param("@seq_no", "in", 50, dm);
            plugin.webapi_add_sql_param("@hash", "in", 50, dn);
            plugin.webapi_add_sql_param("@last_send_datetime", "in", 50, dp);
            plugin.webapi_add_sql_param("@is_EMDApproved", "in", 0, EMD_Staffs.Actions.is_EMDJOR100_approved);
            plugin.webapi_add_sql_param("@EMD_tin", "in", 50, EMD_Staffs.Actions.EMDJOR100_regno);
            plugin.webapi_add_sql_param("@garaa_gunii_turul", "in", 0, false);
            plugin.webapi_add_sql_param("@nd_username", "in", 100, FormPlugin.DefaultSettings.nd_username);
            plugin.webapi_add_sql_param("@nd_password", "in", 100, FormPlugin.DefaultSettings.nd_password);
            plugin.webapi_add_sql_param("@nd_enabled", "in", 0, dq);
            // dr is sent only when positive; zero or below goes out as NULL.
            if (dr > 0)
            {
                plugin.webapi_add_sql_param("@no_of_lines", "in", 0, dr);
            }
            else
            {
                plugin.webapi_add_sql_param("@no_of_lines", "in", 0, DBNull.Value);
            }
            plugin.webapi_add_sql_param("@epos_reader_id", "in", 50, FormPlugin.DefaultSettings.epos_reader_id);
            plugin.webapi_add_sql_param("@IsEPosConnected", "in", 0, FormPlugin.DefaultSettings.IsEPosConnected);
            bool flag = false;
            try
            {
                // @is_run_as_the_task is true only when the OS version is exactly 6.1. If reading
                // the version throws, the flag stays false and the sync goes on.
                if ((Environment.OSVersion.Version.Major == 6) && (Environment.OSVersion.Version.Minor == 1))
                {
                    flag = true;
                }
            }
            catch
            {
            }
            plugin.webapi_add_sql_param("@is_run_as_the_task", "in", 0, flag);
            plugin.webapi_add_sql_param("@PCName", "in", 50, FormPlugin.ISNULL(SystemInformation.ComputerName, DBNull.Value));
            plugin.webapi_add_sql_param("@branchNo", "in", 50, FormPlugin.NULLIF(FormPlugin.DefaultSettings.posapi_branchNo, string.Empty));
            plugin.webapi_add_sql_param("@terminal_regno", "in", 50, FormPlugin.NULLIF(FormPlugin.DefaultSettings.posapi_regno, string.Empty));
            plugin.webapi_add_sql_param("@device_code", "in", 50, FormPlugin.NULLIF(db, string.Empty));
            plugin.webapi_add_sql_param("@param_placeholder_1", "in", 0, dh);
            plugin.webapi_add_sql_param("@appname", "in", 100, FormPlugin.NULLIF(de, string.Empty));
            plugin.webapi_add_sql_param("@apppath", "in", 200, Application.StartupPath);
            plugin.webapi_add_sql_param("@merge_house_id", "in", 0, posapiId);
            plugin.webapi_add_sql_param("@merge_house_code", "in", 50, FormPlugin.NULLIF(merchantIn, string.Empty));
            // A warehouse id of -1 is sent as NULL.
            plugin.webapi_add_sql_param("@erp_tax_id", "in", 0, FormPlugin.NULLIF(warehouseId, -1));
            plugin.webapi_add_sql_param("?time_actioned", "in", 0, erpOhno);
            plugin.webapi_add_sql_param("@warehouse_name_merchant_district_name", "in", 50, FormPlugin.NULLIF(cx, string.Empty));
            plugin.webapi_add_sql_param("@suulgaltin_id", "in", 50, actionCode);
            output = plugin.webapi_dbres_fill_full(set, "ads.of_sync_sync_pos_settings", true, "@RESULT_TABLE_NAME", "SYNC_POS_SETTINGS_", "EBARIMT_API_SETTINGS");
            if (!output.is_succeeded)
            {
                plugin.Dispose();
                WriteLog((output.msg != string.Empty) ? output.msg : "SyncPosSettings- алдаа гарлаа", FormPlugin.DBRes.conn);
                return;
            }
            output = null;
            // The sync result must have at least one row with a non-null suulgats_heseg_id.
            // Otherwise the failure is logged, the method returns, and suulgats_id keeps the -1
            // set above.
            if ((((set.Tables["SYNC_POS_SETTINGS_"].Rows.Count > 0) && !FormPlugin.NULL.Contains(set.Tables["SYNC_POS_SETTINGS_"].Rows[0]["suulgats_heseg_id"])) && (set.Tables["SYNC_POS_SETTINGS_"].Rows[0]["suulgats_heseg_id"] != null)) && (set.Tables["SYNC_POS_SETTINGS_"].Rows[0]["suulgats_heseg_id"] != DBNull.Value))
            {
                DataRow row = set.Tables["SYNC_POS_SETTINGS_"].Rows[0];
                FormPlugin.DefaultSettings.suulgats_id = Convert.ToInt32(row["suulgats_heseg_id"]);
                // Any non-null value in is_vat_disabled_by_orion sets the flag to true, including
                // a stored false bit. This method only ever sets it to true.
                if ((row["is_vat_disabled_by_orion"] != null) && (row["is_vat_disabled_by_orion"] != DBNull.Value))
                {
                    EBarimt_Staffs.Actions.is_vat_disabled_by_orion = true;
                }
            }
            else
            {
                plugin.Dispose();
                WriteLog("Say huuilgasan HUUD eseh shalgana uu ", FormPlugin.DBRes.conn);
                return;
            }
            // ConfirmServer passes "2". Only that action also reports the oldest type-4 sheet that
            // was sent to e-barimt but is not yet synced.
            if (actionCode == "2")
            {
                string converValue = "";
                object suulgaltinDugaar = DBNull.Value;
                SqlConnection connection = OpenErpSconn();
                if (connection == null)
                {
                    return;
                }
                // The sheet is the earliest by ebarimt_sent_date whose sync detail is missing or
                // not 'success'. If the query fails or finds no row, khuulga_dugaar goes out as ""
                // and suulgaltin_dugaar as NULL.
                if (FormPlugin.fillQuery12(set, "SELECT top 1 sh.suulgaltin_dugaar, sh.khuulga_dugaar FROM ads.suulgaltin_huudas sh left join ads.of_sync_detail edst on edst.model_id=sh.id and edst.model_name='ads.suulgaltin_huudas' where sh.poscompid=" + FormPlugin.DefaultSettings.suulgats_id.ToString() + " and (edst.status != 'success' or edst.status is null) and sh.suulgaltin_turul=4 and sh.sent_to_ebarimt=1 order by sh.ebarimt_sent_date", "getKhuulgaDugaar", connection, null, null, CommandType.Text) && (set.Tables["getKhuulgaDugaar"].Rows.Count > 0))
                {
                    if ((set.Tables["getKhuulgaDugaar"].Rows[0]["khuulga_dugaar"] != DBNull.Value) && (set.Tables["getKhuulgaDugaar"].Rows[0]["khuulga_dugaar"] != null))
                    {
                        converValue = set.Tables["getKhuulgaDugaar"].Rows[0]["khuulga_dugaar"].ToString();
                    }
                    if ((set.Tables["getKhuulgaDugaar"].Rows[0]["suulgaltin_dugaar"] != DBNull.Value) && (set.Tables["getKhuulgaDugaar"].Rows[0]["suulgaltin_dugaar"] != null))
                    {
                        suulgaltinDugaar = set.Tables["getKhuulgaDugaar"].Rows[0]["suulgaltin_dugaar"];
                    }
                }
                try
                {
                    connection.Close();
                }
                catch
                {
                }
                plugin.webapi_add_sql_param("@POSCOMPID", "in", 0, FormPlugin.DefaultSettings.suulgats_id);
                plugin.webapi_add_sql_param("@user_id", "in", 0, FormPlugin.NULLIF(FormPlugin.UserID, -1));
                plugin.webapi_add_sql_param("@user_login_name", "in", 50, FormPlugin.NULLIF(FormPlugin.UserLoginName, string.Empty));
                // An empty last_successfull_update_no is sent as 0. Non-numeric text makes
                // Convert.ToInt32 throw.
                plugin.webapi_add_sql_param("@last_successfull_update_no", "in", 0, (FormPlugin.last_successfull_update_no != string.Empty) ? Convert.ToInt32(FormPlugin.last_successfull_update_no) : 0);
                plugin.webapi_add_sql_param("@sync_note", "in", 1000, FormPlugin.NULLIF(syncNote.Trim(), string.Empty));
                plugin.webapi_add_sql_param("@nd_username", "in", 100, FormPlugin.NULLIF(FormPlugin.DefaultSettings.nd_username, string.Empty));
                plugin.webapi_add_sql_param("@nd_password", "in", 100, FormPlugin.NULLIF(FormPlugin.DefaultSettings.nd_password, string.Empty));
                plugin.webapi_add_sql_param("@is_enable_VAT", "in", 0, FormPlugin.DefaultSettings.is_enable_VAT);
                plugin.webapi_add_sql_param("@terminal_regno", "in", 50, FormPlugin.NULLIF(FormPlugin.DefaultSettings.posapi_regno, string.Empty));
                plugin.webapi_add_sql_param("@api_version", "in", 50, FormPlugin.DefaultSettings.posapi_Version.ToString());
                plugin.webapi_add_sql_param("@khuulga_dugaar", "in", 50, converValue);
                plugin.webapi_add_sql_param("@suulgaltin_dugaar", "in", 0, suulgaltinDugaar);
                output = plugin.webapi_dbres_fill_full(set, "ads.of_sync_update_sync_details_suulgaltin_detail", true, "@RESULT_TABLE_NAME", "UPDATE_SYNC_DETAILS", "UPDATE_SYNC_DETAILS");
                if (!output.is_succeeded)
                {
                    plugin.Dispose();
                    WriteLog((output.msg != string.Empty) ? output.msg : "UpdateSyncDetail- алдаа гарлаа", FormPlugin.DBRes.conn);
                    return;
                }
                output = null;
            }
            plugin.Dispose();
        }

        private void ConfirmServer_DoWork(object sender, DoWorkEventArgs e)
        {
            // Sync runs when the token is non-empty and posapi_id is either empty or different
            // from the listed id. Contains is checked first, so ToString is never called on a null
            // posapi_id.
            if ((FormPlugin.NULL.Contains(FormPlugin.DefaultSettings.posapi_id) || (FormPlugin.DefaultSettings.posapi_id.ToString() != "POSAPI_ID_PLACEHOLDER")) && !(FormPlugin.orion_token == string.Empty))
            {
                SRLOG("2", "Борлуулалтын систем сервер батлагдсан ");
            }
        }

        private void ConfirmServer_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void CheckPendingReceipts_DoWork(object sender, DoWorkEventArgs e)
        {
            // Same lazy setup of the empty-value list, needed for the Contains check below.
            if (FormPlugin.NULL.Count == 0)
            {
                FormPlugin.NULL.Add(DBNull.Value);
                FormPlugin.NULL.Add(null);
            }
            DataSet set = new DataSet();
            // Counts queued rows of type 11 or 101 that are still being sent and not yet done. The
            // message appears only when the count is above zero.
            if (FillDataSet(set, "SELECT COUNT(*) from sync_total_queue where posid=?pos_sync AND TIME_DONE IS NULL AND sending = 1 AND sync_type IN (11, 101)", "mysale", null, CommandType.Text))
            {
                int num = 0;
                if ((set.Tables["mysale"].Rows.Count > 0) && !FormPlugin.NULL.Contains(set.Tables["mysale"].Rows[0][0]))
                {
                    num = Convert.ToInt32(set.Tables["mysale"].Rows[0][0]);
                }
                if (num > 0)
                {
                    cs("Илгээмжинд <b>" + num.ToString(), FormPlugin.HomeMessageType.message, Color.Red, false, true, false, null, string.Empty, null);
                }
            }
        }

        private void UpdateLastUseDate_DoWork(object sender, DoWorkEventArgs e)
        {
            // ey is set before the connection attempt, so it is true even when the connection
            // fails.
            this.ey = true;
            SqlConnection connection = OpenErpSconn();
            if (connection != null)
            {
                SqlCommand command = new SqlCommand(@"
                    Update dbo.Constraints set last_use_date=GETDATE() where posuid=?posuid
                    ", connection);
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SqlException exception)
                {
                    WriteLog("ERROR!!! NMI заалт шалгуурыг татахад алдаа гарлаа: " + exception.Message, connection);
                }
                command.Dispose();
                try
                {
                    connection.Close();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Runs only once both the active warehouse and the partner id are known.
        /// </summary>
        private void CheckBankStatements_DoWork(object sender, DoWorkEventArgs e)
        {
            if ((FormPlugin.DefaultSettings.active_warehouse_id != -1) && (orion_partner_id != -1))
            {
                DataSet set = new DataSet();
                FormPlugin plugin = new FormPlugin();
                // ez of -1 means the server warehouse has not been fetched yet. Once fetched, it
                // is reused on later runs.
                if (this.ez == -1)
                {
                    FormPlugin.Common_Output output = plugin.webapi_dbres_fill_full(set, "SELECT top 1 active_warehouse_id FROM dbo.toots WHERE merge_id=" + orion_partner_id.ToString(), false, "@RESULT_TABLE_NAME", "tmpReturn", "RECEIVE_NEW_REPORT");
                    if (!output.is_succeeded)
                    {
                        this.fa = false;
                        cs(output.msg, FormPlugin.HomeMessageType.error, Color.Black, false, false, true, null, string.Empty, null);
                        return;
                    }
                    if ((set.Tables["tmpReturn"].Rows.Count > 0) && !FormPlugin.NULL.Contains(set.Tables["tmpReturn"].Rows[0]["active_warehouse_id"]))
                    {
                        this.ez = Convert.ToInt32(set.Tables["tmpReturn"].Rows[0]["active_warehouse_id"]);
                    }
                    // Clears the tables so the next fill into "tmpReturn" starts without the
                    // previous result.
                    set.Tables.Clear();
                }
                // Statements are counted only when the server's warehouse matches the local active
                // warehouse. Otherwise fa is cleared and nothing is shown.
                if ((this.ez == -1) || (this.ez != FormPlugin.DefaultSettings.active_warehouse_id))
                {
                    this.fa = false;
                }
                else
                {
                    int num = 0;
                    plugin.webapi_add_sql_param("@marketingregno", "in", 50).value = FormPlugin.com_regno;
                    plugin.webapi_add_sql_param("@PayType", "in", 50).value = "НӨАТ ирэх тооцоо";
                    FormPlugin.Common_Output output2 = plugin.webapi_dbres_fill_full(set, "Select COUNT(Id) FROM dbo.TulbuurBodolt WHERE  Active=1 and PaymentId is null and Turul=@PayType  and Marketing=@marketingregno ", false, "@RESULT_TABLE_NAME", "tmpReturn", "RECEIVE_NEW_REPORT");
                    if (!output2.is_succeeded)
                    {
                        cs(output2.msg, FormPlugin.HomeMessageType.error, Color.Black, false, false, true, null, string.Empty, null);
                    }
                    else
                    {
                        if ((set.Tables["tmpReturn"].Rows.Count > 0) && !FormPlugin.NULL.Contains(set.Tables["tmpReturn"].Rows[0]["cnt"]))
                        {
                            num = Convert.ToInt32(set.Tables["tmpReturn"].Rows[0]["cnt"]);
                        }
                        set.Tables.Clear();
                        // A positive count gives a green clickable notice. Zero gives a black
                        // notice with a different click handler.
                        if (num > 0)
                        {
                            cs("Дансны хуулга татаарай - " + num.ToString(), FormPlugin.HomeMessageType.notification, Color.Green, true, true, false, new TOnCustomMsgClick(this.OnBankStatementsFound_Click), string.Empty, null);
                        }
                        else
                        {
                            cs("Дансны хуулга илэрсэнгүй - " + num.ToString(), FormPlugin.HomeMessageType.notification, Color.Black, false, true, false, new TOnCustomMsgClick(this.OnNoBankStatements_Click), string.Empty, null);
                        }
                    }
                }
            }
        }
    }
}
