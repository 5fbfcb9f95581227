/*
 * Holds the fields, static events and helpers of the AdsPanel user control. Instance fields track
 * timer tick counters with their delays, background workers and loaded images, while static fields
 * keep process-wide values and cached tables that other code reads directly. Constructing a panel
 * seeds the shared FormPlugin.NULL list that null checks elsewhere depend on. The helpers run one
 * parameterised SQL command and ignore its failure, and turn Base64 Triple DES text back into a
 * string using a key derived from a character-shifted passphrase.
 */
using DevExpress.XtraEditors;
using Newtonsoft.Json;
using PluginInterface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace AdsPanel
{
    public partial class AdsPanel : UserControl
    {
        /// <summary>
        /// Backing store for the static onNDUserPassShowF10 event, so every subscriber stays here
        /// for the life of the process until it is removed.
        /// </summary>
        private static TOnNDUserPassShowF10 ndUserPassShowF10Handlers;
        /// <summary>
        /// Backing store for the static onWriteLog event, shared across instances in the same way.
        /// </summary>
        private static TOnWriteLog writeLog;
        /// <summary>
        /// IsWorkerTracked searches this list, comparing each entry's Worker by reference.
        /// </summary>
        private List<QueuedWorker> adList = new List<QueuedWorker>();
        private int reclamDelay = 14;
        private static bool isOfflineMode = false;
        private int reclamTicks;
        private DataTable adTable;
        private int vatResendTicks;
        private int currentIndex = -1;
        private int vatResendDelay = 10;
        private int emdConstsTicks;
        private int emdConstsDelay = 3;
        private int warehouseInputTicks;
        private int warehouseInputDelay = 75;
        private int fadeStep;
        private int panelWidth = 290;
        private int mainBackTicks;
        private int mainBackDelay = 2;
        private int homeMessageTicks;
        private int homeMessageDelay = 1800;
        private int bankAccountsTicks;
        private int bankAccountsDelay = 5;
        private bool isLoadingPhotos;
        private bool isLoadingProducts;
        private bool isLoadingCategories;
        private bool isFolderCleanupDone;
        private bool isReclamListRequested;
        private BackgroundWorker photoWorker;
        private Image reclamImage;
        private bool isVatResendQueued;
        private bool isEmdConstsRun;
        private Image announcementImage;
        private bool isAnnouncementReady;
        private int cachedWarehouseId = -1;
        private bool isActive = true;
        private string imageUrl = String.Empty;
        private string defaultTitle = StringLookup.bp(-1312299313);
        private DateTime imageDate = DateTime.Now;
        private int imageVersion = -1;
        private string announcementText = String.Empty;
        private bool isAnnouncementShown;
        private bool isAnnouncementQueued;
        private bool isAnnouncementDone;
        private BackgroundWorker announcementImageWorker;
        private bool isReclamImagesQueued;
        private BackgroundWorker reclamImagesWorker;
        private BackgroundWorker loginBackWorker;
        private bool isAdItemsStarted;
        private BackgroundWorker bankAccountsWorker;
        private bool isBankAccountsQueued;
        private bool isSessionIdQueued;
        private BackgroundWorker sessionIdWorker;
        private bool isExchangeUrlChecked;
        private BackgroundWorker exchangeUrlWorker = new BackgroundWorker();
        private bool isMerchantTinQueued;
        private BackgroundWorker merchantTinWorker = new BackgroundWorker();
        private BackgroundWorker posapi2TinWorker = new BackgroundWorker();
        private bool isExchangeUrlModeQueued;
        private BackgroundWorker exchangeUrlModeWorker;
        private bool isDirectOrderLoaded;
        private BackgroundWorker allProductsWorker;
        private BackgroundWorker amarTablesWorker;
        private int amarTablesTicks = -1;
        private int amarTablesDelay = 1200;
        private bool allSuppReclamsLoaded;
        private bool isReclamSmallLoaded;
        private bool hugeReclamsLoaded;
        private bool isJorSentQueued;
        private BackgroundWorker jorSentWorker;
        private bool isInsuranceStatusQueued;
        private BackgroundWorker insuranceStatusWorker;
        private bool isOfferCheckQueued;
        private BackgroundWorker offerCheckWorker;
        private bool isOfferTablesQueued;
        private BackgroundWorker offerTablesWorker;
        private Timer refreshTimer;
        private int blinkStep;
        private Timer blinkTimer;
        private string lastMessageText = String.Empty;
        private TOnCustomMsgClick customMsgClickHandler;
        private bool isUserActionsQueued;
        private BackgroundWorker userActionsWorker;
        private bool isSuulgatsSettingsQueued;
        private BackgroundWorker suulgatsSettingsWorker;
        /// <summary>
        /// These static fields are shared by every AdsPanel instance, so a value set through one
        /// panel is seen by all and outlives the panel.
        /// </summary>
        private static bool isLoggedIn = false;
        private static DataRow currentRow = null;
        private static object remarks = DBNull.Value;
        private static object buyerTin = String.Empty;
        private static object cancelReason = String.Empty;
        private static object errorDetails = String.Empty;
        private static object partnerIdValue = DBNull.Value;
        private static object branchIdValue = DBNull.Value;
        private static object contactPhone = DBNull.Value;
        private static object contactEmail = DBNull.Value;
        private static object primaryNote = DBNull.Value;
        private static object buyerName = DBNull.Value;
        private static object invoiceId = DBNull.Value;
        private static object branchCode = DBNull.Value;
        private static object shiftIdValue = DBNull.Value;
        private static object depotIdValue = DBNull.Value;
        private static bool cityPayer = false;
        private static string emiinsanBoxState = "false";
        private static string lastMerchantTin = String.Empty;
        private static string buildingCode = String.Empty;
        public static bool is_start_finished = false;
        private static bool isConnected = false;
        private static int connectAttempts = 0;
        private static bool isInitialized = false;
        public static bool is_show_zahialga_menu = true;
        public static int orion_partner_id = -1;
        public static bool is_forbid_posmain_f8 = false;
        public static int last_startup_announcement_num = -1;
        public static Image img_Main_Back = null;
        public static bool is_Img_Main_Back_Loaded = false;
        public static bool is_Img_LoginBack_Loaded = false;
        /// <summary>The login screen's background picture (LoadLoginBackground); the host reads it.</summary>
        public static Image img_LoginBack = null;
        private static int sessionId = 0;
        private static com_some.com_somei comHelper = null;
        public BackgroundWorker bw_ReclamPic;
        public SimpleButton btSetNDCred;
        public SimpleButton btOpenNDZaavar;
        public SimpleButton btOpenZahialgaZaavar;
        private Timer scheduleTimer;
        private BackgroundWorker syncLogWorker;
        private BackgroundWorker idleWorker;
        private BackgroundWorker taxpayerWorker;
        private BackgroundWorker pendingCountWorker;
        private BackgroundWorker vatResendWorker;
        private BackgroundWorker emdConstsWorker;
        private Timer queueTimer;
        private BackgroundWorker warehouseInputWorker;
        private BackgroundWorker saveWorker;
        private BackgroundWorker mainBackWorker;
        private BackgroundWorker orionTokenWorker;
        public static bool is_LANRORIO_zahialga_opened = false;
        public static object LANRORIO_Supp_ProdInfo_UpdatedDate = null;
        public static DataTable dt_LANRORIO_Suppliers = null;
        public static DataTable dt_LANRORIO_Prods = null;
        public static DataTable dt_LANRORIO_Photos = null;
        public static DataTable dt_LANRORIO_Categs = null;
        public static DataTable dt_LANRORIO_Reclams_Small = null;
        public static DataTable dt_LANRORIO_Reclams_Huge = null;
        public static DataTable dt_LANRORIO_Prods_AllSupp = null;
        public static bool is_LANRORIO_offer_module_opened_first_time = true;
        public static DataTable dt_LANRORIO_Offer_DirectOrder = null;
        public static DataTable dt_LANRORIO_Offer_All = null;
        private Panel adPanel;
        private ToolTip toolTip;
        private BackgroundWorker homeMessageWorker;
        private BackgroundWorker adItemsWorker;
        private IContainer components;

        public AdsPanel()
        {
            #region AddToNULL
            // The NULL list is shared across the plugin, so it is filled only while it is empty. A
            // second panel finds two entries and adds no duplicates. Code that calls NULL.Contains
            // then treats both a database null and a plain null as missing.
            if ((FormPlugin.NULL.Count == 0))
            {
                FormPlugin.NULL.Add(DBNull.Value);
                FormPlugin.NULL.Add(null);
            }
            #endregion
        }

        /// <summary>
        /// The custom accessors forward to the static delegate field. With multicast delegates,
        /// adding the same handler twice makes it run twice, and each removal takes off one copy.
        /// </summary>
        public static event TOnNDUserPassShowF10 onNDUserPassShowF10
        {
            add
            {
                ndUserPassShowF10Handlers += value;
            }

            remove
            {
                ndUserPassShowF10Handlers -= value;
            }
        }

        /// <summary>
        /// Same forwarding pattern as the event above, for the log callback.
        /// </summary>
        public static event TOnWriteLog onWriteLog
        {
            add
            {
                writeLog += value;
            }

            remove
            {
                writeLog -= value;
            }
        }

        /// <summary>
        /// Static, so the offline flag is one value for the whole process rather than one per
        /// panel.
        /// </summary>
        public static bool Is_In_Offline_Mode
        {
            get
            {
                return isOfflineMode;
            }

            set
            {
                isOfflineMode = value;
            }
        }

        /// <summary>
        /// Linear search by reference over adList. An empty list returns false, and the first
        /// matching entry ends the search.
        /// </summary>
        private bool IsWorkerTracked(BackgroundWorker worker)
        {
            foreach (QueuedWorker item in this.adList)
            {
                if ((item.Worker == worker))
                {
                    return true;
                }

            }

            return false;
        }

        private void AdsPanel_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs one SQL command on the given connection with the text as its only NVarChar(500)
        /// parameter, so the connection must already be open. Any exception from execution is
        /// swallowed, so the caller never learns whether the statement ran.
        /// </summary>
        private void ExecuteNonQuerySafe(string message, SqlConnection connection)
        {
            SqlCommand command = new SqlCommand(StringLookup.bp(-1312299343), connection);
            command.Parameters.Add(StringLookup.bp(-1312299443), SqlDbType.NVarChar, 500).Value = message;
            try
            {
                command.ExecuteNonQuery();
            }
            catch
            {
            }

            // Reached after both success and a swallowed failure, so the command is cleared and
            // disposed in both cases.
            command.Parameters.Clear();
            command.Dispose();
        }

        /// <summary>
        /// Decodes the Base64 text and decrypts it with Triple DES. The key is the 16-byte MD5 hash
        /// of the UTF-32 bytes of the shifted passphrase, used in ECB mode. The output is read as
        /// UTF-32, so the plaintext must have been encoded that way. Invalid Base64 throws
        /// FormatException, and a wrong key or corrupt data makes TransformFinalBlock throw
        /// CryptographicException.
        /// </summary>
        private static string DecryptTripleDes(string cipherText)
        {
            byte[] key;
            byte[] data = Convert.FromBase64String(cipherText);
            // The passphrase is shifted before hashing, so the key comes from the shifted text and
            // not from the lookup value itself.
            string passphrase = ShiftChars(StringLookup.bp(-1312299454));
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            key = md5.ComputeHash(Encoding.UTF32.GetBytes(passphrase));
            md5.Clear();
            // ECB mode uses no IV, so only the key and padding mode have to match the encrypting
            // side.
            TripleDESCryptoServiceProvider tripleDes = new TripleDESCryptoServiceProvider() { Key = key, Mode = CipherMode.ECB, Padding = PaddingMode.ISO10126 };
            byte[] result = tripleDes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
            // Clear releases the provider and its key once the single transform is done.
            tripleDes.Clear();
            return Encoding.UTF32.GetString(result);
        }

        /// <summary>
        /// Adds 2, 4, 6 and so on to each character code according to its position. For example,
        /// "ab" gives 'a'+2 = 'c' (99) and 'b'+4 = 'f' (102), so the result is "cf". A shifted
        /// value in the surrogate range makes char.ConvertFromUtf32 throw, and a value above 0xFFFF
        /// comes back as a two-char surrogate pair.
        /// </summary>
        private static string ShiftChars(string text)
        {
            string result = String.Empty;
            for (int index = 0; (index < text.Length); index++)
            {
                result += char.ConvertFromUtf32((text[index] + ((index + 1) * 2)));
            }

            return result;
        }

        /// <summary>
        /// Public entry point that returns whatever LoadSettings returns, unchanged.
        /// </summary>
        public static string LoadTohirgoo()
        {
            return LoadSettings();
        }
    }
}
