/*
 * Background jobs of the panel run here as DoWork handlers, with matching completion handlers and
 * WinForms timers for the offers notice. The offers path fetches two reports through the web
 * service into dt_AMAR_Offer_DirectOrder and dt_AMAR_Offer_All and leaves the notice text in
 * lastMessageText. Its completion handler shows that text and starts refreshTimer, whose ticks
 * start blinkTimer to redraw the same notice in changing colours. The upkeep jobs open the inner
 * database and read the newest relevant timestamp, then act on its age: waiting complaints warn at
 * 2 days, the attribute phrase is refreshed after 3, and user actions and e-mail sends sync after
 * 7. RunOfferCheck and OnOfferCheckCompleted share isDigiPayRequestDue, so the worker must finish
 * before its completion handler reads the flag.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Windows.Forms;
using System.Linq;

using PluginInterface;
using FOnlineFileStaffs;

using System.Web;

using System.Net.NetworkInformation;
using Newtonsoft.Json;


namespace AdsPanel
{
    public partial class AdsPanel : UserControl
    {
        #region BGWORKERS

        /// <summary>
        /// Fetches two offer reports through the web service and keeps copies of them. It also
        /// prepares the notice text lastMessageText and the click handler customMsgClickHandler for the completion handler. It
        /// returns at once when the offline module is not initialized.
        /// </summary>
        private void LoadOfferTables(object sender, DoWorkEventArgs e)
        {
            // This early return leaves lastMessageText and customMsgClickHandler as the previous
            // run set them, so the completion handler can show an earlier notice again.
            if (!IsOnlineWithLocalDb())
            {
                return;
            }

            // One FormPlugin instance carries both report requests and is disposed on every exit
            // path below.
            FormPlugin wsp = new FormPlugin();

            DataSet DS_Temp = new DataSet();

            FormPlugin.Common_Output webapi_result;

            // These five parameters scope the direct-order report to the company, the local
            // database name, the online flag, the active warehouse and the company server.
            wsp.webapi_add_sql_param("@com_regno", SqlDbType.NVarChar, 50).value = FormPlugin.com_regno;
            wsp.webapi_add_sql_param("@suulgats_db", SqlDbType.NVarChar, 50).value = FormPlugin.DBRes.conn.Database;
            wsp.webapi_add_sql_param("@is_db_online", SqlDbType.Bit, 0).value = FormPlugin.is_db_online;
            wsp.webapi_add_sql_param("@warehouse_id", SqlDbType.Int, 0).value = FormPlugin.DefaultSettings.active_warehouse_id;
            wsp.webapi_add_sql_param("@com_server", SqlDbType.NVarChar, 50).value = FormPlugin.com_server;
            webapi_result = wsp.webapi_dbres_fill_full(DS_Temp, "REPORT_AMAR_OFFER_DIRECTORDER", true, "ReturnValue", "dt0", "retrieve_report_is_failed");
            // On failure the method stops before touching either stored table, so both keep their
            // data from the last successful run.
            if (webapi_result.is_succeeded == false)
            {
                wsp.Dispose();

                if (webapi_result.msg != string.Empty)
                {
                    writeLog.Invoke(webapi_result.msg, FormPlugin.HomeMessageType.BalloonTipOnIcon, Color.Red, false, false, true, null, string.Empty, null);
                }

                return;
            }
            webapi_result = null;

            // The old table is emptied and disposed before the reference is replaced.
            if (dt_AMAR_Offer_DirectOrder != null)
            {
                dt_AMAR_Offer_DirectOrder.Rows.Clear();
                dt_AMAR_Offer_DirectOrder.Dispose();
                dt_AMAR_Offer_DirectOrder = null;
            }
            // Copy gives a table that no longer belongs to DS_Temp, so the second report, which
            // reuses DS_Temp, cannot change what was stored for the first.
            dt_AMAR_Offer_DirectOrder = DS_Temp.Tables["dt0"].Copy();

            // The second request sends the first request's parameters except @com_server.
            wsp.webapi_add_sql_param("@com_regno", SqlDbType.NVarChar, 50).value = FormPlugin.com_regno;
            wsp.webapi_add_sql_param("@suulgats_db", SqlDbType.NVarChar, 50).value = FormPlugin.DBRes.conn.Database;
            wsp.webapi_add_sql_param("@is_db_online", SqlDbType.Bit, 0).value = FormPlugin.is_db_online;
            wsp.webapi_add_sql_param("@warehouse_id", SqlDbType.Int, 0).value = FormPlugin.DefaultSettings.active_warehouse_id;
            webapi_result = wsp.webapi_dbres_fill_full(DS_Temp, "REPORT_AMAR_OFFER_ALL", true, "ReturnValue", "dt0", "retrieve_report_is_failed");
            // If only this second report fails, dt_AMAR_Offer_DirectOrder already holds the new
            // data while dt_AMAR_Offer_All still holds the previous run's, and lastMessageText is
            // not updated.
            if (webapi_result.is_succeeded == false)
            {
                wsp.Dispose();

                if (webapi_result.msg != string.Empty)
                {
                    writeLog.Invoke(webapi_result.msg, FormPlugin.HomeMessageType.BalloonTipOnIcon, Color.Red, false, false, true, null, string.Empty, null);
                }

                return;
            }

            if (dt_AMAR_Offer_All != null)
            {
                dt_AMAR_Offer_All.Rows.Clear();
                dt_AMAR_Offer_All.Dispose();
                dt_AMAR_Offer_All = null;
            }
            dt_AMAR_Offer_All = DS_Temp.Tables["dt0"].Copy();

            // The service object is disposed once both reports are stored.
            wsp.Dispose();

            int n, n_index = 0;
            int buyer_id = -1;
            foreach (DataRow row in dt_AMAR_Offer_DirectOrder.Rows)
            {
                n = -1;
                if (!FormPlugin.NULL.Contains(row["co_buyer_id"]))
                {
                    n = Convert.ToInt32(row["co_buyer_id"]);
                }

                if (buyer_id != n)
                {
                    n_index++;
                    buyer_id = n;
                }
            }

            // The click handler is assigned before the row count is checked, so it is in place
            // whether or not a notice follows.
            customMsgClickHandler = OpenOfferModule;

            // An empty lastMessageText means no notice and no reminder timer. Example: 12 rows give
            // "ХАРГАЛ.САНАЛ/12".
            lastMessageText = string.Empty;
            if (dt_AMAR_Offer_All.Rows.Count > 0)
            {
                lastMessageText = "ХАРГАЛ.САНАЛ/" + dt_AMAR_Offer_All.Rows.Count.ToString();
            }
        }

        /// <summary>
        /// The offer reports need the local database (its name goes to the service): true when the
        /// host's connection is set and the panel is not in offline mode.
        /// </summary>
        private static bool IsOnlineWithLocalDb()
        {
            return !Is_In_Offline_Mode && FormPlugin.DBRes.conn != null;
        }

        /// <summary>
        /// A click on the offers notice: opens the host's offer module with the loaded reports.
        /// </summary>
        private void OpenOfferModule(object submitted_input, IctaaSendResult result)
        {
            // The flag is cleared on each click, before the module is opened.
            is_AMAR_offer_module_opened_first_time = false;
            // A null resultList from ShowModule is taken to mean that no module named FOffer was
            // found, which is logged as Info instead of raising an error.
            if (FormPlugin.ShowModule("FOffer", new object[] { dt_AMAR_Offer_DirectOrder, dt_AMAR_Offer_All }).resultList == null)
            {
                writeLog("FOffer: module not found", FormPlugin.HomeMessageType.Info, Color.Black);
            }
        }


        /// <summary>
        /// Runs on the UI thread after LoadOfferTables and reads the lastMessageText that the
        /// worker left. The notice is drawn in purple under the key
        /// HomeMsg_Offers_Show_AND_Analyzed, which the blink ticks reuse, so they redraw this
        /// notice instead of adding new ones.
        /// </summary>
        private void ShowOfferMessage(object sender, RunWorkerCompletedEventArgs e)
        {
            if (lastMessageText != string.Empty)
            {
                writeLog.Invoke(lastMessageText, FormPlugin.HomeMessageType.BalloonTipCustomBold, Color.FromArgb(215, 0, 234), false, true, false, customMsgClickHandler, "HomeMsg_Offers_Show_AND_Analyzed", new Font(FormPlugin.fontFamilyName1, 10, FontStyle.Bold));

                // refreshTimer is created once, so later completions refresh the notice without stacking
                // reminder timers.
                if (refreshTimer == null)
                {
                    // Passing components places the timer in that container, so disposing the
                    // control also disposes the timer.
                    refreshTimer = new Timer(components);
                    // The first reminder comes 30 seconds after the notice; the first tick then
                    // lengthens the interval to three hours.
                    refreshTimer.Interval = 30 * 1000;
                    refreshTimer.Tick += offerReminderTimer_Tick;
                    refreshTimer.Start();
                }
            }
        }

        /// <summary>
        /// Each reminder tick starts one colour cycle of the notice. The sequence is: notice at
        /// start, first blink after 30 s, then a blink every three hours.
        /// </summary>
        private void offerReminderTimer_Tick(object sender, EventArgs e)
        {
            // blinkTimer is built lazily on the first reminder and reused afterwards, but it is
            // started only below.
            if (blinkTimer == null)
            {
                blinkTimer = new Timer(components);
                blinkTimer.Interval = 700;
                blinkTimer.Tick += offerBlinkTimer_Tick;
            }

            // A cycle still running is left alone; restarting it would not reset blinkStep anyway,
            // since only the fifth step resets it.
            if (!blinkTimer.Enabled)
            {
                blinkTimer.Start();
            }

            // 3 * 60 * 60 * 1000 = 10,800,000 ms, three hours.
            int n = 3 * 60 * 60 * 1000;
            // The check makes the change happen only once. Stop and Start make the new interval
            // count from now.
            if (refreshTimer.Interval != n)
            {
                refreshTimer.Stop();
                refreshTimer.Interval = n;
                refreshTimer.Start();
            }
        }

        /// <summary>
        /// Every 700 ms the notice is redrawn in the next of five colours, ending on the purple it
        /// was first shown in. A full cycle takes about 3.5 seconds, after which blinkStep resets to 0.
        /// </summary>
        private void offerBlinkTimer_Tick(object sender, EventArgs e)
        {
            // blinkStep counts from 0, so the first tick after a reset shows step 1.
            blinkStep++;

            // Green covers any blinkStep value outside 1..5.
            Color c = Color.Green;
            if (blinkStep == 1)
            {
                c = Color.Green;
            }
            if (blinkStep == 2)
            {
                c = Color.Yellow;
            }
            if (blinkStep == 3)
            {
                c = Color.DarkBlue;
            }
            if (blinkStep == 4)
            {
                c = Color.DarkCyan;
            }
            if (blinkStep == 5)
            {
                c = Color.FromArgb(215, 0, 234);
            }

            // Each step redraws the whole notice with the same text, key, click handler and bold
            // font; only the colour changes.
            writeLog.Invoke(lastMessageText, FormPlugin.HomeMessageType.BalloonTipCustomBold, c, false, true, false, customMsgClickHandler, "HomeMsg_Offers_Show_AND_Analyzed", new Font(FormPlugin.fontFamilyName1, 10, FontStyle.Bold));
            // Using >= rather than == also resets blinkStep if it ever goes past 5. The cycle then
            // stops until the next reminder tick starts the timer again.
            if (blinkStep >= 5)
            {
                blinkStep = 0;
                blinkTimer.Stop();
            }
        }

        /// <summary>
        /// Warns when the oldest complaint still in state 'new' was added two or more days ago.
        /// </summary>
        private void WarnOfWaitingComplaints(object sender, DoWorkEventArgs e)
        {
            // A null connection means the inner database is not available, and the job ends
            // without any message.
            SqlConnection connTemp = OpenInnerDbConnection();
            if (connTemp == null)
            {
                return;
            }

            object obj = DBNull.Value;
            // ExecuteScalar returns only the first row's value, which the ascending order makes
            // the oldest new complaint's add time. LOWER makes the state match regardless of case.
            string q_query = "SELECT co_add_ts FROM dbo.co_issue_XNAT WHERE LOWER(in_state_code) = 'new' ORDER BY co_add_ts ASC";
            SqlCommand comm_temp = new SqlCommand(q_query, connTemp);
            try
            {
                obj = comm_temp.ExecuteScalar();
            }
            catch (Exception ex)
            {
                // The close is wrapped on its own so that a failing close cannot hide the query
                // error logged next.
                try
                {
                    connTemp.Close();
                }
                catch
                {
                }

                writeLog.Invoke("[41.35]" + ex.Message, FormPlugin.HomeMessageType.BalloonTipOnIcon, Color.Red, false, false, true, null, string.Empty, null);
                return;
            }

            try
            {
                connTemp.Close();
            }
            catch
            {
            }

            // ExecuteScalar gives null when no complaint matches and DBNull when the column value
            // is NULL; both cases mean no warning.
            if (obj != DBNull.Value && obj != null)
            {
                // Example: a complaint added 3 days ago gives TotalDays 3, which is at least 2, so
                // the warning shows; one added 36 hours ago gives 1.5 and shows nothing.
                if ((DateTime.Now - Convert.ToDateTime(obj)).TotalDays >= 2)
                {
                    // BalloonTipOnceUnder with the key HOME_ANNOUNCEMENT_2DAY_WAITING_COMPLAINT
                    // names this warning, so repeated runs refer to the same message.
                    writeLog.Invoke("Хүлээгдсээр байгаа гомдол байна!", FormPlugin.HomeMessageType.BalloonTipOnceUnder, Color.Red, false, true, false, null, "HOME_ANNOUNCEMENT_2DAY_WAITING_COMPLAINT", null);
                }
            }
        }

        /// <summary>
        /// Refreshes the installation's attribute link when the 'Maaminfo' phrase value is more
        /// than three days old. The order is: local procedure, local profile update, connection
        /// close, then a report to the web service.
        /// </summary>
        private void SaveSuulgatsSettings(object sender, DoWorkEventArgs e)
        {
            SqlCommand comm;

            SqlConnection conn = OpenInnerDbConnection();
            if (conn == null)
            {
                return;
            }

            comm = new SqlCommand(string.Empty, conn);
            //----Оффлайн Атрибутын утга хуучин бол нь Атрибутын сан руу шинэчлэлтийн хүсэлт илгээх-----
            comm = new SqlCommand("SELECT dbo.com_ProcPhrase_Sys('Maaminfo')", conn);
            // A null or DBNull result skips the age check below and goes straight to the refresh.
            object obj_attr = null;
            try
            {
                obj_attr = comm.ExecuteScalar();
            }
            catch (Exception ex)
            {
                try
                {
                    conn.Close();
                }
                catch
                {
                }
                comm.Dispose();

                writeLog.Invoke("[19.27]" + ex.Message, FormPlugin.HomeMessageType.BalloonTipOnIcon, Color.Black, false, false, true, null, string.Empty, null);
                return;
            }
            if (obj_attr != null && obj_attr != DBNull.Value)
            {
                // Example: a value from 2 days ago gives d = 2, which is at most 3, so the job
                // closes the connection and stops; a value from 4 days ago goes on to the refresh.
                double d = (DateTime.Now - Convert.ToDateTime(obj_attr)).TotalDays;
                if (d <= 3)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch
                    {
                    }

                    return;
                }
            }
            comm.Dispose();

            // The procedure gets the installation id from settings through @parameter_value and
            // returns the id that is written to the user profile below.
            string q_query = "EXEC dbo.COMSP_CA_New16 @ln_proc_phrase_id = 0, @ln_suulgats_id = @parameter_value, @is_db_online=1;";

            comm = new SqlCommand(q_query, conn);
            comm.Parameters.Add("@parameter_value", SqlDbType.Int).Value = FormPlugin.DefaultSettings.suulgats_id;
            int n_suulgats_id = 0;
            try
            {
                // Convert.ToInt32 turns a null result into 0. A DBNull result throws
                // InvalidCastException, which the catch below logs as 19.29.
                n_suulgats_id = Convert.ToInt32(comm.ExecuteScalar());
            }
            catch (Exception ex)
            {
                try
                {
                    conn.Close();
                }
                catch
                {
                }
                comm.Dispose();

                writeLog.Invoke("[19.29]" + ex.Message, FormPlugin.HomeMessageType.BalloonTipOnIcon, Color.Black, false, false, true, null, string.Empty, null);
                return;
            }
            comm.Dispose();

            // Only the current user's enabled profile row changes, and last_updatedate is stamped
            // by the server clock.
            q_query = @"UPDATE cs_userprofiles SET current_attrib_suulgats_id = @parameter_value, last_updatedate = GETDATE() WHERE in_id = @in_user_id AND is_enabled = 1";
            comm = new SqlCommand(q_query, conn);
            comm.Parameters.Add("@parameter_value", SqlDbType.Int).Value = n_suulgats_id;
            comm.Parameters.Add("@in_user_id", SqlDbType.Int).Value = FormPlugin.UserID;
            try
            {
                comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                try
                {
                    conn.Close();
                }
                catch
                {
                }
                comm.Dispose();

                writeLog.Invoke("[19.30_" + ex.Message, FormPlugin.HomeMessageType.BalloonTipOnIcon, Color.Black, false, false, true, null, string.Empty, null);
                return;
            }

            // The local connection is closed before the web call, so it is not held open during
            // the network request.
            try
            {
                conn.Close();
            }
            catch
            {
            }
            comm.Dispose();

            FormPlugin f = new FormPlugin();
            // The service receives both the id returned by the procedure and the installation id
            // from settings.
            f.webapi_add_sql_param("@parameter_value", SqlDbType.Int, 0).value = n_suulgats_id;
            f.webapi_add_sql_param("@suulgats_id", SqlDbType.Int, 0).value = FormPlugin.DefaultSettings.suulgats_id;

            FormPlugin.Common_Output webapi_result = f.webapi_dbres_fill_full(new DataSet(), "SEL_UDPATE_cs_userprofiles", false, "ReturnValue", "dt0", "update_is_failed");
            // A failure here comes after the local profile is already updated; that local change
            // is not undone.
            if (webapi_result.is_succeeded == false)
            {
                f.Dispose();

                if (webapi_result.msg != string.Empty)
                {
                    writeLog.Invoke(webapi_result.msg, FormPlugin.HomeMessageType.BalloonTipOnIcon, Color.Red, false, false, true, null, string.Empty, null);
                }

                return;
            }
            f.Dispose();
        }

        /// <summary>
        /// Static so it can run at program close without a panel instance. It acts only when
        /// user-action logging is on and the given connection is already open; otherwise nothing is
        /// done.
        /// </summary>
        public static void OnProgramClosedActions(SqlConnection connInner)
        {
            if (FormPlugin.DefaultSettings.is_log_user_action)
            {
                if (connInner != null && connInner.State == ConnectionState.Open)
                {
                    SaveSessionRecord(connInner);
                }
            }
        }

        /// <summary>
        /// Returns the physical address of the first interface, in enumeration order, whose status
        /// is Up, as hex digits without separators. It returns an empty string when no interface is
        /// up.
        /// </summary>
        private static string GetMacAddress()
        {
            String sMacAddress = string.Empty;
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus == OperationalStatus.Up)
                {
                    sMacAddress += nic.GetPhysicalAddress().ToString();
                    // The break keeps the result to a single address even when several interfaces
                    // are up.
                    break;
                }
            }
            return sMacAddress;
        }

        /// <summary>
        /// Forwards every argument to writeLog unchanged.
        /// </summary>
        private static void WriteLog(string msg, FormPlugin.HomeMessageType msgType, Color msgColor, bool isBold, bool isOnce, bool isOnIcon, TOnCustomMsgClick onClick, string msgKey, Font msgFont)
        {
            writeLog.Invoke(msg, msgType, msgColor, isBold, isOnce, isOnIcon, onClick, msgKey, msgFont);
        }

        /// <summary>
        /// Windows version 6.0 is the version number shared by Vista and Server 2008, so both
        /// trigger the same warning.
        /// </summary>
        private void WarnOnVistaOrServer2008(object sender, DoWorkEventArgs e)
        {
            bool b_is_vista_or_server2008 = false;
            // If reading the OS version throws, the flag stays false and no warning is shown.
            try
            {
                if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 0)
                {
                    b_is_vista_or_server2008 = true;
                }
            }
            catch
            {
            }

            if (b_is_vista_or_server2008)
            {
                writeLog.Invoke("VISTA болон SERVER_2008 дээр ажиллахад хүрэлцээгүй порт бий! Та дагалдах цонхноос харна уу!", FormPlugin.HomeMessageType.BalloonTipOnceUnder, Color.Red, true, true, false, null, string.Empty, new Font(FormPlugin.fontFamilyName1, 10, FontStyle.Regular));
            }
        }

        /// <summary>
        /// Pulls user-action rows from the web service into the local cs_user_action table when the
        /// newest local action is at least seven days old or the table is empty.
        /// </summary>
        private void LogUserActionsIfDue(object sender, DoWorkEventArgs e)
        {
            SqlConnection conn0 = OpenInnerDbConnection();
            if (conn0 == null)
            {
                return;
            }

            object obj_max_date = System.DBNull.Value;

            // READUNCOMMITTED lets this MAX read run without waiting on locks held by writers of
            // the table.
            SqlCommand comm0 = new SqlCommand("SELECT MAX(d_action_ts) FROM dbo.cs_user_action WITH(READUNCOMMITTED)", conn0);
            try
            {
                obj_max_date = comm0.ExecuteScalar();
            }
            catch (Exception ex)
            {
                try
                {
                    conn0.Close();
                }
                catch
                {
                }

                writeLog.Invoke("[86.23] " + ex.Message, FormPlugin.HomeMessageType.BalloonTipOnIcon, Color.Red, false, false, true, null, string.Empty, null);
                return;
            }
            comm0.Dispose();

            // An empty table gives DBNull, which skips the age check and syncs from the start.
            if (obj_max_date != System.DBNull.Value)
            {
                if ((DateTime.Now - Convert.ToDateTime(obj_max_date)).TotalDays < 7)         //- өнөөдрөөс 7 хоног өмнө илгээснийг илгээсэн гэж авда..
                {
                    try
                    {
                        conn0.Close();
                    }
                    catch
                    {
                    }
                    return;
                }
            }

            DateTime dt_now = DateTime.Now;
            FormPlugin f_ws = new FormPlugin();
            DataSet DS_action = new DataSet();

            // The newest local timestamp is passed on, or DBNull when the table is empty, as the
            // point the service report starts from.
            f_ws.webapi_add_sql_param("@d_action_ts", SqlDbType.DateTime, 0).value = obj_max_date;
            // The local database name is sent only when the database is online; otherwise DBNull
            // is sent.
            if (FormPlugin.is_db_online)
            {
                f_ws.webapi_add_sql_param("@suulgats_db", SqlDbType.NVarChar, 50).value = FormPlugin.DBRes.conn.Database;
            }
            else
            {
                f_ws.webapi_add_sql_param("@suulgats_db", SqlDbType.NVarChar, 50).value = DBNull.Value;
            }

            FormPlugin.Common_Output webapi_result = f_ws.webapi_dbres_fill_full(DS_action, "SEL_cs_user_action", false, "ReturnValue", "dt0", "load_report_is_failed");
            f_ws.Dispose();
            if (webapi_result.is_succeeded == false)
            {
                try
                {
                    conn0.Close();
                }
                catch
                {
                }

                if (webapi_result.msg != string.Empty)
                {
                    writeLog.Invoke(webapi_result.msg, FormPlugin.HomeMessageType.BalloonTipOnIcon, Color.Red, false, false, true, null, string.Empty, null);
                }

                return;
            }

            // This is an upsert keyed on company, database name, i_ts and installation id, so a
            // row fetched again on a later run is updated instead of inserted twice. An update
            // also restamps d_base_add_ts with the server time.
            string q_insupd = @"
    IF NOT EXISTS (SELECT 1 FROM cs_user_action WHERE co_regno = @co_regno AND [db_name] = @db_name AND i_ts = @i_ts AND si_suulgats_id = @si_suulgats_id)
    INSERT INTO cs_user_action(co_regno, [db_name], ln_user_id, c_module_id, c_submodule_id, c_form_id, c_command, d_action_ts, c_process_id, si_suulgats_id, f_duration, [message], i_ts) 
    VALUES(@co_regno, @db_name, @ln_user_id, @c_module_id, @c_submodule_id, @c_form_id, @c_command, @d_action_ts, @c_process_id, @si_suulgats_id, @f_duration, @message, @i_ts)
    ELSE 
    UPDATE cs_user_action SET ln_user_id = @ln_user_id, c_module_id = @c_module_id, c_submodule_id = @c_submodule_id, c_form_id = @c_form_id, c_command = @c_command, d_action_ts = @d_action_ts, c_process_id = @c_process_id, si_suulgats_id = @si_suulgats_id, f_duration = @f_duration, [message] = @message, i_ts = @i_ts, d_base_add_ts = GETDATE()
    WHERE co_regno = @co_regno AND [db_name] = @db_name AND i_ts = @i_ts AND si_suulgats_id = @si_suulgats_id;";

            SqlCommand comm_insupd = new SqlCommand(q_insupd, conn0);
            // Rows are written one by one on one command, and the first failing row stops the
            // loop. Rows written before it stay in the table.
            foreach (DataRow Row in DS_action.Tables["dt0"].Rows)
            {
                // The same command is reused for every row, so its parameter list is cleared first
                // to start each row with a fresh set.
                comm_insupd.Parameters.Clear();
                comm_insupd.Parameters.Add("@co_regno", SqlDbType.NVarChar, 50).Value = Row["co_regno"];
                comm_insupd.Parameters.Add("@db_name", SqlDbType.NVarChar, 50).Value = Row["db_name"];
                comm_insupd.Parameters.Add("@ln_user_id", SqlDbType.NVarChar, 200).Value = Row["ln_user_id"];
                comm_insupd.Parameters.Add("@c_module_id", SqlDbType.NVarChar, 200).Value = Row["c_module_id"];

                // The message is trimmed and then cut to the 200-character parameter size; for
                // example, a 250-character message keeps its first 200 characters.
                string msg = Row["message"].ToString().Trim();
                if (msg.Length > 200)
                {
                    msg = msg.Substring(0, 200);
                }
                comm_insupd.Parameters.Add("@message", SqlDbType.NVarChar, 200).Value = msg;
                comm_insupd.Parameters.Add("@c_submodule_id", SqlDbType.NVarChar, 50).Value = Row["c_submodule_id"];
                comm_insupd.Parameters.Add("@c_form_id", SqlDbType.NVarChar, 50).Value = Row["c_form_id"];
                comm_insupd.Parameters.Add("@c_command", SqlDbType.NVarChar, 50).Value = Row["c_command"];
                comm_insupd.Parameters.Add("@d_action_ts", SqlDbType.NVarChar, 50).Value = Row["d_action_ts"];
                comm_insupd.Parameters.Add("@c_process_id", SqlDbType.NVarChar, 50).Value = Row["c_process_id"];
                comm_insupd.Parameters.Add("@i_ts", SqlDbType.NVarChar, 50).Value = Row["i_ts"];
                // The installation id always comes from local settings, not from the fetched row.
                comm_insupd.Parameters.Add("@si_suulgats_id", SqlDbType.Int).Value = FormPlugin.DefaultSettings.suulgats_id;
                comm_insupd.Parameters.Add("@f_duration", SqlDbType.Float).Value = DBNull.Value;
                comm_insupd.Parameters.Add("@d_i_ts", SqlDbType.DateTime).Value = Row["d_i_ts"];
                comm_insupd.Parameters.Add("@i_ts1", SqlDbType.NVarChar, 50).Value = Row["i_ts1"];
                comm_insupd.Parameters.Add("@d_base_add_ts", SqlDbType.DateTime).Value = dt_now;
                comm_insupd.Parameters.Add("@i_comp_name", SqlDbType.NVarChar, 1000).Value = Row["i_comp_name"];
                comm_insupd.Parameters.Add("@i_ip_addr", SqlDbType.Decimal).Value = Row["i_ip_addr"];

                try
                {
                    comm_insupd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    try
                    {
                        conn0.Close();
                    }
                    catch
                    {
                    }

                    comm_insupd.Parameters.Clear();
                    comm_insupd.Dispose();

                    writeLog.Invoke("[86.25.1] - " + Row["co_regno"].ToString() + "-ны үйлдлийн лог-ыг шинэчлэхэд алдаа гарлаа! Алдаа: " + ex.Message, FormPlugin.HomeMessageType.BalloonTipOnIcon, Color.Red, false, false, true, null, string.Empty, null);
                    return;
                }
            }

            try
            {
                conn0.Close();
            }
            catch
            { }

            comm_insupd.Parameters.Clear();
            comm_insupd.Dispose();
            DS_action.Tables.Clear();
            DS_action.Dispose();
        }

        private void OnLogWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }


        /// <summary>
        /// Set by RunOfferCheck when the installation has no state change on the server, and read by
        /// OnOfferCheckCompleted, which then asks for the DigiPay request.
        /// </summary>
        private bool isDigiPayRequestDue;


        /// <summary>
        /// Sets isDigiPayRequestDue only when the report succeeds with an empty dt0. A returned row or a failure
        /// leaves isDigiPayRequestDue as it was. The prompt itself is shown by the completion handler.
        /// </summary>
        private void RunOfferCheck(object sender, DoWorkEventArgs e)
        {
            // The installation id is the only parameter sent for this report.
            FormPlugin f_ws = new FormPlugin();
            f_ws.webapi_add_sql_param("@suulgats_id", SqlDbType.Int, 0).value = FormPlugin.DefaultSettings.suulgats_id;

            DataSet DS_temp = new DataSet();

            FormPlugin.Common_Output webapi_result = f_ws.webapi_dbres_fill_full(DS_temp, "REPORT_METASTATECHANGE_EXECUTE", false, "ReturnValue", "dt0", "retrieve_is_failed");
            f_ws.Dispose();
            if (webapi_result.is_succeeded == false)
            {
                if (webapi_result.msg != string.Empty)
                {
                    writeLog.Invoke(webapi_result.msg, FormPlugin.HomeMessageType.BalloonTipOnIcon, Color.Red, false, false, true, null, string.Empty, null);
                }

                return;
            }
            else
            {
                // Any returned row means a state change exists, and the method ends without
                // setting the flag.
                if (DS_temp.Tables["dt0"].Rows.Count > 0)
                {
                    return;
                }

                isDigiPayRequestDue = true;
            }
        }

        /// <summary>
        /// Runs on the UI thread after RunOfferCheck and reads the flag that the worker set.
        /// </summary>
        private void OnOfferCheckCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (isDigiPayRequestDue)
            {
                // The form is shown modally over the parent form with an empty argument array and
                // disposed once it closes.
                FDigiPayReq_Ask form = new FDigiPayReq_Ask();
                form.ShowDialog(this.ParentForm, new object[0]);
                form.Dispose();
            }
        }

        /// <summary>
        /// Tells the web service, together with the installation id, whether an ONLINE_UPDATES.rar
        /// file is in the application's startup folder. Only a failed call is acted on, by logging
        /// its message.
        /// </summary>
        private void backgroundWorkerActiveOfflineUpdate_DoWork(object sender, DoWorkEventArgs e)
        {
            bool b = true;
            string updateFilePath = System.Windows.Forms.Application.StartupPath + "\\ONLINE_UPDATES.rar";
            if (!File.Exists(updateFilePath))
            {
                b = false;
            }

            FormPlugin f = new FormPlugin();

            DataSet ds = new DataSet();

            f.webapi_add_sql_param("@suulgats_id", SqlDbType.Int, 0).value = FormPlugin.DefaultSettings.suulgats_id;
            f.webapi_add_sql_param("@is_exist", SqlDbType.Bit, 0).value = b;

            FormPlugin.Common_Output webapi_result = f.webapi_dbres_fill_full(ds, "SEL_UDPATE_UPDATE_PACKAGE", false, "ReturnValue", "dt0", "retrieve_report_is_failed");
            if (webapi_result.is_succeeded == false)
            {
                f.Dispose();
                if (webapi_result.msg != string.Empty)
                {
                    writeLog.Invoke(webapi_result.msg, FormPlugin.HomeMessageType.BalloonTipOnIcon, Color.Red, false, false, true, null, string.Empty, null);
                }
                return;
            }
            f.Dispose();
        }

        /// <summary>
        /// Sends pending e-mail log data when the newest recorded send is at least seven days old,
        /// or when no send is recorded.
        /// </summary>
        private void backgroundWorkerCheckSendEmail_DoWork(object sender, DoWorkEventArgs e)
        {
            SqlConnection conn = OpenInnerDbConnection();
            if (conn == null)
            {
                return;
            }

            DataSet DS_temp = new DataSet();
            // The highest i_send_log_id among rows with a send time gives the latest send; NOLOCK
            // lets the read run without waiting on locks.
            SqlDataAdapter sqldataadapter1 = new SqlDataAdapter("SELECT TOP 1 f_db_send_add_ts FROM cs_email_send(NOLOCK) WHERE f_db_send_add_ts IS NOT NULL ORDER BY i_send_log_id DESC", conn);
            try
            {
                sqldataadapter1.Fill(DS_temp, "dt0");
            }
            catch (Exception sqlEX)
            {
                sqldataadapter1.Dispose();
                DS_temp.Dispose();
                try { conn.Close(); } catch { }

                writeLog.Invoke("[20.42.FSTEY] " + sqlEX.Message, FormPlugin.HomeMessageType.BalloonTipOnIcon, Color.Red, false, false, true, null, string.Empty, null);
                return;
            }
            sqldataadapter1.Dispose();

            // An empty result, or a value listed in FormPlugin.NULL, counts as no earlier send,
            // and the job goes on to send.
            if (DS_temp.Tables["dt0"].Rows.Count > 0 && !FormPlugin.NULL.Contains(DS_temp.Tables["dt0"].Rows[0][0]))
            {
                // Example: a send recorded 3 days ago gives TotalDays 3, below 7, so the job
                // closes the connection and stops; one from 8 days ago goes on.
                if ((DateTime.Now - Convert.ToDateTime(DS_temp.Tables["dt0"].Rows[0][0])).TotalDays < 7)
                {
                    try { conn.Close(); } catch { }
                    return;
                }
            }

            // One timestamp is taken so that creating the log and sending it use the same date.
            DateTime dt_todaydate = DateTime.Now;

            // 1.  илгээгдээгүй хариултан хуудасны log үүсгэх
            if (!FSendDataToEMYaam.LoadDataAndCreateLog(dt_todaydate, conn))
            {
                try { conn.Close(); } catch { }
                return;
            }

            // The same open connection and date are passed to the send step, and the connection is
            // closed right after it returns, before any message is logged.
            FormPlugin.Common_Output webapi_result = FSendDataToEMYaam.SendChosenLogData(-1, dt_todaydate, conn);
            try { conn.Close(); } catch { }
            if (webapi_result.msg != string.Empty)
            {
                writeLog.Invoke(webapi_result.msg, FormPlugin.HomeMessageType.BalloonTipOnIcon, Color.Red, false, false, true, null, string.Empty, null);
            }
        }

        #endregion

        /// <summary>
        /// components is disposed with the control when disposing is true, and base.Dispose always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The reminder and blink timers were created with components as their container, so
            // this disposes them along with the control.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
