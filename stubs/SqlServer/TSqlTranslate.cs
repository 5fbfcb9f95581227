// Stand-in for SQL Server: T-SQL → PostgreSQL rewriting, stored procedures and loading db/ folders.
// Rewrites only what the plug-in's SQL and db/ use: TOP, GETDATE, ISNULL, SCOPE_IDENTITY/@@IDENTITY, [brackets],
// N'..', table hints and OPTION(..), '+' on strings, dbo/database prefixes, CAST/CONVERT, DATEADD/DATEDIFF, T-SQL types.
using System.Text.RegularExpressions;
using Npgsql;

namespace SqlServerStandIn;

public sealed partial class TSqlEngine
{
    static Tok Raw(string s) => new(K.Op, s);

    string Translate(List<Tok> t0, Frame f, HashSet<string> used)
    {
        var t = new List<Tok>(t0);
        if (t[0].Is("CREATE") || t[0].Is("ALTER")) Ddl(t);
        StripHints(t);
        for (int i = t.Count - 1; i >= 0; i--) if (t[i].Is("SELECT")) Top(t, i);
        Plus(t, f);
        return Join(Tr(t, f, used));
    }

    static readonly HashSet<string> Hints = new(StringComparer.OrdinalIgnoreCase)
    { "NOLOCK", "READUNCOMMITTED", "UPDLOCK", "ROWLOCK", "HOLDLOCK", "READPAST", "TABLOCK", "TABLOCKX", "XLOCK", "NOWAIT", "INDEX", "PAGLOCK", "SERIALIZABLE", "REPEATABLEREAD", "READCOMMITTED", "FORCESEEK" };

    /// <summary>
    /// Table hints and OPTION clauses are simply removed. NOLOCK therefore never reads uncommitted
    /// rows, and UPDLOCK, HOLDLOCK or TABLOCK take no extra locks; only PostgreSQL's own locking
    /// applies.
    /// </summary>
    static void StripHints(List<Tok> t)
    {
        for (int i = 0; i + 2 < t.Count; i++)
        {
            bool with = t[i].Is("WITH") && t[i + 1].Op("(") && Hints.Contains(t[i + 2].T);
            bool bare = t[i].Op("(") && i > 0 && t[i - 1].Ident && Hints.Contains(t[i + 1].T) && t[i + 1].K == K.Word;
            bool option = t[i].Is("OPTION") && t[i + 1].Op("(");
            if (with || option) t.RemoveRange(i, Close(t, i + 1) - i + 1);
            else if (bare) t.RemoveRange(i, Close(t, i) - i + 1);
            else continue;
            i--;
        }
    }

    // SELECT [DISTINCT] TOP n ... → SELECT ... LIMIT n (at the end of the SELECT's own level).
    static void Top(List<Tok> t, int i)
    {
        int j = i + 1;
        if (j < t.Count && (t[j].Is("DISTINCT") || t[j].Is("ALL"))) j++;
        if (j + 1 >= t.Count || !t[j].Is("TOP")) return;
        List<Tok> n;
        if (t[j + 1].Op("(")) { int c = Close(t, j + 1); n = t.GetRange(j + 2, c - j - 2); t.RemoveRange(j, c - j + 1); }
        else { n = [t[j + 1]]; t.RemoveRange(j, 2); }
        int e = i, d = 0;
        for (; e < t.Count; e++) { if (t[e].Op("(")) d++; else if (t[e].Op(")") && d-- == 0) break; }
        t.InsertRange(e, [Raw("LIMIT"), Raw("("), .. n, Raw(")")]);
    }

    // '+' between strings → '||': a '+' next to a string literal, a text variable, a text column or a string
    // function turns into '||', and so does every '+' of the same chain.
    static readonly HashSet<string> TextFns = new(StringComparer.OrdinalIgnoreCase) { "ltrim", "rtrim", "substring", "upper", "lower", "replace", "left", "right", "trim" };
    static readonly HashSet<string> Breaks = new(StringComparer.OrdinalIgnoreCase)
    { "AND", "OR", "WHEN", "THEN", "ELSE", "END", "AS", "FROM", "WHERE", "SELECT", "ON", "IN", "IS", "LIKE", "NOT", "BETWEEN", "BY", "SET", "VALUES", "CASE" };

