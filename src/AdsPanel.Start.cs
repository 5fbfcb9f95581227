/*
 * Loads ad data, runs background jobs on a schedule and rotates pictures for the AdsPanel control.
 * LoadStaffs seeds the shared FormPlugin.NULL list and then builds the controls, which puts the
 * first background workers into adList. On each call, OnTick checks settings and state flags and
 * adds more workers to adList, most of them once and some on tick counters, while ProcessQueue
 * runs adList from the head, one worker at a time. The picture panel loads a picture list into
 * adTable, steps currentIndex through it, gets each picture on a worker and swaps it onto adPanel
 * when that worker completes. RefreshAdsCache is static and stands apart: it rebuilds a local XML
 * ad file from a downloaded one and returns a status message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using System.Net;
using System.Data.SqlClient;
using System.Security;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using DevExpress.Data;
using DevExpress.XtraEditors;
using FOnlineFileStaffs;
using Newtonsoft.Json;
using PluginInterface;
using DateTime = System.DateTime;

namespace AdsPanel
{
    public partial class AdsPanel : UserControl
    {
        /// <summary>
        /// Returns a status string instead of throwing for most failures: "Ok" after a rebuilt file
        /// is written and read back, otherwise one of several fixed messages. A parse error in a
        /// set_id_ date part, however, throws out of the method.
        /// </summary>
        static string RefreshAdsCache()
        {
            // The local cache file sits next to the executable. Its write time, or the newest file
            // time in the folder when it is missing, becomes the cut-off that downloaded ads are
            // compared against.
            string ads_data_file = Application.StartupPath + "\\AdsData.xml";
            // Starts at the current time. Both branches below replace it before the download step
            // uses it.
            DateTime max = DateTime.Now;
            if (!File.Exists(ads_data_file))
            {
                // With no cache file, the cut-off is the newest LastWriteTime among the files
                // directly in the startup folder. Subfolders are not scanned.
                System.IO.DirectoryInfo dir_app = new System.IO.DirectoryInfo(Application.StartupPath);
                DateTime last_modified_dir_app = DateTime.MinValue;
                foreach (System.IO.FileInfo fl in dir_app.GetFiles())
                {
                    if (fl.LastWriteTime > last_modified_dir_app)
                    {
                        last_modified_dir_app = fl.LastWriteTime;
                    }
                }
                // max still holds DateTime.Now here, so this test passes and max becomes the
                // newest write time found. With no files it becomes DateTime.MinValue.
                if (max > DateTime.MinValue)
                {
                    max = last_modified_dir_app;
                }
            }
            else
            {
                // With a cache file present, its own write time is the cut-off.
                System.IO.FileInfo f_ads = new System.IO.FileInfo(ads_data_file);
                max = f_ads.LastWriteTime;

                // The DataSet is used only to test whether the cache parses. It is cleared and
                // disposed right after, whatever the result.
                DataSet ds_valid_ = new DataSet();
                bool is_xml_invalid = false;
                try
                {
                    ds_valid_.ReadXml(ads_data_file, XmlReadMode.Auto);
                }
                catch
                {
                    is_xml_invalid = true;
                }
                ds_valid_.Tables.Clear();
                ds_valid_.Dispose();
                // A cache that parses is kept as it is and the method returns the no-update
                // message. Only a missing or unreadable cache goes on to the download.
                if (!is_xml_invalid)
                {
                    return "Оруулсан өгөгдөлд шинэчлэл хийх шаардлагагүй байна";
                }
            }
            {
                {
                    // The download lands in a separate temporary file, so the cache is not touched
                    // until the new content has been filtered.
                    string tmp = Application.StartupPath + "\\tmpAdsData.xml";
                    // Asks webdata.downloadFromWeb for "Ads.xml" from DefaultSettings.UpdateURL
                    // into the temporary file. A false result returns the missing-file message and
                    // writes nothing.
                    if (!FOnlineFileStaffs.webdata.downloadFromWeb(PluginInterface.FormPlugin.DefaultSettings.UpdateURL, "Ads.xml", tmp, false))
                    {
                        return "Системд өгөгдлийн файл алга байна";
                    }
                    DataSet ds = new DataSet();

                    // A download that is not valid XML returns the read-error message. The
                    // temporary file is left in place.
                    try
                    {
                        ds.ReadXml(tmp, XmlReadMode.Auto);
                    }
                    catch
                    {
                        return "Өгөгдлийн файлын уншихад алдаа гарлаа";
                    }

                    List<AdsRecord> ls_Ads = new List<AdsRecord>();
                    ls_Ads.Clear();

                    foreach (DataRow dr in ds.Tables["Ads"].Rows)
                    {
                        // set_id_ must start with year-month-day parts split by '-'. Values with
                        // fewer than three parts are skipped, and a non-numeric or out-of-range
                        // part throws from Convert or the DateTime constructor.
                        string[] ss_ = dr["set_id_"].ToString().Trim().Split('-');
                        if (ss_.Length >= 3)
                        {
                            DateTime ads_time = new DateTime(Convert.ToInt32(ss_[0]), Convert.ToInt32(ss_[1]), Convert.ToInt32(ss_[2]));
                            // Keeps only ads dated at least one whole day before the cut-off. If
                            // max is 36 hours after the ad date, Days is 1 and the record is kept.
                            // At 20 hours, Days is 0 and it is dropped.
                            if ((max - ads_time).Days >= 1)
                            {
                                AdsRecord itm = new AdsRecord();
                                itm.Id = Convert.ToInt32(dr["ads_id"]);
                                itm.Code = dr["set_id_"].ToString().Trim();
                                itm.Title = dr["img_id"].ToString().Trim();
                                itm.Description = dr["link_url_main"].ToString().Trim();
                                // orion_id is optional in the download. When the column is
                                // missing, or the value is DBNull or null (the entries LoadStaffs
                                // puts in FormPlugin.NULL), Priority keeps whatever AdsRecord
                                // gives it.
                                if(ds.Tables["Ads"].Columns.Contains("orion_id"))
                                {
                                    if(!FormPlugin.NULL.Contains(dr["orion_id"]))
                                    {
                                    itm.Priority = Convert.ToInt32(dr["orion_id"]);
                                    }
                                }
                                ls_Ads.Add(itm);
                            }
                        }
                    }
                    ds.Tables.Clear();
                    ds.Dispose();
                    // Sorting uses AdsRecord's own ordering. The record that sorts last is then
                    // dropped, so a single kept record leaves the list empty and leads to the
                    // delete branch.
                    if (ls_Ads.Count > 0)
                    {
                        ls_Ads.Sort();
                        ls_Ads.RemoveAt(ls_Ads.Count - 1);
                    }

                    if (ls_Ads.Count > 0)
                    {
                        // The XML is built by hand in the same element layout the download was
                        // read with. Text fields pass through SecurityElement.Escape so that &, <,
                        // >, quote and apostrophe cannot break the markup. Id and Priority are
                        // numbers and need no escaping.
                        StringBuilder ss = new StringBuilder("<?xml version=\"1.0\" standalone=\"yes\"?> ");
                        ss.Append("<ds_Ads xmlns=\"tmpAds\">");
                        foreach (AdsRecord ads in ls_Ads)
                        {
                            ss.Append("<Ads>");
                            ss.Append("  <ads_id>" + ads.Id.ToString() + "</ads_id>");
                            ss.Append("  <set_id_>" + SecurityElement.Escape(ads.Code) + "</set_id_>");
                            ss.Append("  <img_id>" + SecurityElement.Escape(ads.Title) + "</img_id>");
                            ss.Append("  <link_url_main>" + SecurityElement.Escape(ads.Description) + "</link_url_main>");
                            ss.Append("  <orion_id>" + ads.Priority.ToString() + "</orion_id>");
                            ss.Append("</Ads>");
                        }
                        ss.Append("</ds_Ads>");
                        ls_Ads.Clear();
                        try
                        {
                            // Overwrites the cache in one call. Only IOException is turned into a
                            // message here, and other exceptions propagate to the caller.
                            File.WriteAllText(ads_data_file, ss.ToString());
                        }
                        catch(IOException ex)
                        {
                            return "Файлыг хуулахад алдаа гарлаа " + ex.Message;
                        }
                        // Reads the written file back so that "Ok" is returned only for a cache
                        // that parses as XML.
                        DataSet ds2 = new DataSet();
                        try
                        {
                            ds2.ReadXml(ads_data_file, XmlReadMode.Auto);
                        }
                        catch
                        {
                            ds2.Tables.Clear();
                            ds2.Dispose();
                            return "Уншихад алдаа гарлаа";
                        }
                        ds2.Tables.Clear();
                        ds2.Dispose();
                        return "Ok";
                    }
                    else
                    {
                        try
                        {
                            // With nothing left to store, the old cache is removed and any delete
                            // error is ignored. Without a cache file, the next call starts again
                            // from the folder's newest write time.
                            File.Delete(ads_data_file);
                        }
                        catch { }
                        return "Оруулсан өгөгдөлд шинэчлэл хийх шаардлагагүй байна";
                    }
                }
            }
        }

        /// <summary>
        /// Call this before anything uses FormPlugin.NULL.Contains. It fills the shared list once,
        /// and later calls see a non-empty list and skip the seeding.
        /// </summary>
        public void LoadStaffs()
        {
            if (FormPlugin.NULL.Count == 0)
            {
                FormPlugin.NULL.Add(DBNull.Value);
                FormPlugin.NULL.Add(null);
            }

            InitializeControls();
        }

        /// <summary>
        /// Builds the designer controls and starts both timers, then fills adList with the workers
        /// allowed by the current settings. Skipping queueTimer.Start would leave adList
        /// unprocessed.
        /// </summary>
        private void InitializeControls()
        {
            // Turns off DevExpress's cross-thread check for its data controllers, since background
            // workers here touch data that controls may be bound to.
            DevExpress.Data.CurrencyDataController.DisableThreadingProblemsDetection = true;

            InitializeComponent();
            queueTimer.Start();
            // Shows a built-in splash picture until the first downloaded picture replaces it in
            // ApplyReclamPicture.
            adPanel.BackgroundImage = (Image)_static.rm.GetObject("adssplash");
            // Seeds the picture rotation from the day of the month. Day 1 gives 0 and day 31 gives
            // 30, which is reset to 0. AdvanceReclamPicture adds one before its first use, so day
            // 10 starts at row 10 when adTable has more than 10 rows.
            currentIndex = DateTime.Now.Day - 1;
            if (currentIndex >= 30)
            {
                currentIndex = 0;
            }
            scheduleTimer.Start();

            // Which of the two buttons shows depends on whether stored credentials exist.
            // OnSetCredentialsClick swaps them after a successful setup.
            if (FormPlugin.DefaultSettings.nd_username != string.Empty)
            {
                btSetNDCred.Visible = false;
                btOpenNDZaavar.Visible = true;
            }
            else
            {
                btSetNDCred.Visible = true;
                btOpenNDZaavar.Visible = false;
            }

            // Each worker is added only when the network is in use and it is not already tracked
            // in adList, so calling this again does not queue duplicates.
            if (!Is_In_Offline_Mode && !IsWorkerTracked(orionTokenWorker))
            {
                adList.Add(new QueuedWorker(orionTokenWorker));
            }

            if (!Is_In_Offline_Mode && !IsWorkerTracked(syncLogWorker))
            {
                adList.Add(new QueuedWorker(syncLogWorker));
            }

            if (!Is_In_Offline_Mode && FormPlugin.DefaultSettings.is_enable_VAT && !IsWorkerTracked(taxpayerWorker))
            {
                adList.Add(new QueuedWorker(taxpayerWorker));
            }

            if (!Is_In_Offline_Mode && FormPlugin.DefaultSettings.is_no_hasah_strict && !IsWorkerTracked(pendingCountWorker))
            {
                adList.Add(new QueuedWorker(pendingCountWorker));
            }


            if (!Is_In_Offline_Mode && FormPlugin.DefaultSettings.is_enable_VAT && EBarimt_Staffs.Actions.posapi2_regno != string.Empty)
            {

                // Removing the handler before adding it leaves exactly one subscription, even when
                // this method runs more than once on the same worker.
                posapi2TinWorker.DoWork -= new System.ComponentModel.DoWorkEventHandler(LoadPosapi2Tin);
                posapi2TinWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(LoadPosapi2Tin);
                if (!IsWorkerTracked(posapi2TinWorker))
                {
                    adList.Add(new QueuedWorker(posapi2TinWorker));
                }
            }
        }



        /// <summary>
        /// On failure, the message from GetOrionSuulgatsToken is passed with the shared connection
        /// to ExecuteNonQuerySafe. Success does nothing here.
        /// </summary>
        void VerifyOrionToken(object sender, DoWorkEventArgs e)
        {

            FormPlugin.Common_Output ret = FormPlugin.GetOrionSuulgatsToken();
            if (!ret.is_succeeded)
            {
                ExecuteNonQuerySafe(ret.msg, FormPlugin.DBRes.conn);
            }

        }

        /// <summary>
        /// Completion handler. It sends an empty Info entry through writeLog, and only while
        /// isLoggedIn is true.
        /// </summary>
        void NotifyUserAsync(object sender, RunWorkerCompletedEventArgs e)
        {
            if (isLoggedIn)
            {
                writeLog(string.Empty, FormPlugin.HomeMessageType.Info, Color.Red, false, true, false, null, string.Empty, null);
            }
        }

        /// <summary>
        /// Scheduler called repeatedly. Each block checks its conditions and a one-shot flag or
        /// tick counter, then adds a worker to adList, where ProcessQueue runs them one at a time.
        /// A few workers start directly instead. Counters count calls of this method, not seconds.
        /// </summary>
        void OnTick(object sender, EventArgs e)
        {
            if (!isFolderCleanupDone)
            {
                // The flag is set before the cleanup, so the cleanup is tried only on the first
                // call even if a delete fails.
                isFolderCleanupDone = true;
                // A folder that does not exist has nothing to delete (GetFiles would throw on this timer tick).
                if (Directory.Exists(Application.StartupPath + StringLookup.bp(-1312294431)))
                foreach (string file in Directory.GetFiles(Application.StartupPath + StringLookup.bp(-1312294431), StringLookup.bp(-1312294439), SearchOption.TopDirectoryOnly))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        writeLog(StringLookup.bp(-1312294451) + ex.Message, FormPlugin.HomeMessageType.Info, Color.Black, false, false, true, null, string.Empty, null);
                        // The first delete that fails is logged and ends the loop, so the
                        // remaining files stay until a later run of the control.
                        break;
                    }
                }
            }

            if (is_start_finished && !isSessionIdQueued && FormPlugin.DefaultSettings.is_log_user_action)
            {
                // Queued once, only after startup has finished and when user-action logging is
                // enabled. The worker is created on first need.
                isSessionIdQueued = true;
                if (sessionIdWorker == null)
                {
                    sessionIdWorker = new BackgroundWorker();
                    sessionIdWorker.DoWork += new DoWorkEventHandler(LoadSessionId);
                }
                if (!IsWorkerTracked(sessionIdWorker) && !sessionIdWorker.IsBusy)
                {
                    adList.Add(new QueuedWorker(sessionIdWorker));
                }
            }

            // This job needs a positive warehouse id, a token, online mode, finished startup, a
            // loaded announcement, emiinsanBoxState equal to that lookup value, and
            // is_AMAR_zahialga_opened false.
            if (FormPlugin.DefaultSettings.active_warehouse_id > 0 && FormPlugin.orion_token != string.Empty && !is_AMAR_zahialga_opened && emiinsanBoxState == StringLookup.bp(-1312299327) && !Is_In_Offline_Mode && is_start_finished && IsAnnouncementLoaded())
            {
                amarTablesTicks++;
                // The counter reads 0 after the increment only when it started at -1, which forces
                // an immediate run. Otherwise the job runs every amarTablesDelay ticks. This worker
                // is started directly, outside the queue.
                if (amarTablesTicks == 0 || amarTablesDelay <= amarTablesTicks)
                {
                    // The counter resets before the start attempt. If the worker is still busy,
                    // the next try waits a full amarTablesDelay.
                    amarTablesTicks = 0;
                    if (amarTablesWorker == null)
                    {
                        amarTablesWorker = new BackgroundWorker();
                        amarTablesWorker.DoWork += new DoWorkEventHandler(LoadAmarTables);
                        amarTablesWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnLoadTablesCompleted);
                    }
                    if (!amarTablesWorker.IsBusy) amarTablesWorker.RunWorkerAsync();
                }
            }

            if (emiinsanBoxState != StringLookup.bp(-1312296620) && !Is_In_Offline_Mode && FormPlugin.orion_token != string.Empty && FormPlugin.DefaultSettings.suulgats_id > -1 && !isAnnouncementDone && !isAnnouncementQueued)
            {
                // The flag is set even when the worker is already tracked or busy, so the
                // announcement download is queued at most once per control.
                isAnnouncementQueued = true;
                if (announcementImageWorker == null)
                {
                    announcementImageWorker = new BackgroundWorker();
                    announcementImageWorker.DoWork += new DoWorkEventHandler(LoadAnnouncementImage);
                    announcementImageWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnAnnouncementLoaded);
                }
                if (!IsWorkerTracked(announcementImageWorker) && !announcementImageWorker.IsBusy)
                {
                    adList.Add(new QueuedWorker(announcementImageWorker));
                }
            }

            // Shows the announcement once its download reports loaded. isAnnouncementShown and
            // isAnnouncementDone keep it from showing again.
            if (!Is_In_Offline_Mode && isAnnouncementQueued && is_start_finished && FormPlugin.orion_token != string.Empty && FormPlugin.DefaultSettings.suulgats_id > -1 && IsAnnouncementLoaded() && !isAnnouncementShown && !isAnnouncementDone)
            {
                ShowStartupAnnouncement();
            }

            if (emiinsanBoxState != StringLookup.bp(-1312296620) && !Is_In_Offline_Mode && !is_Img_Main_Back_Loaded && FormPlugin.DefaultSettings.suulgats_id > -1 && FormPlugin.orion_token != string.Empty)
            {
                // The counter is never reset here. After mainBackDelay, every call re-queues the
                // worker whenever it is idle and untracked, until is_Img_Main_Back_Loaded becomes
                // true.
                mainBackTicks++;
                // Enqueues the main-background worker once mainBackDelay ticks have passed, provided
                // it is neither running nor already queued.
                if (mainBackDelay <= mainBackTicks && !mainBackWorker.IsBusy && !IsWorkerTracked(mainBackWorker))
                {
                    adList.Add(new QueuedWorker(mainBackWorker));
                }
            }

            // While a picture is downloading, the rotation counter stops, so a slow download
            // delays the next switch instead of overlapping it.
            if (emiinsanBoxState != StringLookup.bp(-1312296620) && !bw_ReclamPic.IsBusy)
            {
                reclamTicks++;
                // With no token, the counter keeps rising past reclamDelay, and the rotation fires
                // on the first call after a token appears.
                if (reclamTicks >= reclamDelay && FormPlugin.orion_token != string.Empty)
                {
                    reclamTicks = 0;
                    // On the first cycle that reaches reclamDelay, the picture list is fetched and
                    // AdvanceReclamPicture shows the first picture. After that, each cycle just
                    // steps the index. With 5 rows, index 4 steps to 5 and wraps to 0.
                    if (!isReclamListRequested)
                    {
                        isReclamListRequested = true;
                        if (photoWorker == null)
                        {
                            photoWorker = new BackgroundWorker();
                            photoWorker.DoWork += new DoWorkEventHandler(LoadReclamList);
                            photoWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(AdvanceReclamPicture);
                        }
                        // The list worker runs directly, not through adList. Its completion
                        // handler, AdvanceReclamPicture, shows the first picture.
                        photoWorker.RunWorkerAsync();
                    }
                    else if (adTable != null && adTable.Rows.Count > 0)
                    {
                        currentIndex++;
                        if (currentIndex >= adTable.Rows.Count)
                        {
                            currentIndex = 0;
                        }
                        // bw_ReclamPic receives the new row index as its argument.
                        bw_ReclamPic.RunWorkerAsync(currentIndex);
                    }
                }
            }

            if (!isVatResendQueued && !Is_In_Offline_Mode && FormPlugin.DefaultSettings.nd_username != string.Empty && FormPlugin.DefaultSettings.is_enable_VAT && FormPlugin.DefaultSettings.posapi_Version == FormPlugin.DefaultSettings.POSAPI_VERSION.V2 && HasValidPosapiRegno() && HasValidComRegno() && is_start_finished)
            {
                // The counter grows only on calls where every condition holds, including both
                // registration-number checks and finished startup.
                vatResendTicks++;
                // Fires once after vatResendDelay qualifying ticks. isVatResendQueued keeps it from
                // firing again.
                if (vatResendTicks >= vatResendDelay && !vatResendWorker.IsBusy)
                {
                    isVatResendQueued = true;
                    if (!IsWorkerTracked(vatResendWorker))
                    {
                        adList.Add(new QueuedWorker(vatResendWorker));
                    }
                }
            }

            // isEmdConstsRun is not set here. After emdConstsDelay, the worker is re-queued
            // whenever it is idle and untracked, until that flag turns true.
            if (!isEmdConstsRun && !Is_In_Offline_Mode)
            {
                emdConstsTicks++;
                if (emdConstsTicks >= emdConstsDelay && !emdConstsWorker.IsBusy && !IsWorkerTracked(emdConstsWorker))
                {
                    adList.Add(new QueuedWorker(emdConstsWorker));
                }
            }

            // Runs only for supplier companies with a warehouse, a partner id, a token, finished
            // startup, isActive true and emiinsanBoxState not equal to that lookup value.
            if (FormPlugin.com_is_supplier && FormPlugin.DefaultSettings.active_warehouse_id > -1 && orion_partner_id > -1 && isActive && FormPlugin.orion_token != string.Empty && is_start_finished && emiinsanBoxState != StringLookup.bp(-1312296620))
            {
                warehouseInputTicks++;
                // Needs the counter both above warehouseInputDelay and a multiple of 10. With
                // warehouseInputDelay 75, the first run is at tick 80 and the counter then restarts from 0.
                if (warehouseInputDelay < warehouseInputTicks && warehouseInputTicks % 10 == 0 && !warehouseInputWorker.IsBusy)
                {
                    // The counter restarts at 0 even when the worker is already tracked, so a
                    // skipped enqueue waits a whole new cycle.
                    warehouseInputTicks = 0;
                    if (!IsWorkerTracked(warehouseInputWorker))
                    {
                        adList.Add(new QueuedWorker(warehouseInputWorker));
                    }
                }
            }

            if (orion_partner_id > -1 && FormPlugin.orion_token != string.Empty && is_start_finished)
            {
                // fadeStep counts calls and panelWidth is the threshold for saveWorker, with the
                // same multiple-of-10 rule as above. With panelWidth 35, the first enqueue comes
                // at fadeStep 40.
                fadeStep++;
                if (panelWidth < fadeStep && fadeStep % 10 == 0 && !saveWorker.IsBusy)
                {
                    fadeStep = 0;
                    if (!IsWorkerTracked(saveWorker))
                    {
                        adList.Add(new QueuedWorker(saveWorker));
                    }
                }
            }

            if (emiinsanBoxState != StringLookup.bp(-1312296620) && !Is_In_Offline_Mode && FormPlugin.orion_token != string.Empty && !isAdItemsStarted && !adItemsWorker.IsBusy && !IsWorkerTracked(adItemsWorker))
            {
                adList.Add(new QueuedWorker(adItemsWorker));
            }

            // Unlike most blocks here, this one needs suulgats_id above 0, not above -1.
            if (!Is_In_Offline_Mode && FormPlugin.DefaultSettings.suulgats_id > 0 && FormPlugin.orion_token != string.Empty)
            {
                // homeMessageTicks == 0 lets the first qualifying tick enqueue right away. After that,
                // the job is enqueued every homeMessageDelay ticks.
                if (homeMessageTicks == 0 || homeMessageTicks >= homeMessageDelay)
                {
                    homeMessageTicks = 0;
                    if (!homeMessageWorker.IsBusy && !IsWorkerTracked(homeMessageWorker))
                    {
                        adList.Add(new QueuedWorker(homeMessageWorker));
                    }
                }
                // The increment comes after the check, so a qualifying call enqueues at 0 and then
                // every homeMessageDelay calls. With a delay of 5, it enqueues on the first call
                // and again when the counter reaches 5.
                homeMessageTicks++;
            }

            if (!Is_In_Offline_Mode && !is_Img_LoginBack_Loaded && FormPlugin.DefaultSettings.suulgats_id > -1 && FormPlugin.orion_token != string.Empty && is_start_finished)
            {
                // Created on first need. The loaded flag below is set when the worker is queued,
                // not when the picture arrives, so a failed download is not retried.
                if (loginBackWorker == null)
                {
                    loginBackWorker = new BackgroundWorker();
                    loginBackWorker.DoWork += new DoWorkEventHandler(LoadLoginBackground);
                }
                if (!IsWorkerTracked(loginBackWorker) && !loginBackWorker.IsBusy)
                {
                    is_Img_LoginBack_Loaded = true;
                    if (!IsWorkerTracked(loginBackWorker))
                    {
                        adList.Add(new QueuedWorker(loginBackWorker));
                    }
                }
            }

            if (!Is_In_Offline_Mode && !isBankAccountsQueued && FormPlugin.orion_token != string.Empty)
            {
                // The counter stops once the worker is queued, because isBankAccountsQueued then
                // fails the outer test.
                bankAccountsTicks++;
                // Enqueues once the counter passes bankAccountsDelay. isBankAccountsQueued then blocks any
                // further enqueue.
                if (bankAccountsDelay < bankAccountsTicks)
                {
                    if (bankAccountsWorker == null)
                    {
                        bankAccountsWorker = new BackgroundWorker();
                        bankAccountsWorker.DoWork += new DoWorkEventHandler(ImportStaffBankAccounts);
                    }
                    if (!IsWorkerTracked(bankAccountsWorker) && !bankAccountsWorker.IsBusy)
                    {
                        isBankAccountsQueued = true;
                        adList.Add(new QueuedWorker(bankAccountsWorker));
                    }
                }
            }

            // Merchant data is synced only after the announcement is done, startup has finished
            // and both settings ids are positive.
            if (is_start_finished && isAnnouncementDone && FormPlugin.orion_token != string.Empty && FormPlugin.DefaultSettings.suulgats_id > 0 && FormPlugin.DefaultSettings.active_warehouse_id > 0 && FormPlugin.DefaultSettings.posapi_Version == FormPlugin.DefaultSettings.POSAPI_VERSION.V2 && !isMerchantTinQueued)
            {
                // The flag is set before the handlers are attached. The block runs once, so each
                // handler is subscribed once.
                isMerchantTinQueued = true;
                merchantTinWorker.DoWork += new DoWorkEventHandler(SyncMerchantTin);
                merchantTinWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnTinSyncCompleted);
                if (!IsWorkerTracked(merchantTinWorker))
                {
                    adList.Add(new QueuedWorker(merchantTinWorker));
                }
            }

            if (FormPlugin.DefaultSettings.active_warehouse_id > 0 && FormPlugin.DefaultSettings.nd_username != string.Empty && FormPlugin.DefaultSettings.posapi_Version == FormPlugin.DefaultSettings.POSAPI_VERSION.V2 && HasValidPosapiRegno() && HasValidComRegno() && !isExchangeUrlChecked)
            {
                // The freshness check happens only once. If IsSyncStillFresh is false at that
                // moment, the exchange-URL worker is never queued for this control.
                isExchangeUrlChecked = true;
                if (IsSyncStillFresh())
                {
                    exchangeUrlWorker.DoWork += new DoWorkEventHandler(EnsureExchangeUrl);
                    exchangeUrlWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnExchangeUrlEnsured);
                    if (!IsWorkerTracked(exchangeUrlWorker))
                    {
                        adList.Add(new QueuedWorker(exchangeUrlWorker));
                    }
                }
            }

            if (is_start_finished && !isExchangeUrlModeQueued && FormPlugin.DefaultSettings.posapi_Version == FormPlugin.DefaultSettings.POSAPI_VERSION.V2)
            {
                // Queued once, on the first call after startup with POSAPI V2, whatever the
                // offline state.
                isExchangeUrlModeQueued = true;
                if (exchangeUrlModeWorker == null)
                {
                    exchangeUrlModeWorker = new BackgroundWorker();
                    exchangeUrlModeWorker.DoWork += new DoWorkEventHandler(SyncExchangeUrlMode);
                }
                if (!IsWorkerTracked(exchangeUrlModeWorker))
                {
                    adList.Add(new QueuedWorker(exchangeUrlModeWorker));
                }
            }

            if (emiinsanBoxState != StringLookup.bp(-1312296620) && is_start_finished && !Is_In_Offline_Mode && FormPlugin.orion_token != string.Empty && !isReclamImagesQueued && dt_AMAR_Reclams_Huge != null && dt_AMAR_Reclams_Huge.Rows.Count > 0)
            {
                if (reclamImagesWorker == null)
                {
                    reclamImagesWorker = new BackgroundWorker();
                    reclamImagesWorker.DoWork += new DoWorkEventHandler(DownloadReclamImages);
                }
                if (!IsWorkerTracked(reclamImagesWorker) && !reclamImagesWorker.IsBusy)
                {
                    // Needs at least one row in dt_AMAR_Reclams_Huge. The flag is set only when
                    // the enqueue succeeds, so a busy or tracked worker gets another chance on a
                    // later call.
                    isReclamImagesQueued = true;
                    adList.Add(new QueuedWorker(reclamImagesWorker));
                }
            }

            if (emiinsanBoxState != StringLookup.bp(-1312296620) && FormPlugin.DefaultSettings.active_warehouse_id > 0 && FormPlugin.DefaultSettings.nd_username != string.Empty && FormPlugin.DefaultSettings.posapi_Version == FormPlugin.DefaultSettings.POSAPI_VERSION.V2 && HasValidPosapiRegno() && HasValidComRegno() && is_start_finished && !isJorSentQueued)
            {
                isJorSentQueued = true;
                // A new worker is made each time this block runs. The one-shot flag means that
                // happens once.
                jorSentWorker = new BackgroundWorker();
                jorSentWorker.DoWork += new DoWorkEventHandler(SyncJorSentStatuses);
                if (!IsWorkerTracked(jorSentWorker))
                {
                    adList.Add(new QueuedWorker(jorSentWorker));
                }
            }

            // isInitialized goes false after the warning is logged, so the warning appears once
            // per control, after startup.
            if (is_start_finished && isInitialized && FormPlugin.DefaultSettings.is_enable_VAT)
            {
                isInitialized = false;
                writeLog(StringLookup.bp(-1312294598), FormPlugin.HomeMessageType.Warning, Color.Red, false, true, false, null, string.Empty, null);
            }

            if (emiinsanBoxState == StringLookup.bp(-1312299327) && FormPlugin.DefaultSettings.active_warehouse_id > 0 && FormPlugin.orion_token != string.Empty && is_start_finished && !isOfferCheckQueued)
            {
                // The offer check is queued once, when emiinsanBoxState equals that lookup value
                // and a warehouse and token exist.
                isOfferCheckQueued = true;
                if (offerCheckWorker == null)
                {
                    offerCheckWorker = new BackgroundWorker();
                    offerCheckWorker.DoWork += new DoWorkEventHandler(RunOfferCheck);
                    offerCheckWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnOfferCheckCompleted);
                }
                if (!IsWorkerTracked(offerCheckWorker))
                {
                    adList.Add(new QueuedWorker(offerCheckWorker));
                }
            }

            // Offer tables also need isOfferCheckQueued. Since the offer-check block runs earlier
            // in this method, the check always sits ahead of the tables in adList.
            if (emiinsanBoxState == StringLookup.bp(-1312299327) && FormPlugin.DefaultSettings.active_warehouse_id > 0 && FormPlugin.orion_token != string.Empty && is_start_finished && !isOfferTablesQueued && is_AMAR_offer_module_opened_first_time && isOfferCheckQueued)
            {
                isOfferTablesQueued = true;
                if (offerTablesWorker == null)
                {
                    offerTablesWorker = new BackgroundWorker();
                    offerTablesWorker.DoWork += new DoWorkEventHandler(LoadOfferTables);
                    offerTablesWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ShowOfferMessage);
                }
                if (!IsWorkerTracked(offerTablesWorker))
                {
                    adList.Add(new QueuedWorker(offerTablesWorker));
                }
            }

            if (FormPlugin.orion_token != string.Empty && FormPlugin.DefaultSettings.suulgats_id > 0 && is_start_finished && !isSuulgatsSettingsQueued)
            {
                // Settings are saved once per control, after startup, when a token and a positive
                // suulgats_id exist.
                isSuulgatsSettingsQueued = true;
                suulgatsSettingsWorker = new BackgroundWorker();
                suulgatsSettingsWorker.DoWork += new DoWorkEventHandler(SaveSuulgatsSettings);
                if (!IsWorkerTracked(suulgatsSettingsWorker))
                {
                    adList.Add(new QueuedWorker(suulgatsSettingsWorker));
                }
            }

            if (emiinsanBoxState != StringLookup.bp(-1312296620) && FormPlugin.DefaultSettings.active_warehouse_id > 0 && FormPlugin.DefaultSettings.nd_username != string.Empty && FormPlugin.orion_token != string.Empty && FormPlugin.DefaultSettings.posapi_Version == FormPlugin.DefaultSettings.POSAPI_VERSION.V2 && FormPlugin.DefaultSettings.is_enable_VAT && HasValidPosapiRegno() && HasValidComRegno() && is_start_finished && !isInsuranceStatusQueued)
            {
                // Insurance statuses are synced once, only with VAT enabled, POSAPI V2 and both
                // registration numbers valid.
                isInsuranceStatusQueued = true;
                insuranceStatusWorker = new BackgroundWorker();
                insuranceStatusWorker.DoWork += new DoWorkEventHandler(SyncInsuranceStatuses);
                insuranceStatusWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnInsuranceSyncCompleted);
                if (!IsWorkerTracked(insuranceStatusWorker))
                {
                    adList.Add(new QueuedWorker(insuranceStatusWorker));
                }
            }

            if (FormPlugin.DefaultSettings.active_warehouse_id > 0 && FormPlugin.orion_token != string.Empty && FormPlugin.DefaultSettings.posapi_Version == FormPlugin.DefaultSettings.POSAPI_VERSION.V2 && FormPlugin.DefaultSettings.is_enable_VAT && is_start_finished && !isUserActionsQueued)
            {
                // User actions are queued once. The worker's own handler decides whether logging
                // is due.
                isUserActionsQueued = true;
                userActionsWorker = new BackgroundWorker();
                userActionsWorker.DoWork += new DoWorkEventHandler(LogUserActionsIfDue);
                userActionsWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnLogWorkerCompleted);
                if (!IsWorkerTracked(userActionsWorker))
                {
                    adList.Add(new QueuedWorker(userActionsWorker));
                }
            }
        }

        /// <summary>
        /// Runs adList first in, first out, one worker at a time. Call 1 starts the head. Once it
        /// finishes, one later call removes it, and the call after that starts the next, so each
        /// entry takes at least two calls.
        /// </summary>
        void ProcessQueue(object sender, EventArgs e)
        {
            if (adList.Count == 0)
            {
                return;
            }
            // A head that is not active but is already busy was started elsewhere. It is left
            // alone and started later, once idle.
            if (!adList[0].IsActive)
            {
                if (!adList[0].Worker.IsBusy)
                {
                    adList[0].IsActive = true;
                    adList[0].Worker.RunWorkerAsync();
                    return;
                }
            }
            else if (!adList[0].Worker.IsBusy)
            {
                // A finished head is removed, and its RunWorkerCompleted handlers have run on the
                // worker's own schedule. Leaving it in place would block every later entry.
                adList.Remove(adList[0]);
            }
        }

        void FetchReclams(object sender, DoWorkEventArgs e)
        {
            // The list is fetched only while adTable is null. The rows are built in a table of
            // their own, which becomes adTable only when it is complete.
            if (adTable == null)
            {
                // The request names the database and SQL text for the exec_sql web API. The query
                // takes @mID, @wID and @mRow as parameters.
                FormPlugin.exec_sql_input inp = new FormPlugin.exec_sql_input();
                inp.db_name = "FastfoodTechdb";
                inp.query = "SELECT acc_movements.acc_movements_id AS ins_id_warehouse,acc_movements.warehouse_id,reason_warehouse.reason_warehouse_valute AS gun,acc_movements.acc_movements_act_date AS uusegsen_ognoo FROM dbo.acc_movements INNER JOIN reason_warehouse ON acc_movements.reason_warehouse_id = reason_warehouse.reason_warehouse_id WHERE acc_movements.acc_movements_no LIKE '%' + '-nem-out:' + @mID + '-' + @wID  + ':' + '-' + @mRow + ':' AND reason_warehouse.reason_warehouse_code = 113";

                // The third argument, "[]", is passed alongside the serialized request. A result
                // of "null" or an empty string leaves adTable null.
                string json_out = FormPlugin.GetResultFromWebapi("exec_sql", Newtonsoft.Json.JsonConvert.SerializeObject(inp),"[]",true);

                // The query text is cleared once the call returns, so the request object no longer
                // holds it.
                inp.query = string.Empty;

                if (json_out != "null" && json_out != string.Empty)
                {

                    // Each inner list is one result row of positional values. Rows with fewer than
                    // four values would throw on indexing below.
                    List<List<object>> json_out_info = Newtonsoft.Json.JsonConvert.DeserializeObject<List<List<object>>>(json_out);

                    DataTable result = adTable;
                    if (result == null)
                    {
                        result = new DataTable("result");
                        result.Columns.Add("ins_id_warehouse", typeof(int));
                        result.Columns.Add("warehouse_id", typeof(int));
                        result.Columns.Add("gun", typeof(string));
                        result.Columns.Add("bilL_no", typeof(string));
                        result.Columns.Add("uusegsen_ognoo", typeof(DateTime));
                        result.Columns.Add("status", typeof(string));
                    }
                    for (int i = 0; i < json_out_info.Count; i++)
                    {
                        List<object> lst = json_out_info[i];
                        DataRow dre = result.NewRow();

                        // Each result row is a positional array of the query's four values in
                        // column order: id, warehouse, gun, creation time. The query gives no bill
                        // URL or status, so those columns stay empty.
                        dre["ins_id_warehouse"] = Convert.ToInt32(lst[0]);
                        dre["warehouse_id"] = Convert.ToInt32(lst[1]);
                        dre["gun"] = lst[2].ToString().Trim();
                        dre["uusegsen_ognoo"] = Convert.ToDateTime(lst[3].ToString().Trim());
                        result.Rows.Add(dre);
                    }
                    // Assigned only after every row is added, so readers of adTable never see a
                    // partly built table.
                    adTable = result;
                }
            }
        }

        /// <summary>
        /// Fetches the list only while adTable is null, so after one successful load the
        /// list is not refreshed. On failure the table stays null and the error goes to the
        /// indicator.
        /// </summary>
        private void LoadReclamList(object sender, DoWorkEventArgs e)
        {
            if (adTable == null)
            {
                // A FormPlugin instance is made just for this call and disposed right after the
                // fill.
                PluginInterface.FormPlugin _bws = new PluginInterface.FormPlugin();
                DataSet ds = new DataSet();
                // Fills ds through the web API. The rows are read from the table named
                // get_ImageList_from_partner.
                PluginInterface.FormPlugin.Common_Output res = _bws.webapi_dbres_fill_full(ds, "GET_AMAR_PRT_DATA_RECLAM_CALL_LIST", true, @"action", @"get_ImageList_from_partner", @"input2");
                _bws.Dispose();

                if (!res.is_succeeded)
                {
                    // writeLog is a delegate, called here through Invoke with the failure message.
                    writeLog.Invoke(res.msg, PluginInterface.FormPlugin.HomeMessageType.Normal, Color.Black, false, false, true, null, string.Empty, null);
                    return;
                }

                // The list is built in a table of its own and becomes adTable only when complete,
                // so the timer never sees a part of it.
                DataTable dtImageQty = new DataTable(@"dtImageQty");
                dtImageQty.Columns.Add(@"Column1", typeof(System.Int32));
                dtImageQty.Columns.Add(@"INVID", typeof(System.Int32));
                dtImageQty.Columns.Add(@"Column2", typeof(System.String));
                dtImageQty.Columns.Add(@"INVCODE", typeof(System.String));
                dtImageQty.Columns.Add(@"INVDT1", typeof(System.DateTime));
                dtImageQty.Columns.Add(@"ImgXoriginName", typeof(System.String));

                // Each source column is copied by name into the typed table. A missing column in
                // the response throws here, and adTable then stays null.
                foreach (DataRow dr in ds.Tables[@"get_ImageList_from_partner"].Rows)
                {
                    DataRow drr = dtImageQty.NewRow();

                    drr["Column1"] = dr["Column1"];
                    drr["INVID"] = dr["INVID"];
                    drr["Column2"] = dr["Column2"];
                    drr["INVCODE"] = dr["INVCODE"];
                    drr["INVDT1"] = dr["INVDT1"];
                    drr["ImgXoriginName"] = dr["ImgXoriginName"];

                    dtImageQty.Rows.Add(drr);
                }
                adTable = dtImageQty;
            }
        }

        /// <summary>
        /// Completion handler for the list worker. It shows the first picture by stepping
        /// currentIndex once from its day-based seed, wrapping to 0 past the last row.
        /// </summary>
        void AdvanceReclamPicture(object sender, RunWorkerCompletedEventArgs e)
        {
            if (adTable != null && adTable.Rows.Count > 0)
            {
                currentIndex++;
                if (currentIndex >= adTable.Rows.Count)
                {
                    currentIndex = 0;
                }
                bw_ReclamPic.RunWorkerAsync(currentIndex);
            }

        }
        /// <summary>
        /// e.Argument is the row index in adTable, and INVCODE holds the picture URL. The picture
        /// is cached under Reclams, named from the index and creation time, so a changed timestamp
        /// produces a new cache file. Row 3 with a .jpg URL gives "/ads_3_d_" + "yy_MM_dd_HH_mm_ss"
        /// of that time + ".jpg".
        /// </summary>
        void DownloadReclamPicture(object sender, DoWorkEventArgs e)
        {
            // The index comes from OnTick or AdvanceReclamPicture and always lies within
            // adTable.Rows.Count when passed.
            int ads_id = Convert.ToInt32(e.Argument);
            string filePath = adTable.Rows[ads_id]["INVCODE"].ToString();
            DateTime ads_time = DateTime.Now;
            try
            {
                // A missing or non-date INVDT1 falls back to the current time. That gives a new
                // cache name on each run, so the picture is downloaded again.
                ads_time = Convert.ToDateTime(adTable.Rows[ads_id]["INVDT1"]);
            }
            catch
            {
                ads_time = DateTime.Now;
            }
            string martPicName = string.Empty;
            string ext_ = string.Empty;
            string[] splitter = filePath.Split('/');

            if (splitter.Length > 0)
            {
                // A URL whose last segment is empty, such as one ending in '/', has no file name
                // and is skipped with no picture loaded.
                if (splitter[splitter.Length - 1].Trim() != string.Empty)
                {
                    ext_ = System.IO.Path.GetExtension(splitter[splitter.Length - 1].Trim()).ToLower();
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }

            martPicName = "/ads_" + ads_id.ToString() + "_d_" + string.Format("{0:yy_MM_dd_HH_mm_ss}", ads_time) + ext_;

            // A cache hit skips the network. Image.FromFile keeps the file open until the image is
            // disposed, which ApplyReclamPicture does after cloning it.
            if (File.Exists(Application.StartupPath + @"\Reclams" + martPicName))
            {
                try
                {
                    reclamImage = Image.FromFile(Application.StartupPath + "/Reclams" + martPicName);
                }
                catch (IOException ex)
                {
                    writeLog(StringLookup.bp(-1312293021) + ex.Message, FormPlugin.HomeMessageType.Info, Color.Black, false, true, true, null, string.Empty, null);
                }
            }
            else
            {
                // A cache miss downloads the picture. On a WebException, the error is logged only
                // if an internet connection is present, and no picture is set.
                WebRequest req = WebRequest.Create(filePath);
                try
                {
                    using (WebResponse webResponse = req.GetResponse())
                    using (Stream stream = webResponse.GetResponseStream())
                    {
                        // The image needs its stream for as long as it lives, so it is read from a
                        // copy in memory that outlives the response.
                        MemoryStream memoryStream = new MemoryStream();
                        stream.CopyTo(memoryStream);
                        reclamImage = System.Drawing.Image.FromStream(memoryStream);  //set the img to the image located at your server
                    }
                }
                catch (WebException ex)
                {
                    if (FormPlugin.CheckForInternetConnection())
                    {
                        writeLog(StringLookup.bp(-1312293634) + ex.Message, FormPlugin.HomeMessageType.Info, Color.Black, false, true, true, null, string.Empty, null);
                    }
                    return;
                }
                try
                {
                    // Only .jpg, .jpeg, .png and .bmp are written to the cache. Other extensions
                    // still display but are downloaded again on every cycle.
                    if (ext_ == ".jpg" || ext_ == ".jpeg")
                    {
                        reclamImage.Save(Application.StartupPath + "/Reclams" + martPicName, System.Drawing.Imaging.ImageFormat.Jpeg); //save the img to your local 
                    }
                    if (ext_ == ".png")
                    {
                        reclamImage.Save(Application.StartupPath + "/Reclams" + martPicName, System.Drawing.Imaging.ImageFormat.Png); //save the img to your local 
                    }
                    if (ext_ == ".bmp")
                    {
                        reclamImage.Save(Application.StartupPath + "/Reclams" + martPicName, System.Drawing.Imaging.ImageFormat.Bmp); //save the img to your local 
                    }
                }
                catch (IOException ex)
                {
                    writeLog(StringLookup.bp(-1312293740) + ex.Message, FormPlugin.HomeMessageType.Info, Color.Black, false, true, true, null, string.Empty, null);
                }
            }
        }

        /// <summary>
        /// Runs when the download worker completes. The panel gets a clone, and then the old panel
        /// image and the worker's image are disposed. Setting reclamImage to null makes a later
        /// cycle with no new picture change nothing. Errors are swallowed.
        /// </summary>
        void ApplyReclamPicture(object sender, RunWorkerCompletedEventArgs e)
        {
            if (reclamImage != null)
            {
                try
                {
                    Image previousImage = adPanel.BackgroundImage;
                    adPanel.BackgroundImage = (Image)reclamImage.Clone();
                    if (previousImage != null) previousImage.Dispose();
                    reclamImage.Dispose();
                    reclamImage = null;
                }
                catch { }
            }
        }

        /// <summary>
        /// Only elements whose outer HTML contains full_page='1' open externally. The first href
        /// found must be an absolute http or https URI before Process.Start hands it to the
        /// system's default handler.
        /// </summary>
        private void OpenClickedLink(object sender, HtmlElementEventArgs e)
        {
            Regex rgx = new Regex("href=\"([^\"]*)");
            string strHref = (sender as HtmlElement).OuterHtml;
            if (strHref.Contains("full_page='1'"))
            {
                string link = rgx.Match(strHref).Groups[1].Value;
                Uri linkUri;
                if (Uri.TryCreate(link, UriKind.Absolute, out linkUri)
                    && (linkUri.Scheme == Uri.UriSchemeHttp || linkUri.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(linkUri.AbsoluteUri);
                }
            }
        }

        /// <summary>
        /// On OK, the guide records for the active warehouse are loaded. When no rows come back,
        /// the buttons swap, the F10 handlers are attached and the first guide opens. The dialog is
        /// disposed on every path.
        /// </summary>
        private void OnSetCredentialsClick(object sender, EventArgs e)
        {
            FSetNDCred fsnc = new FSetNDCred();
            fsnc.Conn = FormPlugin.DBRes.conn;
            if (fsnc.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                DataSet ds = new DataSet();
                // A failed fill returns without changing the buttons.
                if (!FillDataSet(ds, "exec webapi_nd_Zaavar_Huuli_get_where_id " + FormPlugin.DefaultSettings.active_warehouse_id.ToString(), "webapi_nd_Zaavar_Huuli_get_where_id", null, CommandType.Text))
                {
                    fsnc.Dispose();
                    return;
                }
                if (ds.Tables["webapi_nd_Zaavar_Huuli_get_where_id"].Rows.Count == 0)
                {
                    btSetNDCred.Visible = false;
                    btOpenNDZaavar.Visible = true;
                    ndUserPassShowF10Handlers();
                    OpenFirstGuide(null, null);
                }
            }
            fsnc.Dispose();
        }

        /// <summary>
        /// Starts the named program from the startup folder if it exists. Otherwise a message box,
        /// owned by the parent form, reports it.
        /// </summary>
        private void OpenFirstGuide(object sender, EventArgs e)
        {
            if (File.Exists(Application.StartupPath + "\\NDajiltan.exe"))
            {

                Process.Start(new System.Diagnostics.ProcessStartInfo(Application.StartupPath + "\\NDajiltan.exe"));
            }
            else
            {
                MessageBox.Show(this.ParentForm, "Программ олдсонгай");
            }

        }

        /// <summary>
        /// Same check-and-start as OpenFirstGuide, for a different program in the startup folder.
        /// </summary>
        private void OpenSecondGuide(object sender, EventArgs e)
        {
            if (File.Exists(Application.StartupPath + "\\AMAR.exe"))
            {
                
                Process.Start(new System.Diagnostics.ProcessStartInfo(Application.StartupPath + "\\AMAR.exe"));
            }
            else
            {
                MessageBox.Show(this.ParentForm, "Программ олдсонгай");
            }
        }

    }
}
