// The example host: does the host's part for the plug-in and no more. It reads host.cfg, sets the SDK's
// values, shows its window and, when a module (type) name is given on the command line, opens that
// module through FormPlugin.ShowModule as the host's menus do.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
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

            // Load the plug-in's assembly so its modules can be found by name.
            System.Reflection.Assembly.Load("AdsPanel");

            Application.EnableVisualStyles();
            // As the host does: an error a module's handler throws is reported, and the host goes on.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Form main = new Form { Text = "Host", Size = new Size(1000, 700), StartPosition = FormStartPosition.CenterScreen };
            ListBox log = new ListBox { Dock = DockStyle.Bottom, Height = 180, Name = "log" };
            main.Controls.Add(log);
            Application.ThreadException += (s, e) =>
            {
                Console.Error.WriteLine(e.Exception);
                log.Items.Add("error: " + e.Exception.Message);
            };
            if (args.Length > 0)
                main.Shown += (s, e) => main.BeginInvoke((Action)(() =>
                {
                    ModuleResult result = FormPlugin.ShowModule(args[0]);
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
