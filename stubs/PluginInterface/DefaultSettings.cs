// Stand-in for the host SDK's settings: the host's current settings, which the plug-in reads and fills.
using System;

namespace PluginInterface
{
    public partial class FormPlugin
    {
        public static class DefaultSettings
        {
            // One version is read under several names across the plug-in's pieces: the aliases share a value.
            public enum POSAPI_VERSION { _1_1 = 1, _1 = 1, V2 = 1, POSAPI2 = 1, _3_0 = 3, Api3 = 3, POSAPI3 = 3 }
            public enum EMDJOR_VERSION { _1_1 = 1, EMD_100 = 1, _3_0 = 3, JOR_100 = 3 }

            public static POSAPI_VERSION posapi_Version = POSAPI_VERSION._3_0;
            public static EMDJOR_VERSION emdjor_Version = EMDJOR_VERSION._3_0;

            public static int active_warehouse_id = -1;
            public static int suulgats_id = -1;
            public static bool is_enable_VAT, is_VAT_tulugch, is_OF_DB, is_log_user_action, is_no_hasah_strict;
            public static bool IsShortBarimt, IsCalcCost, IsEPosConnected, is_use_sale_price_unit, is_show_reclampanel;
            public static bool is_refresh_home_auto, is_only_import_price_from_0, is_import_user, is_do_export_import;
            public static bool import_before_export, IsStopQty, IsSamePriceChecked, IsRestrictBaraaByAccmove;
            public static bool IsRequirePartnerOnZeeleer, IsPrintBarimt, IsJorBarigchCanEditTsahim, IsExportCounting;
            public static bool IsCalcMinus, IsAutoLoadUldegdel, HasJor;
            public static int update_interval, nd_send_interval, barimt_print_count, backup_interval, auto_sync_VAT_time;
            public static int PrinterPaperWidth, BarimtMarginLeft, BarimtMarginRight;
            public static decimal vat_percent = 10;
            public static DateTime export_start_date = DateTime.Today;
            public static string nd_username = "", nd_password = "", posapi3_URL_base = "", active_warehouse_merchantTin = "";
            public static string district_code = "", UpdateURL = "", ExportImport_Folder = "";
            public static string printer_name = "", pos_display_name = "", epos_reader_id = "", epos_bank = "";
            // Compared with DBNull by the plug-in, so typed object.
            public static object posapi_regno = "", posapi_id = "";
            public static string posapi_branchNo = "", epos_kanb_prg_name = "", CartReader_PortName = "";
            public static string Http_Upload_Username = "", Http_Upload_Password = "", Http_Upload_DirOnRemote = "", Http_Upload_BaseURL = "";
            public static string FileArchive_Upload_UserName = "", FileArchive_Upload_Password = "", FileArchive_UploadURL = "";
            public static string FileArchive_Folder = "", FileArchive_DownloadURL = "";
            public static string ExportImport_Upload_UserName = "", ExportImport_Upload_Password = "";
            public static string ExportImport_UploadURL = "", ExportImport_DownloadURL = "";

            // The insurance services' fixed addresses, as settings: unless the host sets them, the services
            // stand-in's routes at WebApiUrl.
            private static string emyaamSubmitUrl, insuranceCheckUrl;

            /// <summary>The insurance ministry's data-balance submit (FSendDataToEMYaam).</summary>
            public static string EMYaam_SubmitURL
            {
                get { return emyaamSubmitUrl ?? WebApiUrl.TrimEnd('/') + "/xes/data_balance/submit"; }
                set { emyaamSubmitUrl = value; }
            }

            /// <summary>The insurance service's reachability check (FSetNDCred).</summary>
            public static string InsuranceCheckURL
            {
                get { return insuranceCheckUrl ?? WebApiUrl.TrimEnd('/') + "/data.php"; }
                set { insuranceCheckUrl = value; }
            }
        }
    }
}
