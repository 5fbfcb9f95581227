using com_some;
using DevExpress.XtraEditors;
using PluginInterface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;


namespace AdsPanel
{
    public delegate void TOnNDUserPassShowF10();
    public partial class AdsPanel : System.Windows.Forms.UserControl
    {
        #region User events
        #endregion

        #region ........Variables..............................................
        private bool check_net_connection = true;
        private int setting_id = 14;
        private int setting_check_cnt;
        private int default_zahialga_id = -1;
        private DataTable dt_settings;
        private int ebarimt_auth_cnt;
        private int ebarimt_auth_version = 3;//Эцсийн хувилбар бол 3
        private int download_error_cnt;
        private int size_of_download_for_check_connection = 75;
        private int download_size_cnt;
        private int cnt_of_freeze_get_session_call = 290;
        private int get_session_call_cnt;
        private int cnt_of_download_after_error = 2;
        private int download_after_error_cnt;
        private int charge_cycle_second = 1800;
        private int charge_cycle_cnt;
        private int cnt_of_skip_net_connection_letter = 5;
        private int last_selected_id = -1;

        private bool can_sell_in_minus_global;

        public static bool __is_show_series
        {
            get { return is_show_series; }
            set { is_show_series = value; }
        }

        [Browsable(false)]
        private static bool is_show_series = false;

        public static bool __is_use_series
        {
            get { return is_use_series; }
            set { is_use_series = value; }
        }

        [Browsable(false)]
        private static bool is_use_series = false;

        public static bool __is_use_Jin_on_active_wh
        {
            get { return is_use_Jin_on_active_wh; }
            set { is_use_Jin_on_active_wh = value; }
        }

        [Browsable(false)]
        private static bool is_use_Jin_on_active_wh = false;

        public static bool __is_series_auto_fifo
        {
            get { return is_series_auto_fifo; }
            set { is_series_auto_fifo = value; }
        }

        [Browsable(false)]
        private static bool is_series_auto_fifo = false;

        public static bool __CanSellMinus
        {
            get { return CanSellMinus; }
            set { CanSellMinus = value; }
        }
        
        [Browsable(false)]
        private static bool CanSellMinus = false;

        public static bool __IsManualDiscount
        {
            get { return IsManualDiscount; }
            set { IsManualDiscount = value; }
        }
        
        [Browsable(false)]
        private static bool IsManualDiscount = false;
        
        bool check_zaalt_wo_time_bool;
        bool check_zaalt_wo_time_bool_showmsg;
        bool is_set_ping_off;
        bool is_set_ssh_and_publicrsa;

        static bool is_show_notif_in_progress = false;

        public static bool __IsPartner1
        {
            get { return IsPartner1; }
            set { IsPartner1 = value; }
        }

        [Browsable(false)]
        private static bool IsPartner1 = false;

        bool is_send_log_api_call;

        static bool isQPayPaymentValid = false;
        static DataRow rCompTehnikUilchluulegch = null;

        static object glid = DBNull.Value;
        static object ChartColumnTitle = string.Empty;
        static object ChartRowTitle = string.Empty;
        static object ChartColumnAndRowTitle = string.Empty;
        static object GroomType = DBNull.Value;
        static object CompanyPennyAccountNr = DBNull.Value;
        static object is_sell_by_discout_p = DBNull.Value;
        static object is_sell_by_disc_editingstring = DBNull.Value;
        static object is_sell_by_disc_editing = DBNull.Value;
        static object is_sell_by_disc_p = DBNull.Value;
        static object is_sell_by_disc_editing_only_special = DBNull.Value;
        static object cached_value1 = DBNull.Value;
        static object cached_value2 = DBNull.Value;
        static object cached_value3 = DBNull.Value;

        static string notifsent_prod_title = q.ck(1842360289);
        static string notifsent_prod_message = string.Empty;
        static string notifsent_prod_message_end = string.Empty;
        static bool is_notif_shown = false;
        static int notif_count = 0;
        static bool is_settings_loaded = false;

        bool is_show_notifsent_prod;

        static bool is_static_flag1 = false;
        static bool is_static_flag2 = false;
        static com_somei com_some_obj = null;

        private Image img_Panel_Back;
        private Image img_Panel_Logo;

        private Timer timer_1;
        private int timer_tick_cnt;
        private Timer timer_2;
        private Timer timer_3;
        private Timer timer_4;
        private string last_message_text = string.Empty;
        private TOnCustomMsgClick custom_msg_click;

        private Panel pnl_main;
        private ToolTip toolTip1;
        #endregion