    void Plus(List<Tok> t, Frame f)
    {
        if (!t.Any(x => x.Op("+"))) return;
        var cat = Catalog();
        var chain = new int[t.Count]; var stack = new Stack<int>(); int id = 0, cur = 0;
        var marked = new HashSet<int>();
        bool TextVar(Tok k) => f.Vars.TryGetValue(VarName(k.T), out var v) && (IsTextType(v.Type) || (v.Type == null && v.Value is string));
        bool TextCall(int fn, int open)
        {
            if (TextFns.Contains(t[fn].T)) return true;
            var inner = t.GetRange(open + 1, Close(t, open) - open - 1);
            if (t[fn].Is("CONVERT") && inner.Count > 0) return IsTextType(inner[0].Low);
            if (t[fn].Is("CAST")) { int a = inner.FindLastIndex(x => x.Is("AS")); return a >= 0 && a + 1 < inner.Count && IsTextType(inner[a + 1].Low); }
            return false;
        }
        bool Text(int j, bool left)
        {
            if (j < 0 || j >= t.Count) return false;
            var k = t[j];
            if (k.K == K.Str) return true;
            if (k.K == K.Var) return TextVar(k);
            if (left && k.Op(")")) { int d = 0, o = j; for (; o >= 0; o--) { if (t[o].Op(")")) d++; else if (t[o].Op("(") && --d == 0) break; } return o > 0 && t[o - 1].Ident && TextCall(o - 1, o); }
            if (!k.Ident) return false;
            if (!left && j + 1 < t.Count && t[j + 1].Op("(")) return TextCall(j, j + 1);
            if (!left && j + 2 < t.Count && t[j + 1].Op(".")) return Text(j + 2, false);
            return cat.Text.Contains(k.Low);
        }
        for (int i = 0; i < t.Count; i++)
        {
            var k = t[i];
            if (k.Op("(")) { stack.Push(cur); cur = ++id; }
            else if (k.Op(")")) cur = stack.Count > 0 ? stack.Pop() : 0;
            else if ((k.K == K.Op && !k.Op(".") && !k.Op("+")) || (k.K == K.Word && Breaks.Contains(k.T))) cur = ++id;
            chain[i] = cur;
            if (k.Op("+") && (Text(i - 1, true) || Text(i + 1, false))) marked.Add(cur);
        }
        // '1' + 1 becomes '1' || 1, which gives '11' here. SQL Server converts the string to int
        // and gives 2.
        for (int i = 0; i < t.Count; i++) if (t[i].Op("+") && marked.Contains(chain[i])) t[i] = Raw("||");
    }

    static bool IsTextType(string ty) => ty is "nvarchar" or "varchar" or "char" or "nchar" or "text" or "ntext" or "sysname";

    /// <summary>
    /// Here varchar or nvarchar without a length has no limit, whereas SQL Server uses 30 in CAST
    /// and 1 elsewhere. datetime rounds to whole milliseconds instead of SQL Server's 1/300 second.
    /// The tbit and tinyint domains have no check, so any smallint value is kept.
    /// </summary>
    public static string PgType(string name, string arg) => name switch
    {
        "bit" => "tsql.tbit", "tinyint" => "tsql.tinyint",
        "nvarchar" or "varchar" or "sysname" => arg == null ? "varchar" : arg == "max" ? "text" : $"varchar({arg})",
        "nchar" or "char" => arg == null ? "char" : $"char({arg})", "ntext" or "text" or "xml" => "text",
        "datetime" => "timestamp(3)", "smalldatetime" => "timestamp(0)", "datetime2" => "timestamp", "datetimeoffset" => "timestamptz",
        "money" => "numeric(19,4)", "smallmoney" => "numeric(10,4)", "float" => "float8", "real" => "float4",
        "uniqueidentifier" => "uuid", "varbinary" or "binary" or "image" => "bytea",
        "decimal" or "numeric" => arg == null ? "numeric(18,0)" : $"numeric({arg})",
        _ => arg == null ? name : $"{name}({arg})"
    };

