// Stand-in for the host SDK's members that the AdsPanel control calls: the host's identity and licence
// values (the host sets them; nothing here passes a licence check), the central (Orion) services reached
// through the web API, and the parameter forms of the web API calls the panel's pieces use.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;

namespace PluginInterface
{
    public partial class FormPlugin
    {
        // Set by the host: the activation it runs under and its own fingerprints.
        public static int activation_id = -1;
        public static string activation_code = null;
        public static string hdd_id_encoded = string.Empty;
        public static string activation_end_date_encoded = string.Empty;
        public static string local_macAddress = string.Empty;
        public static bool com_is_supplier;
        public static string last_successfull_update_no = string.Empty;

        /// <summary>The font of the host's home messages.</summary>
        public static string fontFamilyName1 = "Tahoma";

        /// <summary>What the web API answers when a query has no result.</summary>
        public static string empty_webtoken_value = "null";

        /// <summary>The prefix of the host's error lines.</summary>
        public static string empty_error_message = "Алдаа: ";

        /// <summary>The central (Orion) database's connection string; the host sets it from its settings.</summary>
        public static string OrionConnectionString = string.Empty;
        public static SqlConnection conn_Orion;

        public static bool OpenConnOrion()
        {
            try
            {
                conn_Orion = new SqlConnection(OrionConnectionString);
                conn_Orion.Open();
                return true;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>Signs this installation in to the central services; on success orion_token holds the token.</summary>
        public static Common_Output GetOrionSuulgatsToken()
        {
            Common_Output result = CallWebapi("orion/token", new { com_regno, active_warehouse_id = DefaultSettings.active_warehouse_id });
            if (result.is_succeeded)
                orion_token = result.data?.ToString() ?? string.Empty;
            return result;
        }

        /// <summary>The merchant TIN registered for a company register number; data holds it.</summary>
        public static Common_Output GetMerchantTIN_by_regno(string regno) => CallWebapi("ebarimt/merchantTin", new { regno });

        public class TaxNameServiceRes
        {
            public bool found;
            public bool citypayer;
            public bool vatpayer;
        }

        /// <summary>The tax office's record of a taxpayer; null when the service does not answer.</summary>
        public static TaxNameServiceRes GetCompanyNameFromServer2(string regno)
        {
            try
            {
                return JObject.Parse(WebApi.Post("ebarimt/taxpayer", Newtonsoft.Json.JsonConvert.SerializeObject(new { regno }))).ToObject<TaxNameServiceRes>();
            }
            catch (Exception ex)
            {
                LastErrorMessage = (ex.InnerException ?? ex).Message;
                return null;
            }
        }

        private static Common_Output CallWebapi(string method, object body)
        {
            Common_Output result = new Common_Output();
            try
            {
                JObject reply = JObject.Parse(WebApi.Post(method, Newtonsoft.Json.JsonConvert.SerializeObject(body)));
                result.is_succeeded = (bool?)reply["is_succeeded"] ?? false;
                result.msg = (string)reply["msg"] ?? string.Empty;
                result.data = reply["data"]?.ToString() ?? string.Empty;
            }
            catch (Exception ex)
            {
                result.msg = method + ": " + (ex.InnerException ?? ex).Message;
            }
            return result;
        }

        /// <summary>The parameters queued for the next webapi_dbres_fill* call.</summary>
        public List<webapi_sql_param> webapi_sql_params => webapiInput.sql_params;

        public webapi_sql_param webapi_add_sql_param(string name, object value) =>
            webapiInput.add_param(name, null, 0, value);

        public webapi_sql_param webapi_add_sql_param(string name, SqlDbType type, int size) =>
            webapiInput.add_param(name, type.ToString(), size, DBNull.Value);

        public webapi_sql_param webapi_add_sql_param(string name, SqlDbType type) =>
            webapiInput.add_param(name, type.ToString(), 0, DBNull.Value);
    }
}
