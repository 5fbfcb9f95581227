// Stand-in for SQL Server: the T-SQL engine. It rewrites the few T-SQL words that the plug-in and db/ use into
// PostgreSQL and runs batches and stored procedures statement by statement on an NpgsqlConnection, with the
// T-SQL variables and parameters bound as typed Npgsql parameters. Procedures are kept (as source) in the
// database's table tsql.procs, so any process that opens the database can run them.
using System.Collections.Concurrent;
using System.Data;
using System.Globalization;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn;

/// <summary>One result of a batch: a result set (Table) or a row count (RecordsAffected).</summary>
public sealed class TSqlResult { public DataTable Table; public int RecordsAffected = -1; }

/// <summary>A parameter of a batch or procedure call. Type is a T-SQL type name (optional); Value is updated for Output.</summary>
public sealed class TSqlParam
{
    public string Name; public object Value; public string Type; public bool Output;
    public TSqlParam(string name, object value, string type = null, bool output = false) { Name = name; Value = value; Type = type; Output = output; }
}

/// <summary>An error of the T-SQL run, with a SQL Server error number.</summary>
public sealed class TSqlException(string message, int number = 50000) : Exception(message) { public int Number = number; }

public sealed partial class TSqlEngine
{
    /// <summary>The PostgreSQL server and role that start.sh sets up (databases are named by ConnectionString).</summary>
    public const string DefaultServer = "Host=127.0.0.1;Username=adspanel;Password=adspanel";
    public NpgsqlConnection Connection { get; }
    public bool NoCount;
    NpgsqlTransaction tx;
    int rowCount;
    public TSqlEngine(NpgsqlConnection openConnection) { Connection = openConnection; }

    sealed class Var { public object Value; public string Type; }
    sealed class Frame { public Dictionary<string, Var> Vars = new(); public bool Returned; public int Status; }

    /// <summary>Runs a T-SQL batch; result sets and row counts go to output (also on error, up to the error).</summary>
    public void Execute(string sql, IList<TSqlParam> args, List<TSqlResult> output)
    {
        var f = new Frame();
        foreach (var a in args ?? []) f.Vars[VarName(a.Name)] = new Var { Value = Null(a.Value), Type = a.Type?.ToLowerInvariant() };
        var toks = Lex(sql);
        try
        {
            if (IsProcDef(toks)) { DefineProc(toks, sql); return; }
            if (toks.Count > 3 && toks[0].Is("CREATE") && toks[1].Is("FUNCTION")) { DefineFunction(toks); return; }
            // As in SQL Server, a batch that starts with a procedure's name executes it.
            if (toks.Count > 0 && toks[0].K == K.Word && !Starters.Contains(toks[0].T) && !toks[0].Is("WITH")) toks.Insert(0, new Tok(K.Word, "EXEC"));
            var p = new Parser(toks);
            while (!p.End && !f.Returned) Exec(p.Stmt(), f, output);
        }
        finally { foreach (var a in args ?? []) if (a.Output) a.Value = f.Vars[VarName(a.Name)].Value ?? DBNull.Value; }
    }

    public List<TSqlResult> Execute(string sql, IDictionary<string, object> args = null)
    {
        var r = new List<TSqlResult>();
        Execute(sql, args?.Select(kv => new TSqlParam(kv.Key, kv.Value)).ToList(), r);
        return r;
    }

    public void Begin() { tx ??= Connection.BeginTransaction(); }
    /// <summary>
    /// COMMIT or ROLLBACK with no open transaction silently does nothing here, whereas SQL Server
    /// raises error 3902 or 3903.
    /// </summary>
    public void Commit() { tx?.Commit(); tx = null; }
    public void Rollback() { tx?.Rollback(); tx = null; }

    static string VarName(string n) => (n.StartsWith('@') ? n[1..] : n).ToLowerInvariant();
    static object Null(object v) => v is DBNull ? null : v;

    // ---------------------------------------------------------------- lexer
    public enum K { Word, Quoted, Str, Num, Var, Op }
    public sealed class Tok(K k, string t, string orig = null)
    {
        public K K = k; public string T = t; public string Orig = orig ?? t;
        public bool Is(string w) => K == K.Word && string.Equals(T, w, StringComparison.OrdinalIgnoreCase);
        public bool Op(string o) => K == K.Op && T == o;
        public bool Ident => K is K.Word or K.Quoted;
        public string Low => K == K.Quoted ? Orig.ToLowerInvariant() : T.ToLowerInvariant();
    }

