/*
 * Builds the panel's layout and event wiring: three buttons and a clickable panel are placed on a
 * 375×120 surface, and background workers plus two timers are created with their DoWork,
 * RunWorkerCompleted and Tick handlers attached. Every worker is set to support cancellation, so
 * code elsewhere can ask it to stop. A click handler opens a separate module, and small nested
 * types hold list items, worker bookkeeping, name/value pairs and product rows.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PluginInterface;

namespace AdsPanel
{
    public partial class AdsPanel : UserControl
    {
        /// <summary>
        /// The timers and tooltip are created with the container, so they are registered with it.
        /// SuspendLayout and ResumeLayout(false) bracket the setup so the four controls are laid
        /// out once rather than per property.
        /// </summary>
        private void InitializeComponent()
        {
            this.hn = new System.ComponentModel.Container();
            this.bw_ReclamPic = new System.ComponentModel.BackgroundWorker();
            this.hq = new System.ComponentModel.BackgroundWorker();
            this.btSetNDCred = new DevExpress.XtraEditors.SimpleButton();
            this.btOpenNDZaavar = new DevExpress.XtraEditors.SimpleButton();
            this.btOpenZahialgaZaavar = new DevExpress.XtraEditors.SimpleButton();
            this.hr = new System.ComponentModel.BackgroundWorker();
            this.ho = new System.Windows.Forms.Timer(this.hn);
            this.hp = new System.ComponentModel.BackgroundWorker();
            this.hs = new System.ComponentModel.BackgroundWorker();
            this.ht = new System.ComponentModel.BackgroundWorker();
            this.hu = new System.Windows.Forms.Timer(this.hn);
            this.hv = new System.ComponentModel.BackgroundWorker();
            this.hw = new System.ComponentModel.BackgroundWorker();
            this.hx = new System.ComponentModel.BackgroundWorker();
            this.hy = new System.ComponentModel.BackgroundWorker();
            this.hz = new System.Windows.Forms.Panel();
            this.ia = new System.Windows.Forms.ToolTip(this.hn);
            this.ib = new System.ComponentModel.BackgroundWorker();
            this.ic = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // bw_ReclamPic
            // 
            this.bw_ReclamPic.WorkerSupportsCancellation = true;
            this.bw_ReclamPic.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_ReclamPic_DoWork);
            this.bw_ReclamPic.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bw_ReclamPic_RunWorkerCompleted);
            // 
            // hq
            // 
            this.hq.WorkerSupportsCancellation = true;
            // 
            // btSetNDCred
            // 
            this.btSetNDCred.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.btSetNDCred.Appearance.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.btSetNDCred.Appearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.btSetNDCred.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.35F);
            this.btSetNDCred.Appearance.Options.UseBackColor = true;
            this.btSetNDCred.Appearance.Options.UseBorderColor = true;
            this.btSetNDCred.Appearance.Options.UseFont = true;
            this.btSetNDCred.Appearance.Options.UseTextOptions = true;
            this.btSetNDCred.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.btSetNDCred.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.btSetNDCred.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.btSetNDCred.Location = new System.Drawing.Point(270, 0);
            this.btSetNDCred.Name = "btSetNDCred";
            this.btSetNDCred.Size = new System.Drawing.Size(105, 60);
            this.btSetNDCred.TabIndex = 38;
            this.btSetNDCred.Text = "Зээлгүй болгох";
            this.btSetNDCred.Click += new System.EventHandler(this.BtSetCred_Click);
            // 
            // btOpenNDZaavar
            // 
            this.btOpenNDZaavar.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.btOpenNDZaavar.Appearance.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.btOpenNDZaavar.Appearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.btOpenNDZaavar.Appearance.Options.UseBackColor = true;
            this.btOpenNDZaavar.Appearance.Options.UseBorderColor = true;
            this.btOpenNDZaavar.Appearance.Options.UseTextOptions = true;
            this.btOpenNDZaavar.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.btOpenNDZaavar.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.btOpenNDZaavar.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.btOpenNDZaavar.Location = new System.Drawing.Point(270, 0);
            this.btOpenNDZaavar.Name = "btOpenNDZaavar";
            this.btOpenNDZaavar.Size = new System.Drawing.Size(105, 60);
            this.btOpenNDZaavar.TabIndex = 39;
            this.btOpenNDZaavar.Text = "Баримтын ногоон зааварчилгаа";
            this.btOpenNDZaavar.Visible = false;
            this.btOpenNDZaavar.Click += new System.EventHandler(this.BtOpenNDZaavar_Click);
            // 
            // btOpenZahialgaZaavar
            // 
            this.btOpenZahialgaZaavar.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(210)))), ((int)(((byte)(255)))));
            this.btOpenZahialgaZaavar.Appearance.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(210)))), ((int)(((byte)(255)))));
            this.btOpenZahialgaZaavar.Appearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.btOpenZahialgaZaavar.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.btOpenZahialgaZaavar.Appearance.Options.UseBackColor = true;
            this.btOpenZahialgaZaavar.Appearance.Options.UseBorderColor = true;
            this.btOpenZahialgaZaavar.Appearance.Options.UseFont = true;
            this.btOpenZahialgaZaavar.Appearance.Options.UseTextOptions = true;
            this.btOpenZahialgaZaavar.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.btOpenZahialgaZaavar.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.btOpenZahialgaZaavar.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.btOpenZahialgaZaavar.Location = new System.Drawing.Point(270, 65);
            this.btOpenZahialgaZaavar.Name = "btOpenZahialgaZaavar";
            this.btOpenZahialgaZaavar.Size = new System.Drawing.Size(105, 55);
            this.btOpenZahialgaZaavar.TabIndex = 40;
            this.btOpenZahialgaZaavar.Text = "Зарлагын захиалга угсрах зааварчилгаа";
            this.btOpenZahialgaZaavar.Click += new System.EventHandler(this.BtOpenZahialgaZaavar_Click);
            // 
            // hr
            // 
            this.hr.WorkerSupportsCancellation = true;
            this.hr.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw__DoWork);
            // 
            // ho
            // 
            this.ho.Interval = 1000;
            this.ho.Tick += new System.EventHandler(this.Timer1_Tick);
            // 
            // hp
            // 
            this.hp.WorkerSupportsCancellation = true;
            this.hp.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_tagsPic_DoWork);
            this.hp.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bw_tagsPic_RunWorkerCompleted);
            // 
            // hs
            // 
            this.hs.WorkerSupportsCancellation = true;
            this.hs.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_Ner_DoWork);
            // 
            // ht
            // 
            this.ht.WorkerSupportsCancellation = true;
            this.ht.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_gazar_DoWork);
            // 
            // hu
            // 
            this.hu.Tick += new System.EventHandler(this.bw_Timer2_Tick);
            // 
            // hv
            // 
            this.hv.WorkerSupportsCancellation = true;
            this.hv.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_2_DoWork);
            // 
            // hw
            // 
            this.hw.WorkerSupportsCancellation = true;
            this.hw.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_3_DoWork);
            // 
            // hx
            // 
            this.hx.WorkerSupportsCancellation = true;
            this.hx.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_tooloogooSet_DoWork);
            // 
            // hy
            // 
            this.hy.WorkerSupportsCancellation = true;
            this.hy.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_Main_DoWork);
            this.hy.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bw_Main_RunWorkerCompleted);
            // 
            // hz
            // 
            this.hz.BackColor = System.Drawing.Color.White;
            this.hz.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.hz.Cursor = System.Windows.Forms.Cursors.Hand;
            this.hz.Location = new System.Drawing.Point(0, 0);
            this.hz.Name = "pnlReclambyHand";
            this.hz.Size = new System.Drawing.Size(265, 120);
            this.hz.TabIndex = 41;
            this.ia.SetToolTip(this.hz, "Бараа урамшууллын звездоор сугалах");
            this.hz.Click += new System.EventHandler(this.pnlReclambyHand_Click);
            // 
            // ib
            // 
            this.ib.WorkerSupportsCancellation = true;
            this.ib.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_ReclamByHand_DoWork);
            // 
            // ic
            // 
            this.ic.WorkerSupportsCancellation = true;
            this.ic.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_Quickorder_DoWork);
            // 
            // AdsPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.hz);
            this.Controls.Add(this.btOpenZahialgaZaavar);
            this.Controls.Add(this.btSetNDCred);
            this.Controls.Add(this.btOpenNDZaavar);
            this.Name = "AdsPanel";
            this.Size = new System.Drawing.Size(375, 120);
            this.Load += new System.EventHandler(this.AdsPanel_Load);
            this.ResumeLayout(false);

        }

        private void BtSetCred_Click(object sender, EventArgs e)
        {
            // A null resultList from the opened module counts as a failure, and the user sees a
            // message owned by the parent form; any other result ends the handler quietly.
            if (
                 PluginInterface.FormPlugin.ShowModule(
                     "FormSetNDCredByAdscos",
                     null).resultList == null)
            {
                MessageBox.Show(this.ParentForm, "Холбогдоход алдаа гарлаа"); 
                return;
            }
        }

        /// <summary>
        /// Equality, hash code and ordering all rest on Id alone, so two items with the same Id but
        /// different Name compare equal and collide in hash sets. A null other sorts first, because
        /// CompareTo returns 1.
        /// </summary>
        internal sealed class ListItem : IEquatable<ListItem>, IComparable<ListItem>
        {
            public int Id;
            public string Code;
            public string Name;
            public string Description;
            public int Order;

            public override string ToString()
            {
                // Id and Name are joined with no separator, so Id 12 and Name "Milk" give
                // "12Milk".
                return "" + Id.ToString() + "" + Name;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }
                ListItem other = obj as ListItem;
                if (other == null)
                {
                    return false;
                }
                return Equals(other);
            }

            public int CompareTo(ListItem other)
            {
                if (other == null)
                {
                    return 1;
                }
                return Id.CompareTo(other.Id);
            }

            public override int GetHashCode()
            {
                return Id;
            }

            public bool Equals(ListItem other)
            {
                if (other == null)
                {
                    return false;
                }
                return Id.Equals(other.Id);
            }
        }

        /// <summary>
        /// Pairs a worker with a completion flag. Key stays empty when the one-argument constructor
        /// is used.
        /// </summary>
        private sealed class WorkerTask
        {
            public BackgroundWorker Worker;
            public bool Done;
            public string Key = string.Empty;

            public WorkerTask(BackgroundWorker worker)
            {
                Worker = worker;
            }

            public WorkerTask(BackgroundWorker worker, string key)
            {
                Worker = worker;
                Key = key;
            }
        }

        internal sealed class NameValue
        {
            public string Name = string.Empty;
            public string Value = string.Empty;
        }

        private sealed class ProductLine
        {
            public string Code;
            public string Name;
            public decimal Quantity;
            public decimal Amount;
            public string Note;
        }
    }
}