    // A type written as tokens: name [ ( args ) ]; returns the PostgreSQL type and the number of tokens used.
    static (string, int) TypeAt(List<Tok> t, int i)
    {
        if (i + 1 < t.Count && t[i + 1].Op("("))
        {
            int c = Close(t, i + 1);
            return (PgType(t[i].Low, string.Concat(t.GetRange(i + 2, c - i - 2).Select(x => x.T)).ToLowerInvariant()), c - i + 1);
        }
        return (PgType(t[i].Low, null), 1);
    }

    static readonly HashSet<string> NotColumns = new(StringComparer.OrdinalIgnoreCase) { "CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK", "INDEX" };

    // CREATE/ALTER TABLE: column types, IDENTITY, CLUSTERED; CREATE SCHEMA.
    static void Ddl(List<Tok> t)
    {
        // Creating a schema that already exists succeeds quietly here, but SQL Server raises an
        // error.
        if (t.Count > 2 && t[1].Is("SCHEMA")) { t.Insert(2, Raw("IF NOT EXISTS")); return; }
        t.RemoveAll(x => x.Is("CLUSTERED") || x.Is("NONCLUSTERED"));
        if (t.Count < 3 || !t[1].Is("TABLE")) return;
        for (int i = 2, d = 0; i < t.Count; i++)
        {
            var k = t[i];
            if (k.Op("(")) { d++; continue; }
            if (k.Op(")")) { d--; continue; }
            if (k.Is("IDENTITY"))
            {
                string s = "1", inc = "1"; int n = 1;
                if (i + 1 < t.Count && t[i + 1].Op("(")) { var a = Split(t.GetRange(i + 2, Close(t, i + 1) - i - 2)); s = Join(a[0]); if (a.Count > 1) inc = Join(a[1]); n = Close(t, i + 1) - i + 1; }
                t.RemoveRange(i, n);
                t.Insert(i, Raw("GENERATED BY DEFAULT AS IDENTITY" + (s == "1" && inc == "1" ? "" : $" (START WITH {s} INCREMENT BY {inc})")));
                continue;
            }
            bool colStart = (d == 1 && (t[i - 1].Op("(") || t[i - 1].Op(","))) || t[i - 1].Is("ADD");
            if (colStart && k.Ident && !NotColumns.Contains(k.T) && i + 1 < t.Count && t[i + 1].Ident && !t[i + 1].Is("AS"))
            {
                var (ty, n) = TypeAt(t, i + 1);
                t.RemoveRange(i + 1, n); t.Insert(i + 1, Raw(ty)); i++;
            }
        }
    }

    static string Unit(string p) => p switch
    {
        "year" or "yy" or "yyyy" => "year", "month" or "mm" or "m" => "month",
        "dayofyear" or "dy" or "y" or "day" or "dd" or "d" or "weekday" or "dw" => "day", "week" or "wk" or "ww" => "week",
        "hour" or "hh" => "hour", "minute" or "mi" or "n" => "minute", "second" or "ss" or "s" => "second", "millisecond" or "ms" => "millisecond",
        _ => throw new TSqlException($"'{p}' is not a recognized datepart option.", 155)
    };

    static string Style(int s) => s switch
    {
        120 or 20 => "YYYY-MM-DD HH24:MI:SS", 121 or 21 or 126 => "YYYY-MM-DD\"T\"HH24:MI:SS.MS", 23 => "YYYY-MM-DD", 112 => "YYYYMMDD",
        102 => "YYYY.MM.DD", 103 => "DD/MM/YYYY", 104 => "DD.MM.YYYY", 101 => "MM/DD/YYYY", 108 => "HH24:MI:SS", _ => null
    };

