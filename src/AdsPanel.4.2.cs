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
        /// Re-sends sales whose receipts are not yet confirmed. Each row is checked first, then
        /// sent if needed, then its outcome is written back. A summary is logged at the end.
        /// </summary>
        private void ProcessVatRecords(object sender, DoWorkEventArgs e)
        {
            SqlConnection conn = OpenInnerDbConnection();
            // With no inner connection the worker ends silently, with nothing logged.
            if (conn == null) return;
            SqlCommand cmd = null;
            int succ_count = 0, error_count = 0;
            EMD_Common_Output out_result;
            object sent_date, resent_date;

            DataSet ds = new DataSet();
            string TABLE_1 = "1130f1e0-d828-4ac0-9110-22d7d669ea4d";
            List<SqlParameter> list_params = new List<SqlParameter>(); FormPlugin.AddParam(list_params, new SqlParameter("@dravonix_id_1635049293", SqlDbType.Int)).Value = FormPlugin.DefaultSettings.active_warehouse_id;
            string record_no, emd_jor_no, vat_bill_id;
            int j;
            EMD_Common_Output  output_response;
            DateTime temp_dt = DateTime.Now;
            // The window starts at the first of the previous month during the first ten days. On 7
            // March it starts at 1 February; on 15 March it starts at 1 March.
            if (temp_dt.Day <= 10) temp_dt = temp_dt.AddMonths(-1);
            FormPlugin.AddParam(list_params, new SqlParameter("@dravonix_id_1015332911", SqlDbType.DateTime)).Value = new DateTime(temp_dt.Year, temp_dt.Month, 1);

            // If the fill fails, the connection is closed and no row is processed.
            if (!FormPlugin.fillQuery12(ds, "Check_Emd_Err_1_DB", TABLE_1, conn, list_params, null, CommandType.Text))
            {
                try { conn.Close(); }
                catch { }
                return;
            }

            // The token is fetched only when none is held and is then reused. If fetching fails,
            // the message is logged to the inner database and no row is touched.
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

            // Counters are reset here, so each run reports only its own rows.
            error_count = 0;
            succ_count = 0;
            foreach (DataRow row in ds.Tables[TABLE_1].Rows)
            {
                record_no = string.Empty;
                emd_jor_no = string.Empty;
                vat_bill_id = string.Empty;
                record_no = row[StringLookup.bp(-1312302949)].ToString();
                emd_jor_no = row[StringLookup.bp(-1312302962)].ToString();
                vat_bill_id = row[StringLookup.bp(-1312304800)].ToString();
                string emd_jor_office_orgn_no = row[StringLookup.bp(-1312302986)].ToString();
                // A failed check counts as an error and skips the write-back. That row stays
                // unstamped and is picked up again on a later run.
                out_result = EMD_Staffs.Actions.EMD3_CheckIfJorSent(emd_jor_no, emd_jor_office_orgn_no);
                if (!out_result.is_succeeded)
                {
                    error_count++;
                    ExecuteNonQuerySafe(emd_jor_no + ": " + out_result.msg, conn);
                    continue;
                }

                // These are reset on every row, so stamps from an earlier row never carry over.
                sent_date = DBNull.Value;
                resent_date = DBNull.Value;

                // The service reports the receipt as not sent, so it is sent now.
                if (!out_result.bool_result)
                {
                    if (!EBarimt_Staffs.Actions.PUT_VAT(vat_bill_id, conn, null, record_no).is_succeeded)
                    {
                        // When the send fails, the text of out_result.msg decides whether the row
                        // is still stamped as sent or resent. A row left with neither stamp counts
                        // as an error.
                        if (out_result.msg.Contains("ебаримт"))
                        {
                            sent_date = DateTime.Now;
                            ++succ_count;
                        }
                        if (out_result.msg.Contains("2 дахин"))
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
                        ++succ_count;
                        sent_date = DateTime.Now;
                    }
                }
                else
                {
                    ++succ_count;
                    sent_date = DateTime.Now;
                }

                // Every row that reaches here is written back, including error rows. For those,
                // both dates go down as DBNull.
                cmd = new SqlCommand("di_Check_Emd_Err_1_DB", conn);
                cmd.Parameters.Add("@dravonix_id_-220956704", SqlDbType.NVarChar, 50).Value = vat_bill_id;
                cmd.Parameters.Add("@dravonix_id_588051029", SqlDbType.DateTime).Value = sent_date;
                cmd.Parameters.Add("@dravonix_id_-1364368078", SqlDbType.DateTime).Value = resent_date;
                cmd.Parameters.Add("@dravonix_id_-2144110137", SqlDbType.Int).Value = FormPlugin.UserID;
                try
                { cmd.ExecuteNonQuery(); }
                catch (SqlException exc)
                {
                    // A failed write-back ends the whole run. Remaining rows are left for the next
                    // run, and neither summary below is logged.
                    ExecuteNonQuerySafe(record_no + " - checkemd 6.2: " + exc.Message, conn);
                    try { conn.Close(); }
                    catch { }
                    return;
                }
                cmd.Parameters.Clear(); cmd.Dispose(); cmd = null;
                // Pauses 100 ms between rows. For example, 50 rows add about 5 seconds.
                Thread.Sleep(100);
            }
            try { conn.Close(); }
            catch { }
            // The error message is logged separately from the summary below, and only when at
            // least one row failed.
            if (error_count > 0)
            {
                writeLog(error_count.ToString() + " НӨАТ-т орлогоо ЕБаримт-д илгээхэд алдаа гарлаа. Төв цэсний Хяналт хэсгээс шалгана уу. ",
                    FormPlugin.HomeMessageType.Oper, Color.Red, false, true, false, null, string.Empty, new Font("Pala", 10));
            }
            // j is the total number of rows fetched. For example, 10 rows with 7 sent and 3 failed
            // report 10, 7 and 3.
            j = ds.Tables[TABLE_1].Rows.Count;
            if (j > 0)
            {
                writeLog(j.ToString() + " тооцоо НӨАТ-т орлогоо нь илгээгдэхгүй байна. " +
                    succ_count.ToString() + " амжилттай илгээлээ. " +
                    error_count.ToString() + " тооцоо илгээхэд алдаа гарлаа. Төв цэсний Хяналт хэсгээс шалгана уу.",
                    FormPlugin.HomeMessageType.Oper, Color.Red, false, false, true, null, string.Empty, new Font("Pala", 10));
            }

        }
        private void OnVatProcessCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }


        private void RunSqlCommand(object sender, DoWorkEventArgs e)
        {
            // isBusy is set here and is not cleared by this method.
            isBusy = true;
            SqlConnection conn = OpenInnerDbConnection();
            // With no connection the worker ends before any command runs.
            if (conn == null) return;

            SqlCommand cmd = new SqlCommand("del_EMD_Consts", conn);
            try
            { cmd.ExecuteNonQuery(); }
            catch (SqlException exc)
            {

                // A SQL failure is logged with its code prefix; the connection is still closed
                // afterwards.
                ExecuteNonQuerySafe("#INV0124: " + exc.Message, conn);
            }
            cmd.Dispose();
            try { conn.Close(); }
            catch { }
        }
        #endregion

        private void CheckWarehouseInput(object sender, DoWorkEventArgs e)
        {
            // Skipped while either id is still unset (-1).
            if (FormPlugin.DefaultSettings.active_warehouse_id == -1 || dravonix_partner_id == -1) return;
            FormPlugin.exec_sql_input input;
            System.Collections.Generic.List<System.Collections.Generic.List<object>> outList;
            int out_val;
            string out_result;
            // The partner's default warehouse is looked up only while the cache holds -1. A failed
            // or unparsable lookup leaves it at -1, so the next run tries again.
            if (cachedWarehouseId == -1)
            {
                input = new FormPlugin.exec_sql_input(); input.db_name = "StaffGlobalDB";
                input.query = "SELECT DefaultWarehouseID FROM Dravonix_Partner WHERE ID=" + dravonix_partner_id.ToString();
                out_result = FormPlugin.GetResultFromWebapi("exec_sql_query", JsonConvert.SerializeObject(input), "store Ramadan", true);
                if (input.sql_params != null) input.sql_params.Clear(); input.query = string.Empty;
                if (out_result != "Null" && out_result != string.Empty)
                {
                    outList = JsonConvert.DeserializeObject<System.Collections.Generic.List<System.Collections.Generic.List<object>>>(out_result);
                    if (outList.Count > 0 && outList[0].Count > 0 && !FormPlugin.NULL.Contains(outList[0][0]))
                    {
                        try { cachedWarehouseId = Convert.ToInt32(outList[0][0]); }
                        catch { cachedWarehouseId = -1; }
                    }
                }
            }
            // Cashier checks run only when the partner's default warehouse is the active one.
            // Otherwise the panel is marked inactive.
            if (cachedWarehouseId == -1 || cachedWarehouseId != FormPlugin.DefaultSettings.active_warehouse_id)
            {
                isActive = false;
                return;
            }

            out_val = 0;
            input = new FormPlugin.exec_sql_input(); input.db_name = "StaffGlobalDB";
            input.query = "SELECT COUNT(ID) FROM Emd_Cashier WHERE is_involved=0 AND com_regno=@com_regno AND local_name=@local_name";
            input.add_param("@com_regno", "nvarchar", 50, FormPlugin.com_regno);
            input.add_param("@local_name", "nvarchar", 50, "Menuulj");
            out_result = FormPlugin.GetResultFromWebapi("exec_sql_query", JsonConvert.SerializeObject(input), "get_emdcashiers_count", true);
            if (input.sql_params != null) input.sql_params.Clear(); input.query = string.Empty;
            // An empty or "Null" reply ends the method without any message.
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
            // When some cashiers are not linked, the message turns green and clicking it opens the
            // linking module.
            if (out_val > 0)
            {
                writeLog("Цахим баримт бүртгэлгүй кассчинд холбохгүй бол техник үйлчилгээ авахад хүндрэл учруулах магадлалтай. Санхүү-Бусад-Цахим баримт хэсгээс холбох боломжтой. Холбох шаардлагатай кассчин: " 
                    + out_val.ToString(), FormPlugin.HomeMessageType.Info, System.Drawing.Color.Green, true, true, false, (s) =>
                    {
                        FormPlugin.ShowModule("6f3fa741-b5cb-41b7-b4c6-244d856ee706");
                    }, string.Empty, null);
            }
            else writeLog("Сервер дээр бүртгэлтэй, Төхөөрөмж дээр бүртгээгүй цахим кассчин: " 
                + out_val.ToString(), FormPlugin.HomeMessageType.Info, System.Drawing.Color.Black, false, true, false, null, string.Empty, null);
        }
        /// <summary>
        /// Counts devices not yet involved for this company, database and server, and logs the
        /// count either way. Only a positive count gets a click action.
        /// </summary>
        private void CheckLicense(object sender, DoWorkEventArgs e)
        {
            int out_val = 0;

            FormPlugin.exec_sql_input input = new FormPlugin.exec_sql_input(); input.db_name = "StaffGlobalDB";
            input.query = "SELECT COUNT(ID) FROM Dravonix_Devices WHERE is_involved=0 AND com_regno=@com_regno AND device_name=@device_name AND com_id=@com_id";
            input.add_param("@com_regno", "nvarchar", 50, FormPlugin.com_regno);
            input.add_param("@device_name", "nvarchar", 50, FormPlugin.DBRes.conn.Database);
            input.add_param("@com_id", "nvarchar", 50, FormPlugin.com_server);
            input.add_param("@local_name", "nvarchar", 50, StringLookup.bp(-1312315689));
            string out_result = FormPlugin.GetResultFromWebapi("exec_sql_query", JsonConvert.SerializeObject(input), "get_dual_servers", true);
            if (input.sql_params != null) input.sql_params.Clear(); input.query = string.Empty;
            if (out_result != "Null" && out_result != string.Empty)
            {
                System.Collections.Generic.List<System.Collections.Generic.List<object>> outList = JsonConvert.DeserializeObject<System.Collections.Generic.List<System.Collections.Generic.List<object>>>(out_result);
                // A missing, null or unparsable cell counts as zero devices.
                if (outList.Count > 0 && outList[0].Count > 0 && !FormPlugin.NULL.Contains(outList[0][0]))
                {
                    try { out_val = Convert.ToInt32(outList[0][0]); }
                    catch { out_val = 0; }
                }
            }
            else return;
            if (out_val > 0)
            {
                writeLog("Нөөц холболт хийгээгүй, тусламж түр зогсоосон төхөөрөмж байна: " 
                    + out_val.ToString(), FormPlugin.HomeMessageType.Dual, Color.Green, false, true, false, (s) =>
                        {
                            FormPlugin.ShowModule("d61679f3-05ab-4f10-b42b-20e9087cf92d");
                        }, string.Empty, null);
            }
            else writeLog("Нөөц холболт хийгээгүй, тусламж түр зогсоосон төхөөрөмж байна: " 
                + out_val.ToString(), FormPlugin.HomeMessageType.Dual, Color.Black, false, true, false, null, string.Empty, null);
        }

        /// <summary>
        /// Ready means the startup announcement image is loaded and can be shown.
        /// </summary>
        private bool IsReady()
        {
            return isBannerShown;
        }
        private void SetReady(bool @value)
        {
            isBannerShown = @value;
        }

        /// <summary>
        /// Reads the announcement URL, version, date and text. It then loads the image from the
        /// local cache or, failing that, downloads and caches it.
        /// </summary>
        private void LoadAnnouncementImage(object sender, DoWorkEventArgs e)
        {
            // Without a token the lookup is skipped and the image stays unset.
            if (FormPlugin.dravonix_token == string.Empty) return;
            FormPlugin.exec_sql_input input = new FormPlugin.exec_sql_input(); input.db_name = "StaffGlobalDB";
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
                    // The reply row is read by fixed cell positions up to index 16, so a row
                    // shorter than 17 cells throws. A cell holding the text "NULL" leaves its
                    // field unchanged.
                    if (outList[0][7].ToString().Trim() != "NULL")
                    {
                        try { imageVersion = Convert.ToInt32(outList[0][7]); }
                        catch { }
                    }
                    if (outList[0][2].ToString().Trim() != "NULL")
                    {
                        imageUrl = outList[0][2].ToString().Trim();
                    }
                    if (outList[0][5].ToString().Trim() != "NULL")
                    {
                        try { imageDate = Convert.ToDateTime(outList[0][5]); }
                        catch { imageDate = DateTime.Now; }
                    }
                    if (outList[0][16].ToString().Trim() != "NULL")
                    {
                        announcementText = outList[0][16].ToString().Trim();
                    }
                }
            }
            else return;
            if (imageUrl == string.Empty) return;
            string banner_file_name = string.Empty, ext_banner = string.Empty;
            // The extension comes from the last URL segment. For example, ".../a/B.JPG" gives
            // ".jpg". A URL ending in '/' stops here.
            string[] banner_url = imageUrl.Split('/');
            if (banner_url.Length > 0 && banner_url[banner_url.Length - 1].Trim() != string.Empty)
                ext_banner = Path.GetExtension(banner_url[banner_url.Length - 1].Trim()).ToLower();
            else return;
            // The cache file name combines title, version and date, so a new version or date gives
            // a new file instead of reusing the old one.
            banner_file_name = "dravonix_id_-1514888852" + defaultTitle + " _ " + imageVersion.ToString() + " _ " + String.Format("yyyy-MM-dd", imageDate) + ext_banner;
            // A cached file is used first. Image.FromFile keeps the file open for as long as the
            // image lives.
            if (File.Exists(Application.StartupPath + "\\__adsimg\\" + banner_file_name))
            {
                try { announcementImage = Image.FromFile(Application.StartupPath + "\\__adsimg\\" + banner_file_name); }
                catch { announcementImage = null; }
            }
            if (announcementImage == null)
            {
                // A failed download leaves announcementImage null, so the banner is not marked
                // ready.
                WebRequest req = WebRequest.Create(imageUrl);
                try
                {
                    using (WebResponse wr = req.GetResponse())
                        using (Stream redirectedStream_ = wr.GetResponseStream()) announcementImage = System.Drawing.Image.FromStream(redirectedStream_);
                }
                catch
                {
                    return;
                }
                try
                {
                    // Only jpg, jpeg, png and bmp are saved. Other formats are still shown but
                    // downloaded again on every run.
                    if (ext_banner == ".jpg" || ext_banner == ".jpeg")
                        announcementImage.Save(Application.StartupPath + "\\__adsimg\\" + banner_file_name, System.Drawing.Imaging.ImageFormat.Jpeg);
                    if (ext_banner == ".png")
                        announcementImage.Save(Application.StartupPath + "\\__adsimg\\" + banner_file_name, System.Drawing.Imaging.ImageFormat.Png);
                    if (ext_banner == ".bmp")
                        announcementImage.Save(Application.StartupPath + "\\__adsimg\\" + banner_file_name, System.Drawing.Imaging.ImageFormat.Bmp);
                }
                catch { }
            }
        }
        /// <summary>
        /// Success marks the announcement ready. Otherwise the banner is enabled at once, since no
        /// announcement will be shown.
        /// </summary>
        private void OnAnnouncementLoaded(object sender, RunWorkerCompletedEventArgs e)
        {
            if (imageUrl != string.Empty && announcementImage != null)
            {
                SetReady(true);
            }
            else
            {
                isBannerEnabled = true; return;
            }
        }

        private void ShowStartupAnnouncement()
        {
            isAnnouncementShown = true;
            FStartupAnnouncementImg form = new FStartupAnnouncementImg();
            // A clone goes to the form so the field's image can be disposed now. This also
            // releases a file opened by Image.FromFile.
            form.the_image = (Image)announcementImage.Clone();
            announcementImage.Dispose();
            announcementImage = null;
            // Both outcomes enable the banner, so it appears after the announcement is closed
            // either way.
            if (form.ShowDialog(this.ParentForm) == DialogResult.OK)
            {
                isBannerEnabled = true;
                form.Dispose();
                DataSet ds = new DataSet();
                if (!FormPlugin.DBRes.Fill(ds, StringLookup.bp(-1312315606) + FormPlugin.UserID.ToString() + StringLookup.bp(-1312316245), StringLookup.bp(-1312300650)))
                    return;
                // An empty result shows a message and the module is not opened.
                if (ds.Tables[StringLookup.bp(-1312300650)].Rows.Count == 0)
                {
                    MessageBox.Show(this.ParentForm, StringLookup.bp(-1312300662));
                    return;
                }
                // The module receives the version first, then the announcement text.
                object[] module_args = new object[] { imageVersion, announcementText };
                if (FormPlugin.ShowModule(StringLookup.bp(-1312299266), module_args).resultList == null)
                {
                    MessageBox.Show(this.ParentForm, StringLookup.bp(-1312300662));
                    return;
                }
            }
            else
            {
                isBannerEnabled = true;
                form.Dispose();
            }
        }

        private void DownloadReclamImages(object sender, DoWorkEventArgs e)
        {
            // Nothing is downloaded until the table is set.
            if (dt_AMAR_Reclams_Huge == null) return;

            string ext1, file_name1;
            string[] banner_url1;
            foreach (DataRow row in dt_AMAR_Reclams_Huge.Rows)
            {
                file_name1 = string.Empty;
                ext1 = string.Empty;
                // Column "j" holds the image URL. The cache name uses columns c, g, e and a.
                banner_url1 = row["j"].ToString().Split('/');
                if (banner_url1.Length > 0 && banner_url1[banner_url1.Length - 1].Trim() != string.Empty)
                {
                    ext1 = Path.GetExtension(banner_url1[banner_url1.Length - 1].Trim()).ToLower();
                    file_name1 = "dravonix_id_-1514888852" + row["c"].ToString() + " _ " + row["g"].ToString() + " _ " + row["e"].ToString() + " _ " + String.Format("yyyy-MM-dd", row["a"]) + ext1;

                    if (!File.Exists(Application.StartupPath + "\\__adsimg\\" + file_name1))
                    {
                        Image img0 = null;
                        WebRequest req = WebRequest.Create(row["j"].ToString());
                        try
                        {
                            using (WebResponse wr = req.GetResponse())
                            using (Stream redirectedStream = wr.GetResponseStream()) img0 = System.Drawing.Image.FromStream(redirectedStream);
                        }
                        catch
                        {
                            // One failed download ends the whole loop, so later rows wait for the
                            // next run.
                            return;
                        }
                        // Checked again after the download, since the file may have been written
                        // meanwhile.
                        if (!File.Exists(Application.StartupPath + "\\__adsimg\\" + file_name1))
                        {
                            try
                            {
                                if (ext1 == ".jpg" || ext1 == ".jpeg")
                                    img0.Save(Application.StartupPath + "\\__adsimg\\" + file_name1, System.Drawing.Imaging.ImageFormat.Jpeg);
                                if (ext1 == ".png")
                                    img0.Save(Application.StartupPath + "\\__adsimg\\" + file_name1, System.Drawing.Imaging.ImageFormat.Png);
                                if (ext1 == ".bmp")
                                    img0.Save(Application.StartupPath + "\\__adsimg\\" + file_name1, System.Drawing.Imaging.ImageFormat.Bmp);
                            }
                            catch { }
                        }
                        // The image is only needed for saving, so it is disposed whether or not
                        // the save worked.
                        img0.Dispose(); img0 = null;
                    }
                }
            }
        }



        /// <summary>
        /// Loads the main background in the same way as the announcement image. It uses its own
        /// query and keeps the result in img_Main_Back.
        /// </summary>
        private void LoadMainBackground(object sender, DoWorkEventArgs e)
        {
            // The flag is set before any early return, so it is true even when no image loads.
            is_Img_Main_Back_Loaded = true;
            int is_ramadan_id = -1;
            string app_url = string.Empty;
            DateTime is_ramadan_bydate = DateTime.Now;
            string file_name = "NO_NAME";
            if (FormPlugin.dravonix_token == string.Empty) return;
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
                    if (outList[0][7].ToString().Trim() != "NULL")
                    {
                        try { is_ramadan_id = Convert.ToInt32(outList[0][7]); }
                        catch { }
                    }
                    if (outList[0][2].ToString().Trim() != "NULL")
                    {
                        app_url = outList[0][2].ToString().Trim();
                    }
                    if (outList[0][5].ToString().Trim() != "NULL")
                    {
                        try { is_ramadan_bydate = Convert.ToDateTime(outList[0][5]); }
                        catch { is_ramadan_bydate = DateTime.Now; }
                    }
                }
            }
            else return;
            
            string banner_file_name = string.Empty, ext_banner = string.Empty;
            string[] banner_url = app_url.Split('/');
            if (banner_url.Length > 0 && banner_url[banner_url.Length - 1].Trim() != string.Empty)
                ext_banner = Path.GetExtension(banner_url[banner_url.Length - 1].Trim()).ToLower();
            else return;
            
            // The name uses "NO_NAME" in place of a title, which keeps these files apart from
            // announcement files.
            banner_file_name = "dravonix_id_-1514888852" + file_name + " _ " + is_ramadan_id.ToString() + " _ " + String.Format("yyyy-MM-dd", is_ramadan_bydate) + ext_banner;

            if (File.Exists(Application.StartupPath + "\\__adsimg\\" + banner_file_name))
            {
                try { img_Main_Back = Image.FromFile(Application.StartupPath + "\\__adsimg\\" + banner_file_name); }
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
                // No image from the stream means there is nothing to cache.
                if (img_Main_Back == null) return;
                try
                {
                    if (ext_banner == ".jpg" || ext_banner == ".jpeg")
                        img_Main_Back.Save(Application.StartupPath + "\\__adsimg\\" + banner_file_name, System.Drawing.Imaging.ImageFormat.Jpeg);
                    if (ext_banner == ".png")
                        img_Main_Back.Save(Application.StartupPath + "\\__adsimg\\" + banner_file_name, System.Drawing.Imaging.ImageFormat.Png);
                    if (ext_banner == ".bmp")
                        img_Main_Back.Save(Application.StartupPath + "\\__adsimg\\" + banner_file_name, System.Drawing.Imaging.ImageFormat.Bmp);
                }
                catch { }
            }
        }
    }
}