    public static List<Tok> Lex(string s)
    {
        var r = new List<Tok>();
        int i = 0, n = s.Length;
        char At(int j) => j < n ? s[j] : '\0';
        while (i < n)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && At(i + 1) == '-') { while (i < n && s[i] != '\n') i++; continue; }
            if (c == '/' && At(i + 1) == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; continue; }
            int st = i;
            if ((c == 'N' || c == 'n') && At(i + 1) == '\'') { st = ++i; c = '\''; }
            if (c == '\'')
            {
                // An unclosed quote takes the rest of the batch as the string here, whereas SQL
                // Server fails with an unclosed quotation mark error.
                for (i++; i < n; i++) if (s[i] == '\'') { if (At(i + 1) == '\'') i++; else break; }
                i++; r.Add(new Tok(K.Str, s[st..Math.Min(i, n)]));
            }
            else if (c == '[' || c == '"')
            {
                // Here the first ] always ends a bracketed name, so the SQL Server escape ]] for a
                // literal ] is not understood.
                int e = s.IndexOf(c == '[' ? ']' : '"', i + 1); if (e < 0) e = n;
                string id = s[(i + 1)..e]; i = e + 1;
                r.Add(new Tok(K.Quoted, "\"" + id.ToLowerInvariant().Replace("\"", "\"\"") + "\"", id));
            }
            else if (c == '@' || char.IsLetter(c) || c == '_' || c == '#')
            {
                for (i++; i < n && (char.IsLetterOrDigit(s[i]) || s[i] is '_' or '@' or '#' or '$'); i++) { }
                r.Add(new Tok(c == '@' ? K.Var : K.Word, s[st..i]));
            }
            else if (c == '0' && At(i + 1) is 'x' or 'X')
            {
                for (i += 2; i < n && char.IsAsciiHexDigit(s[i]); i++) { }
                r.Add(new Tok(K.Num, $"'\\x{s[(st + 2)..i]}'::bytea"));
            }
            else if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(i + 1))))
            {
                for (i++; i < n && (char.IsDigit(s[i]) || s[i] == '.' || ((s[i] is 'e' or 'E') && char.IsDigit(At(i + 1)))); i++) { }
                r.Add(new Tok(K.Num, s[st..i]));
            }
            else
            {
                string two = i + 1 < n ? s.Substring(i, 2) : "";
                bool isTwo = two is "<=" or ">=" or "<>" or "!=" or "||" or "::";
                i += isTwo ? 2 : 1; r.Add(new Tok(K.Op, isTwo ? two : c.ToString()));
            }
        }
        return r;
    }

    static int Close(List<Tok> t, int open)
    {
        for (int d = 0, i = open; i < t.Count; i++)
            if (t[i].Op("(")) d++; else if (t[i].Op(")") && --d == 0) return i;
        return t.Count - 1;
    }

    static List<List<Tok>> Split(List<Tok> t)
    {
        var r = new List<List<Tok>> { new() };
        for (int d = 0, i = 0; i < t.Count; i++)
        {
            if (t[i].Op("(")) d++; else if (t[i].Op(")")) d--;
            if (d == 0 && t[i].Op(",")) r.Add([]); else r[^1].Add(t[i]);
        }
        return r;
    }

    static string Join(IEnumerable<Tok> t) => string.Join(" ", t.Select(x => x.T));

    // ---------------------------------------------------------------- statements
    abstract class Node { }
    sealed class Simple(List<Tok> t) : Node { public List<Tok> T = t; }
    sealed class Block : Node { public List<Node> Body = []; }
    sealed class IfNode : Node { public List<Tok> Cond; public Node Then, Else; }

    static readonly HashSet<string> Starters = new(StringComparer.OrdinalIgnoreCase)
    { "SELECT", "INSERT", "UPDATE", "DELETE", "DECLARE", "SET", "IF", "ELSE", "BEGIN", "END", "RETURN", "EXEC", "EXECUTE",
      "CREATE", "DROP", "ALTER", "TRUNCATE", "PRINT", "WHILE", "COMMIT", "ROLLBACK", "GRANT", "USE" };
    static readonly HashSet<string> Joiners = new(StringComparer.OrdinalIgnoreCase)
    { "UNION", "ALL", "EXCEPT", "INTERSECT", "AS", "(" };

    sealed class Parser(List<Tok> t)
    {
        int p;
        public bool End { get { while (p < t.Count && t[p].Op(";")) p++; return p >= t.Count; } }
        bool Tran(int i) => i < t.Count && (t[i].Is("TRAN") || t[i].Is("TRANSACTION"));

        public Node Stmt()
        {
            if (End) return new Block();
            var h = t[p];
            if (h.Is("BEGIN") && !Tran(p + 1))
            {
                p++; var b = new Block();
                while (!End && !t[p].Is("END")) b.Body.Add(Stmt());
                p++; return b;
            }
            if (h.Is("IF"))
            {
                p++; var n = new IfNode { Cond = Take(null) };
                n.Then = Stmt();
                if (!End && t[p].Is("ELSE")) { p++; n.Else = Stmt(); }
                return n;
            }
            var s = new List<Tok> { t[p++] };
            s.AddRange(Take(s[0]));
            return new Simple(s);
        }

        // Takes tokens up to the next statement start at depth 0 (head: the statement's first word).
        List<Tok> Take(Tok head)
        {
            var r = new List<Tok>();
            int depth = 0, cases = 0; bool seen = false;
            if (head != null && head.Is("BEGIN") && Tran(p)) { r.Add(t[p++]); if (p < t.Count && t[p].Ident && !Starters.Contains(t[p].T)) r.Add(t[p++]); return r; }
            for (; p < t.Count; p++)
            {
                var k = t[p];
                if (k.Op("(")) depth++; else if (k.Op(")")) depth--;
                else if (k.Is("CASE")) cases++;
                else if (k.Is("END") && cases > 0) { cases--; r.Add(k); continue; }
                if (depth == 0 && k.Op(";")) break;
                if (depth == 0 && k.Is("VALUES")) seen = true;
                if (depth == 0 && cases == 0 && k.K == K.Word && Starters.Contains(k.T))
                {
                    var prev = r.Count > 0 ? r[^1] : head;
                    bool joined = prev != null && (Joiners.Contains(prev.T) || (prev.Is("ON") && (k.Is("DELETE") || k.Is("UPDATE")))
                        || ((prev.Is("DELETE") || prev.Is("UPDATE")) && k.Is("SET")));
                    if (!joined && !seen && head != null &&
                        ((head.Is("INSERT") && k.Is("SELECT")) || (head.Is("UPDATE") && k.Is("SET")) || head.Is("WITH")))
                        seen = joined = true;
                    if (!joined) break;
                }
                r.Add(k);
            }
            return r;
        }
    }

    void Exec(Node n, Frame f, List<TSqlResult> o)
    {
        if (f.Returned) return;
        switch (n)
        {
            case Block b: foreach (var s in b.Body) Exec(s, f, o); break;
            case IfNode i:
                var c = Scalar(Lex("SELECT CASE WHEN").Concat(i.Cond).Concat(Lex("THEN 1 ELSE 0 END")).ToList(), f);
                if (Convert.ToInt32(c) == 1) Exec(i.Then, f, o); else if (i.Else != null) Exec(i.Else, f, o);
                break;
            case Simple s: Run(s.T, f, o); break;
        }
    }

    void Run(List<Tok> t, Frame f, List<TSqlResult> o)
    {
        var h = t[0];
        switch (h.T.ToUpperInvariant())
        {
            case "DECLARE":
                foreach (var d in Split(t.GetRange(1, t.Count - 1)))
                {
                    if (d.Count < 2 || d[0].K != K.Var) throw new TSqlException("Unsupported DECLARE: " + Join(d));
                    int eq = d.FindIndex(x => x.Op("="));
                    var v = new Var { Type = d[d[1].Is("AS") ? 2 : 1].Low };
                    f.Vars[VarName(d[0].T)] = v;
                    if (eq > 0) v.Value = Coerce(Scalar(Sel(d.GetRange(eq + 1, d.Count - eq - 1)), f), v.Type);
                }
                return;
            case "SET":
                if (t.Count > 2 && t[1].K == K.Var && t[2].Op("="))
                {
                    var v = GetVar(f, t[1].T);
                    v.Value = Coerce(Scalar(Sel(t.GetRange(3, t.Count - 3)), f), v.Type);
                }
                else if (t.Count > 2 && t[1].Is("NOCOUNT")) NoCount = t[2].Is("ON");
                return;   // other SET options are accepted and ignored
            case "RETURN":
                if (t.Count > 1) f.Status = Convert.ToInt32(Scalar(Sel(t.GetRange(1, t.Count - 1)), f));
                f.Returned = true; return;
            // These have no effect here. PRINT sends no message to the client, USE does not change
            // the database and GRANT changes no permission, unlike in SQL Server.
            case "PRINT": case "GRANT": case "USE": return;
            case "BEGIN": Begin(); return;
            case "COMMIT": Commit(); return;
            case "ROLLBACK": Rollback(); return;
            case "EXEC": case "EXECUTE": CallFromBatch(t, f, o); return;
            case "SELECT":
                t = [.. t];
                var targets = Assignments(t);
                if (targets.Count > 0)
                {
                    var dt = Query(t, f, null);
                    if (dt != null && dt.Rows.Count > 0)
                        for (int i = 0; i < targets.Count; i++) { var v = GetVar(f, targets[i]); v.Value = Coerce(Null(dt.Rows[^1][i]), v.Type); }
                    rowCount = dt?.Rows.Count ?? 0;
                    return;
                }
                break;
        }
        Query(t, f, o);
    }

    static List<Tok> Sel(List<Tok> e) => [new Tok(K.Word, "SELECT"), .. e];

    Var GetVar(Frame f, string name) =>
        f.Vars.TryGetValue(VarName(name), out var v) ? v : throw new TSqlException($"Must declare the scalar variable \"{name}\".", 137);

    // SELECT @a = x, @b = y ...: removes the "@v =" parts and returns the variable names in order.
    static List<string> Assignments(List<Tok> t)
    {
        var r = new List<string>();
        int i = 1;
        if (i < t.Count && (t[i].Is("DISTINCT") || t[i].Is("ALL"))) i++;
        if (i < t.Count && t[i].Is("TOP")) i += t[i + 1].Op("(") ? Close(t, i + 1) - i + 1 : 2;
        for (int d = 0, first = i; i < t.Count; i++)
        {
            if (t[i].Op("(")) d++; else if (t[i].Op(")")) d--;
            else if (d == 0 && t[i].Is("FROM")) break;
            if ((i == first || (d == 0 && t[i - 1].Op(","))) && t[i].K == K.Var && i + 1 < t.Count && t[i + 1].Op("="))
            { r.Add(t[i].T); t.RemoveRange(i, 2); i--; }
        }
        return r;
    }

    // ---------------------------------------------------------------- running statements on PostgreSQL
    object Scalar(List<Tok> t, Frame f)
    {
        var dt = Query(t, f, null);
        return dt == null || dt.Rows.Count == 0 ? null : Null(dt.Rows[0][0]);
    }

    // Runs one statement; a result set goes to o (or is returned when o is null), a row count goes to o.
    DataTable Query(List<Tok> t, Frame f, List<TSqlResult> o)
    {
        var used = new HashSet<string>();
        var cat = Catalog();
        var sql = Translate(t, f, used);
        bool ddl = t[0].Is("CREATE") || t[0].Is("ALTER") || t[0].Is("DROP");
        for (int attempt = 0; ; attempt++)
        {
            using var cmd = new NpgsqlCommand(sql, Connection);
            bool loose = false;
            foreach (var name in used)
            {
                object val; string ty;
                // Here @@VERSION is a fixed text, @@TRANCOUNT is only ever 0 or 1, and every other
                // @@ name, such as @@SPID, gives 0, where SQL Server reports real values.
                if (name.StartsWith("__")) { val = name == "__rowcount" ? rowCount : name == "__trancount" ? (tx == null ? 0 : 1) : name == "__version" ? "Microsoft SQL Server (stand-in on PostgreSQL)" : 0; ty = null; }
                else { var v = GetVar(f, "@" + name); val = v.Value; ty = v.Type; }
                var p = Bind(name, val, ty, attempt > 0);
                loose |= p.NpgsqlDbType == NpgsqlDbType.Unknown || val == null;
                cmd.Parameters.Add(p);
            }
            if (tx != null) tx.Save("s");
            try
            {
                DataTable dt = null;
                using (var r = cmd.ExecuteReader())
                {
                    if (r.FieldCount > 0) dt = ReadTable(r, t, cat);
                    else rowCount = Math.Max(0, r.RecordsAffected);
                }
                if (tx != null) tx.Release("s");
                if (dt != null) { rowCount = dt.Rows.Count; if (o != null) o.Add(new TSqlResult { Table = dt }); }
                else if (o != null && !NoCount && (t[0].Is("INSERT") || t[0].Is("UPDATE") || t[0].Is("DELETE") || t[0].Is("WITH")))
                    o.Add(new TSqlResult { RecordsAffected = rowCount });
                if (ddl) { Catalogs.TryRemove(Connection.Database, out _); }
                return dt;
            }
            catch (PostgresException e)
            {
                if (tx != null) tx.Rollback("s");
                if (attempt == 0 && loose && e.SqlState is "42P18" or "42725" or "42883" or "42804") continue;
                throw new TSqlException(e.MessageText + (Verbose ? " [" + sql + "]" : ""), e.SqlState switch
                {
                    "23505" => 2627, "23503" => 547, "23502" => 515, "42P01" => 208, "42703" => 207, "42601" => 102, "22001" => 8152, "22012" => 8134, _ => 50000
                });
            }
        }
    }

    public static bool Verbose = Environment.GetEnvironmentVariable("TSQL_VERBOSE") == "1";

    static NpgsqlParameter Bind(string name, object v, string ty, bool strict)
    {
        var p = new NpgsqlParameter(name, v ?? DBNull.Value);
        var nt = ty == null ? null : NpType(ty);
        if (nt != null) { p.NpgsqlDbType = nt.Value; p.Value = Coerce(v, ty) ?? DBNull.Value; return p; }
        switch (v)
        {
            case null: if (strict) p.NpgsqlDbType = NpgsqlDbType.Text; break;
            case string or char: p.NpgsqlDbType = strict ? NpgsqlDbType.Text : NpgsqlDbType.Unknown; p.Value = v.ToString(); break;
            case bool b: p.NpgsqlDbType = NpgsqlDbType.Smallint; p.Value = (short)(b ? 1 : 0); break;
            case byte x: p.NpgsqlDbType = NpgsqlDbType.Smallint; p.Value = (short)x; break;
            case DateTime d: p.NpgsqlDbType = d.Kind == DateTimeKind.Utc ? NpgsqlDbType.TimestampTz : NpgsqlDbType.Timestamp; break;
        }
        return p;
    }

    static NpgsqlDbType? NpType(string ty) => ty switch
    {
        "int" => NpgsqlDbType.Integer, "bigint" => NpgsqlDbType.Bigint, "smallint" or "tinyint" or "bit" => NpgsqlDbType.Smallint,
        "decimal" or "numeric" or "money" or "smallmoney" => NpgsqlDbType.Numeric, "float" => NpgsqlDbType.Double, "real" => NpgsqlDbType.Real,
        "datetime" or "smalldatetime" or "datetime2" => NpgsqlDbType.Timestamp, "date" => NpgsqlDbType.Date,
        "uniqueidentifier" => NpgsqlDbType.Uuid, "varbinary" or "binary" or "image" => NpgsqlDbType.Bytea, _ => null
    };

    static object Coerce(object v, string ty)
    {
        v = Null(v);
        if (v == null || ty == null) return v;
        var ci = CultureInfo.InvariantCulture;
        // Any string except "true" or "1" becomes 0 here, including "2". SQL Server turns '2' into
        // 1 and raises a conversion error for a non-numeric string other than TRUE or FALSE.
        if (v is string s && ty is "bit") return (short)(s.Trim().ToLowerInvariant() is "true" or "1" ? 1 : 0);
        return ty switch
        {
            "int" => Convert.ToInt32(v, ci), "bigint" => Convert.ToInt64(v, ci), "smallint" or "tinyint" or "bit" => Convert.ToInt16(v, ci),
            "decimal" or "numeric" or "money" or "smallmoney" => Convert.ToDecimal(v, ci), "float" => Convert.ToDouble(v, ci), "real" => Convert.ToSingle(v, ci),
            "datetime" or "smalldatetime" or "datetime2" or "date" => v is DateTime d ? DateTime.SpecifyKind(d, DateTimeKind.Unspecified) : Convert.ToDateTime(v, ci),
            "uniqueidentifier" => v is Guid ? v : Guid.Parse(v.ToString()!),
            "varbinary" or "binary" or "image" => v,
            _ => v is DateTime dt ? dt.ToString("yyyy-MM-dd HH:mm:ss.fff", ci) : Convert.ToString(v, ci)
        };
    }

    DataTable ReadTable(NpgsqlDataReader r, List<Tok> stmt, Cat cat)
    {
        var local = new Dictionary<string, string>();
        for (int i = 0; i < stmt.Count; i++)
        {
            bool alias = i > 0 && stmt[i - 1].Is("AS");
            if (stmt[i].Ident && !(i + 1 < stmt.Count && stmt[i + 1].Op("("))) { if (alias) local[stmt[i].Low] = stmt[i].Orig; else local.TryAdd(stmt[i].Low, stmt[i].Orig); }
            else if (stmt[i].K == K.Str && alias) local[stmt[i].T[1..^1].ToLowerInvariant()] = stmt[i].T[1..^1];
        }
        var dt = new DataTable();
        var conv = new Func<object, object>[r.FieldCount];
        bool Has(string name) => dt.Columns.Cast<DataColumn>().Any(c => c.ColumnName == name);   // as SQL Server: names differing in case are two
        for (int i = 0; i < r.FieldCount; i++)
        {
            string n = r.GetName(i), low = n.ToLowerInvariant();
            if (n == "?column?" || (!local.ContainsKey(low) && !cat.Columns.Contains(low))) n = "";   // no name, as SQL Server gives
            else if (n == low) n = local.GetValueOrDefault(low) ?? cat.Names.GetValueOrDefault(low) ?? n;
            var type = r.GetFieldType(i); conv[i] = x => x;
            string special = cat.Special.GetValueOrDefault(low), pgt = r.GetDataTypeName(i);
            if ((type == typeof(short) || type == typeof(int)) && special == "bit") { type = typeof(bool); conv[i] = x => Convert.ToInt32(x) != 0; }
            else if (type == typeof(short) && special == "tinyint") { type = typeof(byte); conv[i] = x => Convert.ToByte(x); }
            else if (pgt == "timestamp with time zone") conv[i] = x => ((DateTime)x).ToLocalTime();
            else if (type == typeof(DateOnly)) { type = typeof(DateTime); conv[i] = x => ((DateOnly)x).ToDateTime(TimeOnly.MinValue); }
            else if (!KnownTypes.Contains(type)) { type = typeof(string); conv[i] = x => Convert.ToString(x, CultureInfo.InvariantCulture); }
            var col = new DataColumn(Has(n) && n != "" ? stmt.Where(t => t.Ident && t.Low == low).Select(t => t.Orig).FirstOrDefault(o => !Has(o)) ?? n + i : n == "" ? "Column" + (i + 1) : n, type);
            if (n == "") col.ExtendedProperties["noname"] = true;
            if (pgt == "date") col.ExtendedProperties["date"] = true;
            dt.Columns.Add(col);
        }
        var vals = new object[r.FieldCount];
        while (r.Read())
        {
            for (int i = 0; i < vals.Length; i++) vals[i] = r.IsDBNull(i) ? DBNull.Value : conv[i](r.GetValue(i));
            dt.Rows.Add(vals);
        }
        return dt;
    }

    static readonly HashSet<Type> KnownTypes = [typeof(short), typeof(int), typeof(long), typeof(decimal), typeof(double), typeof(float),
        typeof(bool), typeof(string), typeof(DateTime), typeof(Guid), typeof(byte[]), typeof(byte)];

    // ---------------------------------------------------------------- what the database holds (cached per database)
    sealed class Cat
    {
        public Dictionary<string, string> Names = new(), Special = new();
        public HashSet<string> Text = new(), Columns = new();
    }
    static readonly ConcurrentDictionary<string, Cat> Catalogs = new();
    static readonly ConcurrentDictionary<string, Proc> Procs = new();

    Cat Catalog() => Catalogs.GetOrAdd(Connection.Database, _ =>
    {
        var c = new Cat(); var other = new HashSet<string>(); var plain = new HashSet<string>();
        using (var cmd = new NpgsqlCommand("SELECT lower(column_name), data_type, coalesce(domain_name,'') FROM information_schema.columns WHERE table_schema NOT IN ('pg_catalog','information_schema','tsql')", Connection))
        using (var r = cmd.ExecuteReader())
            while (r.Read())
            {
                string n = r.GetString(0), ty = r.GetString(1), dom = r.GetString(2);
                c.Columns.Add(n);
                (ty is "character varying" or "text" or "character" ? c.Text : other).Add(n);
                if (dom is "tbit" or "tinyint") c.Special[n] = dom == "tbit" ? "bit" : dom; else if (ty == "smallint") plain.Add(n);
            }
        c.Text.ExceptWith(other);
        foreach (var n in plain) c.Special.Remove(n);
        using (var cmd = new NpgsqlCommand("SELECT lname, name FROM tsql.names", Connection))
        using (var r = cmd.ExecuteReader()) while (r.Read()) c.Names[r.GetString(0)] = r.GetString(1);
        return c;
    });
}