    // The token-by-token pass: functions, variables, schema and database prefixes, string aliases.
    List<Tok> Tr(List<Tok> t, Frame f, HashSet<string> used)
    {
        var o = new List<Tok>();
        for (int i = 0; i < t.Count; i++)
        {
            var k = t[i];
            if (k.K == K.Word && i + 1 < t.Count && t[i + 1].Op("("))
            {
                int c = Close(t, i + 1);
                var args = Split(t.GetRange(i + 2, c - i - 2));
                string A(int n) => Join(Tr(args[n], f, used));
                string rep = null;
                switch (k.Low)
                {
                    // LOCALTIMESTAMP stays fixed for the whole PostgreSQL transaction, so between
                    // BEGIN TRAN and COMMIT every GETDATE returns the same time, unlike SQL
                    // Server.
                    case "getdate": case "sysdatetime": rep = "LOCALTIMESTAMP"; break;
                    case "getutcdate": case "sysutcdatetime": rep = "(now() AT TIME ZONE 'utc')"; break;
                    case "newid": rep = "gen_random_uuid()"; break;
                    case "scope_identity": rep = "tsql.scope_identity()"; break;
                    case "count": rep = $"CAST(COUNT({Join(Tr(t.GetRange(i + 2, c - i - 2), f, used))}) AS int)"; break;   // int, as in SQL Server
                    // COALESCE takes its type from all of its arguments, not only the first as SQL
                    // Server's ISNULL does. So ISNULL(@v, 'abcd') with @v varchar(2) gives 'abcd'
                    // here and 'ab' in SQL Server.
                    case "isnull": o.Add(Raw("COALESCE")); continue;
                    // PostgreSQL length counts trailing spaces of varchar and text, while SQL
                    // Server's LEN leaves them out.
                    case "len": o.Add(Raw("length")); continue;
                    case "cast":
                        {
                            var inner = t.GetRange(i + 2, c - i - 2);
                            int a = inner.FindLastIndex(x => x.Is("AS"));
                            if (a < 0) break;
                            rep = $"CAST({Join(Tr(inner.GetRange(0, a), f, used))} AS {TypeAt(inner, a + 1).Item1})";
                            break;
                        }
                    case "convert":
                        {
                            var ty = TypeAt(args[0], 0).Item1;
                            // Without a style, or with one that Style does not know (including 0),
                            // this is a plain cast to PostgreSQL's text form. SQL Server formats
                            // style 0 as "Mon dd yyyy hh:miAM" and rejects unknown styles.
                            var fmt = args.Count > 2 && int.TryParse(Join(args[2]), out int st) ? Style(st) : null;
                            rep = fmt != null && (ty.StartsWith("varchar") || ty.StartsWith("char") || ty == "text")
                                ? $"CAST(to_char(CAST({A(1)} AS timestamp), '{fmt}') AS {ty})" : $"CAST({A(1)} AS {ty})";
                            break;
                        }
                    case "dateadd":
                        {
                            var u = Unit(args[0][0].Low);
                            // A fractional number is kept here, so DATEADD(day, 1.5, d) adds 36
                            // hours, while SQL Server truncates the number and adds 1 day.
                            rep = $"(CAST({A(2)} AS timestamp) + ({A(1)}) * INTERVAL '1 {u}')";
                            break;
                        }
                    case "datediff":
                        {
                            var u = Unit(args[0][0].Low);
                            string a = $"CAST({A(1)} AS timestamp)", b = $"CAST({A(2)} AS timestamp)";
                            string Cal(string x) => u == "year" ? $"EXTRACT(YEAR FROM {x})" : $"(EXTRACT(YEAR FROM {x}) * 12 + EXTRACT(MONTH FROM {x}))";
                            // date_trunc starts weeks on Monday, but SQL Server's DATEDIFF(week)
                            // counts Sundays passed. From a Saturday to the next day the result is
                            // therefore 0 here and 1 in SQL Server.
                            int div = u switch { "week" => 604800, "day" => 86400, "hour" => 3600, "minute" => 60, _ => 1 };
                            string tr = u == "millisecond" ? "milliseconds" : u;
                            rep = u is "year" or "month"
                                ? $"CAST({Cal(b)} - {Cal(a)} AS int)"
                                : $"CAST(FLOOR((EXTRACT(EPOCH FROM date_trunc('{tr}', {b})) - EXTRACT(EPOCH FROM date_trunc('{tr}', {a}))) * {(u == "millisecond" ? "1000" : "1")} / {div}) AS int)";
                            break;
                        }
                }
                if (rep != null) { o.Add(Raw(rep)); i = c; continue; }
            }
            if (k.K == K.Var)
            {
                var n = k.T.ToLowerInvariant();
                // @@IDENTITY and SCOPE_IDENTITY() both become lastval(), the session's last
                // sequence value. A trigger's insert therefore changes SCOPE_IDENTITY too, which
                // SQL Server limits to the current scope.
                if (n == "@@identity") o.Add(Raw("tsql.scope_identity()"));
                else if (n == "@@error") o.Add(Raw("0"));
                else if (n.StartsWith("@@")) { used.Add("__" + n[2..]); o.Add(Raw("@__" + n[2..])); }
                else if (GetVar(f, n) is { Value: null } v && (v.Type == null || IsTextType(v.Type))) o.Add(Raw("NULL"));   // PostgreSQL types it from its place
                else { used.Add(VarName(n)); o.Add(Raw("@" + VarName(n))); }
                continue;
            }
            if (k.Ident && i + 1 < t.Count && t[i + 1].Op("."))
            {
                if (i + 2 < t.Count && t[i + 2].Op(".")) { i += 2; continue; }                                   // db..name
                if (i + 3 < t.Count && t[i + 2].Ident && t[i + 2].Low == "dbo" && t[i + 3].Op(".")) { i++; continue; } // db.dbo.name
                if (k.Low == "dbo") { o.Add(Raw("public")); continue; }
            }
            if (k.K == K.Str && o.Count > 0 && o[^1].Is("AS")) { o.Add(Raw("\"" + k.T[1..^1].Replace("''", "'").Replace("\"", "\"\"") + "\"")); continue; }
            o.Add(k);
        }
        return o;
    }

