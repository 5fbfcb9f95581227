// Stand-in for the host SDK's loading form: shows a message while a process runs.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PluginInterface
{
    public class FLoadingForm : Form
    {
        public delegate void TheProcess();
        public delegate void TheActionIfSucceed();

        private readonly Action process;
        public Exception Error;

        public FLoadingForm(Action process, string message)
        {
            this.process = process;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            Size = new Size(260, 60);
            Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The process runs on the caller's (UI) thread while the form shows, so a grid bound to the data
            // it refills is never painted from a table being changed on another thread.
            Refresh();
            try { process(); } catch (Exception ex) { Error = ex; }
            Close();
        }

        /// <summary>Runs the process while the form is shown; true when it ended without an exception.</summary>
        public static bool Run(Action process, string message)
        {
            using (FLoadingForm form = new FLoadingForm(process, message))
            {
                form.ShowDialog();
                return form.Error == null;
            }
        }
    }
}
