/*
 * Drives the home panel's start-up and its recurring background work. LoadStaffs seeds the shared
 * NULL list and calls start_pb, which sets the buttons and timers and queues the first background
 * workers. FormHome_TimerClicked runs on each tick: it checks flags, counters and settings,
 * creates BackgroundWorker instances on first use and appends them to the shared bg_processes
 * queue. get_serv_reclam drains that queue one worker at a time, so queued jobs run one after
 * another in the order they were added. A separate chain rotates advertisement pictures onto
 * hideffLoading, and Fill_Ads downloads, filters and rewrites or deletes the local ads.xml file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.ComponentModel;
using DevExpress.XtraGrid.Views.Layout;
using Newtonsoft.Json.Linq;

namespace AdsPanel
{
    public partial class AdsPanel : UserControl
    {
        /// <summary>
        /// Keeps HomeTextData\ads.xml up to date. A file that already parses is left alone, and
        /// bool_result stays false. A file that is missing or unreadable is downloaded, filtered to
        /// older entries, and then either rewritten or deleted; in both of those cases bool_result
        /// is true. Any failure sets is_succeeded to false and puts the error text in msg.
        /// </summary>
        private static PluginInterface.FormPlugin.Common_Output Fill_Ads()
        {
            PluginInterface.FormPlugin.Common_Output res = new PluginInterface.FormPlugin.Common_Output();
            // The defaults describe the no-work case: the call succeeded but the file was not
            // rebuilt.
            res.is_succeeded = true;
            res.bool_result = false;

            string file = Application.StartupPath + @"\HomeTextData\ads.xml";

            // now becomes the reference time for the age filter below. It takes the ads file's
            // write time, or, when that file is missing, the newest write time among the files in
            // the startup folder.
            DateTime now = DateTime.Now;
            if (!File.Exists(file) == true)
            {
                // Only files at the top of the startup folder are scanned. If the folder holds no
                // files, latestwritetime stays DateTime.MinValue and is copied into now.
                DirectoryInfo d = new DirectoryInfo(Application.StartupPath);
                DateTime latestwritetime = DateTime.MinValue;
                foreach (FileInfo fi in d.GetFiles())
                {
                    if (fi.LastWriteTime > latestwritetime)
                    {
                        latestwritetime = fi.LastWriteTime;
                    }
                }
                if (now > DateTime.MinValue)
                {
                    now = latestwritetime;
                }
            }
            else
            {
                // The file exists, so its own write time becomes the reference for filtering.
                FileInfo fi = new FileInfo(file);
                now = fi.LastWriteTime;

                DataSet ds = new DataSet();
                bool is_file_exists_error = false;
                try
                {
                    // This read only tests whether the file parses. The result is thrown away, and
                    // a clean parse returns early, so no download is made.
                    ds.ReadXml(file, XmlReadMode.Auto);
                }
                catch
                {
                    is_file_exists_error = true;
                }
                ds.Tables.Clear();
                ds.Dispose();
                if (!is_file_exists_error)
                {
                    return res;
                }
            }


            // Reaching this point means the file was missing or failed to parse. The server copy
            // overwrites the local path before it is read.
            PluginInterface.FormPlugin.Common_Output dres = FOnlineFileStaffs.webdata.downloadFromWeb(PluginInterface.FormPlugin.DefaultSettings.UpdateURL, @"\HomeTextData\adsgtlv.xml", file);
            if (!dres.is_succeeded)
            {
                res.is_succeeded = false;
                res.msg = @"Алдаа:\r\n" + dres.msg;
                return res;
            }


            DataSet dsxml = new DataSet();
            try
            {
                // The freshly downloaded file must parse as XML with an adsgtlv table. A parse
                // failure is returned to the caller as an error.
                dsxml.ReadXml(file, XmlReadMode.Auto);
            }
            catch (Exception ex)
            {
                res.is_succeeded = false;
                res.msg = @"Алдаа:\r\n" + file + @" файлыг унших явцад алдаа гарлаа: \r\n" + ex.Message;
                return res;
            }
            string[] dates;
            List<ADS_news_details> data = new List<ADS_news_details>();
            data.Clear();
            // Each row's mon_day is split on '-' and its first three parts are read as year, month
            // and day. Rows with fewer than three parts are skipped, and any extra parts are
            // ignored.
            foreach (DataRow dr in dsxml.Tables["adsgtlv"].Rows)
            {
                dates = dr["mon_day"].ToString().Trim().Split(new char[] { '-' });
                if (dates.Length >= 3)
                {
                    DateTime adsdate = new DateTime(Convert.ToInt32(dates[0]), Convert.ToInt32(dates[1]), Convert.ToInt32(dates[2]));
                    // Only ads dated at least one whole day before now are kept. TimeSpan.Days
                    // truncates, so a gap of 23 hours gives 0 and drops the row, while 25 hours
                    // gives 1 and keeps it.
                    if ((now - adsdate).Days >= 1)
                    {
                        ADS_news_details ads = new ADS_news_details();
                        ads.rid = Convert.ToInt32(dr["rid"]);
                        ads.mon_day = dr["mon_day"].ToString().Trim();
                        ads.text = dr["text"].ToString().Trim();
                        ads.picurl = dr["picurl"].ToString().Trim();
                        // rank is optional. It is read only when the column exists and the value
                        // is not in the NULL list, which LoadStaffs fills with DBNull.Value and
                        // null. Otherwise rank keeps its default.
                        if (dsxml.Tables["adsgtlv"].Columns.Contains("rank") && !PluginInterface.FormPlugin.NULL.Contains(dr["rank"]))
                        {
                            ads.rank = Convert.ToInt32(dr["rank"]);
                        }
                        data.Add(ads);
                    }
                }
            }
            dsxml.Tables.Clear();
            dsxml.Dispose();
            if (data.Count > 0)
            {
                // Sorting uses ADS_news_details' own comparison. The element that sorts last is
                // then dropped, so three kept rows become two.
                data.Sort();
                data.RemoveAt(data.Count - 1);
                
            }

            if (data.Count > 0)
            {
                // The kept ads are rebuilt as a Root document with one adsgtlv element per ad. The
                // same column names are used, so the file reads back into an adsgtlv table.
                StringBuilder sb = new StringBuilder(@"<Root xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">");
                foreach (ADS_news_details news in data)
                {
                    sb.Append(@"<adsgtlv>");
                    sb.Append(@"<rid>" + news.rid.ToString() + @"</rid>");
                    // SecurityElement.Escape replaces the XML special characters, so text
                    // containing '<' or '&' cannot break the document's structure.
                    sb.Append(@"<mon_day>" + System.Security.SecurityElement.Escape(news.mon_day) + @"</mon_day>");
                    sb.Append(@"<text>" + System.Security.SecurityElement.Escape(news.text) + @"</text>");
                    sb.Append(@"<picurl>" + System.Security.SecurityElement.Escape(news.picurl) + @"</picurl>");
                    sb.Append(@"<rank>" + news.rank.ToString() + @"</rank>");
                    sb.Append(@"</adsgtlv>");
                }
                sb.Append(@"</Root>");
                data.Clear();
                try
                {
                    // This overwrites the downloaded file with the filtered content.
                    File.WriteAllText(file, sb.ToString());
                }
                catch (Exception ex)
                {
                    res.is_succeeded = false;
                    res.msg = @"Алдаа:\r\n" + file + @" файлыг үүсгэхэд алдаа гарлаа: \r\n" + ex.Message;
                    return res;
                }

                DataSet ds = new DataSet();
                try
                {
                    // Re-reading checks that the written file parses. Only the error path reports
                    // a problem; a good read is simply disposed.
                    ds.ReadXml(file, XmlReadMode.Auto);
                }
                catch (Exception ex)
                {
                    ds.Tables.Clear();
                    ds.Dispose();
                    res.is_succeeded = false;
                    res.msg = @"Алдаа:\r\n ads.xml файлыг системд уншихад алдаа гарлаа: \r\n" + ex.Message;
                    return res;
                }
                ds.Tables.Clear();
                ds.Dispose();
            }
            else
            {
                try
                {
                    // No ads survived the filter, so the file is removed. A failed delete is
                    // ignored and the call still reports success.
                    File.Delete(file);
                }
                catch
                {
                }
            }
            res.bool_result = true;
            return res;
        }

        /// <summary>
        /// Entry point for starting the panel. The Count check fills the shared NULL list only on
        /// the first call, so repeated calls do not add duplicate entries.
        /// </summary>
        public void LoadStaffs()
        {
            if (PluginInterface.FormPlugin.NULL.Count == 0)
            {
                PluginInterface.FormPlugin.NULL.Add(DBNull.Value);
                PluginInterface.FormPlugin.NULL.Add(null);
            }

            start_pb();            
        }


        
        /// <summary>
        /// Sets up the panel's visual state and timers, then queues the online-only background
        /// workers that are not already in bg_processes.
        /// </summary>
        private void start_pb()
        {
            // This is a global DevExpress switch, not a setting for one grid.
            DevExpress.Data.CurrencyDataController.DisableThreadingProblemsDetection = true;

            start_flip();
            
            tmParol.Start();

            hideffLoading.BackgroundImage = (Image)PluginInterface._static.rm.GetObject("loading1");

            // The starting picture index follows the day of the month: day 1 gives 0 and day 30
            // gives 29. Day 31 gives 30, which wraps to 0. The list completion handler increments
            // the index before use, so the first picture shown is one row further on.
            iReclamPicTablePos = DateTime.Now.Day - 1;
            if (iReclamPicTablePos >= 30)
            {
                iReclamPicTablePos = 0;
            }

            tmr_ANMedegdelClick.Start();
            // An empty nd_username shows the button that sets credentials. Once a username exists,
            // the instructions button is shown instead.
            if (PluginInterface.FormPlugin.DefaultSettings.nd_username != string.Empty)
            {
                btSetNDCred.Visible = false;
                btOpenNDZaavar.Visible = true;
            }
            else
            {
                btSetNDCred.Visible = true;
                btOpenNDZaavar.Visible = false;
            }

            // Every queued worker here needs a connection, so none is added in offline mode. The
            // is_in_bg_processes checks stop a second call from queuing the same worker twice.
            if (!Is_In_Offline_Mode && !is_in_bg_processes(sandlogdonoo))
            {
                bg_processes.Add(new BackgroundWorkerManager(sandlogdonoo));
            }

            if (!Is_In_Offline_Mode && !is_in_bg_processes(firsimta))
            {
                bg_processes.Add(new BackgroundWorkerManager(firsimta));
            }

            if (!Is_In_Offline_Mode && (PluginInterface.FormPlugin.DefaultSettings.is_enable_VAT) && !is_in_bg_processes(bw_VAT))
            {
                bg_processes.Add(new BackgroundWorkerManager(bw_VAT));
            }

            if (!Is_In_Offline_Mode && (PluginInterface.FormPlugin.DefaultSettings.is_no_hasah_strict) && !is_in_bg_processes(bw_no_hassah_strict))
            {
                bg_processes.Add(new BackgroundWorkerManager(bw_no_hassah_strict));
            }

            if (!Is_In_Offline_Mode && (PluginInterface.FormPlugin.DefaultSettings.is_enable_VAT) && (EBarimt_Staffs.Actions.posapi2_regno != string.Empty))
            {
                // The handler is removed before it is added, so repeated start_pb calls leave
                // exactly one DoWork subscription.
                bw_ngat_token_suulgah.DoWork -= new DoWorkEventHandler(bw_ngat_token_suulgah_DoWork);
                bw_ngat_token_suulgah.DoWork += new DoWorkEventHandler(bw_ngat_token_suulgah_DoWork);
                if (!is_in_bg_processes(bw_ngat_token_suulgah))
                {
                    bg_processes.Add(new BackgroundWorkerManager(bw_ngat_token_suulgah));
                }
            }
        }

        /// <summary>
        /// A failed token request is only written to the log. Nothing is retried here.
        /// </summary>
        private void bw_orion_token_DoWork(object sender, DoWorkEventArgs e)
        {
            PluginInterface.FormPlugin.Common_Output resorion = PluginInterface.FormPlugin.GetOrionSuulgatsToken();
            if (!resorion.is_succeeded)
            {
                AddToLogFile(resorion.msg, PluginInterface.FormPlugin.DBRes.conn);
            }
        }

        private void bw_orion_token_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // When the token indicator is enabled, the indicator is refreshed with an empty red
            // message after the token worker finishes.
            if (is_token_indicator_enabled)
            {
                h_indicators.Invoke(string.Empty, PluginInterface.FormPlugin.HomeMessageType.Normal, Color.Red, false, true, false, null, string.Empty, null);
            }
        }

        /// <summary>
        /// Scheduler run on every timer tick. Each block tests its own conditions and either queues
        /// a worker in bg_processes for get_serv_reclam, or starts one directly. Most blocks set a
        /// flag first so the job runs once or does not overlap itself.
        /// </summary>
        private void FormHome_TimerClicked(object sender, EventArgs e)
        {
            // is_in_delete_pics is set and not cleared here, so the Amar_Delete sweep runs once.
            // The first file that cannot be deleted stops the sweep and leaves the remaining files
            // in place. A missing folder has nothing to delete.
            if (!is_in_delete_pics && Directory.Exists(Application.StartupPath + @"\Amar_Delete\"))
            {
                is_in_delete_pics = true;
                foreach (string del_files in Directory.GetFiles(Application.StartupPath + @"\Amar_Delete\", "*.*", SearchOption.TopDirectoryOnly))
                {
                    try
                    {
                        File.Delete(del_files);
                    }
                    catch (Exception ex)
                    {
                        h_indicators.Invoke(@"Амар системийн түр файлыг устгах явцад алдаа гарлаа: \r\n" + ex.Message, PluginInterface.FormPlugin.HomeMessageType.Normal, Color.Black, false, false, true, null, string.Empty, null);
                        break;
                    }
                }
            }
            

            if (is_start_finished && !(noati_tush2_file_is_in_check) && PluginInterface.FormPlugin.DefaultSettings.is_log_user_action)
            {
                // The flag is set before queuing and nothing here clears it, so this worker is
                // queued at most once by this method.
                noati_tush2_file_is_in_check = true;
                if (bw_noati_tush2 == null)
                {
                    bw_noati_tush2 = new BackgroundWorker();
                    bw_noati_tush2.DoWork += new DoWorkEventHandler(bw_noati_tush2_DoWork);
                }
                if (!is_in_bg_processes(bw_noati_tush2) && !(bw_noati_tush2.IsBusy))
                {
                    bg_processes.Add(new BackgroundWorkerManager(bw_noati_tush2));
                }
            }

            if ((PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id > 0) && PluginInterface.FormPlugin.orion_token != string.Empty && (!is_AMAR_zahialga_opened) && (cur_form == @"AMARAPP") && !Is_In_Offline_Mode && is_start_finished && is_AMAR_settings_same())
            {
                // The counter is incremented before the test, so the == 0 branch is reached only
                // if it was -1 beforehand. Otherwise the worker runs each time the counter reaches
                // dt_DiscardCheckTimerMaxPart, and the counter then resets to 0.
                dt_DiscardCheckTimer++;
                if (dt_DiscardCheckTimer == 0 || dt_DiscardCheckTimer >= dt_DiscardCheckTimerMaxPart)
                {
                    dt_DiscardCheckTimer = 0;
                    if (bw_ReclamAmarDiscard == null)
                    {
                        bw_ReclamAmarDiscard = new BackgroundWorker();
                        bw_ReclamAmarDiscard.DoWork += new DoWorkEventHandler(bw_ReclamAmarDiscard_DoWork);
                        bw_ReclamAmarDiscard.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_ReclamAmarDiscard_RunWorkerCompleted);
                    }
                    // This worker is started directly rather than through bg_processes, so it can
                    // run alongside queued jobs. The IsBusy check skips a tick while it is still
                    // running.
                    if (!bw_ReclamAmarDiscard.IsBusy) bw_ReclamAmarDiscard.RunWorkerAsync();
                }
            }
            
            if (cur_form != @"DAGALDAH" && !Is_In_Offline_Mode && (PluginInterface.FormPlugin.orion_token != string.Empty) && PluginInterface.FormPlugin.DefaultSettings.suulgats_id > -1 && !is_init_amar_instance_downloaded && !is_init_amar_started)
            {
                // The started flag is set before queuing so later ticks do not queue the initial
                // instance load again. The block below then repeats tushaaltin_hews while the
                // instance is still not downloaded.
                is_init_amar_started = true;
                if (bw_AmarInitInstance == null)
                {
                    bw_AmarInitInstance = new BackgroundWorker();
                    bw_AmarInitInstance.DoWork += new DoWorkEventHandler(bw_AmarInitInstance_DoWork);
                    bw_AmarInitInstance.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_AmarInitInstance_RunWorkerCompleted);
                }
                if (!is_in_bg_processes(bw_AmarInitInstance) && !(bw_AmarInitInstance.IsBusy))
                {
                    bg_processes.Add(new BackgroundWorkerManager(bw_AmarInitInstance));
                }
            }
            if (!Is_In_Offline_Mode && is_init_amar_started && is_start_finished && (PluginInterface.FormPlugin.orion_token != string.Empty) && (PluginInterface.FormPlugin.DefaultSettings.suulgats_id > -1) && is_AMAR_settings_same() && (!is_amar_opened) && !is_init_amar_instance_downloaded)
            {
                tushaaltin_hews();
            }
            if (cur_form != @"DAGALDAH" && !Is_In_Offline_Mode && !is_Img_Main_Back_Loaded && (PluginInterface.FormPlugin.DefaultSettings.suulgats_id > -1) && (PluginInterface.FormPlugin.orion_token != string.Empty))
            {

                // dt_ImgLoadTimerFirst is not reset here. Once it reaches dt_ImgLoadTimerMaxFirst,
                // every later tick tries to queue the worker until is_Img_Main_Back_Loaded becomes
                // true.
                dt_ImgLoadTimerFirst++;

                if (dt_ImgLoadTimerFirst >= dt_ImgLoadTimerMaxFirst)
                {
                    if (!(bw_LoadImgForget.IsBusy))
                    {
                        if (!is_in_bg_processes(bw_LoadImgForget))
                        {
                            bg_processes.Add(new BackgroundWorkerManager(bw_LoadImgForget));
                        }
                    }
                }
            }

            if (cur_form != @"DAGALDAH" && !bw_ReclamPic.IsBusy)
            {
                // The picture rotation counts ticks only while no picture load is running. After
                // reclam_interval ticks with a token available, the counter resets.
                reclam_timer++;
                if (reclam_timer >= reclam_interval && PluginInterface.FormPlugin.orion_token != string.Empty)
                {
                    reclam_timer = 0;
                    if (!is_reclam_busy)
                    {
                        // The first due interval downloads the list, and its completion handler
                        // shows the first picture. Nothing here clears is_reclam_busy, so after
                        // that each due interval only advances to the next row.
                        is_reclam_busy = true;
                        if (bw_ReclamList == null)
                        {
                            bw_ReclamList = new BackgroundWorker();
                            bw_ReclamList.DoWork += new DoWorkEventHandler(bw_ReclamList_DoWork);
                            bw_ReclamList.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_ReclamList_RunWorkerCompleted);
                        }
                        bw_ReclamList.RunWorkerAsync();
                    }
                    else
                    {
                        if (dt_Reclam_Picture != null && dt_Reclam_Picture.Rows.Count > 0)
                        {
                            iReclamPicTablePos++;
                            // Wraps the index. With 4 rows, position 3 goes to 4 and wraps back to
                            // 0.
                            if (iReclamPicTablePos >= dt_Reclam_Picture.Rows.Count)
                            {
                                iReclamPicTablePos = 0;
                            }

                            // The position is passed as the worker argument, so DoWork reads a
                            // fixed copy rather than the shared field.
                            bw_ReclamPic.RunWorkerAsync(iReclamPicTablePos);
                        }
                    }
                }
            }

            if (!is_serv_cust_list_in_main_downloading && !Is_In_Offline_Mode)
            {
                // As with the image counter, this counter is not reset here. After reaching the
                // maximum, each tick retries until the worker is queued and the downloading flag
                // changes.
                dt_MainServCustServiceLoader++;
                if (dt_MainServCustServiceLoader >= dt_MainServCustServiceLoaderMax)
                {
                    if (!(bw_ServiceCustomerListForMain.IsBusy))
                    {
                        if (!is_in_bg_processes(bw_ServiceCustomerListForMain))
                        {
                            bg_processes.Add(new BackgroundWorkerManager(bw_ServiceCustomerListForMain));
                        }
                    }
                }
            }

            if (PluginInterface.FormPlugin.com_is_supplier && (PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id > -1) && (orion_partner_id > -1) && is_supplier_onl && (PluginInterface.FormPlugin.orion_token != string.Empty) && is_start_finished && cur_form != @"DAGALDAH")
            {
                compl_tmrcts++;
                // Once the counter passes compl_cts, the worker is queued only on multiples of 10
                // while it is idle. For example, with compl_cts at 25 the first try is at 30; if
                // the worker is busy then, the next try is at 40. The counter resets to 0 after a
                // successful try.
                if (compl_tmrcts > compl_cts)
                {
                    if (compl_tmrcts % 10 == 0 && !(bw_ag_cnt.IsBusy))
                    {
                        compl_tmrcts = 0;
                        if (!is_in_bg_processes(bw_ag_cnt))
                        {
                            bg_processes.Add(new BackgroundWorkerManager(bw_ag_cnt));
                        }
                    }
                }
            }

            if ((orion_partner_id > -1) && (PluginInterface.FormPlugin.orion_token != string.Empty) && is_start_finished)
            {
           
                // Same pacing as the block above, but with its own counter and limit, and without
                // the supplier and form conditions.
                compl_tmrctsp++;
                if (compl_tmrctsp > compl_ctsp)
                {
                    if (compl_tmrctsp % 10 == 0 && !(bw_agp_cnt.IsBusy))
                    {
                        compl_tmrctsp = 0;
                        if (!is_in_bg_processes(bw_agp_cnt))
                        {
                            bg_processes.Add(new BackgroundWorkerManager(bw_agp_cnt));
                        }
                    }
                }
            }
            
            if (cur_form != @"DAGALDAH" && !Is_In_Offline_Mode && (PluginInterface.FormPlugin.orion_token != string.Empty) && !gc_IsLing_QTY_busy)
            {
                // This worker is queued on every tick where it is idle and not already waiting, so
                // it repeats continuously while the conditions hold.
                if (!(bw_LinkImageQty.IsBusy) && !is_in_bg_processes(bw_LinkImageQty))
                {
                    bg_processes.Add(new BackgroundWorkerManager(bw_LinkImageQty));
                }
            }

            if (!Is_In_Offline_Mode && PluginInterface.FormPlugin.DefaultSettings.suulgats_id > 0 && PluginInterface.FormPlugin.orion_token != string.Empty)
            {
                // The worker is queued on the first pass (position 0) and then whenever the
                // position reaches timerHomePic_max_pos. With a max of 5, it is queued at
                // positions 0 and 5; position 5 resets to 0 and the increment below moves it to 1,
                // so it fires every 5 ticks.
                if (timerHomePic_current_pos == 0 || (timerHomePic_current_pos >= timerHomePic_max_pos))
                {
                    timerHomePic_current_pos = 0;
                    if (!(bw_HomePic.IsBusy))
                    {
                        if (!is_in_bg_processes(bw_HomePic))
                        {
                            bg_processes.Add(new BackgroundWorkerManager(bw_HomePic));
                        }
                    }
                }
                timerHomePic_current_pos++;
            }

            if (!Is_In_Offline_Mode && !is_Img_LoginBack_Loaded && PluginInterface.FormPlugin.DefaultSettings.suulgats_id > -1 && PluginInterface.FormPlugin.orion_token != string.Empty && is_start_finished)
            {
                if (bw_LoadImgLoginBack == null)
                {
                    bw_LoadImgLoginBack = new BackgroundWorker();
                    bw_LoadImgLoginBack.DoWork += new DoWorkEventHandler(bw_LoadImgLoginBack_DoWork);
                }
                if (!is_in_bg_processes(bw_LoadImgLoginBack) && !(bw_LoadImgLoginBack.IsBusy))
                {
                    // The loaded flag is set at queue time, not on success, so a failed load is
                    // not retried by this block.
                    is_Img_LoginBack_Loaded = true;
                    if (!is_in_bg_processes(bw_LoadImgLoginBack))
                    {
                        bg_processes.Add(new BackgroundWorkerManager(bw_LoadImgLoginBack));                    
                    }
                }
            }

            if (!Is_In_Offline_Mode && !is_any_stop_gd_downloaded && PluginInterface.FormPlugin.orion_token != string.Empty)
            {
                stop_gd_current_pos++;
                // Waits until stop_gd_current_pos passes stop_gd_max_pos, then queues the download
                // once. The flag stops further queuing even if that download fails.
                if (stop_gd_current_pos > stop_gd_max_pos)
                {
                    if (bw_GlobalStop == null)
                    {
                        bw_GlobalStop = new BackgroundWorker();
                        bw_GlobalStop.DoWork += new DoWorkEventHandler(bw_GlobalStop_DoWork);
                    }
                    if (!is_in_bg_processes(bw_GlobalStop) && !bw_GlobalStop.IsBusy)
                    {
                        is_any_stop_gd_downloaded = true;
                        bg_processes.Add(new BackgroundWorkerManager(bw_GlobalStop));
                    }
                }
            }

            if (is_start_finished && is_init_amar_instance_downloaded && (PluginInterface.FormPlugin.orion_token != string.Empty) && (PluginInterface.FormPlugin.DefaultSettings.suulgats_id > 0) && (PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id > 0) && (PluginInterface.FormPlugin.DefaultSettings.posapi_Version == PluginInterface.FormPlugin.DefaultSettings.POSAPI_VERSION._1) && (!is_reclam_posapi3_started))
            {
                // This runs once per session after the instance data and start-up have finished,
                // for the POSAPI_VERSION._1 setting only.
                is_reclam_posapi3_started = true;
                if (bw_is_reclam_posapi3 == null)
                {
                    bw_is_reclam_posapi3 = new BackgroundWorker();
                    bw_is_reclam_posapi3.DoWork += new DoWorkEventHandler(bw_is_reclam_posapi3_DoWork);
                    bw_is_reclam_posapi3.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_is_reclam_posapi3_RunWorkerCompleted);
                }
                if (!is_in_bg_processes(bw_is_reclam_posapi3))
                {
                    bg_processes.Add(new BackgroundWorkerManager(bw_is_reclam_posapi3));
                }
            }
            
            if (is_start_finished && (!is_other_amar_device_message_received) && PluginInterface.FormPlugin.DefaultSettings.posapi_Version == PluginInterface.FormPlugin.DefaultSettings.POSAPI_VERSION._1)
            {
                // The flag is set before queuing, so this check runs once per session.
                is_other_amar_device_message_received = true;
                if (bg_is_other_amar_device == null)
                {
                    bg_is_other_amar_device = new BackgroundWorker();
                    bg_is_other_amar_device.DoWork += new DoWorkEventHandler(bg_is_tuhain_device_DoWork);
                }
                if (!is_in_bg_processes(bg_is_other_amar_device))
                {
                    bg_processes.Add(new BackgroundWorkerManager(bg_is_other_amar_device));
                }
            }

            if (cur_form != @"DAGALDAH" && is_start_finished && !Is_In_Offline_Mode && PluginInterface.FormPlugin.orion_token != string.Empty && !is_reclams_huge_sent && dt_AMAR_Reclams_Huge != null && dt_AMAR_Reclams_Huge.Rows.Count > 0)
            {
                if (bw_ReclamsHuge == null)
                {
                    bw_ReclamsHuge = new BackgroundWorker();
                    bw_ReclamsHuge.DoWork += new DoWorkEventHandler(bw_ReclamsHuge_DoWork);
                }
                if (!is_in_bg_processes(bw_ReclamsHuge) && !(bw_ReclamsHuge.IsBusy))
                {
                    // This worker is queued once, and only when dt_AMAR_Reclams_Huge already has
                    // rows to send.
                    is_reclams_huge_sent = true;
                    bg_processes.Add(new BackgroundWorkerManager(bw_ReclamsHuge));
                }
            }

            if (cur_form != @"DAGALDAH" && (PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id > 0) && PluginInterface.FormPlugin.DefaultSettings.nd_username != string.Empty && PluginInterface.FormPlugin.DefaultSettings.posapi_Version == PluginInterface.FormPlugin.DefaultSettings.POSAPI_VERSION._1 && ndata_setting_check() && nd_time_compare() && is_start_finished && (!is_wifimes_download_downloaded))
            {
                // This download is queued once, and only when ndata_setting_check and
                // nd_time_compare both pass on the same tick.
                is_wifimes_download_downloaded = true;
                if (bwdownloadwifimes == null)
                {
                    bwdownloadwifimes = new BackgroundWorker();
                    bwdownloadwifimes.DoWork += new DoWorkEventHandler(bwdownloadwifimes_DoWork);
                }
                if (!is_in_bg_processes(bwdownloadwifimes))
                {
                    bg_processes.Add(new BackgroundWorkerManager(bwdownloadwifimes));
                }
            }

            if (is_start_finished && is_message65_received && (PluginInterface.FormPlugin.DefaultSettings.is_enable_VAT))
            {
                // The flag is cleared before the warning is shown, so each time it is set the
                // warning appears once rather than on every tick.
                is_message65_received = false;

                h_indicators.Invoke("ЗАРДЛ: ЭХИНИЙ НӨАТТАЙ ЭСЭХ БИ-63 ТОХИРУУЛГА ХИЙГДЭЭГҮЙ БАЙНА.", PluginInterface.FormPlugin.HomeMessageType.Warning, Color.Red, false, true, false, null, string.Empty, null);
            }

            if ((cur_form == @"AMARAPP") && PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id > 0 && (PluginInterface.FormPlugin.orion_token != string.Empty) && is_start_finished && !is_bw_cet_prt_data_call_busy)
            {
                // The busy flag is set before queuing, and ticks skip this block while it stays
                // set. The next block requires this flag, so the offer check is only queued after
                // this call has been queued, and it sits behind it in bg_processes.
                is_bw_cet_prt_data_call_busy = true;
                if (bw_cet_prt_data_call == null)
                {
                    bw_cet_prt_data_call = new BackgroundWorker();
                    bw_cet_prt_data_call.DoWork += new DoWorkEventHandler(bw_cet_prt_data_call_DoWork);
                    bw_cet_prt_data_call.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_cet_prt_data_call_RunWorkerCompleted);
                }
                if (!is_in_bg_processes(bw_cet_prt_data_call))
                {
                    bg_processes.Add(new BackgroundWorkerManager(bw_cet_prt_data_call));
                }
            }

            if ((cur_form == @"AMARAPP") && PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id > 0 && (PluginInterface.FormPlugin.orion_token != string.Empty) && is_start_finished && (!is_historyx_busy) && is_AMAR_offer_module_opened_first_time && is_bw_cet_prt_data_call_busy)
            {
                is_historyx_busy = true;

                if (bw_EBarimhOfferChecking == null)
                {
                    bw_EBarimhOfferChecking = new BackgroundWorker();
                    bw_EBarimhOfferChecking.DoWork += new DoWorkEventHandler(bw_EBarimhOfferChecking_DoWork);
                    bw_EBarimhOfferChecking.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_EBarimhOfferChecking_RunWorkerCompleted);
                }
                if (!is_in_bg_processes(bw_EBarimhOfferChecking))
                {
                    bg_processes.Add(new BackgroundWorkerManager(bw_EBarimhOfferChecking));
                }
            }

            if (cur_form != @"DAGALDAH" && PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id > 0 && PluginInterface.FormPlugin.DefaultSettings.nd_username != string.Empty && (PluginInterface.FormPlugin.orion_token != string.Empty)
                && PluginInterface.FormPlugin.DefaultSettings.posapi_Version == PluginInterface.FormPlugin.DefaultSettings.POSAPI_VERSION._1 && PluginInterface.FormPlugin.DefaultSettings.is_enable_VAT && ndata_setting_check() && nd_time_compare() && is_start_finished && (!is_wifimes_send_busy))
            {
                // This worker needs the same credential and time checks as the download above,
                // plus VAT enabled. While is_wifimes_send_busy stays set it is not queued again.
                is_wifimes_send_busy = true;
                if (is_wifimes_send == null)
                {
                    is_wifimes_send = new BackgroundWorker();
                    is_wifimes_send.DoWork += new DoWorkEventHandler(is_wifimes_send_DoWork);
                    is_wifimes_send.RunWorkerCompleted += new RunWorkerCompletedEventHandler(is_wifimes_send_RunWorkerCompleted);
                }
                if (!is_in_bg_processes(is_wifimes_send))
                {
                    bg_processes.Add(new BackgroundWorkerManager(is_wifimes_send));
                }
            }

            if (PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id > 0 && (PluginInterface.FormPlugin.orion_token != string.Empty)
                && PluginInterface.FormPlugin.DefaultSettings.posapi_Version == PluginInterface.FormPlugin.DefaultSettings.POSAPI_VERSION._1 && PluginInterface.FormPlugin.DefaultSettings.is_enable_VAT && is_start_finished && (!is_init_amar_ebarimt_list_busy))
            {
                // Guarded like the block above. While is_init_amar_ebarimt_list_busy remains set,
                // this list load is not queued again.
                is_init_amar_ebarimt_list_busy = true;
                if (is_init_amar_ebarimt_list == null)
                {
                    is_init_amar_ebarimt_list = new BackgroundWorker();
                    is_init_amar_ebarimt_list.DoWork += new DoWorkEventHandler(is_init_amar_ebarimt_list_DoWork);
                    is_init_amar_ebarimt_list.RunWorkerCompleted += new RunWorkerCompletedEventHandler(is_init_amar_ebarimt_list_RunWorkerCompleted);
                }
                if (!is_in_bg_processes(is_init_amar_ebarimt_list))
                {
                    bg_processes.Add(new BackgroundWorkerManager(is_init_amar_ebarimt_list));
                }
            }

            if (!is_etbn_rltd_panel_message_dwnld && PluginInterface.FormPlugin.DefaultSettings.posapi_Version == PluginInterface.FormPlugin.DefaultSettings.POSAPI_VERSION._1 && PluginInterface.FormPlugin.DefaultSettings.is_enable_VAT)
            {
                // The panel messages are queued once, without a token or start-up check. Only the
                // version and VAT settings are required.
                is_etbn_rltd_panel_message_dwnld = true;
                if (bw_panel_ebarimt_messages == null)
                {
                    bw_panel_ebarimt_messages = new BackgroundWorker();
                    bw_panel_ebarimt_messages.DoWork += new DoWorkEventHandler(bw_panel_ebarimt_messages_DoWork);
                }
                if (!is_in_bg_processes(bw_panel_ebarimt_messages))
                {
                    bg_processes.Add(new BackgroundWorkerManager(bw_panel_ebarimt_messages));
                }
            }

            if ((!is_ebarimt_settings_data_downloaded) && (PluginInterface.FormPlugin.orion_token != string.Empty) && PluginInterface.FormPlugin.DefaultSettings.is_enable_VAT && is_init_amar_instance_downloaded && is_start_finished && (PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id > 0) && (PluginInterface.FormPlugin.DefaultSettings.suulgats_id > -1))
            {
                // Queued once, after the instance data has loaded, with VAT enabled and a valid
                // warehouse and suulgats_id.
                is_ebarimt_settings_data_downloaded = true;
                if (bw_dEbarimtSettingsData == null)
                {
                    bw_dEbarimtSettingsData = new BackgroundWorker();
                    bw_dEbarimtSettingsData.DoWork += new DoWorkEventHandler(bw_dEbarimtSettingsData_DoWork);
                }
                if (!is_in_bg_processes(bw_dEbarimtSettingsData))
                {
                    bg_processes.Add(new BackgroundWorkerManager(bw_dEbarimtSettingsData));
                }
            }

            // This worker runs only when the list has been downloaded and is marked required.
            // is_cnt_ls_busy stops overlapping requests.
            if (is_cnt_ls_downloaded && is_cnt_ls_required && (!is_cnt_ls_busy) && (PluginInterface.FormPlugin.orion_token != string.Empty)
                 && is_init_amar_instance_downloaded && is_start_finished
                 && (PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id > 0))
            {
                is_cnt_ls_busy = true;
                if (bw_cnt_ls == null)
                {
                    bw_cnt_ls = new BackgroundWorker();
                    bw_cnt_ls.DoWork += new DoWorkEventHandler(bw_cnt_ls_DoWork);
                }
                if (!is_in_bg_processes(bw_cnt_ls))
                {
                    bg_processes.Add(new BackgroundWorkerManager(bw_cnt_ls));
                }
            }

            if ((!is_ebarimt_pos_list_data_downloaded) && (PluginInterface.FormPlugin.orion_token != string.Empty) && is_init_amar_instance_downloaded && is_start_finished && (PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id > 0)
                && PluginInterface.FormPlugin.DefaultSettings.posapi_Version == PluginInterface.FormPlugin.DefaultSettings.POSAPI_VERSION._1 && PluginInterface.FormPlugin.DefaultSettings.is_enable_VAT)
            {

                // Queued once, under the same instance, warehouse, version and VAT conditions as
                // the other e-barimt loads.
                is_ebarimt_pos_list_data_downloaded = true;
                if (bw_ebarimt_pos_list_data == null)
                {
                    bw_ebarimt_pos_list_data = new BackgroundWorker();
                    bw_ebarimt_pos_list_data.DoWork += new DoWorkEventHandler(bw_ebarimt_pos_list_data_DoWork);
                    bw_ebarimt_pos_list_data.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_ebarimt_pos_list_data_RunWorkerCompleted);
                }
                if (!is_in_bg_processes(bw_ebarimt_pos_list_data))
                {
                    bg_processes.Add(new BackgroundWorkerManager(bw_ebarimt_pos_list_data));
                }
            }
        }

        /// <summary>
        /// Runs the bg_processes queue one entry at a time, from the head. A tick starts the head
        /// worker if it has not been started. A later tick that finds the started head idle removes
        /// it, and the next tick starts the following entry. For a queue [A, B], A starts, is
        /// removed after it finishes, and then B starts.
        /// </summary>
        private void get_serv_reclam(System.Object sender, System.EventArgs e)
        {
            if (bg_processes.Count == 0)
            {
                return;
            }
            if (!bg_processes[0].ProcessAlreadyCreated)
            {
                // A head worker that is already busy, for example because it was started
                // elsewhere, is not started again. It waits until it is idle.
                if (!(bg_processes[0].ProcessBW.IsBusy))
                {
                    // The entry is marked before RunWorkerAsync, so the removal branch knows it
                    // has been started even if it finishes before the next tick.
                    bg_processes[0].ProcessAlreadyCreated = true;
                    bg_processes[0].ProcessBW.RunWorkerAsync();
                }
            }
            else
            {
                if (!(bg_processes[0].ProcessBW.IsBusy))
                {
                    bg_processes.Remove(bg_processes[0]);
                }
            }
        }

        private void bw_ReclamList_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after the advertisement list has loaded. It moves to the next row, wrapping at
            // the row count, and starts the picture load for it. An empty or missing list shows
            // nothing new.
            if (dt_Reclam_Picture != null && dt_Reclam_Picture.Rows.Count > 0)
            {
                iReclamPicTablePos++;
                if (iReclamPicTablePos >= dt_Reclam_Picture.Rows.Count)
                {
                    iReclamPicTablePos = 0;
                }

                bw_ReclamPic.RunWorkerAsync(iReclamPicTablePos);
            }
        }

        private void bw_ReclamPic_DoWork(object sender, DoWorkEventArgs e)
        {

            // The row index comes from the worker argument. The picture URL and change date are
            // then read from dt_Reclam_Picture for that row.
            int temp_iReclamPicTablePos = Convert.ToInt32(e.Argument);
            string item_img_file = dt_Reclam_Picture.Rows[temp_iReclamPicTablePos]["INVCODE"].ToString();

            DateTime temp_inv_change_date;
            try
            {
                // A missing or unparsable INVDT1 falls back to the current time. The cache name
                // below then changes on every load, so no saved copy matches and the picture is
                // downloaded again.
                temp_inv_change_date = Convert.ToDateTime(dt_Reclam_Picture.Rows[temp_iReclamPicTablePos]["INVDT1"]);
            }
            catch
            {
                temp_inv_change_date = DateTime.Now;
            }
            string item_img_file_destination = string.Empty;
            string fromAmarItemFilenameNotFull = string.Empty;

            string[] tmpstr = item_img_file.Split(new char[] { '/' });
            // The extension comes from the last '/'-separated segment of the URL. A URL ending in
            // '/' has an empty last segment, so no picture is loaded and the current one stays.
            if (tmpstr.Length == 0 || (tmpstr[tmpstr.Length - 1].Trim() == string.Empty))
            {
                return;
            }
            else
            {
                fromAmarItemFilenameNotFull = System.IO.Path.GetExtension(tmpstr[tmpstr.Length - 1].Trim()).ToLower();
            }

            // The cache name combines the row position and the change date with the lowercased
            // extension, for example ReclamPic_3_<yyyyMMddhhmmss>.png. A row whose change date
            // moves therefore gets a new file instead of the old cached one. The hh format is
            // 12-hour.
            item_img_file_destination = @"ReclamPic_" + temp_iReclamPicTablePos.ToString() + @"_" + string.Format(@"{0:yyyyMMddhhmmss}", temp_inv_change_date) + fromAmarItemFilenameNotFull;

            // A cached file is loaded from Amar_Home_Pic instead of downloading. Only IOException
            // is caught here.
            if (File.Exists(Application.StartupPath + @"\Amar_Home_Pic\" + item_img_file_destination))
            {
                try
                {
                    imgReclamPic = System.Drawing.Image.FromFile(Application.StartupPath + @"\Amar_Home_Pic\" + item_img_file_destination);
                }
                catch (IOException ex)
                {
                    h_indicators.Invoke(@"пич файлыг унших явцад алдаа: \r\n" + ex.Message, PluginInterface.FormPlugin.HomeMessageType.Normal, Color.Black, false, true, true, null, string.Empty, null);
                }
            }
            else
            {
                // No cached copy exists, so the image is fetched from the URL stored in INVCODE.
                WebRequest request = WebRequest.Create(item_img_file);
                try
                {
                    using (WebResponse response = request.GetResponse())
                    using (Stream data = response.GetResponseStream())
                    {
                        // The image needs its stream for as long as it lives, so it is read from a
                        // copy in memory that outlives the response.
                        MemoryStream memoryStream = new MemoryStream();
                        data.CopyTo(memoryStream);
                        imgReclamPic = Image.FromStream(memoryStream);
                    }
                }
                catch (WebException ex)
                {
                    // Download errors are reported only when CheckForInternetConnection succeeds.
                    // While offline the failure is silent and no picture is loaded.
                    if (PluginInterface.FormPlugin.CheckForInternetConnection())
                    {
                        h_indicators.Invoke(@"Интернэтээс зураг татахад алдаа гарлаа: " + ex.Message, PluginInterface.FormPlugin.HomeMessageType.Normal, Color.Black, false, true, true, null, string.Empty, null);
                    }
                    return;
                }

                try
                {
                    // Only .jpg, .jpeg, .png and .bmp pictures are cached. Other extensions are
                    // still shown, but they are downloaded again on each rotation.
                    if (fromAmarItemFilenameNotFull == @".jpg" || fromAmarItemFilenameNotFull == @".jpeg")
                        imgReclamPic.Save(Application.StartupPath + @"\Amar_Home_Pic\" + item_img_file_destination, System.Drawing.Imaging.ImageFormat.Jpeg);
                    if (fromAmarItemFilenameNotFull == @".png")
                        imgReclamPic.Save(Application.StartupPath + @"\Amar_Home_Pic\" + item_img_file_destination, System.Drawing.Imaging.ImageFormat.Png);
                    if (fromAmarItemFilenameNotFull == @".bmp")
                        imgReclamPic.Save(Application.StartupPath + @"\Amar_Home_Pic\" + item_img_file_destination, System.Drawing.Imaging.ImageFormat.Bmp);
                }
                catch (IOException ex)
                {
                    h_indicators.Invoke(@"татсан зурагыг хадгалахад алдаа гарлаа: \r\n" + ex.Message, PluginInterface.FormPlugin.HomeMessageType.Normal, Color.Black, false, true, true, null, string.Empty, null);
                }
            }
        }

        private void bw_ReclamPic_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The completed image replaces the panel background as a clone. The loaded original is
            // then disposed and cleared, which releases the file or stream it holds and lets the
            // next load start from null. Any failure is swallowed and leaves the old background in
            // place.
            if (imgReclamPic != null)
            {
                try
                {
                    hideffLoading.BackgroundImage = (Image)imgReclamPic.Clone();
                    imgReclamPic.Dispose();
                    imgReclamPic = null;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Opens the first double-quoted href found in the clicked element's outer HTML, such as
        /// the quoted value in &lt;a href="..."&gt;. Only absolute http or https addresses are
        /// passed to the shell. Anything else, including an element with no match, does nothing.
        /// </summary>
        private void Link_Clicked(object sender, HtmlElementEventArgs e)
        {
            Regex regexp1 = new Regex("<a href=\"(.*?)\">");
            string md = (sender as HtmlElement).OuterHtml;
            if (md.Contains("<a href="))
            {
                Uri link;
                if (Uri.TryCreate(regexp1.Match(md).Groups[1].Value, UriKind.Absolute, out link)
                    && (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
                {
                    System.Diagnostics.Process.Start(link.AbsoluteUri);
                }
            }
        }

        /// <summary>
        /// Shows the credentials dialog. After OK, it checks whether suuh_duu_setting now has a row
        /// for the active warehouse. If so, it swaps the buttons, raises nd_settings_changed and
        /// starts m_download. The dialog is disposed on every path.
        /// </summary>
        private void btSetNDCred_Click(object sender, EventArgs e)
        {
            FSetNDCred frm = new FSetNDCred();
            frm.Conn = PluginInterface.FormPlugin.DBRes.conn;
            if (frm.ShowDialog() == DialogResult.OK)
            {
                DataSet ds = new DataSet();
                // The warehouse id is a number turned to text, which is placed in the query. The
                // result is loaded into a table named stdn. A false return from
                // FillDataSetWithTimeout ends the method without changing the buttons.
                if (!(FillDataSetWithTimeout(
                    ds,
                    @"SELECT nd_username, nd_pass FROM suuh_duu_setting WHERE (company_id = " + PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id.ToString() + ")",
        @"stdn",
        null
        , CommandType.Text)))
                {
                    frm.Dispose();
                    return;
                }

                // No matching row means the credentials were not stored, so the set-credentials
                // button stays visible.
                if (ds.Tables["stdn"].Rows.Count > 0)
                {
                    btSetNDCred.Visible = false;
                    btOpenNDZaavar.Visible = true;
                    nd_settings_changed.Invoke();
                    m_download(null, null);
                }
            }
            frm.Dispose();
        }
    }
}
