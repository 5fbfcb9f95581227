/*
 * Runs the panel's background jobs as BackgroundWorker DoWork handlers, each with its own empty or
 * small RunWorkerCompleted handler. One group works with the inner SQL database: it resends VAT
 * records, deletes EMD constants, updates taxpayer flags and counts queued sync rows. A second
 * group calls the web API for cashier and device counts and for settings sync. A third group
 * fetches announcement, background and advert pictures by URL, caching each as a file under
 * StartupPath\__adsimg whose name carries an id and a date, so a changed picture gets a new file.
 * The jobs share state through instance fields such as orion_partner_id, cachedWarehouseId,
 * cityPayer, announcementImage and the isAnnouncement* flags. LoadAnnouncementImage fills
 * announcementImage, OnAnnouncementLoaded judges it, and ShowStartupAnnouncement needs it
 * non-null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Data.SqlClient;
using System.Data;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using PluginInterface;
using EMD_Staffs;

namespace AdsPanel
{
    public partial class AdsPanel : UserControl
    {
        #region sync
        /// <summary>
        /// Loads the records due for checking into TABLE_1 and makes sure an EMD token exists. For
        /// each row it asks EMD whether the record was sent and calls PUT_VAT when it was not. It
        /// then stores sent and resent stamps for the VAT bill through di_Check_Emd_Err_1_DB, one
        /// row at a time, and logs a summary at the end. Failures are written with
        /// ExecuteNonQuerySafe on the same open connection, which is closed on every exit after it
        /// is opened.
        /// </summary>
        private void ProcessVatRecords(object sender, DoWorkEventArgs e)
        {
            // A null connection ends the job at once, with nothing logged here and no rows
            // touched.
            SqlConnection conn = OpenInnerDbConnection();
            if (conn == null) return;
            SqlCommand cmd = null;
            int succ_count = 0, error_count = 0;
            EMD_Common_Output out_result;
            object sent_date, resent_date;

            DataSet ds = new DataSet();
            string TABLE_1 = "1130f1e0-d828-4ac0-9110-22d7d669ea4d";
            // @dravonix_id_1635049293 limits the fetch to the active warehouse. The second
            // parameter, added below, gives the cut-off date.
            List<SqlParameter> list_params = new List<SqlParameter>(); FormPlugin.AddParam(list_params, new SqlParameter("@dravonix_id_1635049293", SqlDbType.Int)).Value = FormPlugin.DefaultSettings.active_warehouse_id;
            string record_no, emd_jor_no, vat_bill_id;
            int row_count;
            EMD_Common_Output  output_response;
            // The cut-off is the first day of the current month, or of the previous month during
            // the first ten days. A run on day 7 of a month uses the first day of the month
            // before, and a run on day 11 uses the first of the same month. In January,
            // AddMonths(-1) moves into December of the previous year, so the year changes as well.
            DateTime temp_dt = DateTime.Now;
            if (temp_dt.Day <= 10) temp_dt = temp_dt.AddMonths(-1);
            FormPlugin.AddParam(list_params, new SqlParameter("@dravonix_id_1015332911", SqlDbType.DateTime)).Value = new DateTime(temp_dt.Year, temp_dt.Month, 1);

            // When the fill fails, the connection is closed and the job returns without logging
            // anything of its own.
            if (!FormPlugin.fillQuery12(ds, "Check_Emd_Err_1_DB", TABLE_1, conn, list_params, null, CommandType.Text))
            {
                try { conn.Close(); }
                catch { }
                return;
            }

            // A token is fetched only when EMD_Staffs.Actions.emd_token is null, so a token left
            // by an earlier run is reused. A failed fetch stores its message and ends the job
            // before any row is read.
            if (EMD_Staffs.Actions.emd_token == null)
            {
                output_response = EMD_Staffs.Actions.EMD_Get_Token(FormPlugin.DefaultSettings.nd_username, FormPlugin.DefaultSettings.nd_password);
                if (!output_response.is_succeeded)
                {
                    ExecuteNonQuerySafe(output_response.msg, conn);
                    try { conn.Close(); }
                    catch { }
                    return;
                }
            }

            // Both counters start from zero, so the figures in the closing messages cover this run
            // only.
            error_count = 0;
            succ_count = 0;
            foreach (DataRow row in ds.Tables[TABLE_1].Rows)
            {
                // The three ids are cleared for each row before they are read, so a value from the
                // previous row cannot reach this row's update or log text.
                record_no = string.Empty;
                emd_jor_no = string.Empty;
                vat_bill_id = string.Empty;
                record_no = row[StringLookup.bp(-1312302949)].ToString();
                emd_jor_no = row[StringLookup.bp(-1312302962)].ToString();
                vat_bill_id = row[StringLookup.bp(-1312304800)].ToString();
                string emd_jor_office_orgn_no = row[StringLookup.bp(-1312302986)].ToString();
                // A failed check counts as an error and skips the update for this row with
                // continue, so the row gets no stamps this run and is picked up again next time.
                out_result = EMD_Staffs.Actions.EMD3_CheckIfJorSent(emd_jor_no, emd_jor_office_orgn_no);
                if (!out_result.is_succeeded)
                {
                    error_count++;
                    ExecuteNonQuerySafe(emd_jor_no + ": " + out_result.msg, conn);
                    continue;
                }

                // Both stamps start as DBNull.Value, so any stamp that is not set reaches the
                // stored procedure as a database NULL.
                sent_date = DBNull.Value;
                resent_date = DBNull.Value;

                // When EMD says the record was not sent, PUT_VAT is called. When EMD says it was
                // sent, the row is stamped as sent and counted as a success without sending again.
                if (!out_result.bool_result)
                {
                    // PUT_VAT gets the VAT bill id, this connection, null and the record number,
                    // and reports success and a message in VAT_Common_Output.
                    EBarimt_Staffs.VAT_Common_Output put_result = EBarimt_Staffs.Actions.PUT_VAT(vat_bill_id, conn, null, record_no);
                    if (!put_result.is_succeeded)
                    {
                        // When the send fails, the text of its message decides whether the row
                        // is still stamped as sent or resent. A row left with neither stamp counts
                        // as an error.
                        if (put_result.msg.Contains("ебаримт"))
                        {
                            sent_date = DateTime.Now;
                            ++succ_count;
                        }
                        // Both texts can match one message. The row then gets both stamps, adds
                        // one to succ_count through the first check, and is not counted as an
                        // error.
                        if (put_result.msg.Contains("2 дахин"))
                        {
                            resent_date = DateTime.Now;
                        }
                        if (resent_date == DBNull.Value &&
                            sent_date == DBNull.Value)
                        {
                            error_count++;
                        }
                    }
                    else
                    {
                        // A successful send stamps the row as sent with the current time.
                        ++succ_count;
                        sent_date = DateTime.Now;
                    }
                }
                else
                {
                    ++succ_count;
                    sent_date = DateTime.Now;
                }

                // A new command is built for every row and disposed after its update, so no
                // parameters carry over from one row to the next.
                cmd = new SqlCommand("di_Check_Emd_Err_1_DB", conn);
                cmd.Parameters.Add("@dravonix_id_-220956704", SqlDbType.NVarChar, 50).Value = vat_bill_id;
                // A stamp still holding DBNull.Value is stored as NULL. A row with both stamps
                // NULL is still written, with the user id.
                cmd.Parameters.Add("@dravonix_id_588051029", SqlDbType.DateTime).Value = sent_date;
                cmd.Parameters.Add("@dravonix_id_-1364368078", SqlDbType.DateTime).Value = resent_date;
                cmd.Parameters.Add("@dravonix_id_-2144110137", SqlDbType.Int).Value = FormPlugin.UserID;
                try
                { cmd.ExecuteNonQuery(); }
                catch (SqlException exc)
                {
                    // An SQL error on any row stops the whole loop. Rows after it are not
                    // processed, and no summary is logged because the return comes before the
                    // writeLog calls.
                    ExecuteNonQuerySafe(record_no + " - checkemd 6.2: " + exc.Message, conn);
                    try { conn.Close(); }
                    catch { }
                    return;
                }
                cmd.Parameters.Clear(); cmd.Dispose(); cmd = null;
                // Each row adds a 100 ms pause, so 50 rows take at least 5 seconds on top of the
                // EMD and VAT calls.
                Thread.Sleep(100);
            }
            try { conn.Close(); }
            catch { }
            // Only the error count is shown here, in red, and only when it is above zero.
            if (error_count > 0)
            {
                writeLog(error_count.ToString() + " НӨАТ-т орлогоо ЕБаримт-д илгээхэд алдаа гарлаа. Төв цэсний Хяналт хэсгээс шалгана уу. ",
                    FormPlugin.HomeMessageType.Oper, Color.Red, false, true, false, null, string.Empty, new Font("Pala", 10));
            }
            // The first figure counts every row fetched. For example, 10 rows with 7 sent and 3 failed
            // report 10, 7 and 3.
            row_count = ds.Tables[TABLE_1].Rows.Count;
            // When the fetch returned no rows, nothing is logged at all. Because rows that failed
            // the EMD check are counted only as errors, succ_count plus error_count can be lower
            // than row_count only when a PUT_VAT message matched neither text.
            if (row_count > 0)
            {
                writeLog(row_count.ToString() + " тооцоо НӨАТ-т орлогоо нь илгээгдэхгүй байна. " +
                    succ_count.ToString() + " амжилттай илгээлээ. " +
                    error_count.ToString() + " тооцоо илгээхэд алдаа гарлаа. Төв цэсний Хяналт хэсгээс шалгана уу.",
                    FormPlugin.HomeMessageType.Oper, Color.Red, false, false, true, null, string.Empty, new Font("Pala", 10));
            }

        }
        /// <summary>
        /// Does nothing. The VAT job reports everything itself through writeLog and
        /// ExecuteNonQuerySafe.
        /// </summary>
        private void OnVatProcessCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }


        /// <summary>
        /// Runs the stored procedure del_EMD_Consts once on the inner database, then disposes the
        /// command and closes the connection.
        /// </summary>
        private void RunSqlCommand(object sender, DoWorkEventArgs e)
        {
            // isEmdConstsRun is set here and is not cleared by this method.
            isEmdConstsRun = true;
            // The flag set above stays true even when the connection cannot be opened and the
            // method returns here.
            SqlConnection conn = OpenInnerDbConnection();
            if (conn == null) return;

            SqlCommand cmd = new SqlCommand("del_EMD_Consts", conn);
            try
            { cmd.ExecuteNonQuery(); }
            catch (SqlException exc)
            {

                // The SQL error is stored with the "#INV0124" prefix. The method still disposes
                // the command and closes the connection afterwards.
                ExecuteNonQuerySafe("#INV0124: " + exc.Message, conn);
            }
            cmd.Dispose();
            try { conn.Close(); }
            catch { }
        }
        #endregion

        /// <summary>
        /// Checks, through the web API, that the partner's default warehouse matches the active
        /// warehouse. When it does, the method counts cashiers with is_involved=0 for this company
        /// and the local name "Menuulj", then logs the count. A positive count gives a green
        /// message whose click opens a module, and zero gives a plain black message.
        /// </summary>
        private void CountUnlinkedCashiers(object sender, DoWorkEventArgs e)
        {
            // Both ids use -1 to mean unknown. Without either of them nothing is queried and
            // isActive is left as it is.
            if (FormPlugin.DefaultSettings.active_warehouse_id == -1 || orion_partner_id == -1) return;
            FormPlugin.exec_sql_input input;
            System.Collections.Generic.List<System.Collections.Generic.List<object>> outList;
            int out_val;
            string out_result;
            // cachedWarehouseId at -1 means the partner's default warehouse has not been read yet.
            // Once a value is stored, later runs skip this web API call.
            if (cachedWarehouseId == -1)
            {
                input = new FormPlugin.exec_sql_input(); input.db_name = "StaffGlobalDB";
                // orion_partner_id is an int, so the text placed into the query is only its
                // digits.
                input.query = "SELECT DefaultWarehouseID FROM Dravonix_Partner WHERE ID=" + orion_partner_id.ToString();
                out_result = FormPlugin.GetResultFromWebapi("exec_sql_query", JsonConvert.SerializeObject(input), "store Ramadan", true);
                if (input.sql_params != null) input.sql_params.Clear(); input.query = string.Empty;
                // The reply is JSON rows of cells, and the first cell of the first row holds the
                // answer. The text "Null" or an empty reply means no result, and the cache stays
                // at -1 for the next run to retry.
                if (out_result != "Null" && out_result != string.Empty)
                {
                    outList = JsonConvert.DeserializeObject<System.Collections.Generic.List<System.Collections.Generic.List<object>>>(out_result);
                    if (outList.Count > 0 && outList[0].Count > 0 && !FormPlugin.NULL.Contains(outList[0][0]))
                    {
                        // A value that cannot be converted puts the cache back to -1, so the
                        // lookup is tried again next run.
                        try { cachedWarehouseId = Convert.ToInt32(outList[0][0]); }
                        catch { cachedWarehouseId = -1; }
                    }
                }
            }
            // For example, a cached warehouse 5 with active warehouse 7 sets isActive to false and
            // stops without a message. This also happens when the lookup above found nothing.
            if (cachedWarehouseId == -1 || cachedWarehouseId != FormPlugin.DefaultSettings.active_warehouse_id)
            {
                isActive = false;
                return;
            }

            // out_val starts at 0, so an unreadable or null count cell gives the zero-count
            // message.
            out_val = 0;
            input = new FormPlugin.exec_sql_input(); input.db_name = "StaffGlobalDB";
            input.query = "SELECT COUNT(ID) FROM Emd_Cashier WHERE is_involved=0 AND com_regno=@com_regno AND local_name=@local_name";
            input.add_param("@com_regno", "nvarchar", 50, FormPlugin.com_regno);
            input.add_param("@local_name", "nvarchar", 50, "Menuulj");
            out_result = FormPlugin.GetResultFromWebapi("exec_sql_query", JsonConvert.SerializeObject(input), "get_emdcashiers_count", true);
            if (input.sql_params != null) input.sql_params.Clear(); input.query = string.Empty;
            // An empty or "Null" reply returns before any message. A count of zero still logs the
            // black message.
            if (out_result != "Null" && out_result != string.Empty)
            {
                outList = JsonConvert.DeserializeObject<System.Collections.Generic.List<System.Collections.Generic.List<object>>>(out_result);
                if (outList.Count > 0 && outList[0].Count > 0 && !FormPlugin.NULL.Contains(outList[0][0]))
                {
                    try { out_val = Convert.ToInt32(outList[0][0]); }
                    catch { out_val = 0; }
                }
            }
            else return;
            // Only a positive count gets the green message with a click handler.
            if (out_val > 0)
            {
                writeLog("Цахим баримт бүртгэлгүй кассчинд холбохгүй бол техник үйлчилгээ авахад хүндрэл учруулах магадлалтай. Санхүү-Бусад-Цахим баримт хэсгээс холбох боломжтой. Холбох шаардлагатай кассчин: " 
                    + out_val.ToString(), FormPlugin.HomeMessageType.Info, System.Drawing.Color.Green, true, true, false, (s, r) =>
                    {
                        // Clicking the message opens the module with this id.
                        FormPlugin.ShowModule("6f3fa741-b5cb-41b7-b4c6-244d856ee706");
                    }, string.Empty, null);
            }
            else writeLog("Сервер дээр бүртгэлтэй, Төхөөрөмж дээр бүртгээгүй цахим кассчин: " 
                + out_val.ToString(), FormPlugin.HomeMessageType.Info, System.Drawing.Color.Black, false, true, false, null, string.Empty, null);
        }
        /// <summary>
        /// Counts devices with is_involved=0 for this company, this database name and this server
        /// through the web API, then logs the count under HomeMessageType.Dual. The text is the
        /// same either way. A positive count is green and opens a module on click, and zero is
        /// black with no action. An empty or "Null" reply logs nothing.
        /// </summary>
        private void CheckLicense(object sender, DoWorkEventArgs e)
        {
            int out_val = 0;

            FormPlugin.exec_sql_input input = new FormPlugin.exec_sql_input(); input.db_name = "StaffGlobalDB";
            input.query = "SELECT COUNT(ID) FROM Dravonix_Devices WHERE is_involved=0 AND com_regno=@com_regno AND device_name=@device_name AND com_id=@com_id";
            input.add_param("@com_regno", "nvarchar", 50, FormPlugin.com_regno);
            // The device name sent is the name of the database the main connection is using.
            input.add_param("@device_name", "nvarchar", 50, FormPlugin.DBRes.conn.Database);
            input.add_param("@com_id", "nvarchar", 50, FormPlugin.com_server);
            input.add_param("@local_name", "nvarchar", 50, StringLookup.bp(-1312315689));
            string out_result = FormPlugin.GetResultFromWebapi("exec_sql_query", JsonConvert.SerializeObject(input), "get_dual_servers", true);
            if (input.sql_params != null) input.sql_params.Clear(); input.query = string.Empty;
            if (out_result != "Null" && out_result != string.Empty)
            {
                System.Collections.Generic.List<System.Collections.Generic.List<object>> outList = JsonConvert.DeserializeObject<System.Collections.Generic.List<System.Collections.Generic.List<object>>>(out_result);
                if (outList.Count > 0 && outList[0].Count > 0 && !FormPlugin.NULL.Contains(outList[0][0]))
                {
                    // A cell that cannot be converted gives 0, so it takes the black, no-action
                    // branch.
                    try { out_val = Convert.ToInt32(outList[0][0]); }
                    catch { out_val = 0; }
                }
            }
            else return;
            if (out_val > 0)
            {
                writeLog("Нөөц холболт хийгээгүй, тусламж түр зогсоосон төхөөрөмж байна: " 
                    + out_val.ToString(), FormPlugin.HomeMessageType.Dual, Color.Green, false, true, false, (s, r) =>
                        {
                            FormPlugin.ShowModule("d61679f3-05ab-4f10-b42b-20e9087cf92d");
                        }, string.Empty, null);
            }
            else writeLog("Нөөц холболт хийгээгүй, тусламж түр зогсоосон төхөөрөмж байна: " 
                + out_val.ToString(), FormPlugin.HomeMessageType.Dual, Color.Black, false, true, false, null, string.Empty, null);
        }

        /// <summary>
        /// True once the startup announcement image is loaded and can be shown.
        /// </summary>
        private bool IsAnnouncementLoaded()
        {
            return isAnnouncementReady;
        }
        /// <summary>
        /// OnAnnouncementLoaded sets this flag to true once announcementImage holds a picture and
        /// imageUrl is not empty.
        /// </summary>
        private void SetAnnouncementLoaded(bool value)
        {
            isAnnouncementReady = value;
        }

        /// <summary>
        /// Reads the announcement row for this company, database, server and warehouse, keeping the
        /// URL, version id and date in the fields imageUrl, imageVersion and imageDate. It takes
        /// the picture from the cache file named after those values, or downloads and caches it.
        /// The picture ends up in announcementImage, which OnAnnouncementLoaded checks when this
        /// work has finished.
        /// </summary>
        private void LoadAnnouncementImage(object sender, DoWorkEventArgs e)
        {
            // With no token the job does nothing, and the fields keep whatever they already held.
            if (FormPlugin.orion_token == string.Empty) return;
            FormPlugin.exec_sql_input input = new FormPlugin.exec_sql_input(); input.db_name = "StaffGlobalDB";
            // defaultTitle is placed into the database name inside the query text. The other
            // values go in as parameters.
            input.query = "SELECT TOP 1 [ForRamadanJpgURL] ,[ForRamadanJpgID],ForRamadanJpgTill_ByDate FROM [StaffGlobalDB." + defaultTitle + "].[dbo].[Dravonix_Partner] WHERE com_regno=@com_regno and com_dbname=@com_dbname AND com_server=@com_server and DefaultWarehouseID=@DefaultWarehouseID";
            input.add_param("@com_regno", "nvarchar", 50, FormPlugin.com_regno);
            input.add_param("@com_dbname", "nvarchar", 50, FormPlugin.DBRes.conn.Database);
            input.add_param("@com_server", "nvarchar", 50, FormPlugin.com_server);
            input.add_param("@DefaultWarehouseID", "int", 0, FormPlugin.DefaultSettings.active_warehouse_id);
            string out_result = FormPlugin.GetResultFromWebapi("exec_sql_query", JsonConvert.SerializeObject(input), "get_dravonix_Ramadan", true);
            if (input.sql_params != null) input.sql_params.Clear(); input.query = string.Empty;
            if (out_result != "Null" && out_result != string.Empty)
            {
                System.Collections.Generic.List<System.Collections.Generic.List<object>> outList = JsonConvert.DeserializeObject<System.Collections.Generic.List<System.Collections.Generic.List<object>>>(out_result);
                if (outList.Count > 0)
                {
                    // The reply row is read in the query's column order: URL, id, date. A cell
                    // holding the text "NULL" leaves its field unchanged.
                    if (outList[0][1].ToString().Trim() != "NULL")
                    {
                        try { imageVersion = Convert.ToInt32(outList[0][1]); }
                        catch { }
                    }
                    if (outList[0][0].ToString().Trim() != "NULL")
                    {
                        imageUrl = outList[0][0].ToString().Trim();
                    }
                    if (outList[0][2].ToString().Trim() != "NULL")
                    {
                        try { imageDate = Convert.ToDateTime(outList[0][2]); }
                        catch { imageDate = DateTime.Now; }
                    }
                }
            }
            else return;
            // An empty URL, whether from the reply or from the field's earlier value, ends the job
            // with no picture.
            if (imageUrl == string.Empty) return;
            string banner_file_name = string.Empty, ext_banner = string.Empty;
            // The extension comes from the last part of the URL after '/'. A last part
            // "banner.JPG" gives ".jpg", and a URL ending in '/' has an empty last part, so the
            // job returns.
            string[] banner_url = imageUrl.Split('/');
            if (banner_url.Length > 0 && banner_url[banner_url.Length - 1].Trim() != string.Empty)
                ext_banner = Path.GetExtension(banner_url[banner_url.Length - 1].Trim()).ToLower();
            else return;
            // Shown as a worked example, version 3 and a .png URL give the prefix, then
            // defaultTitle, then " _ 3 _ ", the date as yyyy-MM-dd, then ".png". The spaces around
            // each underscore are part of the name. A new version or date makes a new name, so an
            // older cached file is not reused.
            banner_file_name = "dravonix_id_-1514888852" + defaultTitle + " _ " + imageVersion.ToString() + " _ " + String.Format("{0:yyyy-MM-dd}", imageDate) + ext_banner;
            // A cached file is used first. Image.FromFile keeps the file open for as long as the
            // image lives. GDI+ (FromFile, Save) takes the path as it is given, so these name the
            // folder with '/', which Windows reads as well.
            if (File.Exists(Application.StartupPath + "\\__adsimg\\" + banner_file_name))
            {
                try { announcementImage = Image.FromFile(Application.StartupPath + "/__adsimg/" + banner_file_name); }
                catch { announcementImage = null; }
            }
            // The download runs only when no cached file could be loaded. A picture already held
            // in announcementImage from before also skips it.
            if (announcementImage == null)
            {
                WebRequest req = WebRequest.Create(imageUrl);
                try
                {
                    using (WebResponse wr = req.GetResponse())
                        using (Stream redirectedStream_ = wr.GetResponseStream()) announcementImage = System.Drawing.Image.FromStream(redirectedStream_);
                }
                catch
                {
                    // A failed download leaves announcementImage null, which OnAnnouncementLoaded
                    // treats as having no announcement.
                    return;
                }
                try
                {
                    // Only .jpg, .jpeg, .png and .bmp are written to the cache. Other extensions
                    // are shown from memory but downloaded again on every run. A save error is
                    // ignored, and the downloaded picture is still used.
                    if (ext_banner == ".jpg" || ext_banner == ".jpeg")
                        announcementImage.Save(Application.StartupPath + "/__adsimg/" + banner_file_name, System.Drawing.Imaging.ImageFormat.Jpeg);
                    if (ext_banner == ".png")
                        announcementImage.Save(Application.StartupPath + "/__adsimg/" + banner_file_name, System.Drawing.Imaging.ImageFormat.Png);
                    if (ext_banner == ".bmp")
                        announcementImage.Save(Application.StartupPath + "/__adsimg/" + banner_file_name, System.Drawing.Imaging.ImageFormat.Bmp);
                }
                catch { }
            }
        }
        /// <summary>
        /// Success marks the announcement ready. Otherwise the announcement is done at once, since no
        /// announcement will be shown.
        /// </summary>
        private void OnAnnouncementLoaded(object sender, RunWorkerCompletedEventArgs e)
        {
            if (imageUrl != string.Empty && announcementImage != null)
            {
                SetAnnouncementLoaded(true);
            }
            else
            {
                isAnnouncementDone = true; return;
            }
        }

        /// <summary>
        /// Needs announcementImage to be non-null, since it is cloned straight away. It shows the
        /// picture modally over the parent form. After OK, it reads a per-user query and opens a
        /// module with the announcement version and text.
        /// </summary>
        private void ShowStartupAnnouncement()
        {
            // Marked as shown before the dialog opens, so the flag is already true while the
            // dialog is still up.
            isAnnouncementShown = true;
            FStartupAnnouncementImg form = new FStartupAnnouncementImg();
            // The dialog gets its own copy. That lets the field's picture be disposed and cleared
            // here, which also releases a cache file opened by Image.FromFile.
            form.the_image = (Image)announcementImage.Clone();
            announcementImage.Dispose();
            announcementImage = null;
            // Both outcomes mark the announcement done, so the jobs that wait for it go on after it
            // is closed either way.
            if (form.ShowDialog(this.ParentForm) == DialogResult.OK)
            {
                isAnnouncementDone = true;
                form.Dispose();
                DataSet ds = new DataSet();
                // The query text is built around UserID and filled into a named table. A failed
                // fill returns with no message.
                if (!FormPlugin.DBRes.Fill(ds, StringLookup.bp(-1312315606) + FormPlugin.UserID.ToString() + StringLookup.bp(-1312316245), StringLookup.bp(-1312300650)))
                    return;
                // No rows for this user shows a message box and stops before the module is opened.
                if (ds.Tables[StringLookup.bp(-1312300650)].Rows.Count == 0)
                {
                    MessageBox.Show(this.ParentForm, StringLookup.bp(-1312300662));
                    return;
                }
                object[] module_args = new object[] { imageVersion, announcementText };
                // A null resultList from the module shows the same message box as the empty-rows
                // case.
                if (FormPlugin.ShowModule(StringLookup.bp(-1312299266), module_args).resultList == null)
                {
                    MessageBox.Show(this.ParentForm, StringLookup.bp(-1312300662));
                    return;
                }
            }
            else
            {
                isAnnouncementDone = true;
                form.Dispose();
            }
        }

        /// <summary>
        /// Fills the picture cache for each row of dt_AMAR_Reclams_Huge. Each row gives a URL in
        /// column "j" and name parts in columns "c", "g", "e" and "a". The method downloads only
        /// files that are not already on disk and keeps no picture in memory.
        /// </summary>
        private void DownloadReclamImages(object sender, DoWorkEventArgs e)
        {
            // When the table has not been loaded, there is nothing to fetch.
            if (dt_AMAR_Reclams_Huge == null) return;

            string ext, file_name;
            string[] banner_url;
            foreach (DataRow row in dt_AMAR_Reclams_Huge.Rows)
            {
                file_name = string.Empty;
                ext = string.Empty;
                // A row whose URL ends in '/' or is empty has no last part. It is skipped, and the
                // loop goes on to the next row.
                banner_url = row["j"].ToString().Split('/');
                if (banner_url.Length > 0 && banner_url[banner_url.Length - 1].Trim() != string.Empty)
                {
                    ext = Path.GetExtension(banner_url[banner_url.Length - 1].Trim()).ToLower();
                    // The file name joins the prefix, columns c, g and e, and column a formatted
                    // as yyyy-MM-dd with the extension, separated by " _ ". A change in any of
                    // these values gives a new cache file.
                    file_name = "dravonix_id_-1514888852" + row["c"].ToString() + " _ " + row["g"].ToString() + " _ " + row["e"].ToString() + " _ " + String.Format("{0:yyyy-MM-dd}", row["a"]) + ext;

                    if (!File.Exists(Application.StartupPath + "\\__adsimg\\" + file_name))
                    {
                        Image img = null;
                        WebRequest req = WebRequest.Create(row["j"].ToString());
                        try
                        {
                            using (WebResponse wr = req.GetResponse())
                            using (Stream redirectedStream = wr.GetResponseStream()) img = System.Drawing.Image.FromStream(redirectedStream);
                        }
                        catch
                        {
                            // A failed download ends the whole pass, so later rows are not tried
                            // until the next run.
                            return;
                        }
                        // The file's existence is checked again after the download, so a file that
                        // appeared in the meantime is not overwritten.
                        if (!File.Exists(Application.StartupPath + "\\__adsimg\\" + file_name))
                        {
                            try
                            {
                                if (ext == ".jpg" || ext == ".jpeg")
                                    img.Save(Application.StartupPath + "/__adsimg/" + file_name, System.Drawing.Imaging.ImageFormat.Jpeg);
                                if (ext == ".png")
                                    img.Save(Application.StartupPath + "/__adsimg/" + file_name, System.Drawing.Imaging.ImageFormat.Png);
                                if (ext == ".bmp")
                                    img.Save(Application.StartupPath + "/__adsimg/" + file_name, System.Drawing.Imaging.ImageFormat.Bmp);
                            }
                            catch { }
                        }
                        // The downloaded picture is disposed whether or not it was saved, because
                        // this job only fills the cache.
                        img.Dispose(); img = null;
                    }
                }
            }
        }



        /// <summary>
        /// Works like LoadAnnouncementImage, but uses the app_url, app_id and String1 columns and
        /// keeps the picture in img_Main_Back. The cache file name starts with file_name, which is
        /// "NO_NAME" here, and the same value is placed in the database name of the query.
        /// </summary>
        private void LoadMainBackground(object sender, DoWorkEventArgs e)
        {
            // The loaded flag is set at the start, before any return, so it is true even when no
            // picture was found or fetched.
            is_Img_Main_Back_Loaded = true;
            int is_ramadan_id = -1;
            string app_url = string.Empty;
            // Defaults of -1 and the current time stay in place when the reply cells hold the text
            // "NULL". For example, a reply with only a URL gives the name part " _ -1 _ " plus
            // today's date. That name changes every day, so the picture is downloaded again each
            // day.
            DateTime is_ramadan_bydate = DateTime.Now;
            string file_name = "NO_NAME";
            if (FormPlugin.orion_token == string.Empty) return;
            FormPlugin.exec_sql_input input = new FormPlugin.exec_sql_input(); input.db_name = "StaffGlobalDB";
            input.query = "SELECT TOP 1 [app_url] ,[app_id] ,String1 FROM [StaffGlobalDB." + file_name + "].[dbo].[Dravonix_Partner] WHERE com_regno=@com_regno and com_dbname=@com_dbname AND com_server=@com_server and lang=@lang";
            input.add_param("@com_regno", "nvarchar", 50, FormPlugin.com_regno);
            input.add_param("@com_dbname", "nvarchar", 50, FormPlugin.DBRes.conn.Database);
            input.add_param("@com_server", "nvarchar", 50, FormPlugin.com_server);
            input.add_param("@lang", "int", 0, FormPlugin.DefaultSettings.active_warehouse_id);
            string out_result = FormPlugin.GetResultFromWebapi("exec_sql_query", JsonConvert.SerializeObject(input), "get_dravonix_Ramadan", true);
            if (input.sql_params != null) input.sql_params.Clear(); input.query = string.Empty;
            if (out_result != "Null" && out_result != string.Empty)
            {
                System.Collections.Generic.List<System.Collections.Generic.List<object>> outList = JsonConvert.DeserializeObject<System.Collections.Generic.List<System.Collections.Generic.List<object>>>(out_result);
                if (outList.Count > 0)
                {
                    if (outList[0][1].ToString().Trim() != "NULL")
                    {
                        try { is_ramadan_id = Convert.ToInt32(outList[0][1]); }
                        catch { }
                    }
                    if (outList[0][0].ToString().Trim() != "NULL")
                    {
                        app_url = outList[0][0].ToString().Trim();
                    }
                    if (outList[0][2].ToString().Trim() != "NULL")
                    {
                        try { is_ramadan_bydate = Convert.ToDateTime(outList[0][2]); }
                        catch { is_ramadan_bydate = DateTime.Now; }
                    }
                }
            }
            else return;
            
            string banner_file_name = string.Empty, ext_banner = string.Empty;
            // An empty app_url splits into one empty part and the job returns. So no URL means no
            // picture and no request.
            string[] banner_url = app_url.Split('/');
            if (banner_url.Length > 0 && banner_url[banner_url.Length - 1].Trim() != string.Empty)
                ext_banner = Path.GetExtension(banner_url[banner_url.Length - 1].Trim()).ToLower();
            else return;
            
            banner_file_name = "dravonix_id_-1514888852" + file_name + " _ " + is_ramadan_id.ToString() + " _ " + String.Format("{0:yyyy-MM-dd}", is_ramadan_bydate) + ext_banner;

            // A cached file is loaded with Image.FromFile, and the file stays open while
            // img_Main_Back uses that picture.
            if (File.Exists(Application.StartupPath + "\\__adsimg\\" + banner_file_name))
            {
                try { img_Main_Back = Image.FromFile(Application.StartupPath + "/__adsimg/" + banner_file_name); }
                catch { img_Main_Back = null; }
            }
            if (img_Main_Back == null)
            {
                WebRequest req = WebRequest.Create(app_url);
                try
                {
                    using (WebResponse wr = req.GetResponse())
                        using (Stream redirectedStream_ = wr.GetResponseStream()) img_Main_Back = System.Drawing.Image.FromStream(redirectedStream_);
                }
                catch
                {
                    return;
                }
                // A download that produced no picture stops here before any save is tried.
                if (img_Main_Back == null) return;
                try
                {
                    if (ext_banner == ".jpg" || ext_banner == ".jpeg")
                        img_Main_Back.Save(Application.StartupPath + "/__adsimg/" + banner_file_name, System.Drawing.Imaging.ImageFormat.Jpeg);
                    if (ext_banner == ".png")
                        img_Main_Back.Save(Application.StartupPath + "/__adsimg/" + banner_file_name, System.Drawing.Imaging.ImageFormat.Png);
                    if (ext_banner == ".bmp")
                        img_Main_Back.Save(Application.StartupPath + "/__adsimg/" + banner_file_name, System.Drawing.Imaging.ImageFormat.Bmp);
                }
                catch { }
            }
        }

        /// <summary>
        /// Loads the login background in the same way as the main background. It uses the
        /// partner's login_back columns and keeps the result in img_LoginBack.
        /// </summary>
        private void LoadLoginBackground(object sender, DoWorkEventArgs e)
        {
            is_Img_LoginBack_Loaded = true;
            int login_back_id = -1;
            string login_back_url = string.Empty;
            DateTime login_back_date = DateTime.Now;
            if (FormPlugin.orion_token == string.Empty) return;
            FormPlugin.exec_sql_input input = new FormPlugin.exec_sql_input(); input.db_name = "StaffGlobalDB";
            input.query = "SELECT TOP 1 [login_back_url] ,[login_back_id] ,login_back_date FROM [dbo].[Dravonix_Partner] WHERE com_regno=@com_regno and com_dbname=@com_dbname AND com_server=@com_server";
            input.add_param("@com_regno", "nvarchar", 50, FormPlugin.com_regno);
            input.add_param("@com_dbname", "nvarchar", 50, FormPlugin.DBRes.conn.Database);
            input.add_param("@com_server", "nvarchar", 50, FormPlugin.com_server);
            string out_result = FormPlugin.GetResultFromWebapi("exec_sql_query", JsonConvert.SerializeObject(input), "get_login_back", true);
            if (input.sql_params != null) input.sql_params.Clear(); input.query = string.Empty;
            if (out_result != "Null" && out_result != string.Empty)
            {
                System.Collections.Generic.List<System.Collections.Generic.List<object>> outList = JsonConvert.DeserializeObject<System.Collections.Generic.List<System.Collections.Generic.List<object>>>(out_result);
                if (outList.Count > 0)
                {
                    // Cells here are checked against FormPlugin.NULL instead of the text "NULL",
                    // so a JSON null (which deserializes to null) or DBNull counts as empty.
                    if (!FormPlugin.NULL.Contains(outList[0][1]))
                    {
                        try { login_back_id = Convert.ToInt32(outList[0][1]); }
                        catch { }
                    }
                    if (!FormPlugin.NULL.Contains(outList[0][0]))
                    {
                        login_back_url = outList[0][0].ToString().Trim();
                    }
                    if (!FormPlugin.NULL.Contains(outList[0][2]))
                    {
                        try { login_back_date = Convert.ToDateTime(outList[0][2]); }
                        catch { login_back_date = DateTime.Now; }
                    }
                }
            }
            else return;

            string banner_file_name = string.Empty, ext_banner = string.Empty;
            string[] banner_url = login_back_url.Split('/');
            if (banner_url.Length > 0 && banner_url[banner_url.Length - 1].Trim() != string.Empty)
                ext_banner = Path.GetExtension(banner_url[banner_url.Length - 1].Trim()).ToLower();
            else return;

            // This name has no prefix. Id 4 and a .png URL give "login_back _ 4 _ " followed by
            // the date and ".png".
            banner_file_name = "login_back _ " + login_back_id.ToString() + " _ " + String.Format("{0:yyyy-MM-dd}", login_back_date) + ext_banner;

            if (File.Exists(Application.StartupPath + "\\__adsimg\\" + banner_file_name))
            {
                try { img_LoginBack = Image.FromFile(Application.StartupPath + "/__adsimg/" + banner_file_name); }
                catch { img_LoginBack = null; }
            }
            if (img_LoginBack == null)
            {
                WebRequest req = WebRequest.Create(login_back_url);
                try
                {
                    using (WebResponse wr = req.GetResponse())
                        using (Stream redirectedStream_ = wr.GetResponseStream()) img_LoginBack = System.Drawing.Image.FromStream(redirectedStream_);
                }
                catch
                {
                    // A failed download leaves img_LoginBack null, and nothing is saved.
                    return;
                }
                if (img_LoginBack == null) return;
                try
                {
                    if (ext_banner == ".jpg" || ext_banner == ".jpeg")
                        img_LoginBack.Save(Application.StartupPath + "/__adsimg/" + banner_file_name, System.Drawing.Imaging.ImageFormat.Jpeg);
                    if (ext_banner == ".png")
                        img_LoginBack.Save(Application.StartupPath + "/__adsimg/" + banner_file_name, System.Drawing.Imaging.ImageFormat.Png);
                    if (ext_banner == ".bmp")
                        img_LoginBack.Save(Application.StartupPath + "/__adsimg/" + banner_file_name, System.Drawing.Imaging.ImageFormat.Bmp);
                }
                catch { }
            }
        }

        /// <summary>
        /// Needs an internet connection. It looks up the company's register number on the tax name
        /// service and keeps the city-tax flag in cityPayer. It then writes the VAT and city-tax
        /// flags to the local table. When the update succeeded and the VAT flag changed, it stores
        /// the new flag in DefaultSettings and passes "SaveAPIsettings" to ExecuteNonQuerySafe.
        /// </summary>
        private void SyncTaxpayerStatus(object sender, DoWorkEventArgs e)
        {
            if (!FormPlugin.CheckForInternetConnection())
            {
                return;
            }
            // For the three placeholder register numbers, the number stored in the database is
            // read as well. The job goes on only if that value is also one of the placeholders.
            if ((FormPlugin.com_regno.ToString() == "REGNO_PLACEHOLDER_1") || (FormPlugin.com_regno.ToString() == "REGNO_PLACEHOLDER_2") || (FormPlugin.com_regno.ToString() == "REGNO_PLACEHOLDER_3"))
            {
                string regno = string.Empty;
                DataSet regnoSet = new DataSet();
                FormPlugin.DBRes.Fill(regnoSet, "REGNO_QUERY_PLACEHOLDER", "tmpReturn");
                // The first cell of the first row is read. A null cell leaves regno empty, which
                // matches no placeholder, so the method returns.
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
            // leaves cityPayer and the settings untouched.
            FormPlugin.TaxNameServiceRes res = FormPlugin.GetCompanyNameFromServer2(FormPlugin.com_regno.ToString().Trim());
            if ((res == null) || !res.found)
            {
                return;
            }
            // cityPayer is set before the database update, so it keeps the city-tax flag even if the
            // update fails. SendSyncLog sends it as @hand_olgogc.
            cityPayer = res.citypayer;
            // If the connection cannot be opened, cityPayer has already been set but the table and
            // settings are not changed.
            SqlConnection connection = OpenInnerDbConnection();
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
            // After a failed update the stored VAT setting is neither changed nor saved.
            bool updateFailed = false;
            try
            {
                command.ExecuteNonQuery();
            }
            catch (SqlException exception)
            {
                // The connection is closed here and again below. Both closes are wrapped in try so
                // that a second close does no harm.
                try
                {
                    connection.Close();
                }
                catch
                {
                }
                updateFailed = true;
                writeLog("ERROR!!! Талбараас бүртгэлтэй этгээдийн ХХОА/НӨАТ төлөгч/ эсэх агуулга татахад алдаа гарлаа: " + exception.Message, FormPlugin.HomeMessageType.error, Color.Black, false, true, true, null, string.Empty, null);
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
            // For example, with the stored flag false, a reply with vatpayer true and a successful
            // update, the setting becomes true. If the flags already match, nothing is saved.
            if (!updateFailed && (FormPlugin.DefaultSettings.is_VAT_tulugch != res.vatpayer))
            {
                FormPlugin.DefaultSettings.is_VAT_tulugch = res.vatpayer;
                ExecuteNonQuerySafe("SaveAPIsettings", FormPlugin.DBRes.conn);
            }
        }

        /// <summary>
        /// Public entry point that passes both arguments on to SendSyncLog unchanged.
        /// </summary>
        public void SRLOG(string action_code, string log_msg)
        {
            SendSyncLog(action_code, log_msg);
        }

        /// <summary>
        /// Steps run in order. First, resolve the partner id once. Second, work out the time value
        /// in erpOhno. Third, push the terminal settings. Fourth, for action "2", send the
        /// statement detail. A failed step logs through ExecuteNonQuerySafe and returns.
        /// </summary>
        private void SendSyncLog(string actionCode, string syncNote)
        {
            // When FormPlugin.NULL is empty it is filled with DBNull.Value and null, so every
            // later Contains check treats both as missing.
            if (FormPlugin.NULL.Count == 0)
            {
                FormPlugin.NULL.Add(DBNull.Value);
                FormPlugin.NULL.Add(null);
            }
            DataSet set = new DataSet();
            // The web API parameters are added to this instance before each webapi_dbres_fill_full
            // call. The instance is disposed on the exit paths that follow a failed call and at
            // the normal end.
            FormPlugin plugin = new FormPlugin();
            FormPlugin.Common_Output output = new FormPlugin.Common_Output();
            // -1 means the partner id is still unknown. Once it is resolved from "tbl", the field
            // keeps it, and later calls skip this check.
            if (orion_partner_id == -1)
            {
                plugin.webapi_add_sql_param("@ORG_NAME", "in", 200, FormPlugin.NULLIF(remarks, string.Empty));
                plugin.webapi_add_sql_param("@marketingregno", "in", 50, FormPlugin.com_regno);
                plugin.webapi_add_sql_param("@ADMIN_NAME", "in", 200, FormPlugin.NULLIF(buyerTin, string.Empty));
                plugin.webapi_add_sql_param("@COMP_SERVER", "in", 500, FormPlugin.NULLIF(cancelReason, string.Empty));
                plugin.webapi_add_sql_param("@is_db_online", "in", 0, FormPlugin.is_db_online);
                plugin.webapi_add_sql_param("@ADMIN_EMAIL", "in", 500, FormPlugin.NULLIF(errorDetails, string.Empty));
                plugin.webapi_add_sql_param("@is_admin_email_checked", "in", 0, FormPlugin.UserID);
                output = plugin.webapi_dbres_fill_full(set, @"ads.pos_check_org", true, "@RESULT_TABLE_NAME", "tbl", "orion_partner_id");
                if (!output.is_succeeded)
                {
                    plugin.Dispose();
                    ExecuteNonQuerySafe((output.msg != string.Empty) ? output.msg : "Контрагентыг шалгахад алдаа гарлаа", FormPlugin.DBRes.conn);
                    return;
                }
                output = null;
                // No row, or a null first cell, means the organisation has no partner number. The
                // sync stops after logging this.
                if ((set.Tables["tbl"].Rows.Count == 0) || ((set.Tables["tbl"].Rows.Count > 0) && FormPlugin.NULL.Contains(set.Tables["tbl"].Rows[0][0])))
                {
                    plugin.Dispose();
                    ExecuteNonQuerySafe("Контрагентын дугааргүй байна", FormPlugin.DBRes.conn);
                    return;
                }
                orion_partner_id = Convert.ToInt32(set.Tables["tbl"].Rows[0][0]);
            }
            // These start as DBNull.Value so that empty currentRow columns reach the server as database
            // NULL.
            object posapiId = DBNull.Value;
            object merchantIn = DBNull.Value;
            object warehouseId = DBNull.Value;
            object erpOhno = DBNull.Value;
            // currentRow supplies these values. A null cell keeps DBNull.Value, and the others are
            // converted to int or string.
            if (!FormPlugin.NULL.Contains(currentRow["posapi_id"]))
            {
                posapiId = Convert.ToInt32(currentRow["posapi_id"]);
            }
            if (!FormPlugin.NULL.Contains(currentRow["merchant_in"]))
            {
                merchantIn = currentRow["merchant_in"].ToString();
            }
            if (!FormPlugin.NULL.Contains(currentRow["active_warehouse_id_warehouse"]))
            {
                warehouseId = Convert.ToInt32(currentRow["active_warehouse_id_warehouse"]);
            }
            // With no suulgats_heseg_id in currentRow, the time value is read through the OF_DB or ORION
            // linked server, chosen by is_OF_DB. If that query fails, the method returns before
            // sending any settings.
            if (FormPlugin.NULL.Contains(currentRow["suulgats_heseg_id"]))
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
                // When the linked-server query returns a non-null value, it becomes erpOhno.
                // products_history rows with time_actioned later than that value and virtual_stock
                // 1 are then set to 0. An error in that update is only logged, and the sync goes
                // on.
                if ((set.Tables["OPENQUERY1"].Rows.Count > 0) && !FormPlugin.NULL.Contains(set.Tables["OPENQUERY1"].Rows[0][0]))
                {
                    erpOhno = set.Tables["OPENQUERY1"].Rows[0][0];
                    if (!FormPlugin.NULL.Contains(erpOhno))
                    {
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
                            ExecuteNonQuerySafe("ERROR!!! products_history -с агуулахын түүх татахад алдаа гарлаа: " + exception.Message, FormPlugin.DBRes.conn);
                        }
                        command.Parameters.Clear();
                        command.Dispose();
                    }
                }
            }
            else
            {
                // A value already held in currentRow is used directly, and no linked-server query
                // is made.
                erpOhno = currentRow["suulgats_heseg_id"];
            }
            // suulgats_id is reset to -1 before the settings call, so it stays -1 unless the reply
            // returns suulgats_heseg_id.
            FormPlugin.DefaultSettings.suulgats_id = -1;
            plugin.webapi_add_sql_param("@orion_partner_id", "in", 0, orion_partner_id);
            plugin.webapi_add_sql_param("@posapi_id_", "in", 200, FormPlugin.NULLIF(FormPlugin.DefaultSettings.posapi_id, string.Empty));
            plugin.webapi_add_sql_param("@pos_database", "in", 50, FormPlugin.DBRes.conn.Database);
            plugin.webapi_add_sql_param("@pos_server", "in", 50, FormPlugin.com_server);
            plugin.webapi_add_sql_param("@is_db_online", "in", 0, FormPlugin.is_db_online);
            plugin.webapi_add_sql_param("@active_warehouse_id_warehouse", "in", 0, FormPlugin.DefaultSettings.active_warehouse_id);
            plugin.webapi_add_sql_param("@merge_house_id_warehouse", "in", 0, invoiceId);
            plugin.webapi_add_sql_param("@warehouse_name_code", "in", 50, FormPlugin.com_hdd_id);
            // @COMP_SERVER takes primaryNote first, then cancelReason, each only when non-empty after trimming. If
            // both are empty it is sent as NULL.
            if (!FormPlugin.NULL.Contains(primaryNote) && (primaryNote.ToString().Trim() != string.Empty))
            {
                plugin.webapi_add_sql_param("@COMP_SERVER", "in", 500, FormPlugin.NULLIF(primaryNote, string.Empty));
            }
            else if (!FormPlugin.NULL.Contains(cancelReason) && (cancelReason.ToString().Trim() != string.Empty))
            {
                plugin.webapi_add_sql_param("@COMP_SERVER", "in", 500, FormPlugin.NULLIF(cancelReason, string.Empty));
            }
            else
            {
                plugin.webapi_add_sql_param("@COMP_SERVER", "in", 500, DBNull.Value);
            }
            plugin.webapi_add_sql_param("@warehouse_name_merchant_tin", "in", 100, FormPlugin.NULLIF(branchIdValue, string.Empty));
            plugin.webapi_add_sql_param("@warehouse_name_merchant_mobile", "in", 100, FormPlugin.NULLIF(contactPhone, string.Empty));
            // @ADMIN_NAME needs more than five characters and must not be "x x x". buyerName is compared
            // after trimming and buyerTin is compared as is. If neither qualifies, NULL is sent.
            if (!FormPlugin.NULL.Contains(buyerName) && (buyerName.ToString().Length > 5) && (buyerName.ToString().Trim() != "x x x"))
            {
                plugin.webapi_add_sql_param("@ADMIN_NAME", "in", 100, FormPlugin.NULLIF(buyerName, string.Empty));
            }
            else if (!FormPlugin.NULL.Contains(buyerTin) && (buyerTin.ToString().Length > 5) && (buyerTin.ToString() != "x x x"))
            {
                plugin.webapi_add_sql_param("@ADMIN_NAME", "in", 100, buyerTin);
            }
            else
            {
                plugin.webapi_add_sql_param("@ADMIN_NAME", "in", 100, DBNull.Value);
            }
            plugin.webapi_add_sql_param("@warehouse_name_merchant_email", "in", 50, FormPlugin.NULLIF(branchCode, string.Empty));
            // The API version text is fixed at "3.0". The separate @api_version below comes from
            // DefaultSettings.
            plugin.webapi_add_sql_param("@warehouse_name_api_version", "in", 10, "3.0");
            plugin.webapi_add_sql_param("@is_VAT", "in", 0, FormPlugin.DefaultSettings.is_VAT_tulugch);
            plugin.webapi_add_sql_param("@hand_olgogc", "in", 0, cityPayer);
            plugin.webapi_add_sql_param("@is_enable_VAT", "in", 0, FormPlugin.DefaultSettings.is_enable_VAT);
            plugin.webapi_add_sql_param("@api_version", "in", 50, FormPlugin.DefaultSettings.posapi_Version.ToString());
            plugin.webapi_add_sql_param("@merchant_tin", "in", 50, FormPlugin.DefaultSettings.active_warehouse_merchantTin);
            plugin.webapi_add_sql_param("@district_code", "in", 50, FormPlugin.DefaultSettings.district_code);
            plugin.webapi_add_sql_param("@seq_no", "in", 50, emiinsanBoxState);
            plugin.webapi_add_sql_param("@hash", "in", 50, lastMerchantTin);
            plugin.webapi_add_sql_param("@last_send_datetime", "in", 50, buildingCode);
            // These two values are read from the static EMD_Staffs.Actions state as they are at
            // the time of the call.
            plugin.webapi_add_sql_param("@is_EMDApproved", "in", 0, EMD_Staffs.Actions.is_EMDJOR100_approved);
            plugin.webapi_add_sql_param("@EMD_tin", "in", 50, EMD_Staffs.Actions.EMDJOR100_regno);
            plugin.webapi_add_sql_param("@garaa_gunii_turul", "in", 0, false);
            plugin.webapi_add_sql_param("@nd_username", "in", 100, FormPlugin.DefaultSettings.nd_username);
            plugin.webapi_add_sql_param("@nd_password", "in", 100, FormPlugin.DefaultSettings.nd_password);
            plugin.webapi_add_sql_param("@nd_enabled", "in", 0, isConnected);
            // connectAttempts is sent only when positive; zero or below goes out as NULL.
            if (connectAttempts > 0)
            {
                plugin.webapi_add_sql_param("@no_of_lines", "in", 0, connectAttempts);
            }
            else
            {
                plugin.webapi_add_sql_param("@no_of_lines", "in", 0, DBNull.Value);
            }
            plugin.webapi_add_sql_param("@epos_reader_id", "in", 50, FormPlugin.DefaultSettings.epos_reader_id);
            plugin.webapi_add_sql_param("@IsEPosConnected", "in", 0, FormPlugin.DefaultSettings.IsEPosConnected);
            bool runAsTask = false;
            try
            {
                // @is_run_as_the_task is true only when the OS version is exactly 6.1. If reading
                // the version throws, runAsTask stays false and the sync goes on.
                if ((Environment.OSVersion.Version.Major == 6) && (Environment.OSVersion.Version.Minor == 1))
                {
                    runAsTask = true;
                }
            }
            catch
            {
            }
            // runAsTask is sent as a bit. It is true only for OS version 6.x with minor version 1.
            plugin.webapi_add_sql_param("@is_run_as_the_task", "in", 0, runAsTask);
            plugin.webapi_add_sql_param("@PCName", "in", 50, FormPlugin.ISNULL(SystemInformation.ComputerName, DBNull.Value));
            plugin.webapi_add_sql_param("@branchNo", "in", 50, FormPlugin.NULLIF(FormPlugin.DefaultSettings.posapi_branchNo, string.Empty));
            plugin.webapi_add_sql_param("@terminal_regno", "in", 50, FormPlugin.NULLIF(FormPlugin.DefaultSettings.posapi_regno, string.Empty));
            plugin.webapi_add_sql_param("@device_code", "in", 50, FormPlugin.NULLIF(partnerIdValue, string.Empty));
            plugin.webapi_add_sql_param("@param_placeholder_1", "in", 0, invoiceId);
            plugin.webapi_add_sql_param("@appname", "in", 100, FormPlugin.NULLIF(contactEmail, string.Empty));
            // The application folder path is sent as it is, with no NULL check.
            plugin.webapi_add_sql_param("@apppath", "in", 200, Application.StartupPath);
            plugin.webapi_add_sql_param("@merge_house_id", "in", 0, posapiId);
            plugin.webapi_add_sql_param("@merge_house_code", "in", 50, FormPlugin.NULLIF(merchantIn, string.Empty));
            plugin.webapi_add_sql_param("@erp_tax_id", "in", 0, FormPlugin.NULLIF(warehouseId, -1));
            plugin.webapi_add_sql_param("?time_actioned", "in", 0, erpOhno);
            plugin.webapi_add_sql_param("@warehouse_name_merchant_district_name", "in", 50, FormPlugin.NULLIF(remarks, string.Empty));
            plugin.webapi_add_sql_param("@suulgaltin_id", "in", 50, actionCode);
            // The settings reply is filled into the table SYNC_POS_SETTINGS_. A failed call logs
            // its message, or a default text when the message is empty, and stops.
            output = plugin.webapi_dbres_fill_full(set, "ads.of_sync_sync_pos_settings", true, "@RESULT_TABLE_NAME", "SYNC_POS_SETTINGS_", "EBARIMT_API_SETTINGS");
            if (!output.is_succeeded)
            {
                plugin.Dispose();
                ExecuteNonQuerySafe((output.msg != string.Empty) ? output.msg : "SyncPosSettings- алдаа гарлаа", FormPlugin.DBRes.conn);
                return;
            }
            output = null;
            // Needs a first row with a non-null suulgats_heseg_id, which is stored as suulgats_id.
            // Any non-null is_vat_disabled_by_orion value, including false, sets the static flag
            // to true. Nothing here sets it back to false.
            if ((((set.Tables["SYNC_POS_SETTINGS_"].Rows.Count > 0) && !FormPlugin.NULL.Contains(set.Tables["SYNC_POS_SETTINGS_"].Rows[0]["suulgats_heseg_id"])) && (set.Tables["SYNC_POS_SETTINGS_"].Rows[0]["suulgats_heseg_id"] != null)) && (set.Tables["SYNC_POS_SETTINGS_"].Rows[0]["suulgats_heseg_id"] != DBNull.Value))
            {
                DataRow row = set.Tables["SYNC_POS_SETTINGS_"].Rows[0];
                FormPlugin.DefaultSettings.suulgats_id = Convert.ToInt32(row["suulgats_heseg_id"]);
                if ((row["is_vat_disabled_by_orion"] != null) && (row["is_vat_disabled_by_orion"] != DBNull.Value))
                {
                    EBarimt_Staffs.Actions.is_vat_disabled_by_orion = true;
                }
            }
            else
            {
                // Without a suulgats_heseg_id the sync logs a message and stops, so the detail
                // step for action "2" is not reached.
                plugin.Dispose();
                ExecuteNonQuerySafe("Say huuilgasan HUUD eseh shalgana uu ", FormPlugin.DBRes.conn);
                return;
            }
            // TriggerUpdateLog passes "2". Only that action also reports the oldest type-4 sheet that
            // was sent to e-barimt but is not yet synced.
            if (actionCode == "2")
            {
                string converValue = "";
                object suulgaltinDugaar = DBNull.Value;
                // A null connection returns before the detail is sent.
                SqlConnection connection = OpenInnerDbConnection();
                if (connection == null)
                {
                    return;
                }
                // suulgats_id is placed into the query as digits. The query picks the type-4 sheet
                // with the earliest ebarimt_sent_date whose sync detail is missing or not
                // 'success'.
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
                // An empty last_successfull_update_no is sent as 0. Any other text is converted
                // with Convert.ToInt32.
                plugin.webapi_add_sql_param("@last_successfull_update_no", "in", 0, (FormPlugin.last_successfull_update_no != string.Empty) ? Convert.ToInt32(FormPlugin.last_successfull_update_no) : 0);
                plugin.webapi_add_sql_param("@sync_note", "in", 1000, FormPlugin.NULLIF(syncNote.Trim(), string.Empty));
                plugin.webapi_add_sql_param("@nd_username", "in", 100, FormPlugin.NULLIF(FormPlugin.DefaultSettings.nd_username, string.Empty));
                plugin.webapi_add_sql_param("@nd_password", "in", 100, FormPlugin.NULLIF(FormPlugin.DefaultSettings.nd_password, string.Empty));
                plugin.webapi_add_sql_param("@is_enable_VAT", "in", 0, FormPlugin.DefaultSettings.is_enable_VAT);
                plugin.webapi_add_sql_param("@terminal_regno", "in", 50, FormPlugin.NULLIF(FormPlugin.DefaultSettings.posapi_regno, string.Empty));
                plugin.webapi_add_sql_param("@api_version", "in", 50, FormPlugin.DefaultSettings.posapi_Version.ToString());
                // When no pending sheet was found, khuulga_dugaar goes out as an empty string and
                // suulgaltin_dugaar as DBNull.Value.
                plugin.webapi_add_sql_param("@khuulga_dugaar", "in", 50, converValue);
                plugin.webapi_add_sql_param("@suulgaltin_dugaar", "in", 0, suulgaltinDugaar);
                // The detail reply is filled into UPDATE_SYNC_DETAILS. A failure logs its message,
                // or a default text, and returns.
                output = plugin.webapi_dbres_fill_full(set, "ads.of_sync_update_sync_details_suulgaltin_detail", true, "@RESULT_TABLE_NAME", "UPDATE_SYNC_DETAILS", "UPDATE_SYNC_DETAILS");
                if (!output.is_succeeded)
                {
                    plugin.Dispose();
                    ExecuteNonQuerySafe((output.msg != string.Empty) ? output.msg : "UpdateSyncDetail- алдаа гарлаа", FormPlugin.DBRes.conn);
                    return;
                }
                output = null;
            }
            plugin.Dispose();
        }

        /// <summary>
        /// Sends sync log action "2" with a fixed note when a token exists and posapi_id is null or
        /// differs from the placeholder value. When posapi_id equals the placeholder, or the token
        /// is empty, nothing is sent.
        /// </summary>
        private void TriggerUpdateLog(object sender, DoWorkEventArgs e)
        {
            if ((FormPlugin.NULL.Contains(FormPlugin.DefaultSettings.posapi_id) || (FormPlugin.DefaultSettings.posapi_id.ToString() != "POSAPI_ID_PLACEHOLDER")) && !(FormPlugin.orion_token == string.Empty))
            {
                SRLOG("2", "Борлуулалтын систем сервер батлагдсан ");
            }
        }

        /// <summary>
        /// Does nothing. The sync reports its own errors through ExecuteNonQuerySafe.
        /// </summary>
        private void OnSyncCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Counts rows in sync_total_queue for the active warehouse that are still sending and not
        /// done, with sync_type 11 or 101. A red message with the count is logged when it is above
        /// zero.
        /// </summary>
        private void ShowPendingCountWarning(object sender, DoWorkEventArgs e)
        {
            // FormPlugin.NULL is filled with DBNull.Value and null if empty, the same way
            // SendSyncLog does, because this job may run first.
            if (FormPlugin.NULL.Count == 0)
            {
                FormPlugin.NULL.Add(DBNull.Value);
                FormPlugin.NULL.Add(null);
            }
            DataSet set = new DataSet();
            // @pos_sync is added through FormPlugin.DBRes.AddParam rather than passed to
            // FillDataSet, which receives null for its parameter argument.
            FormPlugin.DBRes.AddParam(new SqlParameter("@pos_sync", SqlDbType.Int)).Value = FormPlugin.DefaultSettings.active_warehouse_id;
            if (FillDataSet(set, "SELECT COUNT(*) from sync_total_queue where posid=@pos_sync AND TIME_DONE IS NULL AND sending = 1 AND sync_type IN (11, 101)", "mysale", null, CommandType.Text))
            {
                int num = 0;
                // An empty result or a null count leaves num at 0, so no message is logged.
                if ((set.Tables["mysale"].Rows.Count > 0) && !FormPlugin.NULL.Contains(set.Tables["mysale"].Rows[0][0]))
                {
                    num = Convert.ToInt32(set.Tables["mysale"].Rows[0][0]);
                }
                if (num > 0)
                {
                    writeLog("Илгээмжинд <b>" + num.ToString(), FormPlugin.HomeMessageType.message, Color.Red, false, true, false, null, string.Empty, null);
                }
            }
        }
    }
}
