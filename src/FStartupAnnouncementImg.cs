/*
 * Shows an announcement image in a borderless, centered window that closes with OK when the image
 * is clicked and with Cancel from the close button. The caller sets the_image before showing the
 * form. On Shown a clone becomes the panel background and the original is disposed, and the clone
 * is disposed when the form closes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using PluginInterface;
using DevExpress.Data;

namespace AdsPanel
{
    public class FStartupAnnouncementImg : Form
    {
        public Image the_image;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button closeBtn;
        public System.Windows.Forms.Panel pImg;

        public FStartupAnnouncementImg()
        {
            InitializeComponent();
            CurrencyDataController.DisableThreadingProblemsDetection = true;
        }

        private void FStartupAnnouncementImg_Load(object sender, EventArgs e)
        {
        }

        private void FStartupAnnouncementImg_Shown(object sender, EventArgs e)
        {
            try
            {
                // Any failure, such as the_image being null, is ignored and leaves the panel
                // without an image.
                pImg.BackgroundImage = (Image)the_image.Clone();
                the_image.Dispose();
                the_image = null;
            }
            catch { }
        }

        private void FStartupAnnouncementImg_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (pImg.BackgroundImage != null)
            {
                try
                {
                    pImg.BackgroundImage.Dispose();
                }
                catch { }
            }
        }

        private void pImg_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FStartupAnnouncementImg));
            this.pImg = new System.Windows.Forms.Panel();
            this.closeBtn = new System.Windows.Forms.Button();
            this.pImg.SuspendLayout();
            this.SuspendLayout();
            // 
            // pImg
            // 
            this.pImg.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pImg.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pImg.Controls.Add(this.closeBtn);
            this.pImg.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pImg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pImg.Location = new System.Drawing.Point(0, 0);
            this.pImg.Name = "pImg";
            this.pImg.Size = new System.Drawing.Size(800, 396);
            this.pImg.TabIndex = 0;
            this.pImg.Click += new System.EventHandler(this.pImg_Click);
            // 
            // closeBtn
            // 
            this.closeBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.closeBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeBtn.Image = ((System.Drawing.Image)(resources.GetObject("closeBtn.Image")));
            this.closeBtn.Location = new System.Drawing.Point(771, 3);
            this.closeBtn.Name = "closeBtn";
            this.closeBtn.Size = new System.Drawing.Size(24, 23);
            this.closeBtn.TabIndex = 40;
            this.closeBtn.UseVisualStyleBackColor = true;
            // 
            // FStartupAnnouncementImg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.closeBtn;
            this.ClientSize = new System.Drawing.Size(800, 396);
            this.Controls.Add(this.pImg);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FStartupAnnouncementImg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FStartupAnnouncementImg";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FStartupAnnouncementImg_FormClosed);
            this.Load += new System.EventHandler(this.FStartupAnnouncementImg_Load);
            this.Shown += new System.EventHandler(this.FStartupAnnouncementImg_Shown);
            this.pImg.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
