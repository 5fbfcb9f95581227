// Stand-in for the host SDK's home-screen types that the AdsPanel control uses: the log/home-message sink
// it raises, the click callback a home message carries, and the data a message's click hands to a module.
using System.Collections.Generic;
using System.Drawing;

namespace PluginInterface
{
    /// <summary>Sends a log line or home message to the host; the pieces pass 3 to 9 of its arguments.</summary>
    public delegate void TOnWriteLog(string msg, FormPlugin.HomeMessageType msgType, Color msgColor, bool isBold = false,
        bool isOnce = false, bool isOnIcon = false, TOnCustomMsgClick onClick = null, string msgKey = "", Font msgFont = null);

    /// <summary>Runs when the user clicks a home message.</summary>
    public delegate void TOnCustomMsgClick(object submitted_input, IctaaSendResult result);

    /// <summary>What the host's message area hands back with a click.</summary>
    public class IctaaSendResult
    {
    }

    public enum DataTableType
    {
        FQuestQPayInfoModel
    }

    /// <summary>Data a home message's click hands to the module it opens.</summary>
    public class QueryResponseData
    {
        public DataTableType data_type;
        public object data;
    }

    /// <summary>The installation's details for the host's QPay door module.</summary>
    public class FQuestQPayInfoModel
    {
        public object com_id, datasbae_server;
        public string datasbae_name, ebarimt_user_name, ebarimt_password, qpay_custom_terminal_id, qpay_app_name;
        public string download_app, download_listen, download_ping_url, download_product;
        public int is_list_exchange_log_active, is_token_work_ok, on_startup_msg, lastmodifieddata, staffs_upd_time;
        public bool is_emd_db_conn_ok;
    }
}
