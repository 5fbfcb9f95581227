// The web API's JSON forms (part of the services stand-in): the SDK's exec_sql_input
// {db_name, query, sql_params:[{name,type,size,direction,value}]} as it arrives, and the two answer forms
// the SDK parses: rows as [[v,...],...] (exec_sql*) and {is_succeeded, msg, tables:[[{col:v}...]...]}.
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Services
{
    /// <summary>
    /// Reads an SQL request into SqlInput and writes result sets back as JSON text. A body that is
    /// not a JSON object gives an empty input. Parse gives every parameter name exactly one leading
    /// '@' and passes each value to Convert. Convert first reads a JSON number containing a point
    /// or a lowercase 'e' as decimal and any other number as long, then coerces the value by its
    /// type name. For an unknown type, a long within int range becomes an int and an ISO-shaped
    /// string becomes a DateTime, so 5 arrives as Int32 5 and 5.0 as decimal 5.0. Tables drops
    /// result sets that have no columns, and both writers format values through Value, which writes
    /// a DateTime without an offset.
    /// </summary>
    public sealed class SqlParam
    {
        public string Name;
        public string Type;
        public int Size;
        public string Direction = "in";
        public object Value = DBNull.Value;
    }

    public sealed class SqlInput
    {
        public string DbName = string.Empty;
        public string Query = string.Empty;
        public List<SqlParam> Params = new List<SqlParam>();

        public static SqlInput Parse(JsonNode body)
        {
            SqlInput input = new SqlInput();
            if (body is not JsonObject o) return input;
            input.DbName = (string)o["db_name"] ?? string.Empty;
            input.Query = (string)o["query"] ?? string.Empty;
            foreach (JsonNode p in o["sql_params"] as JsonArray ?? new JsonArray())
            {
                if (p is not JsonObject po) continue;
                // The SDK's callers give names with and without the '@' (one with an old '?').
                string name = "@" + ((string)po["name"] ?? string.Empty).Trim().TrimStart('@', '?', ':');
                // A name given twice keeps its last value, as the SDK's parameter list would.
                input.Params.RemoveAll(q => string.Equals(q.Name, name, StringComparison.OrdinalIgnoreCase));
                SqlParam param = new SqlParam
                {
                    Name = name,
                    Type = (string)po["type"],
                    Size = po["size"]?.GetValueKind() == JsonValueKind.Number ? po["size"].GetValue<int>() : 0,
                    Direction = (string)po["direction"] ?? "in",
                };
                param.Value = Convert(po["value"], param.Type);
                input.Params.Add(param);
            }
            return input;
        }

        private static readonly Regex IsoDate = new Regex(@"^\d{4}-\d{2}-\d{2}T\d{2}:\d{2}(:\d{2}(\.\d+)?)?([+-]\d{2}:\d{2}|Z)?$");

        /// <summary>A JSON value as the parameter's SQL type (SqlDbType name, T-SQL name or .NET type name) takes it.</summary>
        public static object Convert(JsonNode node, string type)
        {
            if (node == null || node.GetValueKind() == JsonValueKind.Null) return DBNull.Value;
            object raw = node.GetValueKind() switch
            {
                JsonValueKind.String => node.GetValue<string>(),
                JsonValueKind.True => true,
                JsonValueKind.False => false,
                JsonValueKind.Number => node.ToJsonString().Contains('.') || node.ToJsonString().Contains('e') ? (object)node.GetValue<decimal>() : node.GetValue<long>(),
                _ => node.ToJsonString(),
            };
            string t = (type ?? string.Empty).ToLowerInvariant().Replace("system.", "");
            CultureInfo inv = CultureInfo.InvariantCulture;
            switch (t)
            {
                case "int": case "int32": case "smallint": case "int16": case "tinyint": case "byte":
                    return System.Convert.ToInt32(raw, inv);
                case "bigint": case "int64":
                    return System.Convert.ToInt64(raw, inv);
                case "bit": case "boolean":
                    return raw is string s ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : System.Convert.ToBoolean(raw, inv);
                case "datetime": case "datetime2": case "date": case "smalldatetime":
                    return System.Convert.ToDateTime(raw, inv);
                case "decimal": case "money": case "numeric": case "float": case "double": case "real":
                    return System.Convert.ToDecimal(raw, inv);
                case "nvarchar": case "varchar": case "nchar": case "char": case "ntext": case "text": case "string":
                    return raw is bool b ? (b ? "1" : "0") : System.Convert.ToString(raw, inv);
            }
            if (raw is long l && l >= int.MinValue && l <= int.MaxValue) return (int)l;
            if (raw is string str && IsoDate.IsMatch(str)) return DateTime.Parse(str, inv, DateTimeStyles.RoundtripKind);
            return raw;
        }
    }

    public static class Json
    {
        /// <summary>exec_sql*'s answer: the result set's rows, each as an array of its values ([] for none; NULL as "NULL").</summary>
        public static string Rows(DataTable table)
        {
            using MemoryStream ms = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(ms))
            {
                w.WriteStartArray();
                if (table != null)
                    foreach (DataRow row in table.Rows)
                    {
                        w.WriteStartArray();
                        // A NULL cell is the text "NULL", as the web API's callers test it.
                        foreach (object v in row.ItemArray) Value(w, v is DBNull ? "NULL" : v);
                        w.WriteEndArray();
                    }
                w.WriteEndArray();
            }
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        /// <summary>exec_proc's answer: {is_succeeded, msg, tables:[[{column:value,...},...],...]}.</summary>
        public static string Tables(bool succeeded, string msg, List<DataTable> tables)
        {
            using MemoryStream ms = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(ms))
            {
                w.WriteStartObject();
                w.WriteBoolean("is_succeeded", succeeded);
                w.WriteString("msg", msg ?? string.Empty);
                w.WriteStartArray("tables");
                foreach (DataTable table in tables.Where(t => t.Columns.Count > 0))
                {
                    w.WriteStartArray();
                    foreach (DataRow row in table.Rows)
                    {
                        w.WriteStartObject();
                        foreach (DataColumn c in table.Columns)
                        {
                            w.WritePropertyName(c.ColumnName);
                            Value(w, row[c]);
                        }
                        w.WriteEndObject();
                    }
                    w.WriteEndArray();
                }
                w.WriteEndArray();
                w.WriteEndObject();
            }
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static IResult Object(object value) => Results.Text(JsonSerializer.Serialize(value), "application/json");

        private static void Value(Utf8JsonWriter w, object v)
        {
            switch (v)
            {
                case null: case DBNull: w.WriteNullValue(); break;
                case bool b: w.WriteBooleanValue(b); break;
                case DateTime d: w.WriteStringValue(d.ToString("yyyy-MM-ddTHH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture)); break;
                case DateTimeOffset d: w.WriteStringValue(d.ToString("o", CultureInfo.InvariantCulture)); break;
                case int or long or short or byte: w.WriteNumberValue(System.Convert.ToInt64(v)); break;
                case decimal m: w.WriteNumberValue(m); break;
                case double or float: w.WriteNumberValue(System.Convert.ToDouble(v)); break;
                case byte[] bytes: w.WriteBase64StringValue(bytes); break;
                case Guid g: w.WriteStringValue(g.ToString()); break;
                default: w.WriteStringValue(System.Convert.ToString(v, CultureInfo.InvariantCulture)); break;
            }
        }
    }
}