    // ---------------------------------------------------------------- stored procedures
    sealed class Proc
    {
        public string Name; public Node Body;
        public List<(string Name, string Type, List<Tok> Def, bool Out)> Params = [];
    }

    static bool IsProcDef(List<Tok> t) =>
        t.Count > 3 && (t[0].Is("CREATE") || t[0].Is("ALTER")) && (t[1].Is("PROC") || t[1].Is("PROCEDURE") || (t[1].Is("OR") && (t[3].Is("PROC") || t[3].Is("PROCEDURE"))));

    static string ProcKey(List<string> parts)
    {
        parts = parts.Where(p => p != "").ToList();
        return parts.Count >= 2 && parts[^2] != "dbo" ? parts[^2] + "." + parts[^1] : parts[^1];
    }

    static (string, int) NameAt(List<Tok> t, int i)
    {
        var parts = new List<string> { "" };
        for (; i < t.Count && (t[i].Ident || t[i].Op(".")); i++)
        {
            if (t[i].Op(".")) { parts.Add(""); continue; }
            parts[^1] = t[i].Low;
            if (i + 1 >= t.Count || !t[i + 1].Op(".")) { i++; break; }
        }
        return (ProcKey(parts), i);
    }

    static Proc ParseProc(List<Tok> t)
    {
        var (name, i) = NameAt(t, t[1].Is("OR") ? 4 : 2);
        var p = new Proc { Name = name };
        int a = i;
        for (int d = 0; a < t.Count; a++)
        {
            if (t[a].Op("(")) d++; else if (t[a].Op(")")) d--;
            else if (d == 0 && t[a].Is("AS") && t[a - 1].K != K.Var) break;
        }
        var ps = t.GetRange(i, a - i);
        if (ps.Count > 0 && ps[0].Op("(") && Close(ps, 0) == ps.Count - 1) ps = ps.GetRange(1, ps.Count - 2);
        int w = ps.FindIndex(x => x.Is("WITH")); if (w >= 0) ps = ps.GetRange(0, w);
        foreach (var d in Split(ps))
        {
            if (d.Count < 2) continue;
            int ti = d[1].Is("AS") ? 2 : 1, eq = d.FindIndex(x => x.Op("="));
            bool output = d.Any(x => x.Is("OUTPUT") || x.Is("OUT"));
            var def = eq < 0 ? null : d.GetRange(eq + 1, d.Count - eq - 1).Where(x => !x.Is("OUTPUT") && !x.Is("OUT") && !x.Is("READONLY")).ToList();
            p.Params.Add((VarName(d[0].T), d[ti].Low, def, output));
        }
        var body = new Block(); var parser = new Parser(t.GetRange(a + 1, t.Count - a - 1));
        while (!parser.End) body.Body.Add(parser.Stmt());
        p.Body = body;
        return p;
    }

