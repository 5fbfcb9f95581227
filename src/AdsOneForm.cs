using System;
using System.Windows.Forms;
using PluginInterface;

namespace AdsPanel
{
    /// <summary>
    /// One of today's ads, opened by OpenSelectedItem as the module "AdsPanel.AdsOneForm" with the ad's
    /// PromotionID and detail_url: shows the ad's detail page and hands the PromotionID back.
    /// </summary>
    public class AdsOneForm : FormPlugin
    {
        private System.Windows.Forms.WebBrowser webBrowser1;

        public AdsOneForm()
        {
            InitializeComponent();
        }

        private void AdsOneForm_Shown(object sender, EventArgs e)
        {
            this.Text = "Зарлал " + moduleArgs[0];
            resultList = moduleArgs[0];
            webBrowser1.Navigate(moduleArgs[1].ToString());
        }

        private void InitializeComponent()
        {
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScriptErrorsSuppressed = true;
            // 
            // AdsOneForm
            // 
            this.ClientSize = new System.Drawing.Size(800, 500);
            this.Controls.Add(this.webBrowser1);
            this.Name = "AdsOneForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Shown += new System.EventHandler(this.AdsOneForm_Shown);
            this.ResumeLayout(false);
        }
    }
}
