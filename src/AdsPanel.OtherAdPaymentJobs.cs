/*
 * Runs background jobs and helper routines for the ads panel against the local SQL Server database
 * and a web API. SaveAdPaymentLog is a DoWork handler: it checks a local table, fetches one ad row
 * from the web API, checks up to three bank accounts, inserts the row into tb_AdsLog inside a
 * transaction, and reports the new id back through a second API call. InsertPingRow stores the
 * identity of the ping row it creates in the field fs. update_row_id then uses fs to find that
 * row, so InsertPingRow has to succeed first. The remaining static helpers open the local
 * connection, fill DataSets, read and write a one-key set.ini file, and test registration and
 * recent-activity conditions.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Drawing;
using FQPay_staffs;
using System.IO;
using System.Text;
using System.Linq;

namespace AdsPanel
{
    public partial class AdsPanel : UserControl
    {

        /// <summary>
        /// Runs as a BackgroundWorker DoWork handler and reports problems only through cs message
        /// boxes, never by throwing or setting e.Result. Each early return closes the local
        /// connection and disposes form_plugin once it exists.
        /// </summary>
        private void SaveAdPaymentLog(object sender, DoWorkEventArgs e)
        {
            SqlCommand mysqlcmd;
            DataRow dr;
            PluginInterface.FormPlugin form_plugin;
            PluginInterface.FormPlugin.Common_Output web_res;
            SqlConnection conn;
            DataSet ds = new DataSet();
            QPay_BankAccountInfo adddan;
            conn = conn_FromLocalDb();
            if (conn == null)
                return;
            // The job goes ahead only if the local query succeeds and returns an empty tb_fuck_you
            // table; any returned row stops it. On a failed fill, dbres_fill has already closed
            // conn, so the Close here is wrapped in a try.
            if (!AdsPanel.dbres_fill(ds, "create_table_if_not_exist", "tb_fuck_you", conn, CommandType.Text))
            {
                try { conn.Close(); }
                catch { }
                return;
            }
            if (ds.Tables["tb_fuck_you"].Rows.Count > 0)
            {
                try { conn.Close(); }
                catch { }
                return;
            }

            int trn_id = -1;
            int fuckyou_inout_id = -1;
            ds = new DataSet();
            form_plugin = new PluginInterface.FormPlugin();
            // These three parameters tell the API which company, database and server are asking.
            // All three come from static FormPlugin state, which must be set before this worker
            // starts.
            form_plugin.webapi_add_sql_param("@regno", "NVarChar", 50).value = PluginInterface.FormPlugin.com_regno;
            form_plugin.webapi_add_sql_param("@db_name", "NVarChar", 50).value = PluginInterface.FormPlugin.DBRes.conn.Database;
            form_plugin.webapi_add_sql_param("@db_name_server", "NVarChar", 50).value = PluginInterface.FormPlugin.com_server;

            // Fills both tb_ads and tb_fuck_you into the new ds. Only the first tb_ads row is used
            // below, and dr keeps pointing at it through the insert.
            web_res = form_plugin.webapi_dbres_fill_full(ds, "api/fuckyou/get", false, "api/tb_AdsLog", "tb_ads", "tb_fuck_you");
            if (!web_res.is_succeeded)
            {
                form_plugin.Dispose();
                try { conn.Close(); }
                catch { }
                cs(web_res.msg, PluginInterface.FormPlugin.HomeMessageType.MessageBox, Color.Black, false, false, true);
                return;
            }
            web_res = null;
            dr = null;
            if (ds.Tables["tb_ads"].Rows.Count > 0)
            {
                dr = ds.Tables["tb_ads"].Rows[0];
                // An ID that is missing, or that FormPlugin.NULL treats as empty, leaves
                // fuckyou_inout_id at -1, and the method then returns without writing anything.
                if (!PluginInterface.FormPlugin.NULL.Contains(dr["ID"]))
                    fuckyou_inout_id = Convert.ToInt32(dr["ID"]);
            }
            if (fuckyou_inout_id == -1)
            {
                form_plugin.Dispose();
                try { conn.Close(); }
                catch { }
                return;
            }

            string bank1acc = dr["Bank1Acc"].ToString().Trim();
            string bank2acc = dr["Bank2Acc"].ToString().Trim();
            string bank3acc = dr["Bank3Acc"].ToString().Trim();
            string bank1accname = dr["Bank1AccName"].ToString().Trim();
            string bank2accname = dr["Bank2AccName"].ToString().Trim();
            string bank3accname = dr["Bank3AccName"].ToString().Trim();

            string prop_bank1_acc = string.Empty;
            string prop_bank2_acc = string.Empty;
            string prop_bank3_acc = string.Empty;
            string prop_bank1_acc_name = string.Empty;
            string prop_bank2_acc_name = string.Empty;
            string prop_bank3_acc_name = string.Empty;


            // A lookup runs only when both the account number and the name are non-blank. The Org
            // values are filled only when the lookup succeeds and returns a non-blank iban and
            // name. A successful lookup with a blank result leaves them empty without any message.
            // A failed lookup with an empty message is also silent. A failed lookup with a message
            // shows it, and the job still goes on to the insert.
            if (bank1acc != string.Empty && bank1accname != string.Empty)
            {
                adddan = QPayStaffs.GetDansInfoFromOrionWebapi(bank1acc, bank1accname);
                if (adddan.is_succeeded && adddan.iban != null && adddan.iban.Trim() != string.Empty && adddan.name != null && adddan.name.Trim() != string.Empty)
                {
                    prop_bank1_acc = adddan.iban.Trim();
                    prop_bank1_acc_name = adddan.name.Trim();
                }
                else if (!adddan.is_succeeded && adddan.message != string.Empty)
                    cs("Банкны дансны мэдээлэл дуудах үед алдаа гарлаа. " + bank1acc + " / " + bank1accname + " / " + adddan.message, PluginInterface.FormPlugin.HomeMessageType.MessageBox, Color.Black, false, false, true);
            }

            if (bank2acc != string.Empty && bank2accname != string.Empty)
            {
                adddan = QPayStaffs.GetDansInfoFromOrionWebapi(bank2acc, bank2accname);
                if (adddan.is_succeeded && adddan.iban != null && adddan.iban.Trim() != string.Empty && adddan.name != null && adddan.name.Trim() != string.Empty)
                {
                    prop_bank2_acc = adddan.iban.Trim();
                    prop_bank2_acc_name = adddan.name.Trim();
                }
                else if (!adddan.is_succeeded && adddan.message != string.Empty)
                    cs("Банкны дансны мэдээлэл дуудах үед алдаа гарлаа. " + bank2acc + " / " + bank2accname + " / " + adddan.message, PluginInterface.FormPlugin.HomeMessageType.MessageBox, Color.Black, false, false, true);
            }

            if (bank3acc != string.Empty && bank3accname != string.Empty)
            {
                adddan = QPayStaffs.GetDansInfoFromOrionWebapi(bank3acc, bank3accname);
                if (adddan.is_succeeded && adddan.iban != null && adddan.iban.Trim() != string.Empty && adddan.name != null && adddan.name.Trim() != string.Empty)
                {
                    prop_bank3_acc = adddan.iban.Trim();
                    prop_bank3_acc_name = adddan.name.Trim();
                }
                else if (!adddan.is_succeeded && adddan.message != string.Empty)
                    cs("Банкны дансны мэдээлэл дуудах үед алдаа гарлаа. " + bank3acc + " / " + bank3accname + " / " + adddan.message, PluginInterface.FormPlugin.HomeMessageType.MessageBox, Color.Black, false, false, true);
            }

            // The insert and SCOPE_IDENTITY run on one command inside a transaction. ExecuteScalar
            // therefore returns the identity of this new tb_AdsLog row, which becomes trn_id.
            mysqlcmd = new SqlCommand(string.Empty, conn);
            mysqlcmd.Transaction = conn.BeginTransaction();
            mysqlcmd.CommandText = "INSERT INTO tb_AdsLog (PromotionID,PA_TagID,regno,PromotionTypeID,StartDate,EndDate,Days,Cost,CardNumber,Token,TokenValidTo,PAmount,TransactionNum,TotalSeen,Bank1Acc,Bank2Acc,Bank3Acc,Bank1AccOrg,Bank1AccName,Bank1AccNameOrg,Bank2AccOrg,Bank2AccName,Bank2AccNameOrg,Bank3AccOrg,Bank3AccName,Bank3AccNameOrg,user_id,CreatedDate) " +
                "VALUES (@PromotionID,@PA_TagID,@regno,@PromotionTypeID,@StartDate,@EndDate,@Days,@Cost,@CardNumber,@Token,@TokenValidTo,@PAmount,@TransactionNum,@TotalSeen,@Bank1Acc,@Bank2Acc,@Bank3Acc,@Bank1AccOrg,@Bank1AccName,@Bank1AccNameOrg,@Bank2AccOrg,@Bank2AccName,@Bank2AccNameOrg,@Bank3AccOrg,@Bank3AccName,@Bank3AccNameOrg,@user_id,getdate());SELECT SCOPE_IDENTITY();";
            mysqlcmd.Parameters.Add("@PromotionID", SqlDbType.NVarChar, 50).Value = dr["PromotionID"].ToString().Trim();
            mysqlcmd.Parameters.Add("@PA_TagID", SqlDbType.NVarChar, 50).Value = dr["PA_TagID"].ToString().Trim();
            mysqlcmd.Parameters.Add("@regno", SqlDbType.NVarChar, 50).Value = PluginInterface.FormPlugin.com_regno;
            mysqlcmd.Parameters.Add("@PromotionTypeID", SqlDbType.NVarChar, 50).Value = dr["promotion_type_id"].ToString().Trim();
            // The sentinel start-date text is written as NULL rather than as a string. Every other
            // field from dr is passed as trimmed text, including dates and amounts.
            if (dr["startDate"].ToString().Trim() != "1900-01-01 00:00:00")
                mysqlcmd.Parameters.Add("@StartDate", SqlDbType.NVarChar, 50).Value = dr["startDate"].ToString().Trim();
            else
                mysqlcmd.Parameters.Add("@StartDate", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            mysqlcmd.Parameters.Add("@EndDate", SqlDbType.NVarChar, 50).Value = dr["endDate"].ToString().Trim();
            mysqlcmd.Parameters.Add("@Days", SqlDbType.NVarChar, 200).Value = dr["days"].ToString().Trim();
            mysqlcmd.Parameters.Add("@Cost", SqlDbType.NVarChar, 50).Value = dr["cost"].ToString().Trim();
            mysqlcmd.Parameters.Add("@CardNumber", SqlDbType.NVarChar, 50).Value = dr["card_number"].ToString().Trim();
            mysqlcmd.Parameters.Add("@Token", SqlDbType.NVarChar, 500).Value = dr["token"].ToString().Trim();
            mysqlcmd.Parameters.Add("@TokenValidTo", SqlDbType.NVarChar, 50).Value = dr["token_valid_to"].ToString().Trim();
            mysqlcmd.Parameters.Add("@PAmount", SqlDbType.NVarChar, 50).Value = dr["pamount"].ToString().Trim();
            mysqlcmd.Parameters.Add("@TransactionNum", SqlDbType.NVarChar, 50).Value = dr["transaction_num"].ToString().Trim();
            mysqlcmd.Parameters.Add("@TotalSeen", SqlDbType.NVarChar, 50).Value = dr["total_seen"].ToString().Trim();
            // Each bank field becomes DBNull when it is empty. For example, an account of "123"
            // with a blank name stores Bank1Acc "123" and leaves Bank1AccName NULL. Bank1AccOrg
            // and Bank1AccNameOrg are NULL too, because the lookup was skipped.
            if (bank1acc != string.Empty)
                mysqlcmd.Parameters.Add("@Bank1Acc", SqlDbType.NVarChar, 50).Value = bank1acc;
            else
                mysqlcmd.Parameters.Add("@Bank1Acc", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            if (bank2acc != string.Empty)
                mysqlcmd.Parameters.Add("@Bank2Acc", SqlDbType.NVarChar, 50).Value = bank2acc;
            else
                mysqlcmd.Parameters.Add("@Bank2Acc", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            if (bank3acc != string.Empty)
                mysqlcmd.Parameters.Add("@Bank3Acc", SqlDbType.NVarChar, 50).Value = bank3acc;
            else
                mysqlcmd.Parameters.Add("@Bank3Acc", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            if (prop_bank1_acc != string.Empty)
                mysqlcmd.Parameters.Add("@Bank1AccOrg", SqlDbType.NVarChar, 50).Value = prop_bank1_acc;
            else
                mysqlcmd.Parameters.Add("@Bank1AccOrg", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            if (bank1accname != string.Empty)
                mysqlcmd.Parameters.Add("@Bank1AccName", SqlDbType.NVarChar, 50).Value = bank1accname;
            else
                mysqlcmd.Parameters.Add("@Bank1AccName", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            if (prop_bank1_acc_name != string.Empty)
                mysqlcmd.Parameters.Add("@Bank1AccNameOrg", SqlDbType.NVarChar, 50).Value = prop_bank1_acc_name;
            else
                mysqlcmd.Parameters.Add("@Bank1AccNameOrg", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            if (prop_bank2_acc != string.Empty)
                mysqlcmd.Parameters.Add("@Bank2AccOrg", SqlDbType.NVarChar, 50).Value = prop_bank2_acc;
            else
                mysqlcmd.Parameters.Add("@Bank2AccOrg", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            if (bank2accname != string.Empty)
                mysqlcmd.Parameters.Add("@Bank2AccName", SqlDbType.NVarChar, 50).Value = bank2accname;
            else
                mysqlcmd.Parameters.Add("@Bank2AccName", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            if (prop_bank2_acc_name != string.Empty)
                mysqlcmd.Parameters.Add("@Bank2AccNameOrg", SqlDbType.NVarChar, 50).Value = prop_bank2_acc_name;
            else
                mysqlcmd.Parameters.Add("@Bank2AccNameOrg", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            if (prop_bank3_acc != string.Empty)
                mysqlcmd.Parameters.Add("@Bank3AccOrg", SqlDbType.NVarChar, 50).Value = prop_bank3_acc;
            else
                mysqlcmd.Parameters.Add("@Bank3AccOrg", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            if (bank3accname != string.Empty)
                mysqlcmd.Parameters.Add("@Bank3AccName", SqlDbType.NVarChar, 50).Value = bank3accname;
            else
                mysqlcmd.Parameters.Add("@Bank3AccName", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            if (prop_bank3_acc_name != string.Empty)
                mysqlcmd.Parameters.Add("@Bank3AccNameOrg", SqlDbType.NVarChar, 50).Value = prop_bank3_acc_name;
            else
                mysqlcmd.Parameters.Add("@Bank3AccNameOrg", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            mysqlcmd.Parameters.Add("@user_id", SqlDbType.Int).Value = PluginInterface.FormPlugin.UserID;
            try
            {
                // Only SqlException is caught here. A successful call gives the new row id. A
                // failure rolls back, cleans up and returns before the API is told anything.
                trn_id = Convert.ToInt32(mysqlcmd.ExecuteScalar());
            }
            catch (SqlException ex)
            {
                form_plugin.Dispose();
                try { mysqlcmd.Transaction.Rollback(); }
                catch { }
                try { conn.Close(); }
                catch { }
                mysqlcmd.Parameters.Clear();
                mysqlcmd.Dispose();

                cs("Зарлалын төлбөрийг мэдээлэхэд алдаа гарлаа.\r\n\r\n" + ex.Message, PluginInterface.FormPlugin.HomeMessageType.MessageBox, Color.Black, false, false, true);
                return;
            }
            // The commit comes before the "done" call, so the local row exists even if that call
            // then fails.
            mysqlcmd.Transaction.Commit();
            mysqlcmd.Parameters.Clear();
            mysqlcmd.Dispose();

            // Sends the id of the fetched job and the id of the new local log row, linking the two
            // on the API side.
            form_plugin.webapi_add_sql_param("@tb_fuck_you_id", "Int", 0).value = fuckyou_inout_id;
            form_plugin.webapi_add_sql_param("@new_tb_AdsLog_id", "Int", 0).value = trn_id;
            web_res = form_plugin.webapi_dbres_fill_full(ds, "api/fuckyou/done", false, "api/tb_AdsLog", "tb_ads", "tb_fuck_you");
            if (!web_res.is_succeeded)
            {
                form_plugin.Dispose();
                try { conn.Close(); }
                catch { }
                cs(web_res.msg, PluginInterface.FormPlugin.HomeMessageType.MessageBox, Color.Black, false, false, true);
                return;
            }

            form_plugin.Dispose();
            try { conn.Close(); }
            catch { }
        }

        /// <summary>
        /// Missing set.ini counts as success and leaves last_startup_announcement_num unchanged.
        /// The method returns false only when an existing file cannot be read.
        /// </summary>
        public static bool ReadParamsStartupFile()
        {
            string prop_path = Application.StartupPath + "\\set.ini";
            if (File.Exists(prop_path))
            {
                string filetext = string.Empty;
                try
                {
                    filetext = File.ReadAllText(prop_path).Trim();
                }
                catch { return false; }
                string[] lines, items;
                // Entries are separated by ';' and each key and value by '|'. For example,
                // "last_startup_announcement_num|7;" sets the field to 7. The empty piece after
                // the final ';' gives items[0] == "" and is skipped, and unknown keys are ignored.
                lines = filetext.Split(';');
                foreach (string line in lines)
                {
                    items = line.Trim().Split('|');
                    if (items[0] == "last_startup_announcement_num")
                        last_startup_announcement_num = Convert.ToInt32(items[1]);
                }
            }
            return true;
        }


        /// <summary>
        /// Writes the field in the same key|value; format that ReadParamsStartupFile parses.
        /// </summary>
        public static bool SaveParamsStartupFile()
        {
            string prop_path = Application.StartupPath + "\\set.ini";
            string[] vals = new string[] { "last_startup_announcement_num|" + last_startup_announcement_num.ToString() + ";" };
            try
            {
                // WriteAllLines replaces the whole file, so set.ini afterwards holds only this one
                // key. Exceptions other than IO and access errors are not caught and reach the
                // caller.
                File.WriteAllLines(prop_path, vals, Encoding.UTF8);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                cs("Параметрыг файлд хадгалахад алдаа гарлаа. " + ex.Message, PluginInterface.FormPlugin.HomeMessageType.MessageBox, Color.Black, false, true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Дотоод баазад холбогдоно. Амжилтгүй болвол алдааг бичээд null буцаана.
        /// </summary>
        private static SqlConnection conn_FromLocalDb()
        {
            PluginInterface.FormPlugin.Common_Output form_rslt = PluginInterface.FormPlugin.ConnectToInnerDB("AdsPanel.AdsPanel");
            if (!form_rslt.is_succeeded)
            {
                cs(form_rslt.msg, PluginInterface.FormPlugin.HomeMessageType.MessageBox, Color.Red);
                return null;
            }
            // On success the connection arrives untyped in object_result and is cast here. Callers
            // own it and must close it.
            return (SqlConnection)form_rslt.object_result;
        }


        /// <summary>
        /// DataSet-д мэдээлэл цэнэглэх функц. SELECT хийхэд хэрэглэнэ.
        /// conn өгвөл холболтыг нээлттэй үлдээнэ, null бол шинээр холбогдож дуусахад нь conn.Close() хийнэ.
        /// Амжилтгүй болвол холболтыг хаагаад false буцаана, амжилттай болвол true.
        /// </summary>
        private static bool dbres_fill(DataSet param_ds, string param_command, string param_table, SqlConnection conn, CommandType param_comm_type)
        {
            // Records whether the caller supplied the connection. Only a connection opened inside
            // this method is closed after a successful fill.
            bool leave_my_conn_connection_opened_after_use = true;
            if (conn == null)
            {
                leave_my_conn_connection_opened_after_use = false;
                conn = conn_FromLocalDb();
                if (conn == null)
                    return false;
            }

            // The table named param_table is filled in param_ds from param_command, using the
            // chosen connection.
            bool flag = PluginInterface.FormPlugin.DBRes.Fill(param_ds, param_command, param_table, param_comm_type, false, conn, null);
            
            if (!flag)
            {
                try
                {
                    conn.Close();
                }
                catch { }
            }
            else
            {
                if (!leave_my_conn_connection_opened_after_use)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
            return flag;
        }



        private static bool is_pos_and_vat_registered()
        {
            bool retval = false;

            // True only when VAT is enabled and posapi_regno is set, is not "-1", and is not one
            // of the fixed excluded registration values. The (object) casts let the null and
            // DBNull checks run before ToString is called.
            if (PluginInterface.FormPlugin.DefaultSettings.is_enable_VAT
                && (object)PluginInterface.FormPlugin.DefaultSettings.posapi_regno != null
                && (object)PluginInterface.FormPlugin.DefaultSettings.posapi_regno != DBNull.Value
                && PluginInterface.FormPlugin.DefaultSettings.posapi_regno.ToString() != "-1"
                && PluginInterface.FormPlugin.DefaultSettings.posapi_regno.ToString() != "ВД0000317"
                && PluginInterface.FormPlugin.DefaultSettings.posapi_regno.ToString() != "ВД0000330"
                && PluginInterface.FormPlugin.DefaultSettings.posapi_regno.ToString() != "ВД0000034"
                && PluginInterface.FormPlugin.DefaultSettings.posapi_regno.ToString() != "ВД0000048"
                )
                retval = true;
            return retval;
        }


        private static bool is_pos_registered()
        {
            bool retval = false;
            // Applies the same exclusion list as is_pos_and_vat_registered to com_regno, without
            // the VAT setting check.
            if ((object)PluginInterface.FormPlugin.com_regno != null
                && (object)PluginInterface.FormPlugin.com_regno != DBNull.Value
                && PluginInterface.FormPlugin.com_regno.ToString() != "-1"
                && PluginInterface.FormPlugin.com_regno.ToString() != "ВД0000317"
                && PluginInterface.FormPlugin.com_regno.ToString() != "ВД0000330"
                && PluginInterface.FormPlugin.com_regno.ToString() != "ВД0000034"
                && PluginInterface.FormPlugin.com_regno.ToString() != "ВД0000048"
                )
                retval = true;
            return retval;
        }


        /// <summary>
        /// DoWork handler that creates this session's ping row with RecordCount 0. It keeps the new
        /// identity in fs so update_row_id can target the same row.
        /// </summary>
        private void InsertPingRow(object sender, DoWorkEventArgs e)
        {
            SqlConnection conn = conn_FromLocalDb();
            if (conn == null)
                return;

            SqlCommand mysqlcmd = new SqlCommand("INSERT INTO tb_db_write_ping (user_id, user_login_name, active_warehouse_id, RecordCount) " +
                "VALUES (@user_id, @user_login_name, @active_warehouse_id, 0);SELECT SCOPE_IDENTITY();", conn);

            mysqlcmd.Parameters.Add("@user_id", SqlDbType.Int).Value = PluginInterface.FormPlugin.UserID;
            mysqlcmd.Parameters.Add("@user_login_name", SqlDbType.NVarChar, 50).Value = PluginInterface.FormPlugin.UserLoginName;
            mysqlcmd.Parameters.Add("@active_warehouse_id", SqlDbType.Int).Value = PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id;
            try
            {
                // If the insert fails, fs keeps its previous value and the error is only shown.
                // Later update_row_id calls then use that old id.
                fs = Convert.ToInt32(mysqlcmd.ExecuteScalar());
            }
            catch (SqlException ex)
            {
                PluginInterface.FormPlugin.SetOrShowErrMsg("Баазад хандах үед алдаа гарлаа.\r\n\r\n" + ex.Message);
            }
            finally
            {
                mysqlcmd.Dispose();
            }
            try { conn.Close(); }
            catch { }
        }

        /// <summary>
        /// Increments RecordCount on the ping row created by InsertPingRow. The caller owns conn, and
        /// it is not closed here.
        /// </summary>
        private static void update_row_id(SqlConnection conn)
        {
            // The row must match the user, login name, warehouse and id. If any of these settings
            // changed after InsertPingRow, the UPDATE affects zero rows and reports no error.
            SqlCommand sqlcmd = new SqlCommand("UPDATE tb_db_write_ping SET RecordCount = RecordCount + 1 WHERE (user_id=@user_id) " +
                "AND (user_login_name=@user_login_name) AND (active_warehouse_id=@active_warehouse_id) AND (id=@ping_id);", conn);
            sqlcmd.Parameters.Add("@user_id", SqlDbType.Int).Value = PluginInterface.FormPlugin.UserID;
            sqlcmd.Parameters.Add("@user_login_name", SqlDbType.NVarChar, 50).Value = PluginInterface.FormPlugin.UserLoginName;
            sqlcmd.Parameters.Add("@active_warehouse_id", SqlDbType.Int).Value = PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id;
            sqlcmd.Parameters.Add("@ping_id", SqlDbType.Int).Value = fs;
            try
            {
                // Errors are shown rather than thrown, so callers continue whether or not the
                // count was incremented.
                sqlcmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                PluginInterface.FormPlugin.SetOrShowErrMsg("Баазад хандах үед алдаа гарлаа.\r\n\r\n" + ex.Message);
            }
            finally
            {
                sqlcmd.Dispose();
            }
        }

        /// <summary>
        /// Returns true only when nd_username is set and the stored date_time for the active
        /// warehouse is no more than 30 days old.
        /// </summary>
        private bool is_user_online()
        {
            if (PluginInterface.FormPlugin.DefaultSettings.nd_username == string.Empty || PluginInterface.FormPlugin.DefaultSettings.nd_username == "-1")
                return false;

            SqlConnection conn = conn_FromLocalDb();
            if (conn == null)
                return false;

            SqlCommand mysqlcmd = new SqlCommand("SELECT date_time FROM tb_db_write_ping_bills WHERE active_warehouse_id=@active_warehouse_id"
                , conn);
            mysqlcmd.Parameters.Add("@active_warehouse_id", SqlDbType.Int).Value = PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id;

            object scalr_result = DBNull.Value;
            try
            {
                // ExecuteScalar returns the first column of the first matching row. It returns
                // null when no row matches, and the check below then gives false.
                scalr_result = mysqlcmd.ExecuteScalar();
            }
            catch (SqlException ex)
            {
                try { conn.Close(); }
                catch { }
                cs("Сүүлд харилцсан огноог баазаас дуудаж чадсангүй. " + ex.Message, PluginInterface.FormPlugin.HomeMessageType.MessageBox, Color.Red);
                mysqlcmd.Dispose();
                return false;
            }

            try { conn.Close(); }
            catch { }
            mysqlcmd.Dispose();

            if (PluginInterface.FormPlugin.NULL.Contains(scalr_result)) return false;

            // Uses a strict greater-than on whole and fractional days. For example, a date exactly
            // 30.0 days old still returns true, while one 30.5 days old returns false.
            if ((System.DateTime.Now - Convert.ToDateTime(scalr_result)).TotalDays > 30)
                return false;

            return true;
        }
    }
}
