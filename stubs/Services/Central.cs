// The central database of the services stand-in: a PostgreSQL database created and loaded fresh at start
// from central/*.sql (the server's schema in T-SQL, GO-separated batches) by the SQL Server stand-in's
// loader; every query and procedure call runs through its T-SQL engine (stubs/SqlServer). Database prefixes in
// the callers' names ([StaffGlobalDB.x].[dbo].[T], db.dbo.T) are dropped: there is one central database.
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using SqlServerStandIn;

namespace Services
{
    public sealed class Central
    {
        private readonly string serverConnection;
        private readonly string database;
        private NpgsqlDataSource source;

        public Central(string serverConnection, string database)
        {
            this.serverConnection = serverConnection;
            this.database = database;
        }

        /// <summary>Drops and creates the database and loads each central/*.sql file's batches in name order
        /// (the engine's loader); a batch that fails stops the start.</summary>
        public void LoadFresh(string schemaDir)
        {
            List<string> errors = new List<string>();
            TSqlEngine.LoadDatabase(serverConnection, database, schemaDir, errors.Add);
            if (errors.Count > 0)
                throw new Exception("the central schema did not load:" + Environment.NewLine + string.Join(Environment.NewLine, errors));
            source = NpgsqlDataSource.Create(TSqlEngine.ConnectionString(serverConnection, database));
        }

        /// <summary>A T-SQL batch with its parameters; the result sets it returns.</summary>
        public List<DataTable> Batch(string sql, IList<SqlParam> parameters) => Run(sql, parameters);

        /// <summary>A stored procedure called with named parameters.</summary>
        public List<DataTable> Procedure(string name, IList<SqlParam> parameters)
        {
            if (!Identifier.IsMatch(name.Trim()))
                throw new Exception("not a procedure name: '" + name + "'");
            using NpgsqlConnection connection = source.OpenConnection();
            List<TSqlResult> output = new List<TSqlResult>();
            new TSqlEngine(connection).ExecuteProcedure(DropDatabasePrefixes(name.Trim()), Args(parameters), output);
            return output.Where(r => r.Table != null).Select(r => r.Table).ToList();
        }

        /// <summary>exec_sql_dataset's query: a bare procedure name takes the parameters by name, a
        /// procedure name with arguments runs as EXEC, anything else as a batch.</summary>
        public List<DataTable> Dataset(string query, IList<SqlParam> parameters)
        {
            query = query.Trim();
            if (Identifier.IsMatch(query) && !Keywords.Contains(query))
                return Procedure(query, parameters);
            Match head = Regex.Match(query, @"^([\w.\[\]]+)\s");
            if (head.Success && !Keywords.Contains(head.Groups[1].Value))
                return Run("EXEC " + query, parameters);
            return Run(query, parameters);
        }

        /// <summary>The first result set of a batch (an empty table when it has none).</summary>
        public DataTable Query(string sql, params SqlParam[] parameters) =>
            Run(sql, parameters).FirstOrDefault(t => t.Columns.Count > 0) ?? new DataTable();

        private List<DataTable> Run(string sql, IList<SqlParam> parameters)
        {
            using NpgsqlConnection connection = source.OpenConnection();
            TSqlEngine engine = new TSqlEngine(connection);
            List<TSqlResult> output = new List<TSqlResult>();
            engine.Execute(DropDatabasePrefixes(sql), Args(parameters), output);
            return output.Where(r => r.Table != null).Select(r => r.Table).ToList();
        }

        private static List<TSqlParam> Args(IList<SqlParam> parameters) =>
            parameters.Select(p => new TSqlParam(p.Name, p.Value ?? DBNull.Value, SqlType(p), p.Direction == "out")).ToList();

        private static readonly Regex Identifier = new Regex(@"^(\[[^\]]+\]|[\w]+)(\.(\[[^\]]+\]|[\w]+))*$");
        private static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "SELECT", "INSERT", "UPDATE", "DELETE", "WITH", "DECLARE", "SET", "IF", "BEGIN", "EXEC", "EXECUTE", "CREATE", "DROP", "ALTER", "TRUNCATE", "PRINT", "WHILE", "MERGE" };
        private static readonly Regex ThreePart = new Regex(@"(\[[^\]]+\]|\b[A-Za-z_]\w*)\s*\.\s*(\[[^\]]*\]|[A-Za-z_]\w*|)\s*\.\s*(\[[^\]]+\]|[A-Za-z_]\w*)");

        /// <summary>db.schema.name → schema.name (db..name → dbo.name), outside string literals and comments.</summary>
        public static string DropDatabasePrefixes(string sql)
        {
            StringBuilder result = new StringBuilder();
            // Split into string literals (kept as they are) and code.
            foreach (Match part in Regex.Matches(sql, @"(N?'([^']|'')*'?)|(--[^\n]*)|([^'\-]+|-)"))
            {
                if (!part.Groups[4].Success) { result.Append(part.Value); continue; }
                result.Append(ThreePart.Replace(part.Value, m =>
                    (m.Groups[2].Value.Length == 0 || m.Groups[2].Value == "[]" ? "dbo" : m.Groups[2].Value) + "." + m.Groups[3].Value));
            }
            return result.ToString();
        }

        private static string SqlType(SqlParam p)
        {
            string t = (p.Type ?? string.Empty).ToLowerInvariant().Replace("system.", "");
            switch (t)
            {
                case "int32": case "int": return "int";
                case "int16": case "smallint": return "smallint";
                case "int64": case "bigint": return "bigint";
                case "boolean": case "bit": return "bit";
                case "string": case "nvarchar": case "varchar": case "nchar": case "char": case "ntext": case "text":
                    return "nvarchar(" + (p.Size > 0 ? p.Size.ToString() : "max") + ")";
                case "datetime": case "datetime2": case "smalldatetime": case "date": return "datetime";
                case "decimal": case "money": case "numeric": return "decimal(18,4)";
                case "float": case "double": return "float";
            }
            return p.Value switch
            {
                int => "int", long => "bigint", bool => "bit", DateTime => "datetime", decimal => "decimal(18,4)",
                string => "nvarchar(max)", _ => null
            };
        }
    }
}
