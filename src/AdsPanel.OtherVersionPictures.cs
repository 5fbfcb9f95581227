/*
 * Finds banner and background images through the web API procedure conn.GetSta_FrontImgVar, keeps
 * them in a disk cache under AdsLocal\Cache beneath the startup path, and reports a delivery
 * count. Each BackgroundWorker DoWork handler builds a fresh FormPlugin with the company,
 * database, server and warehouse parameters. It builds a cache file name from the row's id, dates
 * and URL extension, loads that file if it exists, and otherwise downloads the URL and saves the
 * image in the format its extension names. Results reach the UI side through shared fields: fb,
 * fg, fe, fd and ff for the startup image, and img_Main_Back with is_Img_Main_Back_Loaded for the
 * background. bw_front_image_ch_DoWork has to fill fg before popup_front_image runs, because that
 * method clones fg and then disposes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;

using PluginInterface;

namespace AdsPanel
{
    public partial class AdsPanel : UserControl
    {
        /// <summary>
        /// Asks conn.GetLocalDeliveryCount for a count and passes a message containing it to cs.
        /// Unlike the image handlers it does not check FormPlugin.orion_token. The count starts at
        /// 0 and stays 0 when the query returns no rows.
        /// </summary>
        private void bw_loadCount_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            int nookNo = 0;
            DataSet ds = new DataSet();

            FormPlugin fp = new FormPlugin();
            // Each parameter is created by webapi_add_sql_param and its value is set on the
            // returned object. warehouse_id is sent here as the string "0", not as the active
            // warehouse.
            fp.webapi_add_sql_param("@com_id", "varchar", 50).value = FormPlugin.com_regno;
            fp.webapi_add_sql_param("@db_name", "varchar", 50).value = FormPlugin.DBRes.conn.Database;
            fp.webapi_add_sql_param("@db_server", "varchar", 50).value = FormPlugin.com_server;
            fp.webapi_add_sql_param("@warehouse_id", "varchar", 50).value = "0";

            // The results are placed in ds, and the code below reads the table named "query".
            FormPlugin.Common_Output resp = fp.webapi_dbres_fill_full(ds, @"conn.GetLocalDeliveryCount", false, "client", "query", "lanrorio_reclam_count");

            // On failure resp.msg goes to cs and no count message follows.
            if (!resp.is_succeeded)
            {
                cs(resp.msg, PluginInterface.FormPlugin.HomeMessageType.ErrorShow, Color.Black, false, false, true, null, string.Empty, null);
                return;
            }

            if (ds.Tables["query"].Rows.Count > 0)
            {
                // Only the first row is read. Its cnt column is converted only when it is not
                // among the FormPlugin.NULL values, so a null count leaves nookNo at 0.
                if (!FormPlugin.NULL.Contains(ds.Tables["query"].Rows[0]["cnt"]))
                    nookNo = Convert.ToInt32(ds.Tables["query"].Rows[0]["cnt"]);
            }
            
            // Both branches pass the same text, message type and empty callback. Only the colour
            // differs: green when at least one item is counted, black when the count is 0.
            if (nookNo > 0)
            {
                cs("Зөрчил байна. Шуурхай илгээлтүүдээ шалгана уу. Зөрчлийн тоо: " + nookNo.ToString(), PluginInterface.FormPlugin.HomeMessageType.DangerousWork, Color.Green, false, true, false, delegate(object submitted_input, IctaaSendResult result)
                {
                }, 
                string.Empty, null);
            }
            else
            {
                cs("Зөрчил байна. Шуурхай илгээлтүүдээ шалгана уу. Зөрчлийн тоо: " + nookNo.ToString(), PluginInterface.FormPlugin.HomeMessageType.DangerousWork, Color.Black, false, true, false, delegate(object submitted_input, IctaaSendResult result)
                {
                }, 
                string.Empty, null);
            }
            
        }

        /// <summary>
        /// fh is read and written only through this pair here; bw_front_image_ch_RunWorkerCompleted
        /// sets it to true once an image is in memory.
        /// </summary>
        private bool get_is_front_img_loaded()
        {
            return fh;
        }
        private void set_is_front_img_loaded(bool value)
        {
            fh = value;
        }


        /// <summary>
        /// Loads one startup image. It keeps the first row's id, URL, modification date and tooltip
        /// text in fe, fb, fd and ff, then fills fg from the disk cache or, failing that, from the
        /// URL. It returns at once when FormPlugin.orion_token is empty.
        /// </summary>
        private void bw_front_image_ch_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (FormPlugin.orion_token == string.Empty)
                return;

            System.Data.DataSet ds = new System.Data.DataSet();
            FormPlugin fp = new FormPlugin();
            fp.webapi_add_sql_param("@com_id", "varchar", 50).value = FormPlugin.com_regno;
            fp.webapi_add_sql_param("@db_name", "varchar", 50).value = FormPlugin.DBRes.conn.Database;
            fp.webapi_add_sql_param("@db_server", "varchar", 50).value = FormPlugin.com_server;
            fp.webapi_add_sql_param("@warehouse_id", "int", 0).value = FormPlugin.DefaultSettings.active_warehouse_id;

            // fc is appended to the procedure text here and is also part of the cache file name
            // built below.
            FormPlugin.Common_Output resp = fp.webapi_dbres_fill_full(ds, @"conn.GetSta_FrontImgVar " + fc + @"", false, "client", "query", "bw_front_image_ch");
            if (!resp.is_succeeded)
            {
                cs(resp.msg, PluginInterface.FormPlugin.HomeMessageType.ErrorShow, Color.Black, false, false, true, null, string.Empty, null);
                return;
            }
            // With no rows, fe, fb, fd and ff keep whatever values they held before.
            if (ds.Tables["query"].Rows.Count > 0)
            {
                DataRow dr = ds.Tables["query"].Rows[0];
                if (!FormPlugin.NULL.Contains(dr["id"]))
                    fe = Convert.ToInt32(dr["id"]);

                fb = dr["ImgUrl"].ToString();
                
                if (!FormPlugin.NULL.Contains(dr["last_modified_date"]))
                    fd = Convert.ToDateTime(dr["last_modified_date"]);

                ff = dr["TOOLTIP_TEXT"].ToString();
            }

            // An empty URL ends the work with fg unchanged, and the completion handler then sets
            // fk.
            if (fb == string.Empty)
                return;
            string file_name = string.Empty;
            string img_ext = string.Empty;
            // The extension comes from the last '/' segment, lower-cased, so a segment banner.PNG
            // gives .png. A blank last segment, as in a URL ending with '/', ends the work.
            string[] this_data_path = fb.Split('/');
            if (this_data_path.Length >= 1)
            {
                if (this_data_path[this_data_path.Length - 1].Trim() != string.Empty)
                    img_ext = Path.GetExtension(this_data_path[this_data_path.Length - 1].Trim()).ToLower();
                else return;
            }
            else return;

            // For example, fc client, fe 12 and fd formatted as yyyyMMddHHmmss give
            // fronttemp_client_12_<stamp>.png. A new id or date therefore yields a new file name,
            // and an older cached file is not reused.
            file_name = @"fronttemp_" + fc + @"_" + fe.ToString() + @"_" + string.Format("{0:yyyyMMddHHmmss}", fd) + img_ext;
            // A cache file that cannot be read as an image sets fg to null, which sends the code
            // on to the download.
            if (File.Exists(Application.StartupPath + @"\AdsLocal\Cache\" + file_name))
            {
                try
                {
                    fg = Image.FromFile(Application.StartupPath + @"\AdsLocal\Cache\" + file_name);
                }
                catch
                {
                    fg = null;
                }
            }
            // The download runs only while fg is null, so a non-null fg from an earlier run is
            // kept when no cache file exists.
            if (fg == null)
            {
                WebRequest httpReq = WebRequest.Create(fb);
                // A failed request or an unreadable stream returns with fg still null, so the
                // completion handler sets fk instead of marking the image as loaded.
                try
                {
                    using (WebResponse response = httpReq.GetResponse())
                    using (Stream imageStream = response.GetResponseStream())
                    {
                        fg = System.Drawing.Image.FromStream(imageStream);
                    }
                }
                catch
                {
                    return;
                }

                // The image is cached only for .jpg, .jpeg, .png and .bmp. Any other or missing
                // extension keeps it in memory only, so the next run downloads it again. Save
                // errors are ignored.
                try
                {
                    if (img_ext == ".jpg" || img_ext == ".jpeg")
                        fg.Save(Application.StartupPath + @"\AdsLocal\Cache\" + file_name, System.Drawing.Imaging.ImageFormat.Jpeg);
                    if (img_ext == ".png")
                        fg.Save(Application.StartupPath + @"\AdsLocal\Cache\" + file_name, System.Drawing.Imaging.ImageFormat.Png);
                    if (img_ext == ".bmp")
                        fg.Save(Application.StartupPath + @"\AdsLocal\Cache\" + file_name, System.Drawing.Imaging.ImageFormat.Bmp);
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// Runs after DoWork. The image counts as loaded only when both a URL and an image are
        /// present; otherwise fk is set to true.
        /// </summary>
        private void bw_front_image_ch_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (fb != string.Empty && fg != null)
            {
                this.set_is_front_img_loaded(true);
            }
            else fk = true;
        }

        /// <summary>
        /// Shows fg in an FStartupAnnouncementImg dialog after setting fi, so fg must be non-null
        /// on entry.
        /// </summary>
        private void popup_front_image()
        {
            fi = true;
            FStartupAnnouncementImg fp = new FStartupAnnouncementImg();
            // The dialog receives a clone because the original is disposed and fg cleared right
            // after. With fg null, a later bw_front_image_ch run loads the image again from cache
            // or URL.
            fp.the_image = (Image)fg.Clone();
            fg.Dispose();
            fg = null;
            // However the dialog closes, fk becomes true and the dialog is disposed.
            if (fp.ShowDialog(this.ParentForm) == System.Windows.Forms.DialogResult.OK)
            {
                fk = true;
                fp.Dispose();
                System.Data.DataSet ds = new DataSet();
                // On OK, client rows for the current FormPlugin.UserID with BANNER_TYPE_ID 0, 1,
                // 3, 4 or 5 are loaded. A failed fill returns without a message, while zero rows
                // shows one.
                if (!FormPlugin.DBRes.Fill(ds, @"select * from client where CLIENT_ID=" + FormPlugin.UserID.ToString() + " and BANNER_TYPE_ID in (0,1,3,4,5) OPTION (RECOMPILE)", "client"))
                {
                    return;
                }

                if (ds.Tables["client"].Rows.Count == 0)
                {
                    MessageBox.Show(this.ParentForm, "Өгөгдлийн санаас мэдээлэл ачаалж чадсангүй.");
                    return;
                }
                // The clientinfo_mini module receives fe and then ff. A null resultList shows the
                // same message as an empty client table.
                object[] input = { fe, ff };


                if (FormPlugin.ShowModule("clientinfo_mini", input).resultList == null)
                {
                    MessageBox.Show(this.ParentForm, "Өгөгдлийн санаас мэдээлэл ачаалж чадсангүй.");
                    return;
                }
            }
            else
            {
                fk = true;
                fp.Dispose();
            }
        }

        /// <summary>
        /// Pre-caches every image in dt_LANRORIO_Reclams_Huge without keeping any in memory. Rows
        /// already on disk are skipped.
        /// </summary>
        private void bw_ReclamsHugeRecording_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Without the table there is nothing to cache.
            if (dt_LANRORIO_Reclams_Huge == null)
                return;
            foreach (DataRow dr in dt_LANRORIO_Reclams_Huge.Rows)
            {
                string file_name = string.Empty;
                string ext = string.Empty;
                
                // The extension rule matches the other handlers, but a URL ending in a blank
                // segment skips only that row instead of ending the loop.
                string[] this_data_path = dr["ImgUrl"].ToString().Split('/');
                if (this_data_path.Length >= 1)
                {
                    if (this_data_path[this_data_path.Length - 1].Trim() != string.Empty)
                    {
                        ext = Path.GetExtension(this_data_path[this_data_path.Length - 1].Trim()).ToLower(); 
                        // Unlike the other names, this one includes well_fs_id and ADS_LOCATION,
                        // so the same image id at two locations is cached as two files.
                        file_name = @"fronttemp_" + dr["well_fs_id"].ToString() + @"_" + dr["id"].ToString() + @"_" + dr["ADS_LOCATION"].ToString() + @"_" + string.Format("{0:yyyyMMddHHmmss}", dr["last_modified_date"]) + ext;
                    }
                    else continue;
                }
                else continue;

                // Only rows with no file of exactly this name are downloaded.
                if (!File.Exists(Application.StartupPath + @"\AdsLocal\Cache\" + file_name))
                {
                    Image img = null;
                    WebRequest httpReq = WebRequest.Create(dr["ImgUrl"].ToString());
                    // A failed download returns from the whole handler, so rows after it are not
                    // cached in this run.
                    try
                    {
                        using (WebResponse response = httpReq.GetResponse())
                        using (Stream imageStream = response.GetResponseStream())
                        {
                            img = System.Drawing.Image.FromStream(imageStream);
                        }
                    }
                    catch
                    {
                        return;
                    }

                    // Existence is checked again before saving. Save errors, and extensions other
                    // than jpg, jpeg, png and bmp, leave no file behind.
                    if (!File.Exists(Application.StartupPath + @"\AdsLocal\Cache\" + file_name))
                    {
                        try
                        {
                            if (ext == ".jpg" || ext == ".jpeg")
                                img.Save(Application.StartupPath + @"\AdsLocal\Cache\" + file_name, System.Drawing.Imaging.ImageFormat.Jpeg);
                            if (ext == ".png")
                                img.Save(Application.StartupPath + @"\AdsLocal\Cache\" + file_name, System.Drawing.Imaging.ImageFormat.Png);
                            if (ext == ".bmp")
                                img.Save(Application.StartupPath + @"\AdsLocal\Cache\" + file_name, System.Drawing.Imaging.ImageFormat.Bmp);
                        }
                        catch
                        {

                        }
                    }
                    img.Dispose();
                    img = null;
                }
            }
        }

        /// <summary>
        /// Uses the same query and cache scheme as bw_front_image_ch_DoWork, but with the fixed
        /// type client, and stores the result in img_Main_Back.
        /// </summary>
        private void bw_MainBackImageLoad_DoWork(object sender, DoWorkEventArgs e)
        {
            // The flag is set before any check, so it is true even when the token is empty, the
            // query fails or the download fails.
            is_Img_Main_Back_Loaded = true;
            string file_name = string.Empty;
            DataRow dr;
            int this_last_modified_file_id = (-1);
            string this_front_img_file_url = string.Empty;
            System.Data.DataSet ds;
            System.DateTime this_last_modified_date = System.DateTime.Now;
            string db_type = @"client";
            FormPlugin.Common_Output resp;
            this_front_img_file_url = string.Empty;
            this_last_modified_date = System.DateTime.Now;
            // Stops when FormPlugin.orion_token is empty.
            if (FormPlugin.orion_token == string.Empty)
                return;
            ds = new System.Data.DataSet();
            FormPlugin fp = new FormPlugin();
            fp.webapi_add_sql_param("@com_id", "varchar", 50).value = FormPlugin.com_regno;
            fp.webapi_add_sql_param("@db_name", "varchar", 50).value = FormPlugin.DBRes.conn.Database;
            fp.webapi_add_sql_param("@db_server", "varchar", 50).value = FormPlugin.com_server;
            fp.webapi_add_sql_param("@warehouse_id", "int", 0).value = FormPlugin.DefaultSettings.active_warehouse_id;
            resp = fp.webapi_dbres_fill_full(ds, @"conn.GetSta_FrontImgVar " + db_type + @"", false, "client", "query", "bw_MainBackImageLoad");
            if (!resp.is_succeeded)
            {
                cs(resp.msg, PluginInterface.FormPlugin.HomeMessageType.ErrorShow, Color.Black, false, false, true, null, string.Empty, null);
                return;
            }
            // With no rows the id stays -1 and the URL stays empty, so the extension step below
            // returns.
            if (ds.Tables["query"].Rows.Count > 0)
            {
                dr = ds.Tables["query"].Rows[0];
                if (!FormPlugin.NULL.Contains(dr["id"]))
                    this_last_modified_file_id = Convert.ToInt32(dr["id"]);

                this_front_img_file_url = dr["ImgUrl"].ToString();
                // A null date keeps the DateTime.Now value from above, so the cache name changes
                // on every run and no cached file matches.
                if (!FormPlugin.NULL.Contains(dr["last_modified_date"]))
                    this_last_modified_date = Convert.ToDateTime(dr["last_modified_date"]);
            }

            string img_ext = string.Empty;
            string[] this_data_path = this_front_img_file_url.Split('/');
            if (this_data_path.Length >= 1)
            {
                if (this_data_path[this_data_path.Length - 1].Trim() != string.Empty)
                    img_ext = Path.GetExtension(this_data_path[this_data_path.Length - 1].Trim()).ToLower();
                else return;
            }
            else return;

            // For example, id 7 with a .jpg URL gives fronttemp_client_7_<yyyyMMddHHmmss>.jpg in
            // the cache folder.
            file_name = @"fronttemp_" + db_type + @"_" + this_last_modified_file_id.ToString() + @"_" + string.Format("{0:yyyyMMddHHmmss}", this_last_modified_date) + img_ext;
            if (File.Exists(Application.StartupPath + @"\AdsLocal\Cache\" + file_name))
            {
                try
                {
                    img_Main_Back = Image.FromFile(Application.StartupPath + @"\AdsLocal\Cache\" + file_name);
                }
                catch
                {
                    img_Main_Back = null;
                }
            }

            // Downloads only when neither an earlier value nor the cache supplied an image.
            if (img_Main_Back == null)
            {
                WebRequest httpReq = WebRequest.Create(this_front_img_file_url);
                try
                {
                    using (WebResponse response = httpReq.GetResponse())
                    using (Stream imageStream = response.GetResponseStream())
                    {
                        img_Main_Back = System.Drawing.Image.FromStream(imageStream);
                    }
                }
                catch
                {
                    return;
                }

                if (img_Main_Back == null)
                    return;

                // The image is cached only for .jpg, .jpeg, .png and .bmp. Save errors are
                // ignored, and img_Main_Back keeps the downloaded image either way.
                try
                {
                    if (img_ext == ".jpg" || img_ext == ".jpeg")
                        img_Main_Back.Save(Application.StartupPath + @"\AdsLocal\Cache\" + file_name, System.Drawing.Imaging.ImageFormat.Jpeg);
                    if (img_ext == ".png")
                        img_Main_Back.Save(Application.StartupPath + @"\AdsLocal\Cache\" + file_name, System.Drawing.Imaging.ImageFormat.Png);
                    if (img_ext == ".bmp")
                        img_Main_Back.Save(Application.StartupPath + @"\AdsLocal\Cache\" + file_name, System.Drawing.Imaging.ImageFormat.Bmp);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Brings the cache in line with every row of conn.GetSta_FrontImgVar client. For each ad
        /// location it keeps the file whose name matches the row, deletes the location's other
        /// files, and downloads the image when it is missing. Rows whose MODIFIED_DATE has passed
        /// are not downloaded, and their file is removed.
        /// </summary>
        private void bw_rec_ch_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            int this_ADS_LOCATION = 0;
            int this_last_modified_file_id = (-1);
            string this_front_img_file_url = string.Empty;
            DateTime this_modified_date = System.DateTime.Now, this_last_modified_date = System.DateTime.Now;
            string db_type = @"client";
            FormPlugin.Common_Output resp;
            System.Data.DataSet ds;
            string file_name;
            FormPlugin fp;
            Image ads_img;
            
            int dilayDay = 0;
            string[] this_data_path; 
            string img_ext;

            this_front_img_file_url = string.Empty;
            this_last_modified_date = System.DateTime.Now;

            if (FormPlugin.orion_token == string.Empty)
                return;

            fp = new FormPlugin();
            // This overload takes the value as a fourth argument. is_db_online is sent in addition
            // to the parameters the other handlers pass.
            fp.webapi_add_sql_param("@com_id", "varchar", 50, FormPlugin.com_regno);
            fp.webapi_add_sql_param("@db_name", "varchar", 50, FormPlugin.DBRes.conn.Database);
            fp.webapi_add_sql_param("@db_server", "varchar", 50, FormPlugin.com_server);
            fp.webapi_add_sql_param("@warehouse_id", "int", 0, FormPlugin.DefaultSettings.active_warehouse_id);
            fp.webapi_add_sql_param("@is_db_online", "int", 0, FormPlugin.is_db_online);

            ds = new System.Data.DataSet();
            resp = fp.webapi_dbres_fill_full(ds, @"conn.GetSta_FrontImgVar " + db_type + @"", false, "client", "query", "bw_rec_ch");
            // On failure the FormPlugin is disposed before resp.msg goes to cs in red.
            if (!resp.is_succeeded)
            {
                fp.Dispose();
                cs(resp.msg, PluginInterface.FormPlugin.HomeMessageType.ErrorShow, Color.Red, false, false, true, null, string.Empty, null);
                return;
            }

            foreach (DataRow dr2 in ds.Tables["query"].Rows)
            {
                // A missing column or a DBNull in any of these six fields makes Convert throw. The
                // error is reported and the whole handler ends, so later rows are not processed.
                try
                {
                    this_ADS_LOCATION = Convert.ToInt32(dr2["ADS_LOCATION"]);
                    this_last_modified_file_id = Convert.ToInt32(dr2["ID"]);
                    this_front_img_file_url = dr2["ImgUrl"].ToString().Trim();
                    this_modified_date = Convert.ToDateTime(dr2["MODIFIED_DATE"]);
                    this_last_modified_date = Convert.ToDateTime(dr2["LAST_MODIFIED_DATE"]);
                    dilayDay = Convert.ToInt32(dr2["DELAY_DAY"]);
                }
                catch (Exception ex)
                {
                    cs(@"Алдаа: " + ex.Message, PluginInterface.FormPlugin.HomeMessageType.ErrorShow, Color.Red, false, false, true, null, string.Empty, null);
                    return;
                }

                
                file_name = string.Empty;

                img_ext = string.Empty;
                // A URL whose last segment is blank skips only this row.
                this_data_path = this_front_img_file_url.Split('/');
                if (this_data_path.Length >= 1)
                {
                    if (this_data_path[this_data_path.Length - 1].Trim() != string.Empty)
                        img_ext = Path.GetExtension(this_data_path[this_data_path.Length - 1].Trim()).ToLower();
                    else continue;
                }
                else continue;

                // For example, id 12, delay 3, location 2 and a .png URL give
                // fronttemp_client_12_3_<modified>_<last modified>_2.png, with both stamps
                // formatted as yyyyMMddHHmmss. Any change to these values produces a new name.
                file_name = @"fronttemp_" + db_type + @"_" + this_last_modified_file_id.ToString() + @"_" + dilayDay.ToString() + @"_" + string.Format("{0:yyyyMMddHHmmss}", this_modified_date) + @"_" + string.Format("{0:yyyyMMddHHmmss}", this_last_modified_date) + @"_" + this_ADS_LOCATION.ToString() + img_ext;
                // A negative difference means MODIFIED_DATE is before now. The exactly named file
                // is then deleted, so the loop below finds no match for it and no download
                // follows.
                if ((this_modified_date - System.DateTime.Now).TotalDays < 0)
                {
                    if (File.Exists(Application.StartupPath + @"\AdsLocal\Cache\" + file_name))
                    {
                        try
                        {
                            File.Delete(Application.StartupPath + @"\AdsLocal\Cache\" + file_name);
                        }
                        catch { }
                    }
                }
                ads_img = null;
                DirectoryInfo dirInfo = new DirectoryInfo(Application.StartupPath + @"\AdsLocal\Cache");
                // The mask lists every cached file of this location, fronttemp_client_*_<location>.*,
                // whatever its id, delay, dates or extension.
                foreach (FileInfo fileinf in dirInfo.GetFiles("fronttemp_" + db_type + "_*_" + this_ADS_LOCATION.ToString() + ".*"))
                {
                    // A case-insensitive match for the current name is loaded and kept; if it
                    // cannot be read, ads_img stays null and the image is downloaded again below.
                    // Every other file of this location is deleted, so only the current image
                    // stays cached.
                    if (fileinf.Name.ToLower() == file_name.ToLower())
                    {
                        try
                        {
                            ads_img = Image.FromFile(Application.StartupPath + @"\AdsLocal\Cache\" + file_name);
                            continue;
                        }
                        catch
                        {
                            ads_img = null;
                            continue;
                        }

                    }
                    try
                    {
                        File.Delete(Application.StartupPath + @"\AdsLocal\Cache\" + fileinf.Name);
                    }
                    catch (Exception ex)
                    {
                        // A file that cannot be deleted is reported as a warning, and the loop
                        // goes on.
                        cs(@"Кеш хавтас дотор [" + fileinf.Name + @"] нэртэй файлыг устгаж чадсангүй." + ex.Message, PluginInterface.FormPlugin.HomeMessageType.WarningShow, Color.Black, false, false, true, null, string.Empty, null);
                    }
                }

                // Downloads only when MODIFIED_DATE is now or later and no cached copy was loaded.
                if (!((this_modified_date - System.DateTime.Now).TotalDays < 0))
                {
                    if (ads_img == null)
                    {
                        WebRequest httpReq = WebRequest.Create(this_front_img_file_url);
                        try
                        {
                            using (WebResponse response = httpReq.GetResponse())
                            using (Stream imageStream = response.GetResponseStream())
                            {
                                ads_img = System.Drawing.Image.FromStream(imageStream);
                            }
                        }
                        catch
                        {
                            // A failed download ends the whole handler, so later rows are not
                            // processed in this run.
                            return;
                        }

                        if (ads_img == null)
                            return;
                        // A save error is reported in red and also ends the handler. Extensions
                        // other than jpg, jpeg, png and bmp write nothing and raise no error.
                        try
                        {
                            if (img_ext == ".jpg" || img_ext == ".jpeg")
                                ads_img.Save(Application.StartupPath + @"\AdsLocal\Cache\" + file_name, System.Drawing.Imaging.ImageFormat.Jpeg);
                            if (img_ext == ".png")
                                ads_img.Save(Application.StartupPath + @"\AdsLocal\Cache\" + file_name, System.Drawing.Imaging.ImageFormat.Png);
                            if (img_ext == ".bmp")
                                ads_img.Save(Application.StartupPath + @"\AdsLocal\Cache\" + file_name, System.Drawing.Imaging.ImageFormat.Bmp);
                        }
                        catch (Exception ex)
                        {
                            cs(@"Алдаа: " + ex.Message, PluginInterface.FormPlugin.HomeMessageType.ErrorShow, Color.Red, false, false, true, null, string.Empty, null);
                            return;
                        }
                    }
                }
                // The image only confirms or creates the cache file, so it is disposed before the
                // next row.
                if (ads_img != null) ads_img.Dispose();
            }
        }
      
    }
}
