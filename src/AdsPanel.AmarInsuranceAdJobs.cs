/*
 * Runs background jobs and click handlers for the ads panel user control. One job refreshes a set
 * of shared AMAR lookup tables through web-API procedure calls. Two others check local sale
 * receipts through EMD_Staffs.Actions and write each answer back to the local database. A fourth
 * fetches today's ads and posts each one as a clickable home message. Each job stops at its first
 * failed call and reports through writeLog. Ads pass from LoadAdItems into todayAds, and a click
 * goes through AdsItem.OnMessageClick, which sets todayAdIndex before calling OpenSelectedItem,
 * because that method needs both set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;

using PluginInterface;
using EMD_Staffs;

namespace AdsPanel
{
    public partial class AdsPanel : UserControl
    {
        /// <summary>
        /// Refreshes the supplier, product, photo and category tables on every run. The small size
        /// table, the huge size table and the all-supplier product table are fetched only until
        /// each has loaded once, as flagged by isReclamSmallLoaded, hugeReclamsLoaded and
        /// allSuppReclamsLoaded. All calls share one DataSet and one FormPlugin. A failed call
        /// returns at once: tables refreshed before it keep their new contents, and those after it
        /// keep their old ones.
        /// </summary>
        private void LoadAmarTables(object sender, DoWorkEventArgs e)
        {
            // With an empty orion_token the job ends before any call, and every table stays as it
            // was.
            if (FormPlugin.orion_token == String.Empty)
            {
                return;
            }
            // The Orion connection is reopened only when it is missing or not Open. If
            // OpenConnOrion reports failure, the job ends without touching any table.
            if (FormPlugin.conn_Orion == null || FormPlugin.conn_Orion.State != System.Data.ConnectionState.Open)
            {
                if (!FormPlugin.OpenConnOrion())
                {
                    return;
                }
            }

            // DT_Start is taken once, before the first call. It is reused as the UpdatedDate input
            // of the later calls and as AMAR_Supp_ProdInfo_UpdatedDate, so every table refreshed
            // in one run shares a single timestamp however long the calls take.
            DateTime DT_Start = System.DateTime.Now;
            DataSet ds = new DataSet();
            // This one instance carries the inputs for every fill in the method; the
            // webapi_add_sql_param calls placed before each fill supply that call's parameters.
            FormPlugin webApi = new FormPlugin();

            webApi.webapi_add_sql_param("regno", FormPlugin.com_regno).value = FormPlugin.com_regno;
            webApi.webapi_add_sql_param("database", FormPlugin.DBRes.conn.Database).value = FormPlugin.DBRes.conn.Database;
            webApi.webapi_add_sql_param("is_db_online", FormPlugin.is_db_online).value = FormPlugin.is_db_online;
            webApi.webapi_add_sql_param("warehouse_id", FormPlugin.DefaultSettings.active_warehouse_id).value = FormPlugin.DefaultSettings.active_warehouse_id;
            // The procedure name and two output table names are passed together, and only
            // out_Suppliers is kept from this call.
            FormPlugin.Common_Output c_out = webApi.webapi_dbres_fill(ds, "SUPP_PRODINFO_SELECT_NO_PW_1_TVUM20240924", FormPlugin.conn_Orion, "out_Suppliers", "out_Prods");
            // On failure, a non-empty msg is logged in red as a day message, and an empty msg ends
            // the job silently. Either way no table is replaced after this point.
            if (!c_out.is_succeeded)
            {
                if (c_out.msg != string.Empty)
                {
                    writeLog(c_out.msg, FormPlugin.HomeMessageType.DayMessage, Color.Red);
                }
                return;
            }

            c_out = null;
            // Each refresh follows the same pattern: clear and dispose the previous table, null
            // the field, then assign a fresh copy taken from ds.
            if (dt_AMAR_Suppliers != null)
            {
                dt_AMAR_Suppliers.Rows.Clear();
                dt_AMAR_Suppliers.Dispose();
                dt_AMAR_Suppliers = null;
            }
            // Copy gives the field its own table, detached from ds, so later fills into the same
            // DataSet do not alter it.
            dt_AMAR_Suppliers = ds.Tables["out_Suppliers"].Copy();

            // The product call adds only UpdatedDate and regno. DT_Start here is the same value
            // later stored in AMAR_Supp_ProdInfo_UpdatedDate.
            webApi.webapi_add_sql_param("UpdatedDate", DT_Start).value = DT_Start;
            webApi.webapi_add_sql_param("regno", FormPlugin.com_regno).value = FormPlugin.com_regno;
            // This call names out_Prods as its first output, the name the first call listed
            // second. The table copied below is whatever ds holds under that name after this call.
            c_out = webApi.webapi_dbres_fill(ds, "SUPP_PRODINFO_SELECT_NO_PW_2_selectPops1_TVUM20240924", FormPlugin.conn_Orion, "out_Prods", "out_Others");
            if (!c_out.is_succeeded)
            {
                if (c_out.msg != string.Empty)
                {
                    writeLog(c_out.msg, FormPlugin.HomeMessageType.DayMessage, Color.Red);
                }
                return;
            }

            c_out = null;
            if (dt_AMAR_Prods != null)
            {
                dt_AMAR_Prods.Rows.Clear();
                dt_AMAR_Prods.Dispose();
                dt_AMAR_Prods = null;
            }
            dt_AMAR_Prods = ds.Tables["out_Prods"].Copy();

            // The photo call adds only UpdatedDate before its fill.
            webApi.webapi_add_sql_param("UpdatedDate", DT_Start).value = DT_Start;
            c_out = webApi.webapi_dbres_fill(ds, "SUPP_PRODINFO_SELECT_NO_PW_3_selectSuppProd_TVUM20240924", FormPlugin.conn_Orion, "out_Photos", "out_Others");
            if (!c_out.is_succeeded)
            {
                if (c_out.msg != string.Empty)
                {
                    writeLog(c_out.msg, FormPlugin.HomeMessageType.DayMessage, Color.Red);
                }
                return;
            }

            c_out = null;
            if (dt_AMAR_Photos != null)
            {
                dt_AMAR_Photos.Rows.Clear();
                dt_AMAR_Photos.Dispose();
                dt_AMAR_Photos = null;
            }
            dt_AMAR_Photos = ds.Tables["out_Photos"].Copy();

            webApi.webapi_add_sql_param("UpdatedDate", DT_Start).value = DT_Start;
            // The category call likewise adds only UpdatedDate, and its out_Categs table is copied
            // out below.
            c_out = webApi.webapi_dbres_fill(ds, "SUPP_PRODINFO_SELECT_NO_PW_9_selectCategs_TVUM20240924", FormPlugin.conn_Orion, "out_Categs", "out_Others");
            if (!c_out.is_succeeded)
            {
                if (c_out.msg != string.Empty)
                {
                    writeLog(c_out.msg, FormPlugin.HomeMessageType.DayMessage, Color.Red);
                }
                return;
            }
            c_out = null;


            if (dt_AMAR_Categs != null)
            {
                dt_AMAR_Categs.Rows.Clear();
                dt_AMAR_Categs.Dispose();
                dt_AMAR_Categs = null;
            }
            dt_AMAR_Categs = ds.Tables["out_Categs"].Copy();

            // The shared timestamp is recorded only after suppliers, products, photos and
            // categories have all succeeded. Any earlier failure returns before this point and
            // leaves the previous date in place.
            AMAR_Supp_ProdInfo_UpdatedDate = DT_Start;
            // Once isReclamSmallLoaded is set, later runs skip this call and keep the table
            // already loaded.
            if (!isReclamSmallLoaded)
            {
                // Action_code goes as an NVarChar(50) with a fixed value. It is sent with the same
                // company, database, online and warehouse inputs as the first call.
                webApi.webapi_add_sql_param("Action_code", SqlDbType.NVarChar, 50).value = "Bornukhaan";
                webApi.webapi_add_sql_param("regno", FormPlugin.com_regno).value = FormPlugin.com_regno;
                webApi.webapi_add_sql_param("database", FormPlugin.DBRes.conn.Database).value = FormPlugin.DBRes.conn.Database;
                webApi.webapi_add_sql_param("is_db_online", FormPlugin.is_db_online).value = FormPlugin.is_db_online;
                webApi.webapi_add_sql_param("warehouse_id", FormPlugin.DefaultSettings.active_warehouse_id).value = FormPlugin.DefaultSettings.active_warehouse_id;
                c_out = webApi.webapi_dbres_fill(ds, "SUPP_PRODINFO_RAZMER_SMALL_SELECT_NO_PW_SmallRazmers_TVUM20240924", FormPlugin.conn_Orion, "out_Razmers", "out_Others");
                if (!c_out.is_succeeded)
                {
                    if (c_out.msg != string.Empty)
                    {
                        writeLog(c_out.msg, FormPlugin.HomeMessageType.DayMessage, Color.Red);
                    }
                    return;
                }
                c_out = null;


                if (dt_AMAR_Reclams_Small != null)
                {
                    dt_AMAR_Reclams_Small.Rows.Clear();
                    dt_AMAR_Reclams_Small.Dispose();
                    dt_AMAR_Reclams_Small = null;
                }
                // out_Razmers is the output name of both the small call and the huge call. The
                // small table is therefore copied here, before the huge call can fill the same
                // name.
                dt_AMAR_Reclams_Small = ds.Tables["out_Razmers"].Copy();
                // The flag is set only after a successful copy, so a failed call is tried again on
                // the next run.
                isReclamSmallLoaded = true;
            }
            // The huge size table uses the same pattern, guarded by hugeReclamsLoaded.
            if (!hugeReclamsLoaded)
            {
                webApi.webapi_add_sql_param("Action_code", SqlDbType.NVarChar, 50).value = "Bornukhaan";
                webApi.webapi_add_sql_param("regno", FormPlugin.com_regno).value = FormPlugin.com_regno;
                webApi.webapi_add_sql_param("database", FormPlugin.DBRes.conn.Database).value = FormPlugin.DBRes.conn.Database;
                webApi.webapi_add_sql_param("is_db_online", FormPlugin.is_db_online).value = FormPlugin.is_db_online;
                webApi.webapi_add_sql_param("warehouse_id", FormPlugin.DefaultSettings.active_warehouse_id).value = FormPlugin.DefaultSettings.active_warehouse_id;
                // This call sends one extra Bit parameter, set to true, on top of the inputs of
                // the small call.
                webApi.webapi_add_sql_param("有效之记录唯一标志", SqlDbType.Bit).value = true;
                c_out = webApi.webapi_dbres_fill(ds, "SUPP_PRODINFO_RAZMER_HUGE_SELECT_NO_PW_HugeRazmers_TVUM20240924", FormPlugin.conn_Orion, "out_Razmers", "out_Others");
                if (!c_out.is_succeeded)
                {
                    if (c_out.msg != string.Empty)
                    {
                        writeLog(c_out.msg, FormPlugin.HomeMessageType.DayMessage, Color.Red);
                    }
                    return;
                }
                c_out = null;


                if (dt_AMAR_Reclams_Huge != null)
                {
                    dt_AMAR_Reclams_Huge.Rows.Clear();
                    dt_AMAR_Reclams_Huge.Dispose();
                    dt_AMAR_Reclams_Huge = null;
                }
                dt_AMAR_Reclams_Huge = ds.Tables["out_Razmers"].Copy();
                hugeReclamsLoaded = true;
            }

            if (!allSuppReclamsLoaded)
            {

                // The all-supplier product call adds no parameters of its own before the fill.
                c_out = webApi.webapi_dbres_fill(ds, "SUPP_PRODINFO_READ_WITHpw_3_selectSuppProd_TVUM20240924", FormPlugin.conn_Orion, "outData_Prods", "outData_Others");
                if (!c_out.is_succeeded)
                {
                    if (c_out.msg != string.Empty)
                    {
                        writeLog(c_out.msg, FormPlugin.HomeMessageType.DayMessage, Color.Red);
                    }
                    return;
                }
                c_out = null;


                if (dt_AMAR_Prods_AllSupp != null)
                {
                    dt_AMAR_Prods_AllSupp.Rows.Clear();
                    dt_AMAR_Prods_AllSupp.Dispose();
                    dt_AMAR_Prods_AllSupp = null;
                }
                dt_AMAR_Prods_AllSupp = ds.Tables["outData_Prods"].Copy();
                // The flag is set only after the copy, so a failure leaves it false and the call
                // is repeated on the next run.
                allSuppReclamsLoaded = true;
            }
            webApi.Dispose();
        }
        /// <summary>
        /// Empty handler with the RunWorkerCompleted signature. The outcome of a DoWork job shows
        /// only through the fields and log entries that job wrote.
        /// </summary>
        private void OnLoadTablesCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Checks up to 20 unconfirmed POS receipt bodies with EMD3_CheckIfJorSent and records each
        /// answer in M_Sale_Ebarimt_Body. A positive answer sets Ebarimt_Data_Incomed to 1.
        /// Anything else sets Ebarimt_status to 32 and puts the deal type and receipt code in the
        /// error columns. Both outcomes take the row out of the next run's query.
        /// </summary>
        private void SyncJorSentStatuses(object sender, DoWorkEventArgs e)
        {
            // A null from OpenInnerDbConnection ends the job without a log entry.
            SqlConnection conn = OpenInnerDbConnection();
            if (conn == null)
            {
                return;
            }

            SqlCommand com;
            // Only the 20 newest paid POS receipts with an unconfirmed body are taken per run. The
            // filter covers deal types 1 and 3. Rows marked as received or as checked (status 32)
            // drop out of this query, so later runs move on to older ones.
            SqlDataAdapter da = new SqlDataAdapter("select top 20 B.Ebarimt_dealType_ID,A.ReceiptCode,A.PaymentType,B.Ebarimt_Body_ID from M_Sale_Payments A join M_Sale_Ebarimt_Body B on A.Ebarimt_ID=B.Ebarimt_ID where B.Ebarimt_dealType_ID in (1,3) and B.Ebarimt_Data_Incomed<>1 and isnull(B.Ebarimt_status,0)<>32 and A.ReceiptCode is not null and A.Pay_Status=1 and B.Warehouse_ID=@Warehouse_ID and A.Source_Info='POS' and A.ReceiptCode is not null order by A.Add_date desc", conn);
            da.SelectCommand.Parameters.Add("@WareHouse_ID", SqlDbType.Int).Value = FormPlugin.DefaultSettings.active_warehouse_id;
            DataTable dt = new DataTable();
            try
            {
                // A SqlException closes the connection, disposes the adapter and logs in red.
                // Exceptions of other types are not caught here.
                da.Fill(dt);
            }
            catch (SqlException err)
            {
                try { conn.Close(); }
                catch { }
                da.Dispose();
                writeLog("Баримт илгээхэд алдаа гарлаа-1: " + err.Message, FormPlugin.HomeMessageType.DayMessage, Color.Red);
                return;
            }
            da.Dispose();
            // With no pending rows, the job closes the connection and returns before any token
            // request, so an idle run makes no external call.
            if (dt.Rows.Count == 0)
            {
                try { conn.Close(); }
                catch { }
                return;
            }
            // The shared token is renewed when it is absent or when fewer than 100 seconds of its
            // lifetime remain. For example, with expires_in 3600 and loaded at 10:00:00, renewal
            // starts after 10:58:20.
            if (EMD_Staffs.Actions.emd_token == null || System.DateTime.Now > EMD_Staffs.Actions.emd_token.loaded_date.AddSeconds(EMD_Staffs.Actions.emd_token.expires_in - 100))
            {
                // xx is read only for is_succeeded and msg. The check calls below take no token
                // argument of their own.
                EMD_Common_Output xx = EMD_Staffs.Actions.EMD_Get_Token(FormPlugin.DefaultSettings.nd_username, FormPlugin.DefaultSettings.nd_password);
                if (!xx.is_succeeded)
                {
                    writeLog("Баримт илгээхэд алдаа гарлаа-2: " + xx.msg, FormPlugin.HomeMessageType.DayMessage, Color.Red);
                    return;
                }
            }

            // ss collects ", " plus the ID of each confirmed body, and iSended counts them; both
            // feed the summary log at the end.
            string ss = string.Empty;
            int iSended = 0;
            foreach (DataRow dr in dt.Rows)
            {

                EMD_Common_Output outx;
                // Each row is checked by its deal type and receipt code, both passed as strings.
                outx = EMD_Staffs.Actions.EMD3_CheckIfJorSent(dr["Ebarimt_dealType_ID"].ToString(), dr["ReceiptCode"].ToString());
                // Only a succeeded call with a true result counts as sent. A failed call and a
                // false answer both go to the else branch, which marks the row as checked.
                if (outx.is_succeeded && outx.bool_result)
                {
                    //Илгээсэн гэж тэмдэглэх
                    com = new SqlCommand("update M_Sale_Ebarimt_Body set Ebarimt_Data_Incomed=1,Incomed_Actor_ID=@User_ID,Incomed_Date=getdate() where Ebarimt_Body_ID=@Ebarimt_Body_ID", conn);
                    // Ebarimt_Body_ID is bound as NVarChar(50) text taken from the row.
                    com.Parameters.Add("@Ebarimt_Body_ID", SqlDbType.NVarChar, 50).Value = dr["Ebarimt_Body_ID"].ToString();
                    com.Parameters.Add("@User_ID", SqlDbType.Int).Value = FormPlugin.UserID;
                    try { com.ExecuteNonQuery(); }
                    catch (SqlException err)
                    {
                        // When the error message contains the given object name (compared in lower
                        // case), a second statement runs on the same command with the same
                        // parameters, and the row is then skipped. Any other SqlException closes
                        // the connection, logs and ends the run, leaving later rows for the next
                        // run.
                        if (err.Message.ToLower().Contains("Op≤¬÷».Ebarimt_Body_ID".ToLower()))
                        {
                            com.CommandText = "delete from Op≤¬÷»Ebarimt_Body_ID where Ebarimt_Body_ID=@Ebarimt_Body_ID and not(select max(Incomed_Date) from Op≤¬÷»)=@Incomed_Date";
                            // If the second statement also fails, the run ends after closing the
                            // connection and logging err2 with the body ID.
                            try { com.ExecuteNonQuery(); }
                            catch (SqlException err2)
                            {
                                try { conn.Close(); }
                                catch { }
                                com.Parameters.Clear();
                                com.Dispose();
                                writeLog("ТАТВАРЫН ТАЙЛАНГ ТЭМДЭГЛЭХ ҮЕД НЭГЭЭС ИХ УТГА ИРЛЭЭ -2 " + dr["Ebarimt_Body_ID"].ToString() + " -> " + err2.Message, FormPlugin.HomeMessageType.DayMessage, Color.Red);
                                return;
                            }
                            com.Parameters.Clear();
                            com.Dispose();
                            // continue bypasses the counters, so this body appears in neither ss
                            // nor iSended.
                            continue;
                        }
                        else
                        {
                            try { conn.Close(); }
                            catch { }
                            com.Parameters.Clear();
                            com.Dispose();
                            writeLog("ТАТВАРЫН ТАЙЛАНГ ТЭМДЭГЛЭХ ҮЕД АЛДАА-1 " + dr["Ebarimt_Body_ID"].ToString() + " -> " + err.Message, FormPlugin.HomeMessageType.DayMessage, Color.Red);
                            return;
                        }
                    }
                    // A new SqlCommand is built for each row, so each one is cleared and disposed
                    // before the next row.
                    com.Parameters.Clear();
                    com.Dispose();
                    iSended++;
                    // Each append starts with ", ", and Substring(2) removes the leading pair at
                    // the end. For example, ", 11, 12" becomes "11, 12".
                    ss = ss + ", " + dr["Ebarimt_Body_ID"].ToString();
                }
                else
                {
                    //Алдаа байвал шалгасан гэж тэмдэглэх
                    com = new SqlCommand("update M_Sale_Ebarimt_Body set Ebarimt_status=32,Ebarimt_err=@Ebarimt_err,Ebarimt_sub_err=@Ebarimt_sub_err,Checked_Date=getdate() where Ebarimt_Body_ID=@Ebarimt_Body_ID", conn);
                    // The error columns receive the deal type and receipt code that were checked,
                    // so a checked row records what was asked.
                    com.Parameters.Add("@Ebarimt_err", SqlDbType.NVarChar, 50).Value = dr["Ebarimt_dealType_ID"].ToString();
                    com.Parameters.Add("@Ebarimt_sub_err", SqlDbType.NVarChar, 50).Value = dr["ReceiptCode"].ToString();
                    com.Parameters.Add("@Ebarimt_Body_ID", SqlDbType.NVarChar, 50).Value = dr["Ebarimt_Body_ID"].ToString();
                    com.Parameters.Add("@User_ID", SqlDbType.Int).Value = FormPlugin.UserID;
                    // A failed update ends the whole run. Rows already updated stay updated,
                    // because no transaction wraps the loop.
                    try { com.ExecuteNonQuery(); }
                    catch (SqlException err)
                    {
                        try { conn.Close(); }
                        catch { }
                        com.Parameters.Clear();
                        com.Dispose();
                        writeLog("ТАТВАРЫН ТАЙЛАНГ ТЭМДЭГЛЭХ ҮЕД АЛДАА-2 " + dr["Ebarimt_Body_ID"].ToString() + " -> " + err.Message, FormPlugin.HomeMessageType.DayMessage, Color.Red);
                        return;
                    }
                    com.Parameters.Clear();
                    com.Dispose();
                }
            }
            try { conn.Close(); }
            catch { }
            // The summary is logged only when at least one body was confirmed, so a run that only
            // marks rows as checked posts no home message.
            if (ss != string.Empty)
            {
                ss = ss.Substring(2);
                // dt.Rows.Count counts every row examined, including skipped and checked ones.
                // With 20 rows and 3 confirmed, the message reports 20 and 3.
                writeLog("БАРИМТ ИЛГЭЭХЭД " + dt.Rows.Count.ToString() + " тооны бараанаас " + iSended.ToString() + " санал амжилттай явуулсан. Илгээгдсэн = " + ss, FormPlugin.HomeMessageType.HomeMessage, Color.Red);
            }
            dt.Rows.Clear();
            dt.Dispose();
        }
        /// <summary>
        /// Works on the current month, or on the previous month during the first five days, in two
        /// passes. The first pass looks up each uninstructed POS receipt with EMD_CheckPosRno and
        /// writes the returned insAmt into Instructed. The second pass reruns the same selection
        /// with Instruction_ID added and sends each receipt still uninstructed to a web-API
        /// procedure with the period and the nd credentials. SQL failures, token failures and
        /// web-API failures all close the connection and end the run.
        /// </summary>
        private void SyncInsuranceStatuses(object sender, DoWorkEventArgs e)
        {
            SqlConnection conn = OpenInnerDbConnection();
            if (conn == null)
            {
                return;
            }

            DateTime this_month;
            DateTime dt1;
            DateTime dt2;

            // On days 1 to 5 the previous month is used, so its last receipts can still be
            // settled. On day 4 the range is the whole previous month; on day 6 it is the current
            // month from day 1 to its last day.
            this_month = System.DateTime.Now;
            if (this_month.Day <= 5)
            {
                this_month = this_month.AddMonths(-1);
            }
            dt1 = new DateTime(this_month.Year, this_month.Month, 1);
            // dt2 is the last day of the month at midnight, and the query compares against
            // dateadd(day,1,@Date_to), so receipts from any time on that last day are kept. For a
            // 30-day month, dt1 is day 1 at 00:00, dt2 is day 30 at 00:00, and rows must fall
            // before 00:00 on the next month's first day.
            dt2 = dt1.AddMonths(1).AddDays(-1);

            // Pay_Type 2 payments are dated by the payment's Add_Date, while Pay_Type 32 payments
            // on Kind_ID 3 offers are dated by the offer's Add_Date. Both also need a paid POS
            // receipt with a code at the active warehouse, and an instruction that is missing
            // (through the left join) or has Instructed 0 or null. distinct keeps one row per deal
            // type and receipt code.
            SqlDataAdapter da = new SqlDataAdapter(@"select distinct Ebarimt_dealType_ID,pp.ReceiptCode from M_Sale_Payments pp join M_Sale_Offers o on pp.MasterialPresent=o.Offer_ID 
left join M_Ebarimt_Offer_Instructions ii on ii.Instruction_ID=o.Instruction_ID
where ((pp.Pay_Type=2 and pp.Pay_Status=1 and pp.Source_Info='POS' and pp.Add_Date>=@Get_Instructed_Date and pp.Add_Date<dateadd(day,1,@Date_to)) 
or (pp.Pay_Type=32 and pp.Pay_Status=1 and pp.Source_Info='POS' and o.Kind_ID=3 and o.Add_Date>=@Get_Instructed_Date and o.Add_Date<dateadd(day,1,@Date_to)))  
and (ii.Instructed=0 or ii.Instructed is null) and pp.ReceiptCode is not null and pp.Warehouse_ID=@Warehouse_ID", conn);
            da.SelectCommand.Parameters.Add("@Get_Instructed_Date", SqlDbType.DateTime).Value = dt1;
            da.SelectCommand.Parameters.Add("@Date_to", SqlDbType.DateTime).Value = dt2;
            da.SelectCommand.Parameters.Add("@Warehouse_ID", SqlDbType.Int).Value = FormPlugin.DefaultSettings.active_warehouse_id;
            DataTable dt = new DataTable();
            try
            {
                da.Fill(dt);
            }
            catch (SqlException err)
            {
                try { conn.Close(); }
                catch { }
                da.Dispose();
                writeLog("Үйлчилгээ илгээхэд алдаа гарлаа-1: " + err.Message, FormPlugin.HomeMessageType.DayMessage, Color.Red);
                return;
            }
            da.Dispose();
            if (dt.Rows.Count == 0)
            {
                try { conn.Close(); }
                catch { }
                return;
            }

            // The token check works as in SyncJorSentStatuses, but a failure here also closes the
            // connection before logging.
            if (EMD_Staffs.Actions.emd_token == null || System.DateTime.Now > EMD_Staffs.Actions.emd_token.loaded_date.AddSeconds(EMD_Staffs.Actions.emd_token.expires_in - 100))
            {
                EMD_Common_Output xx = EMD_Staffs.Actions.EMD_Get_Token(FormPlugin.DefaultSettings.nd_username, FormPlugin.DefaultSettings.nd_password);
                if (!xx.is_succeeded)
                {
                    try { conn.Close(); }
                    catch { }
                    writeLog("Үйлчилгээ илгээхэд алдаа гарлаа-2: " + xx.msg, FormPlugin.HomeMessageType.DayMessage, Color.Red);
                    return;
                }
            }

            // One command is reused for every row, with its parameters cleared and re-added each
            // time. The update touches only still-uninstructed rows for this receipt and deal
            // type, so a rerun does not overwrite a value already set.
            SqlCommand com = new SqlCommand("update M_Ebarimt_Offer_Instructions set Instructed=@Instructed where ReceiptCode=@ReceiptCode and Ebarimt_dealType_ID=@Ebarimt_dealType_ID and (Instructed=0 or Instructed is null)", conn);
            EMD_Common_Output outX;
            foreach (DataRow dr in dt.Rows)
            {
                // Only a succeeded response with status 200 and non-null data is used. data is
                // cast to List<EMD_msg_result_result>, and only the first element is read.
                outX = EMD_Staffs.Actions.EMD_CheckPosRno(dr["ReceiptCode"].ToString());
                if (outX.is_succeeded && outX.status_code == 200 && outX.data != null)
                {
                    List<EMD_msg_result_result> object_data = (List<EMD_msg_result_result>)outX.data;
                    if (object_data.Count > 0)
                    {
                        string sStatusx = object_data[0].checkStatus;
                        // A null or blank checkStatus leaves the row untouched, so the second pass
                        // and later runs pick it up again.
                        if (sStatusx != null && sStatusx.Trim() != string.Empty)
                        {
                            decimal Ebarimt_Miss_Price = 0;
                            // A missing or DBNull insAmt gives 0. Instructed is then set to 0,
                            // which still matches the (Instructed=0 or null) filters, so the
                            // receipt stays in the second pass.
                            if (object_data[0].insAmt != null && object_data[0].insAmt != System.DBNull.Value)
                            {
                                Ebarimt_Miss_Price = System.Convert.ToDecimal(object_data[0].insAmt);
                            }
                            com.Parameters.Clear();
                            com.Parameters.Add("@ReceiptCode", SqlDbType.NVarChar, 50).Value = dr["ReceiptCode"].ToString();
                            com.Parameters.Add("@Ebarimt_dealType_ID", SqlDbType.NVarChar, 50).Value = dr["Ebarimt_dealType_ID"].ToString();
                            // Instructed holds the decimal amount from insAmt. For example, insAmt
                            // 1250.50 writes 1250.50, and that non-zero value drops the receipt
                            // from both selections from then on.
                            com.Parameters.Add("@Instructed", SqlDbType.Decimal).Value = Ebarimt_Miss_Price;
                            com.Parameters.Add("@User_ID", SqlDbType.Int).Value = FormPlugin.UserID;
                            try
                            {
                                com.ExecuteNonQuery();
                            }
                            catch (SqlException err)
                            {
                                try { conn.Close(); }
                                catch { }
                                com.Parameters.Clear();
                                com.Dispose();
                                writeLog("ЗӨРҮҮ АЛДАА -> РЕЦЕПТ:" + dr["ReceiptCode"].ToString() + " -> " + err.Message, FormPlugin.HomeMessageType.DayMessage, Color.Red);
                                return;
                            }
                            // A 100 ms pause follows each update that ran, spacing out the
                            // EMD_CheckPosRno calls. Rows skipped above get no pause.
                            System.Threading.Thread.Sleep(100);
                        }
                    }
                }
            }
            // The second query repeats the first with Instruction_ID added. Because it runs after
            // the updates above, it returns only receipts the first pass could not settle, and
            // distinct now also separates rows by instruction.
            da = new SqlDataAdapter(@"select distinct Ebarimt_dealType_ID,pp.ReceiptCode,o.Instruction_ID from M_Sale_Payments pp join M_Sale_Offers o on pp.MasterialPresent=o.Offer_ID 
left join M_Ebarimt_Offer_Instructions ii on ii.Instruction_ID=o.Instruction_ID
where ((pp.Pay_Type=2 and pp.Pay_Status=1 and pp.Source_Info='POS' and pp.Add_Date>=@Get_Instructed_Date and pp.Add_Date<dateadd(day,1,@Date_to)) 
or (pp.Pay_Type=32 and pp.Pay_Status=1 and pp.Source_Info='POS' and o.Kind_ID=3 and o.Add_Date>=@Get_Instructed_Date and o.Add_Date<dateadd(day,1,@Date_to)))  
and (ii.Instructed=0 or ii.Instructed is null) and pp.ReceiptCode is not null and pp.Warehouse_ID=@Warehouse_ID", conn);
            da.SelectCommand.Parameters.Add("@Get_Instructed_Date", SqlDbType.DateTime).Value = dt1;
            da.SelectCommand.Parameters.Add("@Date_to", SqlDbType.DateTime).Value = dt2;
            da.SelectCommand.Parameters.Add("@Warehouse_ID", SqlDbType.Int).Value = FormPlugin.DefaultSettings.active_warehouse_id;
            {
                DataTable dt_IJ = new DataTable();
                try
                {
                    da.Fill(dt_IJ);
                }
                catch (SqlException err)
                {
                    try { conn.Close(); }
                    catch { }
                    da.Dispose();
                    writeLog("Үйлчилгээ илгээхэд алдаа гарлаа-3: " + err.Message, FormPlugin.HomeMessageType.DayMessage, Color.Red);
                    return;
                }
                da.Dispose();
                // With nothing left to send, the run closes the connection and ends.
                if (dt_IJ.Rows.Count == 0)
                {
                    try { conn.Close(); }
                    catch { }
                    return;
                }

                {
                    // One FormPlugin and one DataSet serve all receipts. The parameter list and
                    // the previous out_miss_revenue table are cleared before each call, so one
                    // receipt's inputs and result do not carry into the next.
                    FormPlugin web = new FormPlugin();
                    DataSet ds_x = new DataSet();
                    foreach (DataRow dr_IJ in dt_IJ.Rows)
                    {

                        string xReceiptCode = string.Empty;
                        // Null or DBNull fields fall back to an empty receipt code, deal type 0,
                        // and a DBNull Instruction_ID that is sent as a null Int parameter.
                        if (dr_IJ["ReceiptCode"] != null && dr_IJ["ReceiptCode"] != System.DBNull.Value)
                        {
                            xReceiptCode = dr_IJ["ReceiptCode"].ToString().Trim();
                        }
                        int xEbarimt_dealType_ID = 0;
                        if (dr_IJ["Ebarimt_dealType_ID"] != null && dr_IJ["Ebarimt_dealType_ID"] != System.DBNull.Value)
                        {
                            xEbarimt_dealType_ID = System.Convert.ToInt32(dr_IJ["Ebarimt_dealType_ID"]);
                        }
                        object xInstruction_ID = System.DBNull.Value;
                        if (dr_IJ["Instruction_ID"] != null && dr_IJ["Instruction_ID"] != System.DBNull.Value)
                        {
                            xInstruction_ID = System.Convert.ToInt32(dr_IJ["Instruction_ID"]);
                        }

                        if (web.webapi_sql_params != null && web.webapi_sql_params.Count > 0)
                        {
                            web.webapi_sql_params.Clear();
                        }
                        if (ds_x.Tables.IndexOf("out_miss_revenue") >= 0)
                        {
                            ds_x.Tables.Remove("out_miss_revenue");
                        }
                        web.webapi_add_sql_param("regno", FormPlugin.com_regno).value = FormPlugin.com_regno;
                        web.webapi_add_sql_param("database", FormPlugin.DBRes.conn.Database).value = FormPlugin.DBRes.conn.Database;
                        web.webapi_add_sql_param("is_db_online", FormPlugin.is_db_online).value = FormPlugin.is_db_online;
                        web.webapi_add_sql_param("warehouse_id", FormPlugin.DefaultSettings.active_warehouse_id).value = FormPlugin.DefaultSettings.active_warehouse_id;
                        // The call gets the same month range as the local queries, together with
                        // the receipt, its instruction and its deal type.
                        web.webapi_add_sql_param("Date_from", dt1).value = dt1;
                        web.webapi_add_sql_param("Date_to", dt2).value = dt2;
                        web.webapi_add_sql_param("receipt_number", SqlDbType.NVarChar, 50).value = xReceiptCode;
                        web.webapi_add_sql_param("Instruction_ID", SqlDbType.Int).value = xInstruction_ID;
                        web.webapi_add_sql_param("Ebarimt_dealType_ID", SqlDbType.Int).value = xEbarimt_dealType_ID;
                        // The nd credentials from DefaultSettings are passed as ordinary procedure
                        // inputs.
                        web.webapi_add_sql_param("username", FormPlugin.DefaultSettings.nd_username).value = FormPlugin.DefaultSettings.nd_username;
                        web.webapi_add_sql_param("password", FormPlugin.DefaultSettings.nd_password).value = FormPlugin.DefaultSettings.nd_password;
                        FormPlugin.Common_Output outx = web.webapi_dbres_fill(ds_x, "ADS_PANEL_EBARIMT_SELECTsend_miss_revenue_A7ADTVUM256120240924", FormPlugin.conn_Orion, "out_miss_revenue", "");
                        // The first receipt that fails ends the run, and the receipts after it
                        // wait for the next run. A non-empty msg is logged after the connection is
                        // closed.
                        if (!outx.is_succeeded)
                        {
                            try { conn.Close(); }
                            catch { }
                            if (outx.msg != string.Empty)
                            {
                                writeLog(outx.msg, FormPlugin.HomeMessageType.DayMessage, Color.Red);
                            }
                            return;
                        }
                    }
                    try { conn.Close(); }
                    catch { }
                    web.Dispose();
                }
            }
        }

        /// <summary>
        /// Empty completion handler. SyncInsuranceStatuses reports only through writeLog and the
        /// rows it updates.
        /// </summary>
        private void OnInsuranceSyncCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Queries the web API with the configured suulgats_id and returns true when
        /// out_Suulgakh_ID has at least one row. A failed call logs any non-empty msg and returns
        /// false, so false covers both a missing record and a failed call.
        /// </summary>
        private bool HasSupplierRecord()
        {
            FormPlugin web = new FormPlugin();
            web.webapi_add_sql_param("Suulgakh_ID", FormPlugin.DefaultSettings.suulgats_id).value = FormPlugin.DefaultSettings.suulgats_id;
            DataSet ds_SS = new DataSet();
            FormPlugin.Common_Output outxx = web.webapi_dbres_fill(ds_SS, "", FormPlugin.conn_Orion, "out_Suulgakh_ID", "");
            if (!outxx.is_succeeded)
            {
                if (outxx.msg != string.Empty)
                {
                    writeLog(outxx.msg, FormPlugin.HomeMessageType.DayMessage, Color.Red);
                }
                return false;
            }
            outxx = null;
            web.Dispose();
            // An empty result counts as no record.
            if (ds_SS.Tables["out_Suulgakh_ID"].Rows.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads the AMAR offer reports (direct orders, all offers) for the host through LoadOfferTables.
        /// With check_last_call the tables already loaded are kept and no call is made.
        /// </summary>
        private static FormPlugin.Common_Output LoadOffers(bool check_last_call)
        {
            FormPlugin.Common_Output result = new FormPlugin.Common_Output();
            // The shortcut needs both offer tables to be non-null; if either is missing, the
            // tables are reloaded.
            if (check_last_call && dt_AMAR_Offer_DirectOrder != null && dt_AMAR_Offer_All != null)
            {
                result.is_succeeded = true;
                return result;
            }
            // The current reference is kept so the result can show whether LoadOfferTables put a
            // new table in place.
            DataTable last_all = dt_AMAR_Offer_All;
            // A temporary panel runs LoadOfferTables on this thread and is disposed straight
            // afterwards. The tables it fills are static, so they outlive the panel.
            using (AdsPanel panel = new AdsPanel())
            {
                panel.LoadOfferTables(panel, null);
            }
            // LoadOfferTables replaces dt_AMAR_Offer_All only when both reports came back; a failure is logged.
            result.is_succeeded = dt_AMAR_Offer_All != null && dt_AMAR_Offer_All != last_all;
            // No msg is set on result here. With check_last_call false and a failed load, the
            // previous tables stay and is_succeeded is false.
            return result;
        }


        /// <summary>
        /// The parameterless overload takes the shortcut, so it loads only while either offer table
        /// is still null.
        /// </summary>
        public static FormPlugin.Common_Output AMAR_Offer_Create()
        {
            return LoadOffers(true);
        }
        /// <summary>
        /// Passing false forces a reload even when both tables exist.
        /// </summary>
        public static FormPlugin.Common_Output AMAR_Offer_Create(bool check_last_call)
        {
            return LoadOffers(check_last_call);
        }

        /// <summary>
        /// Өнөөдрийн зарлалуудыг webapi-аас татаж мессежээр харуулна.
        /// </summary>
        private void LoadAdItems(object sender, DoWorkEventArgs e)
        {
            // The flag is set on entry, before the fetch has succeeded, so it marks that a load
            // was attempted.
            isAdItemsStarted = true;
            DataRow dr;
            DataSet ds = new DataSet();
            PluginInterface.FormPlugin form_plugin;
            PluginInterface.FormPlugin.Common_Output web_res;
            int i;
            string[] vals;
            form_plugin = new PluginInterface.FormPlugin();

            // This overload takes the parameter name with its @, the type name as text, a size and
            // a value; the Int parameter gets size 0.
            form_plugin.webapi_add_sql_param("@regno", "NVarChar", 50, PluginInterface.FormPlugin.com_regno);
            form_plugin.webapi_add_sql_param("@db_name", "NVarChar", 50, PluginInterface.FormPlugin.DBRes.conn.Database);
            form_plugin.webapi_add_sql_param("@db_name_server", "NVarChar", 50, PluginInterface.FormPlugin.com_server);
            form_plugin.webapi_add_sql_param("@warehouse_id", "Int", 0, PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id);
            // The request goes to api/ads/get_for_today, and tb_ads is the returned table that is
            // read below.
            web_res = form_plugin.webapi_dbres_fill_full(ds, "api/ads/get_for_today", false, "tb_allow_pa_tags_api", "tb_ads", "tb_ads");
            // A failure with a message is shown as a message box. todayAds keeps the table from
            // any earlier load.
            if (!web_res.is_succeeded)
            {
                if (web_res.msg != string.Empty)
                    writeLog(web_res.msg, PluginInterface.FormPlugin.HomeMessageType.MessageBox, Color.Red);
                return;
            }
            form_plugin.Dispose();
            // Kept for OpenSelectedItem: a click on the panel or on an ad's message opens the selected row.
            todayAds = ds.Tables["tb_ads"];

            // Rows are walked from last to first, so the last row's message is posted first. i is
            // passed to writeLog as text with each message.
            for (i = ds.Tables["tb_ads"].Rows.Count - 1; i >= 0; i--)
            {
                // Each ad gets its own AdsItem, whose OnMessageClick is bound to that ad's
                // message. owner gives it access to todayAds and OpenSelectedItem.
                AdsItem sp = new AdsItem();
                

                sp.owner = this;
                dr = ds.Tables["tb_ads"].Rows[i];

                sp.this_ads_id = string.Empty;
                string prop_title = string.Empty;
                sp.prop_tag = string.Empty;
                sp.prop_picture_url = string.Empty;
                sp.prop_text = string.Empty;
                sp.prop_url = string.Empty;
                sp.prop_detail_url = string.Empty;
                // Values used when a column is null: the current time as the start, Arial 10
                // regular, and colour 0,61,234.
                sp.prop_start_time = System.DateTime.Now;
                string prop_font_name = "Arial";
                string prop_color_str = "0,61,234";
                string prop_font_style_str = "regular";
                int prop_font_size_int = 10;


                // The value -1 never reaches a message: if PromotionID fails to convert, the catch
                // below skips the row.
                sp.prop_promotion_id = -1;

                // ID is read before the try, so its errors are not handled by the per-row catch
                // below.
                sp.this_ads_id = dr["ID"].ToString().Trim();

                try
                {
                    // PromotionID has no null check. A DBNull or non-numeric value makes Convert
                    // throw, and the catch logs the error and skips the row.
                    sp.prop_promotion_id = Convert.ToInt32(dr["PromotionID"].ToString().Trim());
                    if (dr["title"] != DBNull.Value && dr["title"] != null)
                        prop_title = dr["title"].ToString().Trim();
                    if (dr["tag"] != DBNull.Value && dr["tag"] != null)
                        sp.prop_tag = dr["tag"].ToString().Trim();
                    if (dr["picture_url"] != DBNull.Value && dr["picture_url"] != null)
                        sp.prop_picture_url = dr["picture_url"].ToString().Trim();
                    if (dr["text"] != DBNull.Value && dr["text"] != null)
                        sp.prop_text = dr["text"].ToString().Trim();
                    if (dr["url"] != DBNull.Value && dr["url"] != null)
                        sp.prop_url = dr["url"].ToString().Trim();
                    if (dr["start_date"] != DBNull.Value && dr["start_date"] != null)
                        sp.prop_start_time = Convert.ToDateTime(dr["start_date"].ToString().Trim());
                    if (dr["font_name"] != DBNull.Value && dr["font_name"] != null)
                        prop_font_name = dr["font_name"].ToString().Trim();
                    if (dr["font_size"] != DBNull.Value && dr["font_size"] != null)
                    {
                        try
                        {
                            // A font_size that does not parse falls back to 10, and the row is
                            // still shown.
                            prop_font_size_int = Convert.ToInt32(dr["font_size"].ToString().Trim());
                        }
                        catch
                        {
                            prop_font_size_int = 10;
                        }
                    }
                    if (dr["color_code"] != DBNull.Value && dr["color_code"] != null)
                        prop_color_str = dr["color_code"].ToString().Trim();
                    if (dr["font_style"] != DBNull.Value && dr["font_style"] != null)
                        prop_font_style_str = dr["font_style"].ToString().Trim();
                    if (dr["detail_url"] != DBNull.Value && dr["detail_url"] != null)
                        sp.prop_detail_url = dr["detail_url"].ToString().Trim();

                }
                catch (Exception ex)
                {
                    // Any other conversion error, such as an unreadable start_date, skips only
                    // this ad.
                    writeLog("Зарлалын параметрыг дуудаж чадсангүй. id=" + sp.this_ads_id + ". " + ex.Message, PluginInterface.FormPlugin.HomeMessageType.MessageBox, Color.Red);
                    continue;
                }


                FontStyle prop_font_style = FontStyle.Regular;
                // Only "bold" and "italic" are recognised, ignoring case, and anything else stays
                // Regular. The two styles are never combined.
                if (prop_font_style_str.ToLower() == "bold")
                    prop_font_style = FontStyle.Bold;
                if (prop_font_style_str.ToLower() == "italic")
                    prop_font_style = FontStyle.Italic;

                Color use_color = Color.FromArgb(0, 61, 234);
                try
                {
                    // A comma after the first character marks an R,G,B list, so "255, 128,0" gives
                    // (255,128,0). A list with more or fewer than three parts keeps the default
                    // colour. Text without a comma goes to Color.FromName as a colour name.
                    if (prop_color_str.IndexOf(',') > 0)
                    {
                        vals = prop_color_str.Split(',');
                        if (vals.Length == 3)
                            use_color = Color.FromArgb(Convert.ToInt32(vals[0].Trim()), Convert.ToInt32(vals[1].Trim()), Convert.ToInt32(vals[2].Trim()));
                    }
                    else
                        use_color = Color.FromName(prop_color_str);
                }
                catch (Exception ex)
                {
                    // A part that is not a number, or lies outside 0 to 255, throws in Convert or
                    // FromArgb, and the ad is skipped.
                    writeLog("Зарлалын өнгийг дуудаж чадсангүй. id=" + sp.this_ads_id + ". " + ex.Message, PluginInterface.FormPlugin.HomeMessageType.MessageBox, Color.Red);
                    continue;
                }

                try
                {
                    // The title is posted as a PromotionAppeared message, with a click handler
                    // bound to this AdsItem and a Font built from the column values.
                    writeLog(prop_title, PluginInterface.FormPlugin.HomeMessageType.PromotionAppeared, use_color, false, true, false, new PluginInterface.TOnCustomMsgClick(sp.OnMessageClick), i.ToString(), new Font(prop_font_name, (float)prop_font_size_int, prop_font_style));
                }
                catch (Exception ex)
                {
                    // A failure here, such as a font size of 0 or less rejected by the Font
                    // constructor, is logged, and the loop moves on to the next ad.
                    writeLog("Зарлалыг татаж чадсангүй. " + ex.Message, PluginInterface.FormPlugin.HomeMessageType.MessageBox, Color.Black, false, false, true);
                }
            }

        }

        /// <summary>
        /// Opens the ad at todayAdIndex in the AdsPanel.AdsOneForm module, passing its PromotionID
        /// and trimmed detail_url. It needs a non-negative suulgats_id, a selected index and a
        /// loaded todayAds. The first two checks show a message box when they fail; a null todayAds
        /// does nothing.
        /// </summary>
        private void OpenSelectedItem(object sender, EventArgs e)
        {
            if (PluginInterface.FormPlugin.DefaultSettings.suulgats_id < 0)
            {
                MessageBox.Show(this.ParentForm, "Зарлал харахын тулд борлуулалтын цэгтэй холбогдсон байх шаардлагатай.");
                return;
            }

            // A negative todayAdIndex (no row chosen) is treated as no announcement being open.
            if (todayAdIndex < 0)
            {
                MessageBox.Show(this.ParentForm, "Одоогоор нээхээр сонгосон (ажиллаж байгаа) зарлал байхгүй байна.");
                return;
            }

            // The index is used as it stands and must lie within todayAds.Rows. This holds when
            // OnMessageClick found it by scanning the same table.
            if (todayAds != null)
            {
                int prop_promotion_id = Convert.ToInt32(todayAds.Rows[todayAdIndex]["PromotionID"]);
                string prop_detail_url =
                    todayAds.Rows[todayAdIndex]["detail_url"].ToString().Trim();
                object[] poss = new object[] { prop_promotion_id, prop_detail_url };

                // A null resultList from ShowModule is treated as a failure to show the ad.
                if (PluginInterface.FormPlugin.ShowModule("AdsPanel.AdsOneForm", poss).resultList == null)
                {
                    MessageBox.Show(this.ParentForm, "Зарлал харуулж чадсангүй.");
                }
            }
        }

        /// <summary>Today's ads (tb_ads) as LoadAdItems fetched them, and the row OpenSelectedItem opens.</summary>
        private DataTable todayAds;
        /// <summary>
        /// -1 means no row is chosen; OnMessageClick sets it to a row of todayAds just before
        /// opening it.
        /// </summary>
        private int todayAdIndex = -1;

        /// <summary>
        /// One of today's ads, posted by LoadAdItems as a home message. A click on the message selects
        /// its row and opens it as a click on the panel does.
        /// </summary>
        internal sealed class AdsItem
        {
            /// <summary>
            /// Set by LoadAdItems to the panel whose todayAds and OpenSelectedItem the click uses.
            /// </summary>
            public AdsPanel owner;
            /// <summary>
            /// this_ads_id is the trimmed ID column, which OnMessageClick matches against todayAds
            /// to find the row.
            /// </summary>
            public string this_ads_id, prop_tag, prop_picture_url, prop_text, prop_url, prop_detail_url;
            public DateTime prop_start_time;
            public int prop_promotion_id;

            /// <summary>
            /// The row is found by ID rather than by position, so the click opens the right ad
            /// while todayAds holds the table the item came from. If no row matches, or todayAds is
            /// null, nothing happens. A duplicate ID selects the first matching row.
            /// </summary>
            public void OnMessageClick(object submitted_input, IctaaSendResult result)
            {
                DataTable ads = owner.todayAds;
                for (int i = 0; ads != null && i < ads.Rows.Count; i++)
                {
                    if (ads.Rows[i]["ID"].ToString().Trim() == this_ads_id)
                    {
                        owner.todayAdIndex = i;
                        owner.OpenSelectedItem(owner, EventArgs.Empty);
                        return;
                    }
                }
            }
        }
    }
}