    void DefineProc(List<Tok> t, string src)
    {
        var p = ParseProc(t);
        // CREATE PROCEDURE on an existing name replaces it, and ALTER PROCEDURE on a missing name
        // creates it. SQL Server raises an error in both cases.
        using var cmd = new NpgsqlCommand("INSERT INTO tsql.procs VALUES (@n, @s) ON CONFLICT (name) DO UPDATE SET src = EXCLUDED.src", Connection);
        cmd.Parameters.AddWithValue("n", p.Name); cmd.Parameters.AddWithValue("s", src);
        cmd.ExecuteNonQuery();
        Procs.TryRemove(Connection.Database + "/" + p.Name, out _);
    }

    // CREATE FUNCTION name (@p type, ...) RETURNS type AS BEGIN RETURN (query) END: a PostgreSQL SQL function.
    void DefineFunction(List<Tok> t)
    {
        var (name, i) = NameAt(t, 2);
        var f = new Frame(); var args = new List<string>();
        foreach (var d in Split(t.GetRange(i + 1, Close(t, i) - i - 1)).Where(d => d.Count > 1))
        {
            var ty = TypeAt(d, d[1].Is("AS") ? 2 : 1).Item1;
            f.Vars[VarName(d[0].T)] = new Var { Value = 0, Type = ty };
            args.Add(VarName(d[0].T) + " " + ty);
        }
        i = t.FindIndex(x => x.Is("RETURNS"));
        int r = t.FindIndex(x => x.Is("RETURN")), e = t.FindLastIndex(x => x.Is("END"));
        string body = Translate(t.GetRange(r + 1, e - r - 1), f, new HashSet<string>());
        var names = f.Vars.Keys.ToList();   // the parameters by position: a column of the same name would win over a name
        foreach (var v in names.OrderByDescending(k => k.Length)) body = body.Replace("@" + v, "$" + (names.IndexOf(v) + 1));
        string pgName = name.Contains('.') ? name : "public." + name;
        // CREATE FUNCTION here replaces a function that already exists, where SQL Server reports
        // that the object already exists.
        new NpgsqlCommand($"CREATE OR REPLACE FUNCTION {pgName}({string.Join(", ", args)}) RETURNS {TypeAt(t, i + 1).Item1} LANGUAGE sql AS $f$ SELECT {body} $f$", Connection).ExecuteNonQuery();
        Catalogs.TryRemove(Connection.Database, out _);
    }

