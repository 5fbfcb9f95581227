/*
 * Background-worker handlers and static helpers for the ads panel. They copy one employee
 * bank-account record from a central database, reached through the plugin's web API, into the
 * local database. They also record user sessions and keep the warehouse merchant TIN and receipt
 * JSON in step with a central lookup. Other handlers keep the POS API exchange URL and the
 * emiinsan box flag matching local state, and turn server messages into clickable home-panel
 * entries. Handlers with DoWorkEventArgs signatures run as BackgroundWorker work and share state
 * through the class's fields (sessionId, buildingCode, lastMerchantTin, emiinsanBoxState,
 * last_startup_announcement_num). Database work goes through OpenInnerDbConnection, which gives
 * null on failure, and LoadSessionId must run before SaveSessionRecord because the update matches
 * on the sessionId the insert stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using PluginInterface;
using System.Net.NetworkInformation;
using System.Data.SqlClient;
using EBarimt_Staffs;
using EMD_Staffs;
using FQPay_staffs;

namespace AdsPanel
{
    public partial class AdsPanel : UserControl
    {
        /// <summary>
        /// Runs only while no local employee_atbank row is flagged is_registered_in_emd = 1. It
        /// fetches the single active central row for this company, database and server, then looks
        /// up holder name and IBAN for each of its three account pairs. It inserts one local row
        /// inside a transaction and finally asks the central side to deactivate the employee's
        /// other rows. Each early exit closes the local connection.
        /// </summary>
        private void ImportStaffBankAccounts(object sender, DoWorkEventArgs e)
        {
            //company-ийн employee_atbank-ыг serverээс авч байна.

            DataSet ds = new DataSet();
            // A null connection means OpenInnerDbConnection has already logged the failure in red,
            // so the import just stops.
            SqlConnection conn = OpenInnerDbConnection();
            if (conn == null) return;

            // The connection is passed in, so FillDataSet leaves it open on success and it is
            // reused for the insert below. On failure FillDataSet has already closed it, and
            // closing a closed SqlConnection again here is harmless.
            bool isfilled = FillDataSet(ds, "SELECT a.employee_id FROM harvalt.employee_atbank AS a WHERE a.is_registered_in_emd = 1 GROUP BY a.employee_id", "employee_atbank", conn, CommandType.Text);
            if (!isfilled)
            {
                //connection close
                try { conn.Close(); }
                catch { }

                return;
            }

            // Any local row already flagged means the copy was made earlier, so nothing is
            // fetched; only an empty result lets the import continue.
            if (ds.Tables["employee_atbank"].Rows.Count > 0)
            {
                //connection close
                try { conn.Close(); }
                catch { }

                return; // эд аль хэдийн ялгаж авсан тухайн ажилтны дансыг дахин ялгаж авах шаардлага байхгүй.
            }
            
            int _employee_atbank_id = -1;
            // employee_id keeps -1 only on paths that return before the insert; every path
            // reaching the insert has read it from column 23.
            int employee_id = -1;

            List<object> _employee_atbank = null;

            PluginInterface.FormPlugin.exec_sql_input inp = null;

            //employee_atbank-д is_active = 1 байгаа мөр 1l байх шаардлагатай.
            inp = new PluginInterface.FormPlugin.exec_sql_input();
            inp.db_name = "harvalt";
            // This query runs on the central database through the web API, not over the local
            // connection. TOP (1) keeps one active row even if several match the company regno,
            // local database name and server name.
            inp.query = "SELECT TOP (1) * FROM harvalt.employee_atbank WHERE is_active = 1 AND company_regno = @company_regno AND company_server_db = @company_server_db AND company_server_name = @company_server_name";
            inp.add_param("@company_regno", SqlDbType.NVarChar.ToString(), 50, PluginInterface.FormPlugin.com_regno);
            inp.add_param("@company_server_db", SqlDbType.NVarChar.ToString(), 50, PluginInterface.FormPlugin.DBRes.conn.Database);
            inp.add_param("@company_server_name", SqlDbType.NVarChar.ToString(), 50, PluginInterface.FormPlugin.com_server);
            
            // The reply is JSON for a list of rows, each row a list of column values by position.
            // The column indexes used below therefore follow the column order of SELECT * on the
            // central table.
            string result = FormPlugin.GetResultFromWebapi("exec_sql_webtoken", JsonConvert.SerializeObject(inp), "гүйлгээний дэлгэрэнгүй мэдээллийг webapi-аас татаж авч байна", true);
            
            // The request object is emptied once sent; a fresh one is built later for the
            // deactivating UPDATE.
            if(inp.sql_params != null)
                inp.sql_params.Clear();
            inp.query = string.Empty;
            inp = null;

            // A reply equal to empty_webtoken_value or an empty string counts as failure and ends
            // the import; a valid reply with zero rows ends it too.
            if (result != PluginInterface.FormPlugin.empty_webtoken_value && result != string.Empty)
            {
                List<List<object>> rows = JsonConvert.DeserializeObject<List<List<object>>>(result);
                if (rows.Count == 0)
                {
                    //connection close
                    try { conn.Close(); }
                    catch { }

                    return;
                }

                _employee_atbank = rows[0];

                // Column 23 holds the employee_id and must be an integer string, or
                // Convert.ToInt32 throws and the worker ends there.
                employee_id = Convert.ToInt32(_employee_atbank[23].ToString().Trim());
            }
            else
            {
                //connection close
                try { conn.Close(); }
                catch { }

                return;
            }

            result = string.Empty;

            // Columns 14, 17 and 20 hold the registration numbers of the three accounts, and 15,
            // 18 and 21 hold their account numbers. A value equal to the null_greed1 placeholder
            // becomes empty, so that account counts as absent and is stored as NULL.
            string regno_swift553acc = _employee_atbank[14].ToString().Trim() != EMD_Staffs_word.null_greed1 ? _employee_atbank[14].ToString().Trim() : string.Empty;
            string regno_swift910acc = _employee_atbank[17].ToString().Trim() != EMD_Staffs_word.null_greed1 ? _employee_atbank[17].ToString().Trim() : string.Empty;
            string regno_emd_dan = _employee_atbank[20].ToString().Trim() != EMD_Staffs_word.null_greed1 ? _employee_atbank[20].ToString().Trim() : string.Empty;

            string account_number_swift553acc = _employee_atbank[15].ToString().Trim() != EMD_Staffs_word.null_greed1 ? _employee_atbank[15].ToString().Trim() : string.Empty;
            string account_number_swift910acc = _employee_atbank[18].ToString().Trim() != EMD_Staffs_word.null_greed1 ? _employee_atbank[18].ToString().Trim() : string.Empty;
            string account_number_emd_dan = _employee_atbank[21].ToString().Trim() != EMD_Staffs_word.null_greed1 ? _employee_atbank[21].ToString().Trim() : string.Empty;

            // Holder names and IBANs start empty and are filled only by a successful lookup below;
            // any that stay empty are written as NULL.
            string name_swift553acc = string.Empty;
            string name_swift910acc = string.Empty;
            string name_emd_dan = string.Empty;

            string _iban_swift553acc = string.Empty;
            string _iban_swift910acc = string.Empty;
            string _iban_emd_dan = string.Empty;

            // A lookup is made only when both the regno and the account number are present. The
            // answer is kept only if the call succeeded and both iban and name are non-blank after
            // trimming. A failure with a message is logged, while a success with blank fields
            // leaves both values empty without a log entry.
            if (regno_swift553acc != string.Empty && account_number_swift553acc != string.Empty)
            {
                QPay_BankAccountInfo result_bankinfo = QPayStaffs.GetDansInfoFromOrionWebapi(regno_swift553acc, account_number_swift553acc);
                if (result_bankinfo.is_succeeded && result_bankinfo.iban != null && result_bankinfo.iban.Trim() != string.Empty && result_bankinfo.name != null && result_bankinfo.name.Trim() != string.Empty)
                {
                    _iban_swift553acc = result_bankinfo.iban.Trim();
                    name_swift553acc = result_bankinfo.name.Trim();
                }
                else if (!result_bankinfo.is_succeeded && result_bankinfo.message != string.Empty)
                {
                    writeLog("ДТД: " + regno_swift553acc + ", дансны #: " + account_number_swift553acc + " - " + result_bankinfo.message, FormPlugin.HomeMessageType.Info, Color.Black, false, false, true, null, string.Empty, null);
                }
            }
            
            // Same lookup and acceptance rule, applied to the swift910acc pair.
            if (regno_swift910acc != string.Empty && account_number_swift910acc != string.Empty)
            {
                QPay_BankAccountInfo result_bankinfo = QPayStaffs.GetDansInfoFromOrionWebapi(regno_swift910acc, account_number_swift910acc);
                if (result_bankinfo.is_succeeded && result_bankinfo.iban != null && result_bankinfo.iban.Trim() != string.Empty && result_bankinfo.name != null && result_bankinfo.name.Trim() != string.Empty)
                {
                    _iban_swift910acc = result_bankinfo.iban.Trim();
                    name_swift910acc = result_bankinfo.name.Trim();
                }
                else if (!result_bankinfo.is_succeeded && result_bankinfo.message != string.Empty)
                {
                    writeLog("ДТД: " + regno_swift910acc + ", дансны #: " + account_number_swift910acc + " - " + result_bankinfo.message, FormPlugin.HomeMessageType.Info, Color.Black, false, false, true, null, string.Empty, null);
                }
            }

            // Same lookup and acceptance rule, applied to the emd_dan pair.
            if (regno_emd_dan != string.Empty && account_number_emd_dan != string.Empty)
            {
                QPay_BankAccountInfo result_bankinfo = QPayStaffs.GetDansInfoFromOrionWebapi(regno_emd_dan, account_number_emd_dan);
                if (result_bankinfo.is_succeeded && result_bankinfo.iban != null && result_bankinfo.iban.Trim() != string.Empty && result_bankinfo.name != null && result_bankinfo.name.Trim() != string.Empty)
                {
                    _iban_emd_dan = result_bankinfo.iban.Trim();
                    name_emd_dan = result_bankinfo.name.Trim();
                }
                else if (!result_bankinfo.is_succeeded && result_bankinfo.message != string.Empty)
                {
                    writeLog("ДТД: " + regno_emd_dan + ", дансны #: " + account_number_emd_dan + " - " + result_bankinfo.message, FormPlugin.HomeMessageType.Info, Color.Black, false, false, true, null, string.Empty, null);
                }
            }
            
            // The local insert runs in a transaction on the connection kept open by FillDataSet.
            // It is committed only after ExecuteScalar succeeds and rolled back on SqlException.
            SqlCommand cmd = new SqlCommand(string.Empty, conn);
            cmd.Transaction = conn.BeginTransaction();
            // SCOPE_IDENTITY returns the _id of the row inserted by this statement.
            cmd.CommandText = @"
INSERT INTO harvalt.employee_atbank(created_date
, created_by
, company_regno
, company_name 
, company_taxpayer_code 
, company_address
, company_bank_name 
, company_bank_account_number
, company_license_number
, company_register
, last_name
, first_name
, employee_regno
, employee_role_id
, employee_role_name
, employee_company_work_title
, employee_external_phone_number
, employee_mac_address
, employee_email_address
, employee_id
, employee_warehouse_id 
, alter_work_title
, internal_phone_number
, company_bank_bank_register
, company_server_db
, company_server_name 
, used_swift553acc_id 
, used_swift910acc_id 
, used_emd_dan_id 
, used_emd_ebarimt_dan_id 
, used_swift553acc_name
, used_swift910acc_name
, used_emd_dan_name
, used_emd_ebarimt_dan_name
, iban_swift553acc 
, iban_swift910acc 
, iban_emd_dan 
, iban_emd_ebarimt_dan 
) 
VALUES(getdate() 
, @initiator_user_id
, @company_regno
, @company_name 
, @company_taxpayer_code 
, @company_address
, @company_bank_name 
, @company_bank_account_number
, @company_license_number
, @company_register
, @last_name
, @first_name
, @employee_regno
, @employee_role_id
, @employee_role_name 
, @employee_company_work_title
, @employee_external_phone_number
, @employee_mac_address
, @employee_email_address
, @employee_id
, @employee_warehouse_id 
, @alter_work_title
, @internal_phone_number
, @company_bank_bank_register
, @company_server_db
, @company_server_name 
, @used_swift553acc_id 
, @used_swift910acc_id 
, @used_emd_dan_id 
, @used_emd_ebarimt_dan_id 
, @used_swift553acc_name
, @used_swift910acc_name
, @used_emd_dan_name
, @used_emd_ebarimt_dan_name
, @iban_swift553acc
, @iban_swift910acc
, @iban_emd_dan
, @iban_emd_ebarimt_dan 
);SELECT SCOPE_IDENTITY()";

            // Central column positions used here: 0 role name, 1 last name, 2 first name, 3
            // company name, 4 taxpayer code, 5 address, 6 bank name, 7 bank account number, 8
            // license number, 9 company register, 10 work title, 11 employee regno, 12 role id.
            cmd.Parameters.Add("@last_name", SqlDbType.NVarChar, 50).Value = _employee_atbank[1].ToString().Trim();
            cmd.Parameters.Add("@first_name", SqlDbType.NVarChar, 50).Value = _employee_atbank[2].ToString().Trim();
            cmd.Parameters.Add("@company_regno", SqlDbType.NVarChar, 50).Value = FormPlugin.com_regno;
            cmd.Parameters.Add("@company_name", SqlDbType.NVarChar, 50).Value = _employee_atbank[3].ToString().Trim();
            // A taxpayer code equal to the null_greed1 placeholder is stored as NULL instead of
            // the placeholder text.
            if (_employee_atbank[4].ToString().Trim() != EMD_Staffs_word.null_greed1)
            {
                cmd.Parameters.Add("@company_taxpayer_code", SqlDbType.NVarChar, 50).Value = _employee_atbank[4].ToString().Trim();
            }
            else
            {
                cmd.Parameters.Add("@company_taxpayer_code", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            }
            cmd.Parameters.Add("@company_address", SqlDbType.NVarChar, 50).Value = _employee_atbank[5].ToString().Trim();
            cmd.Parameters.Add("@company_bank_name", SqlDbType.NVarChar, 200).Value = _employee_atbank[6].ToString().Trim();
            cmd.Parameters.Add("@company_bank_account_number", SqlDbType.NVarChar, 50).Value = _employee_atbank[7].ToString().Trim();
            cmd.Parameters.Add("@company_license_number", SqlDbType.NVarChar, 50).Value = _employee_atbank[8].ToString().Trim();
            cmd.Parameters.Add("@company_register", SqlDbType.NVarChar, 500).Value = _employee_atbank[9].ToString().Trim();
            cmd.Parameters.Add("@employee_regno", SqlDbType.NVarChar, 50).Value = _employee_atbank[11].ToString().Trim();
            cmd.Parameters.Add("@employee_role_id", SqlDbType.NVarChar, 50).Value = _employee_atbank[12].ToString().Trim();
            cmd.Parameters.Add("@employee_role_name", SqlDbType.NVarChar, 50).Value = _employee_atbank[0].ToString().Trim();
            cmd.Parameters.Add("@employee_company_work_title", SqlDbType.NVarChar, 50).Value = _employee_atbank[10].ToString().Trim();
            // Every account field below follows one rule: an empty string is written as
            // DBNull.Value. Absent accounts and failed lookups therefore leave NULL columns rather
            // than empty strings.
            if (regno_swift553acc != string.Empty)
            {
                cmd.Parameters.Add("@used_swift553acc_id", SqlDbType.NVarChar, 50).Value = regno_swift553acc;
            }
            else
            {
                cmd.Parameters.Add("@used_swift553acc_id", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            }
            if (account_number_swift553acc != string.Empty)
            {
                cmd.Parameters.Add("@account_number_swift553acc", SqlDbType.NVarChar, 50).Value = account_number_swift553acc;
            }
            else
            {
                cmd.Parameters.Add("@account_number_swift553acc", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            }
            if (name_swift553acc != string.Empty)
            {
                cmd.Parameters.Add("@used_swift553acc_name", SqlDbType.NVarChar, 50).Value = name_swift553acc;
            }
            else
            {
                cmd.Parameters.Add("@used_swift553acc_name", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            }
            if (_iban_swift553acc != string.Empty)
            {
                cmd.Parameters.Add("@iban_swift553acc", SqlDbType.NVarChar, 50).Value = _iban_swift553acc;
            }
            else
            {
                cmd.Parameters.Add("@iban_swift553acc", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            }
            if (regno_swift910acc != string.Empty)
            {
                cmd.Parameters.Add("@used_swift910acc_id", SqlDbType.NVarChar, 50).Value = regno_swift910acc;
            }
            else
            {
                cmd.Parameters.Add("@used_swift910acc_id", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            }
            if (account_number_swift910acc != string.Empty)
            {
                cmd.Parameters.Add("@account_number_swift910acc", SqlDbType.NVarChar, 50).Value = account_number_swift910acc;
            }
            else
            {
                cmd.Parameters.Add("@account_number_swift910acc", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            }
            if (name_swift910acc != string.Empty)
            {
                cmd.Parameters.Add("@used_swift910acc_name", SqlDbType.NVarChar, 50).Value = name_swift910acc;
            }
            else
            {
                cmd.Parameters.Add("@used_swift910acc_name", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            }
            if (_iban_swift910acc != string.Empty)
            {
                cmd.Parameters.Add("@iban_swift910acc", SqlDbType.NVarChar, 50).Value = _iban_swift910acc;
            }
            else
            {
                cmd.Parameters.Add("@iban_swift910acc", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            }
            if (regno_emd_dan != string.Empty)
            {
                cmd.Parameters.Add("@used_emd_dan_id", SqlDbType.NVarChar, 50).Value = regno_emd_dan;
            }
            else
            {
                cmd.Parameters.Add("@used_emd_dan_id", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            }
            if (account_number_emd_dan != string.Empty)
            {
                cmd.Parameters.Add("@account_number_emd_dan", SqlDbType.NVarChar, 50).Value = account_number_emd_dan;
            }
            else
            {
                cmd.Parameters.Add("@account_number_emd_dan", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            }
            if (name_emd_dan != string.Empty)
            {
                cmd.Parameters.Add("@used_emd_dan_name", SqlDbType.NVarChar, 50).Value = name_emd_dan;
            }
            else
            {
                cmd.Parameters.Add("@used_emd_dan_name", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            }
            if (_iban_emd_dan != string.Empty)
            {
                cmd.Parameters.Add("@iban_emd_dan", SqlDbType.NVarChar, 50).Value = _iban_emd_dan;
            }
            else
            {
                cmd.Parameters.Add("@iban_emd_dan", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            }

            // Creator, warehouse, local database name and server come from the running plugin's
            // session rather than from the central row; employee_id is the value read from column
            // 23.
            cmd.Parameters.Add("@initiator_user_id", SqlDbType.Int).Value = FormPlugin.UserID;
            cmd.Parameters.Add("@employee_id", SqlDbType.Int).Value = employee_id;
            cmd.Parameters.Add("@employee_warehouse_id", SqlDbType.Int).Value = FormPlugin.DefaultSettings.active_warehouse_id;
            cmd.Parameters.Add("@company_server_db", SqlDbType.NVarChar, 50).Value = FormPlugin.DBRes.conn.Database;
            cmd.Parameters.Add("@company_server_name", SqlDbType.NVarChar, 50).Value = FormPlugin.com_server;
            // The central row holds none of these, so they are stored as NULL.
            cmd.Parameters.Add("@employee_external_phone_number", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            cmd.Parameters.Add("@employee_mac_address", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            cmd.Parameters.Add("@employee_email_address", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            cmd.Parameters.Add("@alter_work_title", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            cmd.Parameters.Add("@internal_phone_number", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            cmd.Parameters.Add("@company_bank_bank_register", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            cmd.Parameters.Add("@used_emd_ebarimt_dan_id", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            cmd.Parameters.Add("@used_emd_ebarimt_dan_name", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            cmd.Parameters.Add("@iban_emd_ebarimt_dan", SqlDbType.NVarChar, 50).Value = DBNull.Value;
            
            try
            {
                // SCOPE_IDENTITY comes back as a decimal, and Convert.ToInt32 turns it into the
                // new local _id.
                _employee_atbank_id = Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (SqlException ex)
            {
                // On SqlException the transaction is rolled back and the connection closed before
                // logging, so no partial local row stays. The central deactivation below is never
                // reached, so the central rows keep their flags.
                try { cmd.Transaction.Rollback(); } catch { }
                //connection close
                try { conn.Close(); }
                catch { }

                cmd.Parameters.Clear();
                cmd.Dispose();
                writeLog(FormPlugin.empty_error_message + ex.Message, FormPlugin.HomeMessageType.Info, Color.Black, false, false, true, null, string.Empty, null);
                return;
            }

            // The local commit happens before the central call, so a failed central update still
            // leaves the new local row in place.
            cmd.Transaction.Commit();

            cmd.Parameters.Clear();
            cmd.Dispose();

            inp = new PluginInterface.FormPlugin.exec_sql_input();
            inp.db_name = "harvalt";
            // Every other central row of this employee is set inactive, which leaves the copied
            // row (column 24, its central _id) as the only active one.
            inp.query = @"UPDATE harvalt.employee_atbank SET is_active = 0 WHERE employee_id = @employee_id AND _id != @employee_atbank_id";
            inp.add_param("@employee_id", SqlDbType.Int.ToString(), 0, employee_id);
            // Column 24 is the central row's own _id; it is excluded from the deactivation.
            inp.add_param("@employee_atbank_id", SqlDbType.Int.ToString(), 0, Convert.ToInt32(_employee_atbank[24].ToString().Trim()));

            result = FormPlugin.GetResultFromWebapi("exec_sql_webtoken", JsonConvert.SerializeObject(inp), "гүйлгээний дэлгэрэнгүй мэдээллийг webapi-аас татаж авч байна", true);

            if (inp.sql_params != null)
                inp.sql_params.Clear();
            inp.query = string.Empty;
            inp = null;

            // Only empty_webtoken_value counts as a failed update here, and both outcomes just
            // close the connection and end.
            if (result == PluginInterface.FormPlugin.empty_webtoken_value)
            {
                //connection close
                try { conn.Close(); }
                catch { }

                return;
            }

            result = string.Empty;

            //connection close
            try { conn.Close(); }
            catch { }
        }

        /// <summary>
        /// Reads co.startup.cfg from the application's startup folder and sets
        /// last_startup_announcement_num from it. Entries are separated by ';' and each splits into
        /// key and value at '|'. A missing file returns true with the field unchanged; only a read
        /// failure returns false.
        /// </summary>
        public static bool ReadParamsStartupFile()
        {
            string startupfile = Application.StartupPath + @"\" + "co.startup.cfg";
            if (File.Exists(startupfile))
            {
                string startup_params = string.Empty;
                try
                {
                    startup_params = File.ReadAllText(startupfile).Trim();
                }
                catch
                {
                    return false;
                }

                // Example: the text "last_startup_announcement_num|7;" splits into
                // "last_startup_announcement_num|7" and a trailing empty entry. The first sets the
                // field to 7, and the empty entry splits into a single empty key that matches
                // nothing.
                string[] each_param = startup_params.Split(new char[] { ';' });

                string[] each_param_key_value;

                foreach (string s in each_param)
                {
                    each_param_key_value = s.Trim().Split(new char[] { '|' });

                    // Unknown keys are skipped. The matching key needs a value after '|', since
                    // index 1 is read and parsed as an integer.
                    if (each_param_key_value[0] == "last_startup_announcement_num")
                    {
                        last_startup_announcement_num = Convert.ToInt32(each_param_key_value[1]);
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Writes the one key that ReadParamsStartupFile reads, in the same key|value; form,
        /// overwriting the whole file as UTF-8. Example: a value of 7 writes the line
        /// "last_startup_announcement_num|7;".
        /// </summary>
        public static bool SaveParamsStartupFile()
        {
            string startupfile = Application.StartupPath + @"\" + "co.startup.cfg";

            string[] startup_params = new string[] { "last_startup_announcement_num" + "|" + last_startup_announcement_num.ToString() + ";" };
            // An IOException or a denied access (a write-protected folder) is reported and gives false.
            try { System.IO.File.WriteAllLines(startupfile, startup_params, Encoding.UTF8); }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
            {
                writeLog("Параметрийг startup файлд хадгалж чадсангүй. Алдаа:" + ex.Message, FormPlugin.HomeMessageType.Info, Color.Black, false, true, false, null, string.Empty, null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Wraps FormPlugin.ConnectToInnerDB. On failure it logs the returned message in red and
        /// gives null, so callers need only a null check. Otherwise it returns the connection held
        /// in object_result, which callers use for commands without opening it themselves.
        /// </summary>
        private static SqlConnection OpenInnerDbConnection()
        {
            FormPlugin.Common_Output result = FormPlugin.ConnectToInnerDB("");
            if (!result.is_succeeded)
            {
                writeLog(result.msg, FormPlugin.HomeMessageType.Info, Color.Red, false, true, false, null, string.Empty, null);
                return null;
            }

            return (SqlConnection)result.object_result;
        }

        /// <summary>
        /// Fills table tb_name of ds from cmd, and connection ownership decides the closing. A
        /// caller's connection is closed only when the fill fails and stays open on success for
        /// further use. A connection opened here because conn was null is closed in both cases.
        /// Returns false when no connection could be had or the fill failed.
        /// </summary>
        private static bool FillDataSet(DataSet ds, string cmd, string tb_name, SqlConnection conn, CommandType cmdType)
        {
            bool _is_caller_connection = true;

            if (conn == null)
            {
                _is_caller_connection = false;

                conn = OpenInnerDbConnection();
                if (conn == null)
                    return false;
            }
            
            bool isfilled = FormPlugin.DBRes.Fill(ds, cmd, tb_name, cmdType, false, conn, null);
            if (!isfilled)
            {
                //connection close
                try { conn.Close(); }
                catch { }
            }
            else
            {
                if (!_is_caller_connection)
                {
                    //connection close
                    try { conn.Close(); }
                    catch { }
                }
            }

            return isfilled;
        }
        /// <summary>
        /// True only when VAT is enabled and posapi_regno is neither null, DBNull nor any of the
        /// five placeholder words from EBarimt_Staffs_word. With VAT disabled it is false whatever
        /// the regno holds.
        /// </summary>
        private static bool HasValidPosapiRegno()
        {
            bool _result = false;

            if (FormPlugin.DefaultSettings.is_enable_VAT)
            {
                if (FormPlugin.DefaultSettings.posapi_regno != null && FormPlugin.DefaultSettings.posapi_regno != DBNull.Value
                    && FormPlugin.DefaultSettings.posapi_regno.ToString() != EBarimt_Staffs_word.null_greed1
                    && FormPlugin.DefaultSettings.posapi_regno.ToString() != EBarimt_Staffs_word.null_greed2
                    && FormPlugin.DefaultSettings.posapi_regno.ToString() != EBarimt_Staffs_word.null_greed3
                    && FormPlugin.DefaultSettings.posapi_regno.ToString() != EBarimt_Staffs_word.null_greed4
                    && FormPlugin.DefaultSettings.posapi_regno.ToString() != EBarimt_Staffs_word.null_greed5
                    )
                {
                    _result = true;
                }
            }

            return _result;
        }
        /// <summary>
        /// Applies the same null, DBNull and five-placeholder test to the company regno, with no
        /// VAT condition; SyncExchangeUrlMode uses it as one of its gates.
        /// </summary>
        private static bool HasValidComRegno()
        {
            bool _result = false;

            if (PluginInterface.FormPlugin.com_regno != null && PluginInterface.FormPlugin.com_regno != DBNull.Value
                    && PluginInterface.FormPlugin.com_regno.ToString() != EBarimt_Staffs_word.null_greed1
                    && PluginInterface.FormPlugin.com_regno.ToString() != EBarimt_Staffs_word.null_greed2
                    && PluginInterface.FormPlugin.com_regno.ToString() != EBarimt_Staffs_word.null_greed3
                    && PluginInterface.FormPlugin.com_regno.ToString() != EBarimt_Staffs_word.null_greed4
                    && PluginInterface.FormPlugin.com_regno.ToString() != EBarimt_Staffs_word.null_greed5
                    )
            {
                _result = true;
            }

            return _result;
        }

        /// <summary>
        /// Inserts a user_session row for the current user, login name and active warehouse, and
        /// stores its identity in sessionId for SaveSessionRecord to match on. On SqlException the
        /// error goes to SetOrShowErrMsg and sessionId keeps its previous value. The command is
        /// disposed and the connection closed in both cases.
        /// </summary>
        private void LoadSessionId(object sender, DoWorkEventArgs e)
        {
            SqlConnection conn = OpenInnerDbConnection();
            if (conn == null)
                return;

            SqlCommand cmd = new SqlCommand(@"INSERT INTO harvalt.user_session(created_date, user_id, user_login_name, warehouse_id) VALUES(GETDATE(), @initiator_user_id, @user_login_name, @warehouse_id);SELECT SCOPE_IDENTITY()", conn);

            cmd.Parameters.Add("@initiator_user_id", SqlDbType.Int).Value = FormPlugin.UserID;
            cmd.Parameters.Add("@user_login_name", SqlDbType.NVarChar, 50).Value = FormPlugin.UserLoginName;
            cmd.Parameters.Add("@warehouse_id", SqlDbType.Int).Value = FormPlugin.DefaultSettings.active_warehouse_id;

            try
            {
                // SCOPE_IDENTITY returns a decimal, which Convert.ToInt32 narrows to the session
                // id.
                sessionId = Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (SqlException ex)
            {
                FormPlugin.SetOrShowErrMsg("Үйлдэл гүйцэтгэж чадсангүй. Алдаа:\r\n" + ex.Message);
            }
            finally { cmd.Dispose(); }

            try
            {
                conn.Close();
            }
            catch { }
        }

        /// <summary>
        /// Stamps modified_date on the session row created by LoadSessionId. The row must match the
        /// session id and also the current user, login name and active warehouse, so if any of
        /// these changed since the insert, zero rows are updated and no error follows. The caller
        /// owns conn; it is used as it is and not closed here.
        /// </summary>
        private static void SaveSessionRecord(SqlConnection conn)
        {
            SqlCommand cmd = new SqlCommand(@"UPDATE harvalt.user_session SET modified_date = GETDATE() WHERE _id = @session_id AND user_id = @initiator_user_id AND user_login_name = @user_login_name AND warehouse_id = @warehouse_id", conn);

            cmd.Parameters.Add("@initiator_user_id", SqlDbType.Int).Value = FormPlugin.UserID;
            cmd.Parameters.Add("@user_login_name", SqlDbType.NVarChar, 50).Value = FormPlugin.UserLoginName;
            cmd.Parameters.Add("@warehouse_id", SqlDbType.Int).Value = FormPlugin.DefaultSettings.active_warehouse_id;
            cmd.Parameters.Add("@session_id", SqlDbType.Int).Value = sessionId;

            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                FormPlugin.SetOrShowErrMsg("Үйлдэл гүйцэтгэж чадсангүй. Алдаа:\r\n" + ex.Message);
            }
            finally { cmd.Dispose(); }
        }

        /// <summary>
        /// Registers an exchange URL with the POS API base when the list call returns null or an
        /// empty list. An existing entry is left alone, and a failed create is logged in red.
        /// </summary>
        private void EnsureExchangeUrl(object sender, DoWorkEventArgs e)
        {
            List<PosAPI3_ExchangeURL> api3_exchange_urls = EBarimt_Staffs.Actions.Api3_GetExchangeURLs(PluginInterface.FormPlugin.DefaultSettings.posapi3_URL_base);
            if (api3_exchange_urls == null || api3_exchange_urls.Count == 0)
            {
                VAT_Common_Output result_add = EBarimt_Staffs.Actions.Api3_CreateExchangeURL(PluginInterface.FormPlugin.DefaultSettings.posapi3_URL_base);
                if (!result_add.is_succeeded)
                {
                    writeLog(result_add.msg, FormPlugin.HomeMessageType.Info, Color.Red, false, true, false, null, string.Empty, null);
                }
            }
        }

        /// <summary>
        /// Completion handler for EnsureExchangeUrl; it has no body.
        /// </summary>
        private void OnExchangeUrlEnsured(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Tells whether the active warehouse's nd_user_time lies within the last 30 days. It is
        /// false when nd_username is empty or the null_greed1 placeholder, when no connection
        /// opens, when the query fails, or when the stored value is one of the FormPlugin.NULL
        /// values.
        /// </summary>
        private bool IsSyncStillFresh()
        {
            if (PluginInterface.FormPlugin.DefaultSettings.nd_username == string.Empty || PluginInterface.FormPlugin.DefaultSettings.nd_username == EBarimt_Staffs_word.null_greed1)
            {
                return false;
            }

            SqlConnection conn = OpenInnerDbConnection();
            if (conn == null)
                return false;

            // The integer warehouse id is formatted into the SQL text. ExecuteScalar gives the
            // first column of the first row, or null when no warehouse row matches.
            SqlCommand cmd = new SqlCommand(@"SELECT nd_user_time FROM stock_warehouse WHERE _id = " + FormPlugin.DefaultSettings.active_warehouse_id.ToString(), conn);

            object result = DBNull.Value;

            try
            {
                result = cmd.ExecuteScalar();
            }
            catch (SqlException ex)
            {
                //connection close
                try { conn.Close(); }
                catch { }

                writeLog(FormPlugin.empty_error_message + ex.Message, FormPlugin.HomeMessageType.Info, Color.Red, false, true, false, null, string.Empty, null);
                cmd.Dispose();
                return false;
            }

            //connection close
            try { conn.Close(); }
            catch { }

            cmd.Dispose();

            // A value listed in FormPlugin.NULL means no recorded time and is reported as not
            // fresh.
            if (FormPlugin.NULL.Contains(result))
            {
                return false;
            }

            // Example: a time stored 10 days ago gives TotalDays of about 10 and the result true.
            // One stored 31 days ago gives about 31, which exceeds 30 and returns false. A future
            // time gives a negative span and counts as fresh.
            TimeSpan _timespan = DateTime.Now - Convert.ToDateTime(result);

            if (_timespan.TotalDays > 30)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fetches the merchant TIN for the company regno from the central lookup and writes it to
        /// the active warehouse row when it differs from the cached setting. It then picks the TIN
        /// for the receipt JSON, using the building code's TIN when buildingCode holds a real
        /// value. That JSON is written when it is non-empty and differs from lastMerchantTin. One
        /// connection is opened only when first needed and serves both updates.
        /// </summary>
        private void SyncMerchantTin(object sender, DoWorkEventArgs e)
        {
            string companies_merchantTin = string.Empty;

            //Төвийн серверээс АШИГЛАГДАЖ БАЙГАА компанийн Merchant TIN-ийг автоматаар таталгаат болгосон
            FormPlugin.Common_Output result_merchant = FormPlugin.GetMerchantTIN_by_regno(PluginInterface.FormPlugin.com_regno.ToString());
            // A failed lookup or an empty TIN ends the method before any connection opens, so
            // neither the setting nor the database changes.
            if (!result_merchant.is_succeeded)
            {
                return;
            }
            if (result_merchant.data.ToString() == string.Empty)
            {
                return;
            }

            companies_merchantTin = result_merchant.data.ToString();

            SqlConnection conn = null;
            
            // The in-memory setting takes the new TIN first; the warehouse row follows through the
            // UPDATE below.
            if (companies_merchantTin != FormPlugin.DefaultSettings.active_warehouse_merchantTin)
            {
                FormPlugin.DefaultSettings.active_warehouse_merchantTin = companies_merchantTin;

                //backoffice-н active_warehouse_merchantTin талбарыг авч шалгаж оруулж байна.
                conn = OpenInnerDbConnection();
                if (conn == null)
                    return;

                SqlCommand cmd = new SqlCommand(@"UPDATE stock_warehouse SET active_warehouse_merchantTin = @active_warehouse_merchantTin WHERE _id = " + FormPlugin.DefaultSettings.active_warehouse_id.ToString(), conn);
                cmd.Parameters.Add("@active_warehouse_merchantTin", SqlDbType.NVarChar, 50).Value = companies_merchantTin;

                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    //connection close
                    try { conn.Close(); }
                    catch { }
                    
                    writeLog("Merchant TIN хадгалах явцад алдаа гарлаа. Алдаа: " + ex.Message, FormPlugin.HomeMessageType.Info, Color.Red, false, true, false, null, string.Empty, null);
                    cmd.Parameters.Clear();
                    cmd.Dispose();
                    return;
                }

                cmd.Parameters.Clear();
                cmd.Dispose();
            }

            string merchantTin_of_active_warehouse_for_json = string.Empty;
            // An empty buildingCode, or one equal to one of the listed placeholder words, falls
            // back to the warehouse TIN. Otherwise the TIN is looked up for buildingCode, and a
            // failed lookup leaves the JSON TIN empty so the JSON step is skipped.
            if (buildingCode == string.Empty || buildingCode == EBarimt_Staffs_word.null_greed2 || buildingCode == EBarimt_Staffs_word.null_greed1 || buildingCode == EBarimt_Staffs_word.null_greed4 || buildingCode == EBarimt_Staffs_word.null_greed5)
            {
                merchantTin_of_active_warehouse_for_json = FormPlugin.DefaultSettings.active_warehouse_merchantTin;
            }
            else
            {
                FormPlugin.Common_Output result_2 = FormPlugin.GetMerchantTIN_by_regno(buildingCode);
                if (result_2.is_succeeded)
                {
                    merchantTin_of_active_warehouse_for_json = result_2.data.ToString();
                }
            }

            if (merchantTin_of_active_warehouse_for_json != string.Empty && lastMerchantTin != merchantTin_of_active_warehouse_for_json)
            {
                // conn is non-null here only if the first UPDATE ran, so it is reused; otherwise a
                // connection is opened now.
                if (conn == null)
                {
                    conn = OpenInnerDbConnection();
                    if (conn == null)
                        return;
                }

                // The JSON text is assembled in SQL around the parameter. Example: a TIN of 1234
                // gives {"head":{"merchantTin": "1234"}}. The WHERE clause compares against that
                // same text, so rows already holding it are not rewritten, and ISNULL makes a NULL
                // column count as different.
                SqlCommand cmd_text_2 = new SqlCommand(@"UPDATE dbo.stock_warehouse SET posapi_url_receipt_api_json = N'{""head"":{""merchantTin"": ""' + @merchantTin + N'""}}' WHERE ISNULL(posapi_url_receipt_api_json, '') != N'{""head"":{""merchantTin"": ""' + @merchantTin + N'""}}'", conn);
                cmd_text_2.Parameters.Add("@merchantTin", SqlDbType.NVarChar).Value = merchantTin_of_active_warehouse_for_json;
                try
                {
                    cmd_text_2.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    //connection close
                    try { conn.Close(); }
                    catch { }
                    
                    writeLog("Merchant TIN хадгалах явцад алдаа гарлаа. Алдаа: " + ex.Message, FormPlugin.HomeMessageType.Info, Color.Red, false, true, false, null, string.Empty, null);
                    
                    cmd_text_2.Dispose();
                    return;
                }
                cmd_text_2.Dispose();
            }

            //connection close
            try { conn.Close(); }
            catch { }
        }

        /// <summary>
        /// Completion handler for SyncMerchantTin; it has no body.
        /// </summary>
        private void OnTinSyncCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Looks up the TIN for EBarimt_Staffs.Actions.posapi2_regno and stores it in
        /// posapi2_regno_TIN; a failed lookup leaves the previous TIN in place.
        /// </summary>
        private void LoadPosapi2Tin(object sender, DoWorkEventArgs e)
        {
            FormPlugin.Common_Output result_merchant = FormPlugin.GetMerchantTIN_by_regno(EBarimt_Staffs.Actions.posapi2_regno);
            if (result_merchant.is_succeeded)
            {
                EBarimt_Staffs.Actions.posapi2_regno_TIN = result_merchant.data.ToString();
            }
        }
        /// <summary>
        /// In offline mode any registered exchange URL is deleted. Online, a missing URL is created
        /// only when every gate holds: a non-empty orion_token, positive suulgats_id and
        /// active_warehouse_id, and POS API version Api3. VAT must also be enabled, the company
        /// regno valid, and nd_username neither empty nor the null_greed1 placeholder. When a gate
        /// fails, nothing changes.
        /// </summary>
        private void SyncExchangeUrlMode(object sender, DoWorkEventArgs e)
        {
            if(Is_In_Offline_Mode)
            {
                List<PosAPI3_ExchangeURL> api3_exchange_urls = EBarimt_Staffs.Actions.Api3_GetExchangeURLs(PluginInterface.FormPlugin.DefaultSettings.posapi3_URL_base);
                // Delete is tried only when the list shows at least one URL; a null list is
                // treated like an empty one.
                if (api3_exchange_urls != null && api3_exchange_urls.Count > 0)
                {
                    VAT_Common_Output result_delete = EBarimt_Staffs.Actions.Api3_DeleteExchangeURL(PluginInterface.FormPlugin.DefaultSettings.posapi3_URL_base);
                    if (!result_delete.is_succeeded)
                    {
                        writeLog(result_delete.msg, FormPlugin.HomeMessageType.Info, Color.Red, false, true, false, null, string.Empty, null);
                    }
                }
            }
            else if (PluginInterface.FormPlugin.orion_token != string.Empty && PluginInterface.FormPlugin.DefaultSettings.suulgats_id > 0 && PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id > 0 && PluginInterface.FormPlugin.DefaultSettings.posapi_Version == PluginInterface.FormPlugin.DefaultSettings.POSAPI_VERSION.Api3
                && PluginInterface.FormPlugin.DefaultSettings.is_enable_VAT && HasValidComRegno() && PluginInterface.FormPlugin.DefaultSettings.nd_username != string.Empty && PluginInterface.FormPlugin.DefaultSettings.nd_username != EBarimt_Staffs_word.null_greed1)
            {
                List<PosAPI3_ExchangeURL> api3_exchange_urls = EBarimt_Staffs.Actions.Api3_GetExchangeURLs(PluginInterface.FormPlugin.DefaultSettings.posapi3_URL_base);
                if(api3_exchange_urls == null || api3_exchange_urls.Count == 0)
                {
                    VAT_Common_Output result_add = EBarimt_Staffs.Actions.Api3_CreateExchangeURL(PluginInterface.FormPlugin.DefaultSettings.posapi3_URL_base);
                    if (!result_add.is_succeeded)
                    {
                        writeLog(result_add.msg, FormPlugin.HomeMessageType.Info, Color.Red, false, true, false, null, string.Empty, null);
                    }
                }
            }
        }

        /// <summary>
        /// Makes the remote emiinsan box flag follow the local emiinsanBoxState. It reads the
        /// remote flag, returns when the call fails or the two already agree, and otherwise sends
        /// the value that matches local state.
        /// </summary>
        private void ToggleEmiinsanBox(object sender, DoWorkEventArgs e)
        {
            VAT_Common_Output result_emiinsan_box = EBarimt_Staffs.Actions.Api3_CheckEmiinsanBox(PluginInterface.FormPlugin.DefaultSettings.posapi3_URL_base);
            // A null reply is treated like a failed one: the remote flag is left as it is.
            if (result_emiinsan_box == null || !result_emiinsan_box.is_succeeded)
            {
                return;
            }

            if (emiinsanBoxState == EBarimt_Staffs_word.active_message && result_emiinsan_box.bool_result)
            {
                return;
            }

            if (emiinsanBoxState != EBarimt_Staffs_word.active_message && !result_emiinsan_box.bool_result)
            {
                return;
            }


            // Only two cases reach here. Example: emiinsanBoxState equals active_message and
            // bool_result is false, so true is sent; any other state with bool_result true sends
            // false.
            bool _value = true;
            if (emiinsanBoxState == EBarimt_Staffs_word.active_message && !result_emiinsan_box.bool_result)
            {
                _value = true;
            }

            if (emiinsanBoxState != EBarimt_Staffs_word.active_message && result_emiinsan_box.bool_result)
            {
                _value = false;
            }

            VAT_Common_Output result_set_box = EBarimt_Staffs.Actions.Api3_SetEmiinsanBox(PluginInterface.FormPlugin.DefaultSettings.posapi3_URL_base, _value);
            // A failed set is only logged; the next run reads the remote flag and compares again.
            if (!result_set_box.is_succeeded)
            {
                writeLog(result_set_box.msg, FormPlugin.HomeMessageType.Info, Color.Red, false, false, true, null, string.Empty, null);
            }
        }

        /// <summary>
        /// Fetches panel messages newer than the last successful update number from the
        /// STA_GetClientPanelMessage procedure through the web API, then writes one home-panel
        /// entry per row. Each row sets text, font, color and location. A hyperlink, optionally
        /// extended with token or organization parameters, starts an external program on click.
        /// Instead, hyperlinks_type values OPEN_DOORS and OPEN_DOORS_CARCOUNT open plugin modules.
        /// </summary>
        private void ShowHomeMessage(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            int msg_id;
            string text, hyperlinktype;

            bool show_QR, show_quest;

            System.Drawing.FontStyle fs;

            Color col;
            string[] arrCol;

            int last_modified_command_read;
        

            last_modified_command_read = 0;

            // A missing or non-numeric update number falls back to 0, which is then sent as
            // last_send_command_id.
            if (FormPlugin.last_successfull_update_no != string.Empty)
            {
                try
                {
                    last_modified_command_read = Convert.ToInt32(FormPlugin.last_successfull_update_no);
                }
                catch
                {
                    last_modified_command_read = 0;
                }
            }

            System.Data.DataSet ds = new System.Data.DataSet();
            FormPlugin fp = new FormPlugin();
            // suulgats_id is sent as @user_id and the parsed update number as
            // @last_send_command_id.
            fp.webapi_add_sql_param("@user_id", "int", 0).value = FormPlugin.DefaultSettings.suulgats_id;
            fp.webapi_add_sql_param("@last_send_command_id", "int", 0).value = last_modified_command_read;

            FormPlugin.Common_Output resp = fp.webapi_dbres_fill_full(ds, @"conn.STA_GetClientPanelMessage", true, "client", "query", "ctaa_msg");
            // On failure fp is disposed and a non-empty message is shown as an error; an empty
            // message leaves no entry.
            if (!resp.is_succeeded)
            {
                fp.Dispose();
                if (resp.msg != string.Empty)
                    writeLog(resp.msg, PluginInterface.FormPlugin.HomeMessageType.ErrorShow, Color.Red, false, true, false, null, string.Empty, null);
                return;
            }
            if (ds.Tables["query"].Rows.Count == 0)
                return;

            // Rows are handled in order. A row with empty text, a missing token or organization
            // id, or an OPEN_DOORS_CARCOUNT check that fails or finds cars ends the whole loop, so
            // later rows are not shown.
            foreach (DataRow dr in ds.Tables["query"].Rows)
            {
                string hyperlink = string.Empty;
                text = string.Empty;
                text = dr["text"].ToString().Trim();
                if (text == string.Empty)
                    return;

                // Defaults for unset columns: Microsoft Sans Serif at size 10, regular style, red
                // color, no QR or quest parameters, and location -1.
                string fontFamily = "Microsoft Sans Serif";
                if (dr["font_name"] != DBNull.Value)
                    fontFamily = dr["font_name"].ToString().Trim();

                int fontSize = 10;
                if (dr["font_size"] != DBNull.Value)
                    fontSize = Convert.ToInt32(dr["font_size"]);

                string font_style = "regular";
                if (dr["font_style"] != DBNull.Value)
                    font_style = dr["font_style"].ToString().Trim();

                string fontColor = string.Empty;
                if (dr["font_color"] != DBNull.Value)
                    fontColor = dr["font_color"].ToString().Trim();

                show_QR = false;
                if (dr["show_QR"] != DBNull.Value)
                    show_QR = Convert.ToBoolean(dr["show_QR"]);
                show_quest = false;
                if (dr["show_quest"] != DBNull.Value)
                    show_quest = Convert.ToBoolean(dr["show_quest"]);
                
                if (dr["hyperlink"] != DBNull.Value)
                    hyperlink = dr["hyperlink"].ToString().Trim();

                hyperlinktype = string.Empty;
                if (dr["hyperlinks_type"] != DBNull.Value)
                    hyperlinktype = dr["hyperlinks_type"].ToString().Trim();

                // ADS_LOCATION is passed to writeLog as a string, so an unset column gives "-1".
                msg_id = -1;
                if (dr["ADS_LOCATION"] != DBNull.Value)
                    msg_id = Convert.ToInt32(dr["ADS_LOCATION"]);

                // Example: "0,128,255" splits into three parts and gives Color.FromArgb(0, 128,
                // 255). A comma list with any other number of parts keeps red. Text with no comma
                // after its first character, such as "Blue", goes to Color.FromName, which gives
                // an all-zero ARGB color for unknown names.
                col = Color.Red;
                if (fontColor != string.Empty)
                {
                    if (fontColor.IndexOf(',') > 0)
                    {
                        arrCol = fontColor.Split(',');
                        if (arrCol.Length == 3)
                            col = Color.FromArgb(Convert.ToInt32(arrCol[0].Trim()), Convert.ToInt32(arrCol[1].Trim()), Convert.ToInt32(arrCol[2].Trim()));
                    }
                    else
                        col = Color.FromName(fontColor);
                }
                // Only "bold" or "italic", in any letter case, change the style; any other value,
                // combined styles included, stays regular.
                fs = System.Drawing.FontStyle.Regular;
                if (font_style.ToLower() == "bold")
                {
                    fs = System.Drawing.FontStyle.Bold;
                }
                if (font_style.ToLower() == "italic")
                {
                    fs = System.Drawing.FontStyle.Italic;
                }

                if (hyperlink != string.Empty)
                {
                    if (show_QR)
                    {
                        // Without a token the URL cannot be built, so the error is logged and the
                        // whole loop ends.
                        if (FormPlugin.orion_token == string.Empty)
                        {
                            writeLog(@"Quest Token Not Found.", PluginInterface.FormPlugin.HomeMessageType.ErrorShow, Color.Red, false, true, false, null, string.Empty, null);        
                            return;
                        }
                        if (hyperlink.Contains(@"?"))
                            hyperlink = hyperlink + @"&token_application=" + FormPlugin.orion_token;
                        else
                            hyperlink = hyperlink + @"?token_application=" + FormPlugin.orion_token;
                    }

                    if (show_quest)
                    {
                        // An organization id of -1 counts as missing; it is logged and the loop
                        // ends here as well.
                        if (FormPlugin.DefaultSettings.suulgats_id == -1)
                        {
                            writeLog(@"User ID Not Found.", PluginInterface.FormPlugin.HomeMessageType.ErrorShow, Color.Red, false, true, false, null, string.Empty, null);
                            return;
                        }
                        if (hyperlink.Contains(@"?"))
                            hyperlink = hyperlink + @"&s_org_id=" + FormPlugin.DefaultSettings.suulgats_id.ToString();
                        else
                            hyperlink = hyperlink + @"?s_org_id=" + FormPlugin.DefaultSettings.suulgats_id.ToString();
                    }
                }

                // hyperlink is declared inside the loop, so each entry's click handler captures
                // its own row's final URL. On click, ctaa.exe in ../plugin/ctaa_driver/ is started
                // with the URL in quotes. The relative folder is resolved against the current
                // working directory at click time.
                if (hyperlink != string.Empty)
                    writeLog(text, PluginInterface.FormPlugin.HomeMessageType.PleasureWork, col, false, true, false, delegate(object submitted_input, PluginInterface.IctaaSendResult result)
                                                                                                                               {
                                                                                                                                   DirectoryInfo dirInfo = new DirectoryInfo(@"../plugin/ctaa_driver/");
                                                                                                                                   foreach (FileInfo fileinf in dirInfo.GetFiles("ctaa.exe"))
                                                                                                                                   {
                                                                                                                                       System.Diagnostics.Process.Start(fileinf.FullName, "\"" + hyperlink + "\"");
                                                                                                                                   }
                                                                                                                               }, 
                                                                                                                               msg_id.ToString(), 
                                                                                                                               new Font(fontFamily, fontSize, fs));
                else
                {
                    // Without a hyperlink, an empty hyperlinks_type gives a plain entry. A
                    // non-empty value other than OPEN_DOORS and OPEN_DOORS_CARCOUNT produces no
                    // entry at all.
                    if (hyperlinktype == string.Empty)
                        writeLog(text, PluginInterface.FormPlugin.HomeMessageType.PleasureWork, col, false, true, false, null, msg_id.ToString(), new Font(fontFamily, fontSize, fs));
                    else
                    {
                        // OPEN_DOORS gives an entry whose click opens the LANRORIO_Ifxs_JustDoor
                        // module with no input.
                        if (hyperlinktype == @"OPEN_DOORS")
                            writeLog(text, PluginInterface.FormPlugin.HomeMessageType.PleasureWork, col, false, true, false, delegate(object submitted_input, PluginInterface.IctaaSendResult result)
                                                                                                                   {
                                                                                                                       FormPlugin.ShowModule("LANRORIO_Ifxs_JustDoor", null);
                                                                                                                   }, 
                                                                                                                       msg_id.ToString(), 
                                                                                                                       new Font(fontFamily, fontSize, fs));
                        // OPEN_DOORS_CARCOUNT first asks the web API for the customer's car count;
                        // the entry is shown only when that call succeeds and returns zero rows.
                        if ( hyperlinktype == @"OPEN_DOORS_CARCOUNT" )
                        {
                            DataSet ds2 = new DataSet();
                          
                            // suulgats_id is formatted straight into the procedure text as its
                            // argument.
                            FormPlugin.Common_Output resp2 = fp.webapi_dbres_fill_full(ds2, @"conn.Sta_Get_CustomerCarCount " + FormPlugin.DefaultSettings.suulgats_id.ToString() + @"", false, "client", "dt_CarCount", "IBB_QP_StartupCtaaPanel");

                            // A failed call disposes fp and ds2, logs the message and ends the
                            // whole loop.
                            if (!resp2.is_succeeded)
                            {
                                fp.Dispose();
                                using (DataSet t = ds2)
                                {
                                    t.Tables.Clear();
                                    t.Dispose();
                                }
                                writeLog(resp2.msg, PluginInterface.FormPlugin.HomeMessageType.ErrorShow, Color.Black, false, true, false, null, string.Empty, null);
                                return;
                            }
                            // Any car-count row means the entry is not wanted; this also ends the
                            // loop and skips later rows.
                            if (ds2.Tables["dt_CarCount"].Rows.Count > 0)
                            {
                                fp.Dispose();
                                using (DataSet t = ds2)
                                {
                                    t.Tables.Clear();
                                    t.Dispose();
                                }
                                return;
                            }

                            writeLog(text, PluginInterface.FormPlugin.HomeMessageType.PleasureWork, col, false, true, false, delegate(object submitted_input, PluginInterface.IctaaSendResult result)
                                                                                                                   {
                                                                                                                       // On click, one FQuestQPayInfoModel is built from
                                                                                                                       // the company regno, local database and server, with
                                                                                                                       // fixed values for the rest. It is passed to the
                                                                                                                       // IBB_StartupCtaaPanel module as the third element
                                                                                                                       // of the input array, after the dispatcher and
                                                                                                                       // module names.
                                                                                                                       QueryResponseData qrd = new QueryResponseData();

                                                                                                                       FQuestQPayInfoModel qpayInfo = new FQuestQPayInfoModel();
                                                                                                                       qpayInfo.com_id = FormPlugin.com_regno;
                                                                                                                       qpayInfo.datasbae_name = FormPlugin.DBRes.conn.Database;
                                                                                                                       qpayInfo.datasbae_server = FormPlugin.com_server;
                                                                                                                       qpayInfo.ebarimt_user_name = string.Empty;
                                                                                                                       qpayInfo.ebarimt_password = string.Empty;

                                                                                                                       qpayInfo.download_app = "LDAAA1";
                                                                                                                       qpayInfo.download_listen = "127.0.0.1:1111";
                                                                                                                       qpayInfo.download_ping_url = string.Empty;
                                                                                                                       qpayInfo.download_product = string.Empty;

                                                                                                                       qpayInfo.is_list_exchange_log_active = 0;
                                                                                                                       qpayInfo.is_emd_db_conn_ok = FormPlugin.is_db_online;
                                                                                                                       qpayInfo.is_token_work_ok = 0;
                                                                                                                       qpayInfo.on_startup_msg = 0;

                                                                                                                       // The terminal id is the company regno with "01"
                                                                                                                       // appended; example: regno 1234567 gives 123456701.
                                                                                                                       qpayInfo.qpay_custom_terminal_id = FormPlugin.com_regno + @"01";
                                                                                                                       qpayInfo.qpay_app_name = string.Empty;

                                                                                                                       qpayInfo.lastmodifieddata = 0;
                                                                                                                       qpayInfo.staffs_upd_time = 30;

                                                                                                                       qrd.data_type = DataTableType.FQuestQPayInfoModel;
                                                                                                                       qrd.data = new List<FQuestQPayInfoModel> { qpayInfo };

                                                                                                                       object[] input = { "com.quest.rennoro.pos.dispatcher", "JustDoorModule", qrd };

                                                                                                                       FormPlugin.ShowModule("IBB_StartupCtaaPanel", input);
                                                                                                                   },
                                                                                                                       msg_id.ToString(),
                                                                                                                       new Font(fontFamily, fontSize, fs));
                            // ds2 was needed only for the row check, so its tables are released
                            // once the entry is queued.
                            using (DataSet t = ds2)
                            {
                                t.Tables.Clear();
                                t.Dispose();
                            }
                        }
                    }
                }
            }
            // fp served each web API call in the loop, so it is disposed after the last row.
            fp.Dispose();
        }
    }
}
