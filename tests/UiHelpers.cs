/*
 * Test helpers that drive WinForms code without a user: reflection reads fields and raises clicks,
 * and a message pump lets queued work run. A loopback HTTP server logs each posted path and body
 * and replies through a caller-supplied function. A timer closes modal message boxes and keeps
 * their text. Connection settings come from environment variables or fixed local defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace AdsPanel.Tests
{
    /// <summary>Reaches the controls and handlers of a form as a user's click would.</summary>
    public static class Ui
    {
        /// <summary>
        /// Finds public or non-public instance fields on the runtime type, but not private fields
        /// declared on a base class.
        /// </summary>
        public static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);

        /// <summary>
        /// Calls the protected OnClick directly, so Click handlers run even when the control is
        /// hidden or has no window.
        /// </summary>
        public static void Click(Control control) =>
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });

        /// <summary>
        /// With the default of 20 this waits about 200 ms, so timers, BeginInvoke calls and
        /// MessageBoxes can run on this thread.
        /// </summary>
        public static void Pump(int times = 20)
        {
            for (int i = 0; i < times; i++) { Application.DoEvents(); Thread.Sleep(10); }
        }
    }

    /// <summary>A loopback HTTP listener that records what the plug-in posts and answers with the given text.</summary>
    public sealed class RecordingServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly List<KeyValuePair<string, string>> Requests = new List<KeyValuePair<string, string>>();
        public string Url { get; }

        public RecordingServer(Func<string, string, string> answer)
        {
            // Binding to port 0 makes the OS pick a free port. The probe is stopped so
            // HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // A background thread does not keep the test process alive, and it serves one request
            // at a time.
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // Once Dispose closes the listener, GetContext throws and the loop ends.
                    try { context = listener.GetContext(); } catch { return; }
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    // For example, "/ads/list/" is recorded as "ads/list".
                    string path = context.Request.Url.AbsolutePath.Trim('/');
                    // Tests read the list from another thread, so they should lock on it too.
                    lock (Requests) Requests.Add(new KeyValuePair<string, string>(path, body));
                    byte[] bytes = Encoding.UTF8.GetBytes(answer(path, body));
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Close();
    }
}

namespace AdsPanel.Tests
{
    /// <summary>Answers the message boxes the code shows (Mono's MessageBoxForm) and keeps their texts.</summary>
    public sealed class MessageBoxes : IDisposable
    {
        /// <summary>
        /// This timer ticks on the UI thread only while messages are pumped, for example inside the
        /// modal loop of MessageBox.Show.
        /// </summary>
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        public readonly List<string> Texts = new List<string>();

        public MessageBoxes(DialogResult answer = DialogResult.OK)
        {
            timer.Tick += (s, e) =>
            {
                // Closing a box changes OpenForms, so the loop works on a copy.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form.GetType().Name != "MessageBoxForm") continue;
                    Texts.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form));
                    // Setting DialogResult ends the modal loop, so MessageBox.Show returns this
                    // answer.
                    form.DialogResult = answer;
                }
            };
            timer.Start();
        }

        public void Dispose() => timer.Dispose();
    }
}

namespace AdsPanel.Tests
{
    /// <summary>Where the stand-ins the tests use listen: CI's ports, or SQLSERVER_PORT / SERVICES_URL.</summary>
    public static class StandIns
    {
        /// <summary>
        /// If SQLSERVER_PORT is not set, port 14330 is used, and the connection gives up after 3
        /// seconds.
        /// </summary>
        public static readonly string LocalDb = "Data Source=127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "14330")
            + ";Initial Catalog=local;User ID=pos;Password=pos;Connect Timeout=3";
        /// <summary>
        /// The trailing slash is removed so callers can append "/path" without getting a double
        /// slash.
        /// </summary>
        public static readonly string Services = (Environment.GetEnvironmentVariable("SERVICES_URL") ?? "http://127.0.0.1:5080").TrimEnd('/');
    }
}