    Proc GetProc(string key)
    {
        if (Procs.TryGetValue(Connection.Database + "/" + key, out var p)) return p;
        using var cmd = new NpgsqlCommand("SELECT src FROM tsql.procs WHERE name = @n", Connection);
        cmd.Parameters.AddWithValue("n", key);
        var src = cmd.ExecuteScalar() as string ?? throw new TSqlException($"Could not find stored procedure '{key}'.", 2812);
        return Procs[Connection.Database + "/" + key] = ParseProc(Lex(src));
    }

    /// <summary>A parameter value that asks for the procedure's default.</summary>
    public static readonly object Default = new();

    /// <summary>Runs a stored procedure; args by name (or by position when Name is null); returns its RETURN status.</summary>
    public int ExecuteProcedure(string name, IList<TSqlParam> args, List<TSqlResult> output)
    {
        var key = ProcKey(Lex(name).Where(x => x.Ident).Select(x => x.Low).ToList());
        if (key == "sp_executesql")
        {
            var rest = args.Skip(2).ToList();
            var decl = args.Count > 1 ? Convert.ToString(args[1].Value) : "";
            foreach (var d in Split(Lex(decl)).Where(d => d.Count > 1))
                foreach (var a in rest.Where(a => VarName(a.Name) == VarName(d[0].T))) { a.Type ??= d[d[1].Is("AS") ? 2 : 1].Low; a.Output |= d.Any(x => x.Is("OUTPUT") || x.Is("OUT")); }
            Execute(Convert.ToString(args[0].Value), rest, output);
            return 0;
        }
        var p = GetProc(key);
        var f = new Frame();
        foreach (var a in args.Where(a => a.Name != null && !p.Params.Any(d => d.Name == VarName(a.Name))))
            throw new TSqlException($"{a.Name} is not a parameter for procedure {p.Name}.", 8145);
        TSqlParam Arg(int k) => args.FirstOrDefault(x => x.Name != null && VarName(x.Name) == p.Params[k].Name) ?? (k < args.Count && args[k].Name == null ? args[k] : null);
        for (int k = 0; k < p.Params.Count; k++)
        {
            var (pn, type, def, _) = p.Params[k];
            var v = Arg(k)?.Value;
            if (Arg(k) == null || v == Default)
                v = def != null ? Scalar(Sel(def), new Frame())
                    : throw new TSqlException($"Procedure or function '{p.Name}' expects parameter '@{pn}', which was not supplied.", 201);
            f.Vars[pn] = new Var { Value = Coerce(v, type), Type = type };
        }
        bool nc = NoCount;
        try { Exec(p.Body, f, output); }
        finally
        {
            NoCount = nc;
            for (int k = 0; k < p.Params.Count; k++) if (Arg(k) is { Output: true } a) a.Value = f.Vars[p.Params[k].Name].Value ?? DBNull.Value;
        }
        return f.Status;
    }

    // EXEC [@ret =] name [@p =] value [OUTPUT], ... inside a batch or procedure.
    void CallFromBatch(List<Tok> t, Frame f, List<TSqlResult> o)
    {
        int i = 1; string ret = null;
        if (t.Count > 3 && t[1].K == K.Var && t[2].Op("=")) { ret = t[1].T; i = 3; }
        var (name, j) = NameAt(t, i);
        var args = new List<TSqlParam>(); var outVars = new List<string>();
        if (j < t.Count)
            foreach (var a in Split(t.GetRange(j, t.Count - j)))
            {
                bool output = a.Count > 1 && (a[^1].Is("OUTPUT") || a[^1].Is("OUT"));
                var e = output ? a.GetRange(0, a.Count - 1) : a;
                string pn = null;
                if (e.Count > 2 && e[0].K == K.Var && e[1].Op("=")) { pn = e[0].T; e = e.GetRange(2, e.Count - 2); }
                object v = e.Count == 1 && e[0].Is("DEFAULT") ? Default : e.Count == 1 && e[0].K == K.Var ? GetVar(f, e[0].T).Value : Scalar(Sel(e), f);
                args.Add(new TSqlParam(pn, v, null, output));
                outVars.Add(output && e.Count == 1 && e[0].K == K.Var ? e[0].T : null);
            }
        int status = ExecuteProcedure(name, args, o);
        for (int k = 0; k < args.Count; k++) if (outVars[k] != null) { var v = GetVar(f, outVars[k]); v.Value = Coerce(args[k].Value, v.Type); }
        if (ret != null) GetVar(f, ret).Value = status;
    }

