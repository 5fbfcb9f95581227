// Stand-in for the host SDK's web API calls: each goes over HTTP to the host's web API (FormPlugin.WebApiUrl,
// the services stand-in on this machine), which runs the SQL or procedure on the central database.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PluginInterface
{
    public partial class FormPlugin
    {
        public static object com_regno = "";
        public static object com_server = "";
        public static object com_hdd_id = "";
        public static bool is_db_online = true;
        public static int UserID = -1;
        public static string UserLoginName = "";
        public static string orion_token = "";

        public enum HomeMessageType
        {
            Info, Normal, Error, ErrorShow, Warning, WarningShow, MessageBox, DayMessage, HomeMessage, Dual, Oper,
            DangerousWork, PleasureWork, PromotionAppeared, BalloonTipOnIcon, BalloonTipOnceUnder, BalloonTipCustomBold,
            error, message, notification, red
        }

        public class webapi_sql_param
        {
            public string name;
            public string type;
            public int size;
            public string direction = "in";
            public object value;
        }

        /// <summary>A SQL text or procedure with its parameters, as the web API's exec_sql* methods take it.</summary>
        public class exec_sql_input
        {
            public string db_name;
            public string query;
            public List<webapi_sql_param> sql_params;

            public webapi_sql_param add_param(string name, string type, int size, object value)
            {
                if (sql_params == null) sql_params = new List<webapi_sql_param>();
                webapi_sql_param p = new webapi_sql_param { name = name, type = type, size = size, value = value };
                sql_params.Add(p);
                return p;
            }
        }

        /// <summary>Posts the JSON to the web API method and returns its answer; "" when the call fails.</summary>
        public static string GetResultFromWebapi(string method, string json, string caller, bool silent)
        {
            try
            {
                return WebApi.Post(method, json);
            }
            catch (Exception ex)
            {
                if (!silent) SetOrShowErrMsg((ex.InnerException ?? ex).Message);
                return string.Empty;
            }
        }

        public static bool CheckForInternetConnection()
        {
            try
            {
                using (WebClient client = new WebClient())
                    client.DownloadString(WebApiUrl);
                return true;
            }
            catch (WebException ex) when (ex.Response != null)
            {
                return true;
            }
            catch
            {
                return false;
            }
        }

        private readonly exec_sql_input webapiInput = new exec_sql_input();

        /// <summary>Queues a parameter for the next webapi_dbres_fill* call of this instance.</summary>
        public webapi_sql_param webapi_add_sql_param(string name, string type, int size) =>
            webapiInput.add_param(name, type, size, DBNull.Value);

        public webapi_sql_param webapi_add_sql_param(string name, string direction, int size, object value)
        {
            webapi_sql_param p = webapiInput.add_param(name, null, size, value);
            p.direction = direction;
            return p;
        }

        /// <summary>Runs a SQL text or procedure on the central database and fills the named tables with its result sets.</summary>
        public Common_Output webapi_dbres_fill_full(DataSet ds, string sql, bool isProcedure, string resultTableParam, params string[] tableNames)
        {
            webapiInput.query = sql;
            return FillFromWebapi(ds, isProcedure ? "exec_proc" : "exec_sql_dataset", tableNames);
        }

        public Common_Output webapi_dbres_fill(DataSet ds, string procedure, SqlConnection connection, params string[] tableNames)
        {
            webapiInput.query = procedure;
            return FillFromWebapi(ds, "exec_proc", tableNames);
        }

        /// <summary>Calls a REST route of the web API with the queued parameters; the answer's tables fill the data set.</summary>
        public Common_Output webapi_dbres_fill(DataSet ds, string route, string httpMethod, params string[] tableNames) =>
            FillFromWebapi(ds, route, tableNames);

        private Common_Output FillFromWebapi(DataSet ds, string method, string[] tableNames)
        {
            Common_Output result = new Common_Output();
            try
            {
                string answer = WebApi.Post(method, JsonConvert.SerializeObject(webapiInput));
                JObject reply = JObject.Parse(answer);
                result.is_succeeded = (bool?)reply["is_succeeded"] ?? false;
                result.msg = (string)reply["msg"] ?? string.Empty;
                JArray tables = reply["tables"] as JArray ?? new JArray();
                for (int i = 0; i < tables.Count && i < tableNames.Length; i++)
                {
                    if (string.IsNullOrEmpty(tableNames[i])) continue;
                    DataTable table = tables[i].ToObject<DataTable>();
                    table.TableName = tableNames[i];
                    if (ds.Tables.Contains(tableNames[i])) ds.Tables.Remove(tableNames[i]);
                    ds.Tables.Add(table);
                }
            }
            catch (Exception ex)
            {
                result.msg = (ex.InnerException ?? ex).Message;
            }
            finally
            {
                webapiInput.sql_params?.Clear();
                webapiInput.query = string.Empty;
            }
            return result;
        }
    }
}
