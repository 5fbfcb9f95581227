namespace AdsPanel
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    partial class AdsPanel
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.bw_ReclamPic = new System.ComponentModel.BackgroundWorker();
            this.idleWorker = new System.ComponentModel.BackgroundWorker();
            this.btSetNDCred = new DevExpress.XtraEditors.SimpleButton();
            this.btOpenNDZaavar = new DevExpress.XtraEditors.SimpleButton();
            this.btOpenZahialgaZaavar = new DevExpress.XtraEditors.SimpleButton();
            this.taxpayerWorker = new System.ComponentModel.BackgroundWorker();
            this.scheduleTimer = new System.Windows.Forms.Timer(this.components);
            this.syncLogWorker = new System.ComponentModel.BackgroundWorker();
            this.pendingCountWorker = new System.ComponentModel.BackgroundWorker();
            this.vatResendWorker = new System.ComponentModel.BackgroundWorker();
            this.emdConstsWorker = new System.ComponentModel.BackgroundWorker();
            this.queueTimer = new System.Windows.Forms.Timer(this.components);
            this.warehouseInputWorker = new System.ComponentModel.BackgroundWorker();
            this.saveWorker = new System.ComponentModel.BackgroundWorker();
            this.mainBackWorker = new System.ComponentModel.BackgroundWorker();
            this.orionTokenWorker = new System.ComponentModel.BackgroundWorker();
            this.adPanel = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.homeMessageWorker = new System.ComponentModel.BackgroundWorker();
            this.adItemsWorker = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // bw_ReclamPic
            // 
            this.bw_ReclamPic.WorkerSupportsCancellation = true;
            this.bw_ReclamPic.DoWork += new System.ComponentModel.DoWorkEventHandler(this.DownloadReclamPicture);
            this.bw_ReclamPic.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.ApplyReclamPicture);
            // 
            // idleWorker
            // 
            this.idleWorker.WorkerSupportsCancellation = true;
            // 
            // btSetNDCred
            // 
            this.btSetNDCred.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.btSetNDCred.Appearance.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.btSetNDCred.Appearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.btSetNDCred.Appearance.Font = new System.Drawing.Font("Times New Roman", 8.35F);
            this.btSetNDCred.Appearance.Options.UseBackColor = true;
            this.btSetNDCred.Appearance.Options.UseBorderColor = true;
            this.btSetNDCred.Appearance.Options.UseFont = true;
            this.btSetNDCred.Appearance.Options.UseTextOptions = true;
            this.btSetNDCred.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.btSetNDCred.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.btSetNDCred.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.btSetNDCred.Location = new System.Drawing.Point(270, 0);
            this.btSetNDCred.Name = "btSetNDCred";
            this.btSetNDCred.Size = new System.Drawing.Size(105, 60);
            this.btSetNDCred.TabIndex = 38;
            this.btSetNDCred.Text = "Ажилтан/ Зээлдэгч\r\nсонгох";
            this.btSetNDCred.Click += new System.EventHandler(this.OnSetCredentialsClick);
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
            this.btOpenNDZaavar.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.btOpenNDZaavar.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.btOpenNDZaavar.Location = new System.Drawing.Point(270, 0);
            this.btOpenNDZaavar.Name = "btOpenNDZaavar";
            this.btOpenNDZaavar.Size = new System.Drawing.Size(105, 60);
            this.btOpenNDZaavar.TabIndex = 39;
            this.btOpenNDZaavar.Text = "Тухайн зээлдэгч\r\nдээр ажиллах";
            this.btOpenNDZaavar.Visible = false;
            this.btOpenNDZaavar.Click += new System.EventHandler(this.OpenFirstGuide);
            // 
            // btOpenZahialgaZaavar
            // 
            this.btOpenZahialgaZaavar.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(210)))), ((int)(((byte)(255)))));
            this.btOpenZahialgaZaavar.Appearance.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(210)))), ((int)(((byte)(255)))));
            this.btOpenZahialgaZaavar.Appearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.btOpenZahialgaZaavar.Appearance.Font = new System.Drawing.Font("Times New Roman", 8.25F);
            this.btOpenZahialgaZaavar.Appearance.Options.UseBackColor = true;
            this.btOpenZahialgaZaavar.Appearance.Options.UseBorderColor = true;
            this.btOpenZahialgaZaavar.Appearance.Options.UseFont = true;
            this.btOpenZahialgaZaavar.Appearance.Options.UseTextOptions = true;
            this.btOpenZahialgaZaavar.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.btOpenZahialgaZaavar.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.btOpenZahialgaZaavar.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.btOpenZahialgaZaavar.Location = new System.Drawing.Point(270, 65);
            this.btOpenZahialgaZaavar.Name = "btOpenZahialgaZaavar";
            this.btOpenZahialgaZaavar.Size = new System.Drawing.Size(105, 55);
            this.btOpenZahialgaZaavar.TabIndex = 40;
            this.btOpenZahialgaZaavar.Text = "Зээлдэгчтэй /заавар\r\n/ танилцах";
            this.btOpenZahialgaZaavar.Click += new System.EventHandler(this.OpenSecondGuide);
            // 
            // taxpayerWorker
            // 
            this.taxpayerWorker.WorkerSupportsCancellation = true;
            this.taxpayerWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.SyncTaxpayerStatus);
            // 
            // scheduleTimer
            // 
            this.scheduleTimer.Interval = 1000;
            this.scheduleTimer.Tick += new System.EventHandler(this.OnTick);
            // 
            // syncLogWorker
            // 
            this.syncLogWorker.WorkerSupportsCancellation = true;
            this.syncLogWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.TriggerUpdateLog);
            this.syncLogWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.OnSyncCompleted);
            // 
            // pendingCountWorker
            // 
            this.pendingCountWorker.WorkerSupportsCancellation = true;
            this.pendingCountWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.ShowPendingCountWarning);
            // 
            // vatResendWorker
            // 
            this.vatResendWorker.WorkerSupportsCancellation = true;
            this.vatResendWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.ProcessVatRecords);
            this.vatResendWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.OnVatProcessCompleted);
            // 
            // emdConstsWorker
            // 
            this.emdConstsWorker.WorkerSupportsCancellation = true;
            this.emdConstsWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.RunSqlCommand);
            // 
            // queueTimer
            // 
            this.queueTimer.Tick += new System.EventHandler(this.ProcessQueue);
            // 
            // warehouseInputWorker
            // 
            this.warehouseInputWorker.WorkerSupportsCancellation = true;
            this.warehouseInputWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.CountUnlinkedCashiers);
            // 
            // saveWorker
            // 
            this.saveWorker.WorkerSupportsCancellation = true;
            this.saveWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.CheckLicense);
            // 
            // mainBackWorker
            // 
            this.mainBackWorker.WorkerSupportsCancellation = true;
            this.mainBackWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.LoadMainBackground);
            // 
            // orionTokenWorker
            // 
            this.orionTokenWorker.WorkerSupportsCancellation = true;
            this.orionTokenWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.VerifyOrionToken);
            this.orionTokenWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.NotifyUserAsync);
            // 
            // adPanel
            // 
            this.adPanel.BackColor = System.Drawing.Color.White;
            this.adPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.adPanel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.adPanel.Location = new System.Drawing.Point(0, 0);
            this.adPanel.Name = "hMain";
            this.adPanel.Size = new System.Drawing.Size(265, 120);
            this.adPanel.TabIndex = 41;
            this.toolTip.SetToolTip(this.adPanel, "Зээлдэгчдэд танилцуулах зээлийн мэдээлэл харах цонх");
            this.adPanel.Click += new System.EventHandler(this.OpenSelectedItem);
            // 
            // homeMessageWorker
            // 
            this.homeMessageWorker.WorkerSupportsCancellation = true;
            this.homeMessageWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.ShowHomeMessage);
            // 
            // adItemsWorker
            // 
            this.adItemsWorker.WorkerSupportsCancellation = true;
            this.adItemsWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.LoadAdItems);
            // 
            // AdsPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.adPanel);
            this.Controls.Add(this.btOpenZahialgaZaavar);
            this.Controls.Add(this.btSetNDCred);
            this.Controls.Add(this.btOpenNDZaavar);
            this.Name = "AdsPanel";
            this.Size = new System.Drawing.Size(375, 120);
            this.Load += new System.EventHandler(this.AdsPanel_Load);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Opens the "OnlineZeel" module and warns the user when it returns no result list, which
        /// is taken to mean no borrower was chosen.
        /// </summary>
        private void ShowModuleAndReport()
        {
            object NDCredParam = PluginInterface.FormPlugin.ShowModule("OnlineZeel", null).resultList;
            // A null result list is the only case that shows the warning; any non-null object,
            // even an empty one, passes silently.
            if (NDCredParam == null)
            {
                MessageBox.Show(this.ParentForm, "Зээлдэгч сонгогдоогүй байна");
            }
        }

        internal sealed class LabelText
        {
            public string Caption = string.Empty;
            public string Description = string.Empty;
        }

        /// <summary>
        /// Pairs a background worker with an active flag and an optional string argument, which
        /// defaults to empty rather than null.
        /// </summary>
        private sealed class QueuedWorker
        {
            public BackgroundWorker Worker;
            public bool IsActive;
            public string Argument = string.Empty;

            public QueuedWorker(BackgroundWorker worker)
            {
                Worker = worker;
            }

            public QueuedWorker(BackgroundWorker worker, string argument)
            {
                Worker = worker;
                Argument = argument;
            }
        }

        internal sealed class AdsRecord : IEquatable<AdsRecord>, IComparable<AdsRecord>
        {
            public int Id;
            public string Code;
            public string Title;
            public string Description;
            public int Priority;

            public override string ToString()
            {
                return StringLookup.bp(-1312299286) + Id.ToString() + StringLookup.bp(-1312299297) + Title;
            }

            public override bool Equals(object obj)
            {
                AdsRecord other = obj as AdsRecord;
                if (other == null)
                {
                    return false;
                }
                return Equals(other);
            }

            /// <summary>
            /// Orders records by Id alone; a null other sorts first, so this record compares
            /// greater.
            /// </summary>
            public int CompareTo(AdsRecord other)
            {
                if (other == null)
                {
                    return 1;
                }
                return Id.CompareTo(other.Id);
            }

            /// <summary>
            /// The hash is the Id itself, matching Equals, which also compares only Id. Records
            /// with the same Id but different Code, Title or Priority are equal.
            /// </summary>
            public override int GetHashCode()
            {
                return Id;
            }

            public bool Equals(AdsRecord other)
            {
                if (other == null)
                {
                    return false;
                }
                return Id.Equals(other.Id);
            }
        }
    }
}