    // ---------------------------------------------------------------- databases
    const string Setup = """
        CREATE SCHEMA tsql;
        CREATE DOMAIN tsql.tbit AS smallint;
        CREATE DOMAIN tsql.tinyint AS smallint;
        CREATE TABLE tsql.procs (name text PRIMARY KEY, src text NOT NULL);
        CREATE TABLE tsql.names (lname text PRIMARY KEY, name text NOT NULL);
        CREATE FUNCTION tsql.scope_identity() RETURNS numeric LANGUAGE plpgsql AS $$BEGIN RETURN lastval(); EXCEPTION WHEN others THEN RETURN NULL; END$$;
        CREATE FUNCTION tsql.fix_identity() RETURNS void LANGUAGE plpgsql AS $$DECLARE r record; BEGIN
          FOR r IN SELECT a.attrelid::regclass::text t, a.attname::text c FROM pg_attribute a WHERE a.attidentity <> '' LOOP
            EXECUTE format('SELECT setval(pg_get_serial_sequence(%L, %L), COALESCE(MAX(%I), 0) + 1, false) FROM %s', r.t, r.c, r.c, r.t);
          END LOOP; END$$;
        """;

    /// <summary>The Npgsql connection string of a loaded database (PostgreSQL names are the lower-cased names).</summary>
    public static string ConnectionString(string server, string name) =>
        new NpgsqlConnectionStringBuilder(server) { Database = name.ToLowerInvariant() }.ConnectionString;

    /// <summary>Creates the database afresh and loads every *.sql file of folder in name order (batches split at GO lines).
    /// Returns the number of batches that failed (each reported through log).</summary>
    public static int LoadDatabase(string server, string name, string folder, Action<string> log)
    {
        var db = name.ToLowerInvariant();
        using (var admin = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(server) { Database = "postgres", Pooling = false }.ConnectionString))
        {
            admin.Open();
            foreach (var s in new[] { $"DROP DATABASE IF EXISTS \"{db}\" WITH (FORCE)", $"CREATE DATABASE \"{db}\"" })
                new NpgsqlCommand(s, admin).ExecuteNonQuery();
        }
        Catalogs.TryRemove(db, out _);
        foreach (var k in Procs.Keys.Where(k => k.StartsWith(db + "/"))) Procs.TryRemove(k, out _);
        using var c = new NpgsqlConnection(ConnectionString(server, name));
        c.Open();
        new NpgsqlCommand(Setup, c).ExecuteNonQuery();
        var e = new TSqlEngine(c); int errors = 0;
        var names = new Dictionary<string, string>();
        foreach (var file in Directory.GetFiles(folder, "*.sql").Order(StringComparer.Ordinal))
            foreach (var batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                if (string.IsNullOrWhiteSpace(batch)) continue;
                foreach (var k in Lex(batch)) if (k.Ident && k.Orig != k.Low) names.TryAdd(k.Low, k.Orig);
                try { e.Execute(batch, null, []); }
                catch (Exception x) { errors++; log($"{Path.GetFileName(file)}: {x.Message}\n  in: {batch.Trim().Split('\n')[0]}"); }
            }
        using (var cmd = new NpgsqlCommand("INSERT INTO tsql.names SELECT * FROM unnest(@a, @b); SELECT tsql.fix_identity()", c))
        {
            cmd.Parameters.AddWithValue("a", names.Keys.ToArray()); cmd.Parameters.AddWithValue("b", names.Values.ToArray());
            cmd.ExecuteNonQuery();
        }
        Catalogs.TryRemove(db, out _);
        return errors;
    }
}
