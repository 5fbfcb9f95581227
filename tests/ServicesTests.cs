/*
 * Runs the panel's background jobs against the services web server, which must already be running.
 * Central rows are written through the web API's exec_sql call, and files are put under the
 * server's /files/ path, where the update URL or a picture URL can point. Run creates a panel,
 * calls one private DoWork handler on the test thread and returns the log lines the handler wrote.
 * Each test changes static FormPlugin settings and puts them back in finally. Random company
 * numbers, folders and keys keep one run's central rows and files apart from those of earlier
 * runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using PluginInterface;
using Xunit;

namespace AdsPanel.Tests
{
    /// <summary>
    /// The panel's jobs against the services stand-in (stubs/Services), which these tests assume runs
    /// (CI and stubs/Services/start.sh start it; SERVICES_URL names another address).
    /// </summary>
    public class ServicesTests
    {
        private static readonly string Url = StandIns.Services;

        /// <summary>Runs T-SQL on the central database through the web API, as the panel's own calls do.</summary>
        private static void Central(string sql, params object[] nameValues)
        {
            // Parameters come as name and value pairs, each sent as nvarchar(500). Because the
            // loop needs i + 1 to exist, an odd trailing element is ignored.
            FormPlugin.exec_sql_input input = new FormPlugin.exec_sql_input { db_name = "StaffGlobalDB", query = sql };
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                input.add_param((string)nameValues[i], "nvarchar", 500, nameValues[i + 1]);
            WebApi.Post("exec_sql", JsonConvert.SerializeObject(input));
        }

        internal static List<string> Run(string handler, Action<AdsPanel> prepare = null)
        {
            List<string> log = new List<string>();
            // Lines are stored as "type|color name|message", for example "Dual|Green|…". The lock
            // is there because the handler may log from more than one thread.
            TOnWriteLog sink = (msg, type, color, isBold, isOnce, isOnIcon, onClick, key, font) => { lock (log) log.Add(type + "|" + color.Name + "|" + msg); };
            AdsPanel.onWriteLog += sink;
            try
            {
                using (AdsPanel panel = new AdsPanel())
                {
                    // prepare runs on the new panel before the handler, so fields can be set
                    // first.
                    prepare?.Invoke(panel);
                    panel.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(panel, new object[] { panel, new DoWorkEventArgs(null) });
                }
            }
            finally
            {
                AdsPanel.onWriteLog -= sink;
            }
            return log;
        }

        [Fact]
        public void CheckLicenseLogsTheCountOfTheCompanysUninvolvedDevicesOnTheCentralDatabase()
        {
            string saveUrl = FormPlugin.WebApiUrl;
            object saveRegno = FormPlugin.com_regno, saveServer = FormPlugin.com_server;
            SqlConnection saveConn = FormPlugin.DBRes.conn;
            string regno = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
            try
            {
                FormPlugin.WebApiUrl = Url;
                // Two devices of this company, database and server not yet involved; one involved, one of another database.
                Central("INSERT INTO Dravonix_Devices (com_regno, device_name, com_id, is_involved) VALUES (@r, N'shop_db', N'srv1', 0)", "@r", regno);
                Central("INSERT INTO Dravonix_Devices (com_regno, device_name, com_id, is_involved) VALUES (@r, N'shop_db', N'srv1', 0)", "@r", regno);
                Central("INSERT INTO Dravonix_Devices (com_regno, device_name, com_id, is_involved) VALUES (@r, N'shop_db', N'srv1', 1)", "@r", regno);
                Central("INSERT INTO Dravonix_Devices (com_regno, device_name, com_id, is_involved) VALUES (@r, N'other_db', N'srv1', 0)", "@r", regno);
                FormPlugin.com_regno = regno;
                FormPlugin.com_server = "srv1";
                // The device name is the local database's name (the connection is not opened).
                FormPlugin.DBRes.conn = new SqlConnection("Data Source=127.0.0.1,1;Initial Catalog=shop_db;User ID=x;Password=x");

                List<string> log = Run("CheckLicense");
                Assert.Contains("Dual|Green|Нөөц холболт хийгээгүй, тусламж түр зогсоосон төхөөрөмж байна: 2", log);

                // No row names server srv2, so the count drops to 0 and is logged in black instead
                // of green.
                FormPlugin.com_server = "srv2";
                log = Run("CheckLicense");
                Assert.Contains("Dual|Black|Нөөц холболт хийгээгүй, тусламж түр зогсоосон төхөөрөмж байна: 0", log);
            }
            finally
            {
                FormPlugin.WebApiUrl = saveUrl;
                FormPlugin.com_regno = saveRegno;
                FormPlugin.com_server = saveServer;
                FormPlugin.DBRes.conn = saveConn;
            }
        }

        [Fact]
        public void RefreshAdsCacheWritesAdsDataFromTheAdsXmlTheUpdateServerServes()
        {
            string saveUpdateUrl = FormPlugin.DefaultSettings.UpdateURL;
            string adsData = Application.StartupPath + "\\AdsData.xml";
            string folder = "test-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            try
            {
                // Three past ads and one of the future: the future one is left out, and of the rest the
                // highest id is dropped, as RefreshAdsCache does.
                string xml = "<?xml version=\"1.0\" standalone=\"yes\"?><ds>" +
                    Ad(12, "2020-01-02", "pic12.jpg", "http://127.0.0.1/a12") +
                    Ad(11, "2020-01-01", "pic11.jpg", "http://127.0.0.1/a11") +
                    Ad(13, "2020-01-03", "pic13.jpg", "http://127.0.0.1/a13") +
                    Ad(14, "2999-01-01", "pic14.jpg", "http://127.0.0.1/a14") + "</ds>";
                // The PUT stores Ads.xml in a fresh folder on the server, which then serves it
                // under the update URL set below.
                using (WebClient client = new WebClient())
                    client.UploadData(Url + "/files/" + folder + "/Ads.xml", "PUT", Encoding.UTF8.GetBytes(xml));
                FormPlugin.DefaultSettings.UpdateURL = Url + "/files/" + folder;
                // Removing any old AdsData.xml makes the job download, because a readable file is
                // kept as it is.
                if (File.Exists(adsData)) File.Delete(adsData);

                string result = (string)typeof(AdsPanel).GetMethod("RefreshAdsCache", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);

                Assert.Equal("Ok", result);
                DataSet written = new DataSet();
                written.ReadXml(adsData);
                DataTable ads = written.Tables["Ads"];
                Assert.Equal(2, ads.Rows.Count);
                // The remaining ads 11 and 12 come out in ascending id order, although the source
                // lists 12 first.
                Assert.Equal("11", ads.Rows[0]["ads_id"].ToString());
                Assert.Equal("2020-01-01", ads.Rows[0]["set_id_"].ToString());
                Assert.Equal("pic11.jpg", ads.Rows[0]["img_id"].ToString());
                Assert.Equal("12", ads.Rows[1]["ads_id"].ToString());
                Assert.Equal("http://127.0.0.1/a12", ads.Rows[1]["link_url_main"].ToString());
            }
            finally
            {
                FormPlugin.DefaultSettings.UpdateURL = saveUpdateUrl;
                // tmpAdsData.xml is removed as well, since the job can leave it in the program
                // folder.
                foreach (string file in new[] { adsData, Application.StartupPath + "\\tmpAdsData.xml" })
                    if (File.Exists(file)) File.Delete(file);
            }
        }

        [Fact]
        public void LoadReclamListFillsThePictureListFromTheCentralProcedureAndThePictureComesFromTheServedFile()
        {
            string saveUrl = FormPlugin.WebApiUrl;
            string folder = "test-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The random key finds this test's row among whatever other rows the central table
            // holds.
            int key = new Random().Next(1000000, int.MaxValue);
            try
            {
                FormPlugin.WebApiUrl = Url;
                // A GIF: the job caches only jpg, png and bmp pictures, so this one is shown without a cache file.
                byte[] gif;
                using (System.Drawing.Bitmap picture = new System.Drawing.Bitmap(3, 2))
                using (MemoryStream stream = new MemoryStream())
                {
                    picture.Save(stream, System.Drawing.Imaging.ImageFormat.Gif);
                    gif = stream.ToArray();
                }
                using (WebClient client = new WebClient())
                    client.UploadData(Url + "/files/" + folder + "/reclam.gif", "PUT", gif);
                string pictureUrl = Url + "/files/" + folder + "/reclam.gif";
                // INVDT1 is given as '20250301 10:20:30' and must come back in the list as a
                // DateTime.
                Central("INSERT INTO amar_prt_reclam (Column1, INVID, Column2, INVCODE, INVDT1, ImgXoriginName) VALUES (" + key + ", 7, N'reclam', @url, '20250301 10:20:30', N'reclam.gif')", "@url", pictureUrl);

                using (AdsPanel panel = new AdsPanel())
                {
                    MethodInfo load = typeof(AdsPanel).GetMethod("LoadReclamList", BindingFlags.Instance | BindingFlags.NonPublic);
                    load.Invoke(panel, new object[] { panel, new DoWorkEventArgs(null) });
                    DataTable list = Ui.Field<DataTable>(panel, "adTable");
                    DataRow row = list.Select("Column1 = " + key).Single();
                    Assert.Equal(pictureUrl, row["INVCODE"]);
                    Assert.Equal(new DateTime(2025, 3, 1, 10, 20, 30), row["INVDT1"]);

                    MethodInfo download = typeof(AdsPanel).GetMethod("DownloadReclamPicture", BindingFlags.Instance | BindingFlags.NonPublic);
                    // The handler receives the row's index in adTable as its argument and loads
                    // that row's picture into reclamImage.
                    download.Invoke(panel, new object[] { panel, new DoWorkEventArgs(list.Rows.IndexOf(row)) });
                    System.Drawing.Image image = Ui.Field<System.Drawing.Image>(panel, "reclamImage");
                    Assert.Equal(new System.Drawing.Size(3, 2), image.Size);
                }
            }
            finally
            {
                FormPlugin.WebApiUrl = saveUrl;
            }
        }

        [Fact]
        public void SqlServerStandInKeepsColumnNamesThatDifferOnlyInCaseAsTheProcedureWritesThem()
        {
            using (SqlConnection conn = new SqlConnection(StandIns.LocalDb))
            using (SqlCommand command = new SqlCommand("EPPA_Sun_Employee_Tree_SeePrice", conn) { CommandType = CommandType.StoredProcedure })
            {
                conn.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                    Assert.Equal(new[] { "BarCod", "Barcod" }, new[] { reader.GetName(0), reader.GetName(1) });
            }
        }

        /// <summary>
        /// Builds one Ads element. The values are joined in as they are, so they must not contain
        /// XML special characters.
        /// </summary>
        private static string Ad(int id, string setId, string img, string link) =>
            "<Ads><ads_id>" + id + "</ads_id><set_id_>" + setId + "</set_id_><img_id>" + img + "</img_id><link_url_main>" + link + "</link_url_main></Ads>";
    }
}
