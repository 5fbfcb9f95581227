/*
 * Checks the ads panel's own jobs: reading settings at load, the startup file, the credentials
 * dialog, the guide buttons, stamping the session on close, the picture timer, the offer-tables
 * guard, clicks on the picture area and the ads cache. The tests share static state: FormPlugin
 * settings, the static onWriteLog event, files in the program folder and rows in the local
 * database. Each test sets what it needs and undoes it in a finally block, so these tests must not
 * run alongside each other. Modal dialogs are driven by a WinForms Timer that finds open forms and
 * presses their buttons while the opening call blocks, and MessageBoxes collects the texts of the
 * message boxes shown meanwhile.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PluginInterface;
using Xunit;

namespace AdsPanel.Tests
{
    /// <summary>The panel's own jobs; those on the local database need the SQL Server stand-in (StandIns) with db/ loaded.</summary>
    public class PanelJobsTests
    {
        /// <summary>
        /// Opens a new connection for every call and returns the first column of the first row. A
        /// batch of deletes and inserts yields null, and count(*) comes back as a boxed int, so
        /// Assert.Equal(3, Sql(...)) compares int with int.
        /// </summary>
        private static object Sql(string text)
        {
            using (SqlConnection conn = new SqlConnection(StandIns.LocalDb))
            {
                conn.Open();
                return new SqlCommand(text, conn).ExecuteScalar();
            }
        }

        /// <summary>
        /// Loads the staff data first, then stops scheduleTimer and queueTimer so that no tick
        /// fires on its own during a test. Tests that need a tick call OnTick through reflection,
        /// so they control exactly how many run.
        /// </summary>
        private static AdsPanel NewPanel()
        {
            AdsPanel panel = new AdsPanel();
            panel.LoadStaffs();
            Ui.Field<Timer>(panel, "scheduleTimer").Stop();
            Ui.Field<Timer>(panel, "queueTimer").Stop();
            return panel;
        }

        [Fact]
        public void LoadTohirgooReadsTheFileOptionsAndVatThenStopsAtTheActivationCheck()
        {
            FormPlugin.ConnectionString = StandIns.LocalDb;
            string cfg = Application.StartupPath + "\\ApplicationSettings.cfg";
            // The settings file holds "key|value" pairs joined by ';'. With is_enable_VAT false
            // the district is taken as written, unlike the theory below where VAT and posapi 3.0
            // trigger the district check.
            File.WriteAllText(cfg, "active_warehouse_id|3;district_code|0101;is_enable_VAT|false");
            // The settings expected below come from the file (warehouse 3, district 0101) and from
            // these rows (the update URL, both flags, and the 12.5 rate, read as decimal 12.5m).
            Sql("delete from appl_options; delete from appl_vat; insert into appl_options (is_OF_DB, UpdateURL, is_VAT_tulugch, IsCalcCost) values (0, N'http://127.0.0.1/upd/', 1, 1); insert into appl_vat values (12.5)");
            List<string> log = new List<string>();
            // Only the message text of the nine handler arguments is kept, so the assertion
            // compares plain lines.
            TOnWriteLog sink = (msg, type, color, isBold, isOnce, isOnIcon, onClick, key, font) => log.Add(msg);
            AdsPanel.onWriteLog += sink;
            try
            {
                // An empty result together with the single activation message shows that loading
                // ran through the options and VAT and then ended at the activation check.
                Assert.Equal("", AdsPanel.LoadTohirgoo());
                Assert.Equal(new object[] { 3, "0101", "http://127.0.0.1/upd/", true, true, 12.5m },
                    new object[] { FormPlugin.DefaultSettings.active_warehouse_id, FormPlugin.DefaultSettings.district_code, FormPlugin.DefaultSettings.UpdateURL,
                        FormPlugin.DefaultSettings.is_VAT_tulugch, FormPlugin.DefaultSettings.IsCalcCost, FormPlugin.DefaultSettings.vat_percent });
                Assert.Equal(new[] { "This computer does not activated. Please contact with your software seller!" }, log);
            }
            finally
            {
                // onWriteLog is static, so a handler left attached would keep collecting the lines
                // of later tests.
                AdsPanel.onWriteLog -= sink;
                File.Delete(cfg);
                Sql("delete from appl_options; delete from appl_vat");
            }
        }

        /// <summary>
        /// The central table lists district 01/01 as active and 01/02 as inactive. So "0101" is
        /// kept, "0102" is replaced by "0000" because its row is inactive, and "01" also becomes
        /// "0000" because no row matches it.
        /// </summary>
        [Theory]
        [InlineData("0101", "0101")]
        [InlineData("0102", "0000")]
        [InlineData("01", "0000")]
        public void WithVatOnPosapi3TheDistrictStaysOnlyWhenTheTaxOfficeListsItActive(string district, string kept)
        {
            FormPlugin.WebApiUrl = StandIns.Services;
            string central = "{\"db_name\":\"StaffGlobalDB\",\"query\":\"DELETE FROM posapi_district; INSERT INTO posapi_district (aimag_code, soum_code, is_inactive) VALUES (N'01', N'01', 0), (N'01', N'02', 1)\"}";
            // The central rows are written through the web API's exec_sql call on the services
            // server set just above.
            WebApi.Post("exec_sql", central);
            string cfg = Application.StartupPath + "\\ApplicationSettings.cfg";
            File.WriteAllText(cfg, "is_enable_VAT|true;posapi_Version|3.0;district_code|" + district);
            AdsPanel.Is_In_Offline_Mode = true;
            TOnWriteLog sink = (msg, type, color, isBold, isOnce, isOnIcon, onClick, key, font) => { };
            AdsPanel.onWriteLog += sink;
            try
            {
                AdsPanel.LoadTohirgoo();
                Assert.Equal(kept, FormPlugin.DefaultSettings.district_code);
            }
            finally
            {
                AdsPanel.Is_In_Offline_Mode = false;
                AdsPanel.onWriteLog -= sink;
                File.Delete(cfg);
                // Removing the INSERT part leaves only the DELETE, so the central table ends up
                // empty again.
                WebApi.Post("exec_sql", central.Replace("; INSERT INTO posapi_district (aimag_code, soum_code, is_inactive) VALUES (N'01', N'01', 0), (N'01', N'02', 1)", ""));
            }
        }

        [Fact]
        public void StartupFileKeepsTheLastAnnouncementNumber()
        {
            // Round trip: 7 is saved, the field is set to -1, and reading the file must bring 7
            // back. This proves the value comes from the file and not from memory.
            AdsPanel.last_startup_announcement_num = 7;
            Assert.True(AdsPanel.SaveParamsStartupFile());
            AdsPanel.last_startup_announcement_num = -1;
            Assert.True(AdsPanel.ReadParamsStartupFile());
            Assert.Equal(7, AdsPanel.last_startup_announcement_num);
            File.Delete(Application.StartupPath + "\\co.startup.cfg");
        }

        [Fact]
        public void AStartupFileThatMayNotBeWrittenIsReportedAndGivesFalse()
        {
            string path = Path.Combine(Application.StartupPath, "co.startup.cfg");
            File.WriteAllText(path, "last_startup_announcement_num|3;");
            // The immutable attribute makes the save fail, even though the file exists with
            // content.
            Process.Start("chattr", "+i " + path).WaitForExit(); // write-protected: access denied even to root
            List<string> log = new List<string>();
            TOnWriteLog sink = (msg, type, color, isBold, isOnce, isOnIcon, onClick, key, font) => log.Add(msg);
            AdsPanel.onWriteLog += sink;
            try
            {
                // The failure is reported as false plus a log line that carries the system's
                // "denied" text; no exception reaches the caller.
                Assert.False(AdsPanel.SaveParamsStartupFile());
                Assert.Contains(log, line => line.Contains("denied"));
            }
            finally
            {
                AdsPanel.onWriteLog -= sink;
                // The attribute has to be cleared first, otherwise File.Delete fails and the
                // protected file is left for later runs.
                Process.Start("chattr", "-i " + path).WaitForExit();
                File.Delete(path);
            }
        }

        [Fact]
        public void CredentialsShowTheChosenRowSignEachRowInAndSaveThemAllThenTheButtonsSwap()
        {
            FormPlugin.ConnectionString = StandIns.LocalDb;
            FormPlugin.DBRes.conn = new SqlConnection(StandIns.LocalDb);
            // Rows A and B belong to warehouse 41 and row C to warehouse 42, so the dialog lists
            // only "A,B". The empty nd_username is the state in which the panel offers the
            // credentials button.
            FormPlugin.DefaultSettings.active_warehouse_id = 41;
            FormPlugin.DefaultSettings.nd_username = "";
            Sql("delete from t_warehouse_point_cred; insert into t_warehouse_point_cred (name, nd_staff_reg_no, warehouse_id, nd_username, nd_password) values (N'A', N'AA01', 41, N'ua', N'pa'), (N'B', N'BB02', 41, N'ub', N'pb'), (N'C', N'CC03', 42, N'uc', N'pc')");
            List<string> shown = new List<string>(), logins = new List<string>();
            bool f10 = false;
            TOnNDUserPassShowF10 raised = () => f10 = true;
            AdsPanel.onNDUserPassShowF10 += raised;
            string saveUrl = FormPlugin.WebApiUrl;
            using (MessageBoxes boxes = new MessageBoxes())
            using (Timer driver = new Timer { Interval = 50 })
            using (Form host = new Form())
            try
            {
                // The insurance service (the services stand-in) answers: a refused sign-in names its row.
                FormPlugin.WebApiUrl = StandIns.Services;
                AdsPanel panel = NewPanel();
                host.Controls.Add(panel);
                host.Show();
                // Fires every 50 ms while the panel's click blocks. Each sign-in form gets its
                // user and password recorded and is answered: the first is cancelled and all later
                // ones are accepted. The credentials dialog is scripted once.
                driver.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        if (form is EMD_Staffs.FEMD_loading signIn && signIn.DialogResult == DialogResult.None)
                        {
                            // Cancelling the first sign-in makes the service refuse row A's pair.
                            // That produces the second message box, which names 'A' and 'ua'.
                            logins.Add(signIn.nd_uname + "/" + signIn.nd_upass);
                            (logins.Count == 1 ? signIn.CancelButton : signIn.AcceptButton).PerformClick();
                        }
                        else if (form is FSetNDCred cred && cred.Tag == null)
                        {
                            // Marking the dialog through Tag keeps later ticks from running the
                            // script a second time while it is still open.
                            cred.Tag = cred;
                            // BeginInvoke queues the script on the dialog's own message loop, so
                            // it runs after the dialog is shown and its fields are filled.
                            cred.BeginInvoke((Action)(() =>
                            {
                                try
                                {
                                LookUpEdit rows = Ui.Field<LookUpEdit>(cred, "warehousesBtn");
                                TextEdit user = Ui.Field<TextEdit>(cred, "usernameBox"), pass = Ui.Field<TextEdit>(cred, "passwBox");
                                shown.Add(string.Join(",", rows.Items.Cast<string>()) + ":" + user.Text + "/" + pass.Text);
                                // Choosing the second row loads B's stored pair into the fields,
                                // which is recorded as "ub/pb".
                                rows.SelectedIndex = 1;
                                shown.Add(user.Text + "/" + pass.Text);
                                // OK with an empty password only shows the incomplete-data message
                                // and signs nobody in.
                                pass.Text = "";
                                Ui.Field<SimpleButton>(cred, "okBtn").PerformClick();
                                user.Text = "ub2";
                                pass.Text = "pb2";
                                // This OK signs each row in: A as ua/pa (cancelled, so refused)
                                // and B as ub2/pb2. The third click repeats both sign-ins, now
                                // both accepted, and then the connection message follows.
                                Ui.Field<SimpleButton>(cred, "okBtn").PerformClick();
                                Ui.Field<SimpleButton>(cred, "okBtn").PerformClick();
                                }
                                catch (Exception ex) { shown.Add(ex.Message); }
                                // Whatever the script reached, the dialog must not stay open, or
                                // the panel's click would never return.
                                if (cred.DialogResult == DialogResult.None) cred.Close();
                            }));
                        }
                };
                driver.Start();
                Ui.Click(panel.btSetNDCred);

                Assert.Equal(new[] { "A,B:ua/pa", "ub/pb" }, shown);
                // Two rounds of two sign-ins, one per row of warehouse 41, in row order.
                Assert.Equal(new[] { "ua/pa", "ub2/pb2", "ua/pa", "ub2/pb2" }, logins);
                // In order: the incomplete-data box, the refusal for row A, the connection
                // message, and then the program-not-found box, the same one the guide button test
                // expects when the program file is missing.
                Assert.Equal(new[] { "Мэдээллээ бүрэн оруулна уу.", "Таны 'A' байршилд оруулсан 'ua' нэвтрэх нэр болон нууц үг хүчинтэй эсэхийг баталгаажуулна уу.\n\nАсуудал гарвал нийлүүлэгчтэй харилцаарай.",
                    "Холболт хийгдлээ.", "Программ олдсонгай" }, boxes.Texts);
                // All three rows must hold the expected pairs afterwards: A unchanged, B saved
                // with the new pair, and C of the other warehouse untouched.
                Assert.Equal(3, Sql("select count(*) from t_warehouse_point_cred where name + ':' + nd_username + '/' + nd_password in (N'A:ua/pa', N'B:ub2/pb2', N'C:uc/pc')"));
                // The settings take row A's pair for the active warehouse.
                Assert.Equal("ua/pa", FormPlugin.DefaultSettings.nd_username + "/" + FormPlugin.DefaultSettings.nd_password);
                // After saving, the panel raises onNDUserPassShowF10, hides the credentials button
                // and shows the guide button in its place.
                Assert.True(f10 && !panel.btSetNDCred.Visible && panel.btOpenNDZaavar.Visible);
            }
            finally
            {
                AdsPanel.onNDUserPassShowF10 -= raised;
                FormPlugin.WebApiUrl = saveUrl;
                Sql("delete from t_warehouse_point_cred");
            }
        }

        [Fact]
        public void CredentialsTypedWithNoRowForTheWarehouseThrowNothing()
        {
            FormPlugin.ConnectionString = StandIns.LocalDb;
            FormPlugin.DBRes.conn = new SqlConnection(StandIns.LocalDb);
            // Warehouse 43 is emptied of rows, so the dialog opens with nothing to select.
            FormPlugin.DefaultSettings.active_warehouse_id = 43;
            Sql("delete from t_warehouse_point_cred where warehouse_id = 43");
            using (AdsPanel panel = NewPanel()) // the panel, which opens this dialog, is built first
            using (FSetNDCred cred = new FSetNDCred())
            {
                cred.Show();
                // Typing runs the fields' change handlers while no row is selected; the test
                // passes as long as they throw nothing and the lookup stays without a value.
                Ui.Field<TextEdit>(cred, "usernameBox").Text = "u1";
                Ui.Field<TextEdit>(cred, "passwBox").Text = "p1";
                Assert.Null(Ui.Field<LookUpEdit>(cred, "warehousesBtn").EditValue);
            }
        }

        [Theory]
        [InlineData("btOpenNDZaavar", "NDajiltan.exe")]
        [InlineData("btOpenZahialgaZaavar", "AMAR.exe")]
        public void GuideButtonStartsItsProgramFromTheProgramFolderOrSaysItIsMissing(string button, string program)
        {
            string path = Application.StartupPath + "\\" + program, started = Path.GetTempPath() + program;
            using (MessageBoxes boxes = new MessageBoxes())
            using (AdsPanel panel = NewPanel())
            try
            {
                Ui.Click(Ui.Field<SimpleButton>(panel, button));
                // No program file yet, so the click only shows the not-found message.
                Assert.Equal(new[] { "Программ олдсонгай" }, boxes.Texts);

                // A shell script named like the program touches a file in the temp folder. Once it
                // is marked executable, a started program leaves a visible trace.
                File.WriteAllText(path, "#!/bin/sh\ntouch '" + started + "'\n");
                Process.Start("chmod", "+x '" + Path.Combine(Application.StartupPath, program) + "'").WaitForExit();
                Ui.Click(Ui.Field<SimpleButton>(panel, button));
                // The program starts in its own process, so the test polls up to 50 times for the
                // trace file.
                for (int i = 0; i < 50 && !File.Exists(started); i++) Ui.Pump(5);
                Assert.True(File.Exists(started));
                // The second click must add no message box to the one from the first click.
                Assert.Single(boxes.Texts);
            }
            finally
            {
                File.Delete(path);
                File.Delete(started);
            }
        }

        [Theory]
        [InlineData(true, true, 1)]
        [InlineData(false, true, 0)]
        [InlineData(true, false, 0)]
        public void ClosingStampsTheSessionRowOnlyWhenUserActionsAreLoggedAndTheConnectionIsOpen(bool logged, bool open, int stamped)
        {
            FormPlugin.ConnectionString = StandIns.LocalDb;
            FormPlugin.DefaultSettings.is_log_user_action = logged;
            FormPlugin.DefaultSettings.active_warehouse_id = 43;
            using (AdsPanel panel = new AdsPanel())
            using (SqlConnection conn = new SqlConnection(StandIns.LocalDb))
            try
            {
                // The session row the panel makes once the host has started.
                typeof(AdsPanel).GetMethod("LoadSessionId", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(panel, new object[] { panel, null });
                if (open) conn.Open();
                AdsPanel.OnProgramClosedActions(conn);
                // Counts the session rows of warehouse 43 that carry a modified_date, so 1 means
                // the closing step updated the row made just above.
                Assert.Equal(stamped, Sql("select count(*) from harvalt.user_session where warehouse_id = 43 and modified_date is not null"));
            }
            finally
            {
                FormPlugin.DefaultSettings.is_log_user_action = false;
                Sql("delete from harvalt.user_session where warehouse_id = 43");
            }
        }

        [Fact]
        public void TheTimerShowsThePartnerPicturesInTurnOnThePictureArea()
        {
            // The pictures are 3×2 and 4×2, so their sizes tell which one is on the picture area.
            string[] pictures = { Path.GetTempPath() + "reclam1.png", Path.GetTempPath() + "reclam2.png" };
            for (int i = 0; i < 2; i++)
                using (System.Drawing.Bitmap picture = new System.Drawing.Bitmap(3 + i, 2)) picture.Save(pictures[i], System.Drawing.Imaging.ImageFormat.Png);
            string list = "{\"is_succeeded\":true,\"msg\":\"\",\"tables\":[[" + string.Join(",", pictures.Select((path, i) =>
                "{\"Column1\":" + i + ",\"INVID\":7,\"Column2\":\"ad\",\"INVCODE\":\"file://" + path + "\",\"INVDT1\":\"2025-03-01T10:20:30\",\"ImgXoriginName\":\"ad.png\"}")) + "]]}";
            string cache = Application.StartupPath + "/Reclams";
            Directory.CreateDirectory(cache);
            string saveUrl = FormPlugin.WebApiUrl;
            using (RecordingServer server = new RecordingServer((path, body) => list))
            using (AdsPanel panel = NewPanel())
            try
            {
                FormPlugin.WebApiUrl = server.Url;
                FormPlugin.orion_token = "token";
                Panel area = Ui.Field<Panel>(panel, "adPanel");
                List<System.Drawing.Size> shown = new List<System.Drawing.Size>();
                // Three turns of fourteen ticks each, enough to move to the next picture: the
                // first, then the second, then the first again.
                for (int turn = 0; turn < 3; turn++)
                {
                    System.Drawing.Image before = area.BackgroundImage;
                    for (int i = 0; i < 14; i++)
                        typeof(AdsPanel).GetMethod("OnTick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(panel, new object[] { panel, EventArgs.Empty });
                    // The picture is loaded off the UI thread, so the test pumps messages until
                    // the background image changes, or up to 100 times.
                    for (int i = 0; i < 100 && area.BackgroundImage == before; i++) Ui.Pump(1);
                    shown.Add(area.BackgroundImage.Size);
                    // Both pictures are cached in Reclams: the next round downloads nothing.
                    if (turn == 1) Array.ForEach(pictures, File.Delete);
                }
                // The list is requested once for all 42 ticks, and later turns reuse it.
                Assert.Single(server.Requests, request => request.Value.Contains("GET_AMAR_PRT_DATA_RECLAM_CALL_LIST"));
                // The third turn matches the first even though the source files were removed after
                // the second, so it was served from the Reclams cache.
                Assert.True(shown[0] != shown[1] && shown[0] == shown[2]);
                Assert.Equal(new[] { "ads_0_d_25_03_01_10_20_30.png", "ads_1_d_25_03_01_10_20_30.png" }, Directory.GetFiles(cache).Select(Path.GetFileName).OrderBy(f => f));
            }
            finally
            {
                FormPlugin.WebApiUrl = saveUrl;
                FormPlugin.orion_token = "";
                Array.ForEach(Directory.GetFiles(cache), File.Delete);
            }
        }

        [Fact]
        public void TheTimerDoesNotStartTheOfferTablesJobAgainWhileItStillRuns()
        {
            System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
            int warehouse = FormPlugin.DefaultSettings.active_warehouse_id;
            TOnWriteLog sink = (msg, type, color, isBold, isOnce, isOnIcon, onClick, key, font) => { };
            AdsPanel.onWriteLog += sink;
            using (System.Threading.ManualResetEvent release = new System.Threading.ManualResetEvent(false))
            using (AdsPanel panel = NewPanel())
            try
            {
                // A worker that blocks on the event stays busy for the whole test. RunWorkerAsync
                // on a busy BackgroundWorker throws, so the tick passes only if it checks IsBusy
                // before starting the job.
                System.ComponentModel.BackgroundWorker running = new System.ComponentModel.BackgroundWorker();
                running.DoWork += (sender, e) => release.WaitOne();
                running.RunWorkerAsync();
                typeof(AdsPanel).GetField("amarTablesWorker", flags).SetValue(panel, running);
                typeof(AdsPanel).GetField("isAnnouncementReady", flags).SetValue(panel, true);
                typeof(AdsPanel).GetField("emiinsanBoxState", flags).SetValue(null, StringLookup.bp(-1312299327));
                AdsPanel.is_start_finished = true;
                FormPlugin.DefaultSettings.active_warehouse_id = 3;
                FormPlugin.DefaultSettings.suulgats_id = -1; // no sale point, so no announcement is due on this tick
                FormPlugin.orion_token = "token";
                // The counter starts at -1, so this tick is the one that starts the job.
                typeof(AdsPanel).GetMethod("OnTick", flags).Invoke(panel, new object[] { panel, EventArgs.Empty });
                // The same worker is still running, so the tick neither restarted it nor replaced
                // it with a new one.
                Assert.True(running.IsBusy);
            }
            finally
            {
                // Releasing the event lets the blocked worker thread end.
                release.Set();
                AdsPanel.onWriteLog -= sink;
                // These fields and settings are static and outlive the panel, so they are put back
                // here for the tests that follow.
                typeof(AdsPanel).GetField("emiinsanBoxState", flags).SetValue(null, "false");
                AdsPanel.is_start_finished = false;
                FormPlugin.DefaultSettings.active_warehouse_id = warehouse;
                FormPlugin.orion_token = "";
            }
        }

        [Theory]
        [InlineData(-1, "Зарлал харахын тулд борлуулалтын цэгтэй холбогдсон байх шаардлагатай.")]
        [InlineData(5, "Одоогоор нээхээр сонгосон (ажиллаж байгаа) зарлал байхгүй байна.")]
        public void AClickOnThePictureAreaOpensNoAdWithoutASalePointOrAChosenAd(int salePoint, string message)
        {
            // With suulgats_id -1 there is no sale point; with 5 there is one, but no ad has been
            // chosen. Each case shows its own message and opens nothing.
            FormPlugin.DefaultSettings.suulgats_id = salePoint;
            using (MessageBoxes boxes = new MessageBoxes())
            using (AdsPanel panel = NewPanel())
            {
                Ui.Click(Ui.Field<Panel>(panel, "adPanel"));
                Assert.Equal(new[] { message }, boxes.Texts);
            }
            // suulgats_id is static, so it goes back to -1, the no-sale-point value the other
            // tests start from.
            FormPlugin.DefaultSettings.suulgats_id = -1;
        }

        [Fact]
        public void AReadableAdsFileIsKeptWithoutADownload()
        {
            string adsData = Application.StartupPath + "\\AdsData.xml", kept = "<ds><Ads><ads_id>1</ads_id></Ads></ds>";
            File.WriteAllText(adsData, kept);
            // The server would answer with the same content, so an unchanged file alone would not
            // prove that nothing was downloaded. The empty request list does.
            using (RecordingServer server = new RecordingServer((path, body) => kept))
            try
            {
                FormPlugin.DefaultSettings.UpdateURL = server.Url;
                Assert.Equal("Оруулсан өгөгдөлд шинэчлэл хийх шаардлагагүй байна",
                    typeof(AdsPanel).GetMethod("RefreshAdsCache", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null));
                Assert.Empty(server.Requests);
                Assert.Equal(kept, File.ReadAllText(adsData));
            }
            finally
            {
                FormPlugin.DefaultSettings.UpdateURL = "";
                File.Delete(adsData);
            }
        }
    }
}
