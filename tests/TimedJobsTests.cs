/*
 * Tests the panel's timed picture, advert and message jobs on one AdsPanel per test instance,
 * against the services at StandIns.Services. The constructor gives FormPlugin a fresh register
 * number, server and token, creates the __adsimg cache folder and subscribes a sink that records
 * each log line together with its click handler, so log[i] and clicks[i] belong together. Serve
 * draws a small one-colour picture, uploads it and returns its URL for tests to put into central
 * rows; jobs are then invoked through reflection, and Cached finds the files they wrote. Dispose
 * deletes the central rows of the register number and every cached file whose name contains an
 * entry of made.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json;
using PluginInterface;
using Xunit;

namespace AdsPanel.Tests
{
    /// <summary>The panel's timed picture and message jobs (issue 10) against the services stand-in.</summary>
    public class TimedJobsTests : IDisposable
    {
        /// <summary>
        /// "J" plus 8 hex digits, so partner, cashier and advert rows of this instance never clash
        /// with others.
        /// </summary>
        private readonly string regno = "J" + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Per-instance folder in the file service, so uploads from parallel instances do not
        /// overwrite each other.
        /// </summary>
        private readonly string files = "jobs-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly List<string> log = new List<string>();
        /// <summary>
        /// Filled in the same sink call as log, so clicks[i] is the click handler of log[i], or
        /// null when the line has none.
        /// </summary>
        private readonly List<TOnCustomMsgClick> clicks = new List<TOnCustomMsgClick>();
        /// <summary>
        /// Name fragments of cached files to delete in Dispose; the register number covers the
        /// advert pictures named after it.
        /// </summary>
        private readonly List<string> made = new List<string>();
        private readonly TOnWriteLog sink;
        private readonly AdsPanel panel = new AdsPanel();
        private readonly string saveUrl = FormPlugin.WebApiUrl;
        private readonly SqlConnection saveConn = FormPlugin.DBRes.conn;

        public TimedJobsTests()
        {
            FormPlugin.WebApiUrl = StandIns.Services;
            FormPlugin.com_regno = regno;
            FormPlugin.com_server = "srv";
            FormPlugin.orion_token = "token";
            // Created but not opened here.
            FormPlugin.DBRes.conn = new SqlConnection(StandIns.LocalDb);
            FormPlugin.DefaultSettings.active_warehouse_id = 1;
            // Does nothing when the folder already exists.
            Directory.CreateDirectory(Application.StartupPath + "/__adsimg");
            made.Add(regno);
            // Records "type|colour name|font name and style|message"; the font part is empty when
            // no font is passed. Color.Name is the name of a named colour and the ARGB hex of one
            // built from numbers.
            sink = (msg, type, color, isBold, isOnce, isOnIcon, onClick, key, font) => { lock (log) log.Add(type + "|" + color.Name + "|" + font?.OriginalFontName + font?.Style + "|" + msg); clicks.Add(onClick); };
            AdsPanel.onWriteLog += sink;
        }

        public void Dispose()
        {
            AdsPanel.onWriteLog -= sink;
            panel.Dispose();
            Central("DELETE FROM Dravonix_Partner WHERE com_regno = @r; DELETE FROM Emd_Cashier WHERE com_regno = @r; DELETE FROM ads.today_ads WHERE regno = @r", "@r", regno);
            // SelectMany gathers every cached file that matches any fragment in made.
            foreach (string file in made.SelectMany(Cached)) File.Delete(file);
            FormPlugin.com_regno = "";
            FormPlugin.com_server = "";
            FormPlugin.orion_token = "";
            FormPlugin.WebApiUrl = saveUrl;
            FormPlugin.DBRes.conn = saveConn;
        }

        /// <summary>
        /// Same exec_sql call as in the other test classes, with its answer discarded.
        /// </summary>
        private static void Central(string sql, params object[] nameValues)
        {
            FormPlugin.exec_sql_input input = new FormPlugin.exec_sql_input { db_name = "StaffGlobalDB", query = sql };
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                input.add_param((string)nameValues[i], "nvarchar", 500, nameValues[i + 1]);
            WebApi.Post("exec_sql", JsonConvert.SerializeObject(input));
        }

        /// <summary>
        /// Draws a 6 x 4 picture, the size later checked on the loaded image, and PUTs it under the
        /// instance's folder. Only a name ending in .png is saved as PNG; any other name is saved
        /// as JPEG.
        /// </summary>
        private string Serve(string name, Color color)
        {
            using (Bitmap picture = new Bitmap(6, 4))
            using (MemoryStream stream = new MemoryStream())
            using (WebClient client = new WebClient())
            {
                // The Graphics object is disposed before Save, so the fill is complete when the
                // picture is encoded.
                using (Graphics g = Graphics.FromImage(picture)) g.Clear(color);
                picture.Save(stream, name.EndsWith(".png") ? System.Drawing.Imaging.ImageFormat.Png : System.Drawing.Imaging.ImageFormat.Jpeg);
                client.UploadData(StandIns.Services + "/files/" + files + "/" + name, "PUT", stream.ToArray());
            }
            return StandIns.Services + "/files/" + files + "/" + name;
        }

        /// <summary>
        /// The argument becomes the handler's second parameter: DoWorkEventArgs for DoWork jobs,
        /// RunWorkerCompletedEventArgs for a completion handler.
        /// </summary>
        private void Run(string handler, object argument = null) =>
            typeof(AdsPanel).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { panel, argument });

        /// <summary>
        /// Matches by substring of the full path, so a fragment must be distinctive enough to hit
        /// only the intended files.
        /// </summary>
        private static string[] Cached(string part) =>
            Directory.GetFiles(Application.StartupPath + "/__adsimg").Where(f => f.Contains(part)).ToArray();

        /// <summary>
        /// Returns the highest partner ID; the cashier test inserts its partner just before calling
        /// this.
        /// </summary>
        private int PartnerId()
        {
            FormPlugin.exec_sql_input input = new FormPlugin.exec_sql_input { db_name = "StaffGlobalDB", query = "SELECT MAX(ID) FROM Dravonix_Partner" };
            return JsonConvert.DeserializeObject<List<List<int>>>(WebApi.Post("exec_sql_query", JsonConvert.SerializeObject(input)))[0][0];
        }

        /// <summary>
        /// Each case gives the job, the field it fills, and the expected cache name: a name, the
        /// picture id (3, 4 or 5) and that picture's date column, joined by " _ ", with the URL's
        /// extension.
        /// </summary>
        [Theory]
        [InlineData("LoadAnnouncementImage", "announcementImage", "-1312299313 _ 3 _ 2026-12-31.jpg")]
        [InlineData("LoadMainBackground", "img_Main_Back", "NO_NAME _ 4 _ 2026-11-30.png")]
        [InlineData("LoadLoginBackground", "img_LoginBack", "login_back _ 5 _ 2026-12-01.jpg")]
        public void EachPartnerPictureIsDownloadedAndCachedUnderItsIdAndDate(string job, string field, string file)
        {
            // One partner row carries all three pictures, each with its own URL, id and date
            // column; the main background's date is read from String1.
            Central("INSERT INTO Dravonix_Partner (com_regno, com_dbname, com_server, DefaultWarehouseID, lang, ForRamadanJpgURL, ForRamadanJpgID, ForRamadanJpgTill_ByDate, app_url, app_id, String1, login_back_url, login_back_id, login_back_date) " +
                "VALUES (@r, N'local', N'srv', 1, 1, @a, 3, '2026-12-31', @m, 4, N'2026-11-30', @l, 5, '2026-12-01')",
                "@r", regno, "@a", Serve("a.jpg", Color.Orange), "@m", Serve("m.png", Color.Blue), "@l", Serve("l.jpg", Color.Green));
            // Both static and instance flags are used because img_Main_Back is static while
            // announcementImage is an instance field; for a static field the panel argument of
            // GetValue and SetValue is ignored.
            FieldInfo picture = typeof(AdsPanel).GetField(field, BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            picture.SetValue(panel, null);
            made.Add(file);

            Run(job, new DoWorkEventArgs(null));

            // The loaded picture is the uploaded 6 x 4 one, and exactly one cached file has the
            // expected name.
            Assert.Equal(new Size(6, 4), ((Image)picture.GetValue(panel)).Size);
            Assert.Single(Cached(file));
            // The same id and date: the next run reads the cached file, with nothing left to download.
            Central("UPDATE Dravonix_Partner SET ForRamadanJpgURL = @x + '.jpg', app_url = @x + '.png', login_back_url = @x + '.jpg' WHERE com_regno = @r", "@x", StandIns.Services + "/files/none", "@r", regno);
            picture.SetValue(panel, null);
            Run(job, new DoWorkEventArgs(null));
            Assert.Equal(new Size(6, 4), ((Image)picture.GetValue(panel)).Size);
            if (job == "LoadAnnouncementImage")
            {
                // Only the announcement has a completion handler; once the picture is loaded it
                // marks the announcement ready.
                Run("OnAnnouncementLoaded", new RunWorkerCompletedEventArgs(null, null, false));
                Assert.True(Ui.Field<bool>(panel, "isAnnouncementReady"));
            }
        }

        /// <summary>
        /// Clicking the picture should go on to the module's query; closing the form with its
        /// button should not.
        /// </summary>
        [Theory]
        [InlineData("pImg", true)]
        [InlineData("closeBtn", false)]
        public void OnlyAClickOnTheAnnouncementGoesOnToTheModulesHiddenQuery(string control, bool queried)
        {
            // The picture is set directly, so no download takes place.
            typeof(AdsPanel).GetField("announcementImage", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, new Bitmap(6, 4));
            // Cleared so any error text afterwards comes from this run.
            FormPlugin.LastErrorMessage = string.Empty;
            // A Windows Forms timer ticks on the UI thread, so it can act on the announcement form
            // while ShowStartupAnnouncement is still running; every 100 ms it clicks the chosen
            // control on each open announcement form.
            Timer click = new Timer { Interval = 100 };
            click.Tick += (s, e) =>
            {
                // ToList copies OpenForms first, because a click can close the form and change
                // that collection during the loop.
                foreach (FStartupAnnouncementImg form in Application.OpenForms.OfType<FStartupAnnouncementImg>().ToList())
                {
                    Assert.Equal(new Size(6, 4), form.pImg.BackgroundImage.Size);
                    Control target = Ui.Field<Control>(form, control);
                    // Buttons are clicked through PerformClick, any other control through
                    // Ui.Click.
                    if (target is Button) ((Button)target).PerformClick(); else Ui.Click(target);
                }
            };
            click.Start();
            using (new MessageBoxes())
                typeof(AdsPanel).GetMethod("ShowStartupAnnouncement", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, null);
            click.Dispose();

            Assert.True(Ui.Field<bool>(panel, "isAnnouncementDone"));
            // The query after a click is a hidden string (StringLookup.bp): the local database refuses it there.
            Assert.Equal(queried, FormPlugin.LastErrorMessage != string.Empty);
        }

        [Fact]
        public void DownloadReclamImagesCachesEachLargeAdPicture()
        {
            DataTable huge = new DataTable();
            // Column a holds the date; the others are strings, with j carrying the picture URL.
            foreach (string column in new[] { "a", "c", "e", "g", "j" }) huge.Columns.Add(column, column == "a" ? typeof(DateTime) : typeof(string));
            // Each row gives the date, the register number, column e, column g and the URL of one
            // uploaded picture.
            huge.Rows.Add(new DateTime(2026, 5, 6), regno, "1", "7", Serve("h1.jpg", Color.Red));
            huge.Rows.Add(new DateTime(2026, 5, 7), regno, "2", "8", Serve("h2.png", Color.Yellow));
            AdsPanel.dt_AMAR_Reclams_Huge = huge;
            try
            {
                Run("DownloadReclamImages", new DoWorkEventArgs(null));
            }
            finally
            {
                // The table is static, so it is cleared even when the job throws, to keep it from
                // later tests.
                AdsPanel.dt_AMAR_Reclams_Huge = null;
            }
            // The cache name takes c, then g, then e, then a as yyyy-MM-dd: the second row becomes
            // the register number, " _ 8 _ 2 _ " and its date, with .png.
            Assert.Single(Cached(regno + " _ 7 _ 1 _ 2026-05-06.jpg"));
            Assert.Single(Cached(regno + " _ 8 _ 2 _ 2026-05-07.png"));
        }

        [Fact]
        public void LoadAdItemsPostsTodaysAdsInTheirFontAndColourAndSkipsOneWithABadColour()
        {
            // Four ads: milk with the RGB colour 200,0,0 in bold Arial, bread with the named
            // colour Green in italic Courier New, bad with 300,0,0, which is outside the 0 to 255
            // range, and later, which starts far in the future.
            Central("INSERT INTO ads.today_ads (regno, PromotionID, title, start_date, font_name, font_size, color_code, font_style, detail_url) VALUES " +
                "(@r, 1, N'milk', '2020-01-01', N'Arial', 14, N'200,0,0', N'bold', N'd1'), (@r, 2, N'bread', '2020-01-01', N'Courier New', 11, N'Green', N'italic', N'd2'), " +
                "(@r, 3, N'bad', '2020-01-01', NULL, NULL, N'300,0,0', NULL, NULL), (@r, 4, N'later', '2999-01-01', NULL, NULL, NULL, NULL, NULL)", "@r", regno);

            Run("LoadAdItems", new DoWorkEventArgs(null));

            // An RGB colour is logged by its ARGB hex: alpha ff and 200 = c8 give ffc80000, and
            // font and style join as ArialBold.
            Assert.Contains("PromotionAppeared|ffc80000|ArialBold|milk", log);
            Assert.Contains("PromotionAppeared|Green|Courier NewItalic|bread", log);
            // The ad with the unusable colour leaves a red MessageBox line with an empty font part
            // instead of an advert line.
            Assert.Contains(log, line => line.StartsWith("MessageBox|Red||Зарлалын өнгийг дуудаж чадсангүй."));
            // An ad that has not started yet is never posted.
            Assert.DoesNotContain(log, line => line.EndsWith("|later"));
        }

        [Fact]
        public void ShowHomeMessagePostsThePanelMessagesInTheirFontAndColourAndOnlyTheDoorMessageHasAClick()
        {
            // A random installation id from 100000 up keeps these rows apart from those of other
            // runs.
            int user = new Random().Next(100000, int.MaxValue);
            FormPlugin.DefaultSettings.suulgats_id = user;
            try
            {
                // plain has the RGB colour 0,128,0, logged as ff008000; doors has only the named
                // colour Blue and no font, and the assertion expects Microsoft Sans Serif Regular
                // for it.
                Central("INSERT INTO conn.client_panel_message (suulgats_id, text, font_name, font_size, font_style, font_color, hyperlinks_type, ADS_LOCATION) VALUES " +
                    "(" + user + ", N'plain', N'Arial', 12, N'bold', N'0,128,0', NULL, 4), (" + user + ", N'doors', NULL, NULL, NULL, N'Blue', N'OPEN_DOORS', 5)");
                Run("ShowHomeMessage", new DoWorkEventArgs(null));
            }
            finally
            {
                FormPlugin.DefaultSettings.suulgats_id = -1;
                Central("DELETE FROM conn.client_panel_message WHERE suulgats_id = " + user);
            }

            Assert.Equal(new[] { "PleasureWork|ff008000|ArialBold|plain", "PleasureWork|Blue|Microsoft Sans SerifRegular|doors" }, log);
            // The plain message is posted with no click handler.
            Assert.Null(clicks[0]);
            clicks[1](null, null); // opens LANRORIO_Ifxs_JustDoor, a module not in this build
        }

        [Fact]
        public void ALinkMessagesClickStartsTheCtaaProgramWithTheLink()
        {
            FormPlugin.DefaultSettings.suulgats_id = 8802;
            // The driver folder is resolved from the current directory; the file the script writes
            // sits in the temp folder and is named after this instance's files folder.
            string driver = Path.GetFullPath("../plugin/ctaa_driver"), started = Path.GetTempPath() + "ctaa-" + files;
            Directory.CreateDirectory(driver);
            // The ctaa program's stand-in: keeps the argument it was started with.
            File.WriteAllText(driver + "/ctaa.exe", "#!/bin/sh\necho \"$1\" > " + started + "\n");
            Process.Start("chmod", "+x " + driver + "/ctaa.exe").WaitForExit();
            try
            {
                Central("INSERT INTO conn.client_panel_message (suulgats_id, text, hyperlink) VALUES (8802, N'link', N'http://127.0.0.1/page?id=1')");
                Run("ShowHomeMessage", new DoWorkEventArgs(null));
                // The one posted message is the link message, so its click handler is at
                // clicks[0].
                clicks[0](null, null);
                // Waits up to 100 × 50 ms, five seconds, for the script's file to appear, then 100
                // ms more so the echo has finished writing before the file is read.
                for (int i = 0; i < 100 && !File.Exists(started); i++) System.Threading.Thread.Sleep(50);
                System.Threading.Thread.Sleep(100);
                Assert.Equal("http://127.0.0.1/page?id=1", File.ReadAllText(started).Trim());
            }
            finally
            {
                FormPlugin.DefaultSettings.suulgats_id = -1;
                Central("DELETE FROM conn.client_panel_message WHERE suulgats_id = 8802");
                // Deletes the whole ../plugin folder created for the driver.
                Directory.Delete(Path.GetFullPath("../plugin"), true);
                File.Delete(started);
            }
        }

        [Fact]
        public void AClickOnTheFirstOrAnotherOfTodaysAdsOpensThatAdsPage()
        {
            // Two of today's ads whose pages are about:blank, so opening them needs no network.
            Central("INSERT INTO ads.today_ads (regno, PromotionID, title, start_date, detail_url) VALUES (@r, 11, N'first', '2020-01-01', N'about:blank'), (@r, 12, N'second', '2020-01-01', N'about:blank')", "@r", regno);
            FormPlugin.DefaultSettings.suulgats_id = 8802;
            List<object> opened = new List<object>();
            using (MessageBoxes boxes = new MessageBoxes())
            using (Timer closer = new Timer { Interval = 50 })
            try
            {
                // Every 50 ms this records the resultList of each AdsOneForm that has one and
                // closes that form, so opened lists the ads in the order they were opened.
                closer.Tick += (s, e) => Application.OpenForms.OfType<AdsOneForm>().Where(f => f.resultList != null).ToList().ForEach(f => { opened.Add(f.resultList); f.Close(); });
                closer.Start();
                Run("LoadAdItems", new DoWorkEventArgs(null));
                // Posted last row first: the second ad's message, then the first's.
                clicks.ForEach(click => click(null, null));
            }
            finally
            {
                FormPlugin.DefaultSettings.suulgats_id = -1;
            }
            // Clicking in posting order opens ad 12 first, then ad 11.
            Assert.Equal(new object[] { 12, 11 }, opened);
        }

        [Fact]
        public void APartnerRowWithoutPictureIdOrDateStillLoadsItsPicture()
        {
            // No app_id and no String1, so the picture has neither an id nor a date of its own.
            Central("INSERT INTO Dravonix_Partner (com_regno, com_dbname, com_server, lang, app_url) VALUES (@r, N'local', N'srv', 1, @m)", "@r", regno, "@m", Serve("m.png", Color.Blue));
            // The cache name then uses -1 for the id and today's date as yyyy-MM-dd.
            made.Add("NO_NAME _ -1 _ " + DateTime.Now.ToString("yyyy-MM-dd") + ".png");
            AdsPanel.img_Main_Back = null;
            Run("LoadMainBackground", new DoWorkEventArgs(null));
            Assert.Equal(new Size(6, 4), AdsPanel.img_Main_Back.Size);
        }

        [Fact]
        public void AmarOfferCreateReturnsTheSalePointsDirectOrdersAndAllOffers()
        {
            // Two offers of the same sale point: one direct order from buyer 5 and one ordinary
            // offer from buyer 7.
            Central("INSERT INTO amar_offer (co_buyer_id, com_regno, suulgats_db, warehouse_id, com_server, is_direct_order, offer_text) VALUES (5, @r, N'local', 1, N'srv', 1, N'direct'), (7, @r, N'local', 1, N'srv', 0, N'other')", "@r", regno);
            try
            {
                // AMAR_Offer_Create is called directly and fills two static tables: direct orders
                // only, and all offers.
                Assert.True(AdsPanel.AMAR_Offer_Create(false).is_succeeded);
                Assert.Equal(new object[] { "direct" }, AdsPanel.dt_AMAR_Offer_DirectOrder.Rows.Cast<DataRow>().Select(row => row["offer_text"]));
                Assert.Equal(new object[] { "direct", "other" }, AdsPanel.dt_AMAR_Offer_All.Rows.Cast<DataRow>().Select(row => row["offer_text"]));
            }
            finally
            {
                Central("DELETE FROM amar_offer WHERE com_regno = @r", "@r", regno);
            }
        }

        /// <summary>
        /// The partner's warehouse 1 matches the active warehouse set in the constructor and gives
        /// the info line with count 2; warehouse 2 gives no line.
        /// </summary>
        [Theory]
        [InlineData(1, "Info|Green||Цахим баримт бүртгэлгүй кассчинд холбохгүй бол техник үйлчилгээ авахад хүндрэл учруулах магадлалтай. Санхүү-Бусад-Цахим баримт хэсгээс холбох боломжтой. Холбох шаардлагатай кассчин: 2")]
        [InlineData(2, null)]
        public void CountUnlinkedCashiersCountsOnlyForThePartnersOwnWarehouse(int partnerWarehouse, string line)
        {
            Central("INSERT INTO Dravonix_Partner (com_regno, DefaultWarehouseID) VALUES (@r, " + partnerWarehouse + ")", "@r", regno);
            // Only the two Menuulj rows with is_involved 0 make up the count of 2; the involved
            // row and the row with the other name are left out.
            Central("INSERT INTO Emd_Cashier (com_regno, local_name, is_involved) VALUES (@r, N'Menuulj', 0), (@r, N'Menuulj', 0), (@r, N'Menuulj', 1), (@r, N'other', 0)", "@r", regno);
            // The job reads the partner through this static id; it is reset in finally whatever
            // the outcome.
            AdsPanel.orion_partner_id = PartnerId();
            try
            {
                Run("CountUnlinkedCashiers", new DoWorkEventArgs(null));
            }
            finally
            {
                AdsPanel.orion_partner_id = -1;
            }

            Assert.Equal(line == null ? new string[0] : new[] { line }, log);
            // isActive is set exactly when the line was posted.
            Assert.Equal(line != null, Ui.Field<bool>(panel, "isActive"));
            // The posted line carries a click handler, which must run without throwing.
            if (line != null) clicks[0](null, null);
        }
    }
}