        #region ........Workers................................................
        private BackgroundWorker bw_1;
        private BackgroundWorker bw_2;
        private BackgroundWorker bw_3;
        private BackgroundWorker bw_4;
        private BackgroundWorker bw_5;
        private BackgroundWorker bw_6;
        private BackgroundWorker bw_7;
        private BackgroundWorker bw_8 = new BackgroundWorker();
        private BackgroundWorker bw_9;
        private BackgroundWorker bw_10;
        private BackgroundWorker bw_11;
        private BackgroundWorker bw_12;
        private BackgroundWorker bw_13;
        private BackgroundWorker bw_14;
        private BackgroundWorker bw_15;
        private BackgroundWorker bw_16;
        private BackgroundWorker bw_17;
        private BackgroundWorker bw_18;
        private BackgroundWorker bw_19;
        private BackgroundWorker bw_20;
        private BackgroundWorker bw_21;
        private BackgroundWorker bw_22;
        private BackgroundWorker bw_23;
        private BackgroundWorker bw_24;
        private BackgroundWorker bw_25;
        private BackgroundWorker bw_26;
        private BackgroundWorker bw_27;
        private BackgroundWorker bw_28;
        private BackgroundWorker bw_29;
        private BackgroundWorker bw_30;
        private BackgroundWorker bw_31;
        private BackgroundWorker bw_32;
        private BackgroundWorker bw_33;
        private BackgroundWorker bw_34;

        bool is_busy_1;
        bool is_busy_2;
        bool is_busy_3;
        bool is_busy_4;
        bool is_busy_5;
        bool is_busy_6;
        bool is_busy_7;
        bool is_busy_8;
        bool is_busy_9;
        bool is_busy_10;
        bool is_busy_11;
        bool is_busy_12;
        bool is_busy_13;
        bool is_busy_14;
        bool is_busy_15;
        #endregion
     
        #region ........Main..................................................

        #endregion
        #region ........Feature................................................
        #region ......Eshop..................................................
        string eshop_orders_last_is_ready = string.Empty;
        string eshop_orders_text = q.ck(1842360275);
        static int reclamation_image_count = 0;
        DateTime eshop_last_checked_notif = DateTime.Now;
        int EshopBasketOrderNotif_LastQty = -1;
        string eshop_last_order_no = string.Empty;
        bool IsEshopOrdersKeepOpenFormAtStart;
        bool IsEshopOrdersPanel;

        #endregion
        #region ......Zahialga..............................................
        
        bool show_ts_id_itemselect;
        bool show_ts_no_itemselect;
        
        int last_modiimg_id = -1;
        int reload_modiimg_periodically_sec = 1200;
        bool is_disable_posfireprint_wo_gun;
        bool is_show_zaavar_settings;

        #endregion

        #region ......AMAR.......................................
        public static bool is_AMAR_zahialga_opened = false;
        public static object AMAR_Supp_ProdInfo_UpdatedDate = null;
        public static DataTable dt_AMAR_Suppliers = null;
        public static DataTable dt_AMAR_Prods = null;
        public static DataTable dt_AMAR_Photos = null;
        public static DataTable dt_AMAR_Categs = null;
        public static DataTable dt_AMAR_Reclams_Small = null;
        public static DataTable dt_AMAR_Reclams_Huge = null;
        public static DataTable dt_AMAR_Prods_AllSupp = null;
        public static bool is_AMAR_offer_module_opened_first_time = true;
        public static DataTable dt_AMAR_Offer_DirectOrder = null;
        public static DataTable dt_AMAR_Offer_All = null;
        #endregion

        #region ......Film....................................... 
        bool not_closed_after_hide_sound;

        bool is_open_ErCheckProccess;
        bool is_open_Besteler_Login;

        bool is_auth_when_start;
        #endregion
        #endregion
        #region ........Functions..............................................

        private bool IsBackWorkerInList(BackgroundWorker worker)
        {
            foreach (QueuedWorker item in adList)
            {
                if (item.Worker == worker)
                {
                    return true;
                }
            }
            return false;
        }

        private void Empty_EventHandler(object sender, EventArgs e)
        {
        }
        #endregion

        private void WriteLastSql(string sql, SqlConnection SqlConnectionLicenc)
        {
            
            SqlCommand cmd = new
                SqlCommand("insert into frmPosMain_sql (LastSql,suulgats_id ) values(@ie, @yw)", SqlConnectionLicenc);
            cmd.Parameters.Add("@ie",
                SqlDbType.NVarChar, 500).Value = sql;
            cmd.Parameters.Add(q.ck(1842360187),
                SqlDbType.Int).Value = FormPlugin.DefaultSettings.suulgats_id;
            
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch
            {
                
            }
            cmd.Parameters.Clear();
            cmd.Dispose();

        }

        private static string DecryptText(string other)
        {
            byte[] keys;//To store key which will get by MD5 Method
            byte[] message = Convert.FromBase64String(other);//To store original message which get by Base64 conversion

            string merchantKeyValue = ShiftChars(q.ck(1842360078));
            System.Security.Cryptography.MD5CryptoServiceProvider hash_md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            keys = hash_md5.ComputeHash(System.Text.Encoding.UTF32.GetBytes(merchantKeyValue));
            hash_md5.Clear();
            System.Security.Cryptography.TripleDESCryptoServiceProvider tdesAlgorithm = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
            tdesAlgorithm.Key = keys;
            tdesAlgorithm.Mode = System.Security.Cryptography.CipherMode.ECB;
            tdesAlgorithm.Padding = System.Security.Cryptography.PaddingMode.ISO10126;
            byte[] resultArray = tdesAlgorithm.CreateDecryptor().TransformFinalBlock(message, 0, message.Length);
            tdesAlgorithm.Clear();
            return System.Text.Encoding.UTF32.GetString(resultArray);
        }
    }
}
