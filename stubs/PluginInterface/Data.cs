// Stand-in for the host SDK's database services: the host's connection to the local database (SQL Server,
// here the SQL Server stand-in on this machine) and the fill helpers the plug-in calls. They really run the
// SQL through System.Data.SqlClient.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace PluginInterface
{
    public partial class FormPlugin
    {
        /// <summary>The local database's connection string; the host sets it from its settings.</summary>
        public static string ConnectionString = "";

        /// <summary>Values the plug-in treats as "no value" (it adds DBNull and null itself).</summary>
        public static List<object> NULL = new List<object>();

        public static object NULLIF(object value, object nullValue) => Equals(value, nullValue) ? (object)DBNull.Value : value;
        public static object ISNULL(object value, object replacement) => value == null || value == DBNull.Value ? replacement : value;

        public class Common_Output
        {
            public bool is_succeeded;
            public string msg = string.Empty;
            public object object_result;
            public object data;
            public bool bool_result;
        }

        public class DBResources
        {
            public SqlConnection conn;
            private readonly List<SqlParameter> queued = new List<SqlParameter>();

            /// <summary>Queues a parameter for the next Fill, which consumes it.</summary>
            public SqlParameter AddParam(SqlParameter parameter)
            {
                queued.Add(parameter);
                return parameter;
            }

            public bool Fill(DataSet ds, string sql, string tableName) =>
                Fill(ds, sql, tableName, CommandType.Text, true, conn, null);

            public bool Fill(DataSet ds, string sql, string tableName, CommandType commandType, bool showError,
                SqlConnection connection, SqlTransaction transaction)
            {
                List<SqlParameter> parameters = new List<SqlParameter>(queued);
                queued.Clear();
                return fillQuery12(ds, sql, tableName, connection ?? conn, parameters, transaction, commandType, showError);
            }
        }

        public static DBResources DBRes = new DBResources();

        /// <summary>The local database's connection of the open module.</summary>
        public SqlConnection Conn { get; set; } = DBRes.conn;

        public static SqlParameter AddParam(List<SqlParameter> parameters, SqlParameter parameter)
        {
            parameters.Add(parameter);
            return parameter;
        }

        /// <summary>Fills a table of the data set; a bare name (no blanks) runs as a stored procedure.</summary>
        public static bool fillQuery12(DataSet ds, string sql, string tableName, SqlConnection connection,
            List<SqlParameter> parameters, SqlTransaction transaction, CommandType commandType, bool showError = false)
        {
            try
            {
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                using (SqlCommand cmd = new SqlCommand(sql, connection, transaction))
                {
                    cmd.CommandType = sql.Trim().IndexOfAny(new[] { ' ', '\r', '\n', '\t' }) < 0 ? CommandType.StoredProcedure : commandType;
                    if (parameters != null)
                        foreach (SqlParameter p in parameters)
                            cmd.Parameters.Add(((ICloneable)p).Clone());
                    using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
                    {
                        if (ds.Tables.Contains(tableName))
                            ds.Tables[tableName].Clear();
                        adapter.Fill(ds, tableName);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                if (showError)
                    SetOrShowErrMsg(ex.Message);
                return false;
            }
        }

        /// <summary>Opens a new connection to the local database for the given module.</summary>
        public static Common_Output ConnectToInnerDB(string moduleName)
        {
            Common_Output result = new Common_Output();
            try
            {
                SqlConnection connection = new SqlConnection(ConnectionString);
                connection.Open();
                result.object_result = connection;
                result.is_succeeded = true;
            }
            catch (Exception ex)
            {
                result.msg = ex.Message;
            }
            return result;
        }

        /// <summary>The host's last error text; shown to the user when no caller takes it.</summary>
        public static string LastErrorMessage = string.Empty;

        public static void SetOrShowErrMsg(string message)
        {
            LastErrorMessage = message;
            if (System.Windows.Forms.Application.OpenForms.Count > 0)
                DevExpress.XtraEditors.XtraMessageBox.Show(message);
        }
    }
}
