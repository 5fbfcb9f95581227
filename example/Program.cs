// The example host: does the host's part for the plug-in and no more. It reads host.cfg, sets the SDK's
// values and opens the local database connection, loads the panel's settings (AdsPanel.LoadTohirgoo), shows
// its window with the AdsPanel on it (after LoadStaffs) and what the panel logs, and, when a module (type)
// name is given on the command line, opens that module through FormPlugin.ShowModule as the host's menus do.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PluginInterface;

namespace ExampleHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Dictionary<string, string> settings = ReadSettings(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "host.cfg"));
            string value;
            if (settings.TryGetValue("webapi_url", out value)) FormPlugin.WebApiUrl = value;
            if (settings.TryGetValue("connection_string", out value)) FormPlugin.ConnectionString = value;
            if (settings.TryGetValue("user_id", out value)) FormPlugin.UserID = int.Parse(value);
            if (settings.TryGetValue("user_login_name", out value)) FormPlugin.UserLoginName = value;
            // The host's offline mode (no local database) and its update server, which online comes from appl_options.
            if (settings.TryGetValue("offline_mode", out value)) AdsPanel.AdsPanel.Is_In_Offline_Mode = value == "true";
            if (settings.TryGetValue("update_url", out value)) FormPlugin.DefaultSettings.UpdateURL = value;

            // The host's install has the folders the panel caches its pictures in.
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "__adsimg"));
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Reclams"));

            // Load the plug-in's assembly so its modules can be found by name.
            System.Reflection.Assembly.Load("AdsPanel");

            Application.EnableVisualStyles();
            // As the host does: an error a module's handler throws is reported, and the host goes on.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Form main = new Form { Text = "Host", Size = new Size(1000, 700), StartPosition = FormStartPosition.CenterScreen };
            ListBox log = new ListBox { Dock = DockStyle.Bottom, Height = 180, Name = "log", HorizontalScrollbar = true };
            main.Controls.Add(log);
            IntPtr handle = main.Handle; // the log is written from the panel's workers through BeginInvoke
            Action<string> write = text =>
            {
                Console.WriteLine(text);
                if (main.IsDisposed) return;
                main.BeginInvoke((Action)(() => { log.Items.Add(text); log.TopIndex = log.Items.Count - 1; }));
            };
            Application.ThreadException += (s, e) => write("unhandled: " + e.Exception);

            // What the panel logs and posts as home messages goes to the host's list.
            // A double click on a home message runs its click action, as the host's home screen does.
            Dictionary<string, TOnCustomMsgClick> clicks = new Dictionary<string, TOnCustomMsgClick>();
            log.DoubleClick += (s, e) => { TOnCustomMsgClick click; if (log.SelectedItem != null && clicks.TryGetValue((string)log.SelectedItem, out click)) click(null, null); };
            AdsPanel.AdsPanel.onWriteLog += (msg, type, color, isBold, isOnce, isOnIcon, onClick, key, font) =>
            {
                if (onClick != null) main.BeginInvoke((Action)(() => clicks["[" + type + "] " + msg] = onClick));
                write("[" + type + "] " + msg);
            };
            AdsPanel.AdsPanel.onNDUserPassShowF10 += () => write("ND credentials set: F10 shown");

            // The host's own connection to the local database.
            FormPlugin.DBRes.conn = new SqlConnection(FormPlugin.ConnectionString);
            try
            {
                FormPlugin.DBRes.conn.Open();
            }
            catch (Exception ex)
            {
                write("local database: " + ex.Message);
            }

            write("settings: " + AdsPanel.AdsPanel.LoadTohirgoo());
            // The host's start-up file (co.startup.cfg): the last start-up announcement shown, kept over runs.
            AdsPanel.AdsPanel.ReadParamsStartupFile();
            write("last startup announcement: " + AdsPanel.AdsPanel.last_startup_announcement_num);

            AdsPanel.AdsPanel panel = new AdsPanel.AdsPanel();
            panel.LoadStaffs();
            panel.Location = new Point(10, 10);
            main.Controls.Add(panel);
            main.Shown += (s, e) => AdsPanel.AdsPanel.is_start_finished = true;
            main.FormClosed += (s, e) => AdsPanel.AdsPanel.OnProgramClosedActions(FormPlugin.DBRes.conn);
            main.FormClosed += (s, e) => AdsPanel.AdsPanel.SaveParamsStartupFile();

            if (args.Length > 0)
                main.Shown += (s, e) => main.BeginInvoke((Action)(() =>
                {
                    // Further arguments, Name=value, set the module's public members as its opener does.
                    ModuleResult result = FormPlugin.ShowModule(args[0], args.Length > 1 ? args.Skip(1).ToArray() : null);
                    log.Items.Add("module " + args[0] + ": " + (result.resultList == null ? "not found" : result.dialogResult.ToString()));
                }));
            Application.Run(main);
        }

        private static Dictionary<string, string> ReadSettings(string path)
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();
            if (!File.Exists(path))
                return settings;
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (line.TrimStart().StartsWith("#") || eq < 0) continue;
                settings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return settings;
        }
    }
}
