// Stand-in for the maker's EBarimt_Staffs library (the tax office's POSAPI / e-barimt client): only the
// members the plug-in calls. Each call goes to the tax service of the services stand-in.
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;
using PluginInterface;

namespace EBarimt_Staffs
{
    /// <summary>The library's marker words: register numbers that mean "not registered", and the active box mode.</summary>
    public static class EBarimt_Staffs_word
    {
        /// <summary>
        /// Maps each tax-service call onto one remote JSON call and reads its success, message and
        /// result fields, with false or an empty string where a field is absent. When no reply
        /// comes back, the status calls fail and carry the call's error text, the district table
        /// comes back empty and the exchange-URL list is null.
        /// </summary>
        public const string null_greed1 = "-1";
        public const string null_greed2 = "ВД0000317";
        public const string null_greed3 = "ВД0000330";
        public const string null_greed4 = "ВД0000034";
        public const string null_greed5 = "ВД0000048";
        public const string active_message = "posapi3";
    }

    public class API_Info
    {
        public bool is_succeeded;
        public string registerNo = string.Empty;
        public string errmsg = string.Empty;
    }

    public class VAT_Common_Output
    {
        public bool is_succeeded;
        public string msg = string.Empty;
        public bool bool_result;
    }

    public class PosAPI3_ExchangeURL
    {
        public string url = string.Empty;
    }

    public static class Actions
    {
        public static string posapi2_regno = string.Empty;
        public static string posapi2_regno_TIN = string.Empty;
        public static bool is_vat_disabled_by_orion;

        /// <summary>The terminal's registration at the tax office (POSAPI getInformation).</summary>
        public static API_Info API_getInformation(FormPlugin.DefaultSettings.POSAPI_VERSION version)
        {
            string error;
            JObject answer = Makers.Remote.Call("posapi/getInformation", new { version = version.ToString() }, out error);
            if (answer == null)
                return new API_Info { errmsg = error };
            return new API_Info
            {
                is_succeeded = (bool?)answer["success"] ?? false,
                registerNo = (string)answer["registerNo"] ?? string.Empty,
                errmsg = (string)answer["message"] ?? string.Empty
            };
        }

        /// <summary>The tax office's aimag/soum table (aimag_code, soum_code, is_inactive).</summary>
        public static DataTable GetKhorooSoum()
        {
            DataTable table = new DataTable("khoroo_soum");
            table.Columns.Add("aimag_code", typeof(string));
            table.Columns.Add("soum_code", typeof(string));
            table.Columns.Add("is_inactive", typeof(bool));
            string error;
            JObject answer = Makers.Remote.Call("posapi/districts", new { }, out error);
            foreach (JToken row in answer?["rows"] as JArray ?? new JArray())
                table.Rows.Add((string)row["aimag_code"], (string)row["soum_code"], (bool?)row["is_inactive"] ?? false);
            return table;
        }

        /// <summary>Sends the VAT receipt of a bill to the tax office.</summary>
        public static VAT_Common_Output PUT_VAT(string billId, SqlConnection connection, SqlTransaction transaction, string recordNo)
        {
            return Call("posapi/put", new { billId, recordNo });
        }

        public static List<PosAPI3_ExchangeURL> Api3_GetExchangeURLs(string baseUrl)
        {
            string error;
            JObject answer = Makers.Remote.Call("posapi3/exchangeUrls", new { baseUrl }, out error);
            if (answer == null)
                return null;
            return (answer["urls"] as JArray ?? new JArray()).ToObject<List<PosAPI3_ExchangeURL>>();
        }

        public static VAT_Common_Output Api3_CreateExchangeURL(string baseUrl) => Call("posapi3/exchangeUrls/create", new { baseUrl });
        public static VAT_Common_Output Api3_DeleteExchangeURL(string baseUrl) => Call("posapi3/exchangeUrls/delete", new { baseUrl });
        public static VAT_Common_Output Api3_CheckEmiinsanBox(string baseUrl) => Call("posapi3/emiinsanBox", new { baseUrl });
        public static VAT_Common_Output Api3_SetEmiinsanBox(string baseUrl, bool value) => Call("posapi3/emiinsanBox/set", new { baseUrl, value });

        private static VAT_Common_Output Call(string method, object body)
        {
            string error;
            JObject answer = Makers.Remote.Call(method, body, out error);
            if (answer == null)
                return new VAT_Common_Output { msg = error };
            return new VAT_Common_Output
            {
                is_succeeded = (bool?)answer["success"] ?? false,
                msg = (string)answer["message"] ?? string.Empty,
                bool_result = (bool?)answer["result"] ?? false
            };
        }
    }
}
