// Stand-in for SQL Server: the TDS 7.4 protocol side, as Mono's System.Data.SqlClient speaks it: pre-login
// (answered without encryption), login7, SQL batches, RPC (sp_executesql and stored procedures, with OUTPUT
// parameters), transaction manager requests and attention; answers with COLMETADATA/ROW/DONE, ERROR tokens etc.
using System.Data;
using System.Globalization;
using System.Numerics;
using System.Text;
using Npgsql;

namespace SqlServerStandIn;

/// <summary>A TDS type: its type byte and length/precision/scale (Len 0xFFFF: a (max) type sent in PLP chunks).</summary>
sealed class TI { public byte Type; public int Len; public byte Prec, Scale; }

sealed class TdsSession(Stream s, Func<string, NpgsqlConnection> open, Action<string> log)
{
    TSqlEngine eng;
    string db;
    byte packetId;
    static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];   // SQL_Latin1_General_CP1_CI_AS
    static readonly Encoding U = Encoding.Unicode;

    public void Run()
    {
        try
        {
            while (Read() is var (type, status, p) && p != null)
            {
                // On the reset-connection flag this stub only rolls back and clears NOCOUNT, while
                // SQL Server resets the whole session state, such as temporary tables and SET
                // options.
                if ((status & 0x08) != 0 && eng != null) { try { eng.Rollback(); } catch { } eng.NoCount = false; }   // reset connection (pooling)
                if (eng != null && eng.Connection.State != ConnectionState.Open) { eng.Connection.Dispose(); eng = new TSqlEngine(open(db)); }
                switch (type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: Login(p); break;
                    case 0x01: Batch(p); break;
                    case 0x03: Rpc(p); break;
                    case 0x0E: Tm(p); break;
                    // Requests are handled one at a time, so attention is acknowledged only after
                    // the previous request has been fully answered, while SQL Server cancels the
                    // request still running.
                    case 0x06: { var w = new W(); w.Done(0xFD, 0x20, 0, 0); Send(w); break; }
                    default: throw new InvalidDataException($"TDS packet type {type} not supported");
                }
            }
        }
        catch (Exception e) { log("connection closed: " + e.Message); }
        finally { try { eng?.Rollback(); } catch { } eng?.Connection.Dispose(); s.Dispose(); }
    }

    (byte, byte, byte[]) Read()
    {
        var ms = new MemoryStream(); var h = new byte[8]; byte type = 0, status = 0, first = 0;
        do
        {
            if (!Fill(h)) return (0, 0, null);
            type = h[0]; status = h[1]; if (ms.Length == 0) first = status;
            var b = new byte[(h[2] << 8 | h[3]) - 8];
            if (!Fill(b)) return (0, 0, null);
            ms.Write(b);
        } while ((status & 1) == 0);
        return (type, first, ms.ToArray());
    }

    bool Fill(byte[] b)
    {
        for (int n = 0, r; n < b.Length; n += r) if ((r = s.Read(b, n, b.Length - n)) == 0) return false;
        return true;
    }

    void Send(W w)
    {
        var d = w.M.ToArray(); int pos = 0;
        do
        {
            int n = Math.Min(4088, d.Length - pos); bool last = pos + n == d.Length;
            s.Write([0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, packetId++, 0]);
            s.Write(d, pos, n); pos += n;
        } while (pos < d.Length);
        s.Flush();
    }

    void PreLogin()
    {
        // VERSION 15.0.2000, ENCRYPTION = NOT_SUP, INSTOPT ok, THREADID empty, MARS off
        byte[] data = [0x0F, 0x00, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00];
        var w = new W(); int off = 5 * 5 + 1;
        foreach (var (tok, len) in new[] { (0, 6), (1, 1), (2, 1), (3, 0), (4, 1) })
        { w.B((byte)tok); w.B((byte)(off >> 8)); w.B((byte)off); w.B(0); w.B((byte)len); off += len; }
        w.B(0xFF); w.M.Write(data);
        Send(w);
    }

    void Login(byte[] p)
    {
        string Str(int at) => U.GetString(p, BitConverter.ToUInt16(p, at), BitConverter.ToUInt16(p, at + 2) * 2);
        // Only the user name and database are read and the password is never checked, unlike SQL
        // Server, which rejects wrong credentials with error 18456; login fails here only when
        // opening the connection throws.
        string user = Str(40); db = Str(68);
        var w = new W();
        try
        {
            var c = open(db); eng = new TSqlEngine(c);
            log($"login {user} to {db} -> {c.Database}");
            w.EnvChange(1, U.GetBytes(db), U.GetBytes("master"), true);
            w.EnvChange(7, Collation, [], false);
            // The LOGINACK always reports TDS 7.4 and server version 15.0.2000, whereas SQL Server
            // reports its own version.
            var a = new W(); a.B(1); a.M.Write([0x74, 0, 0, 4]); a.BStr("Microsoft SQL Server"); a.M.Write([15, 0, 0x07, 0xD0]);
            w.B(0xAD); w.U16(a.M.Length); w.M.Write(a.M.ToArray());
            w.Done(0xFD, 0, 0, 0);
        }
        catch (Exception e) { w.Error(18456, $"Login failed: {e.Message}", 14); w.Done(0xFD, 2, 0, 0); }
        Send(w);
    }

    static int Headers(byte[] p) => BitConverter.ToInt32(p, 0);   // ALL_HEADERS (TDS 7.2+): skipped

    void Batch(byte[] p)
    {
        int h = Headers(p);
        var sql = U.GetString(p, h, p.Length - h);
        var w = new W(); var res = new List<TSqlResult>(); Exception err = null;
        try { eng.Execute(sql, null, res); } catch (Exception e) { err = e; }
        if (err != null || TSqlEngine.Verbose) log($"batch: {sql.Trim()}" + (err != null ? $"\n  error: {err.Message}" : ""));
        Results(w, res, 0xFD);
        if (err != null) { w.Error(err); w.Done(0xFD, 2, 0, 0); } else w.Done(0xFD, 0, 0, 0);
        Send(w);
    }

    void Rpc(byte[] p)
    {
        var r = new BinaryReader(new MemoryStream(p)); r.BaseStream.Position = Headers(p);
        var w = new W();
        while (r.BaseStream.Position < p.Length)
        {
            int nl = r.ReadUInt16();
            // Of the well-known procedure IDs only 10 becomes sp_executesql; SQL Server also knows
            // others, such as sp_prepare and sp_execute, which here turn into sp_procid_ names.
            string name = nl == 0xFFFF ? r.ReadUInt16() switch { 10 => "sp_executesql", var id => "sp_procid_" + id } : U.GetString(r.ReadBytes(nl * 2));
            r.ReadUInt16();
            var args = new List<TSqlParam>(); var types = new List<TI>();
            while (r.BaseStream.Position < p.Length && p[r.BaseStream.Position] is not (0x80 or 0xFF or 0xFE))
            {
                var pn = U.GetString(r.ReadBytes(r.ReadByte() * 2)); byte st = r.ReadByte();
                var ti = ReadType(r); types.Add(ti);
                var v = ReadValue(r, ti);
                args.Add(new TSqlParam(pn == "" ? null : pn, (st & 2) != 0 ? TSqlEngine.Default : v, null, (st & 1) != 0));
            }
            if (r.BaseStream.Position < p.Length) r.ReadByte();
            var res = new List<TSqlResult>(); Exception err = null; int status = 0;
            try { status = eng.ExecuteProcedure(name, args, res); } catch (Exception e) { err = e; }
            if (err != null || TSqlEngine.Verbose)
                log($"rpc {name}({string.Join(", ", args.Select(a => a.Name + "=" + a.Value))})" + (err != null ? $"\n  error: {err.Message}" : ""));
            Results(w, res, 0xFF);
            bool more = r.BaseStream.Position < p.Length;
            if (err != null) { w.Error(err); w.Done(0xFE, (ushort)(2 | (more ? 1 : 0)), 0, 0); continue; }
            w.B(0x79); w.I32(status);
            for (int i = 0; i < args.Count; i++)
                if (args[i].Output)
                {
                    w.B(0xAC); w.U16(i); w.BStr(args[i].Name ?? ""); w.B(1); w.I32(0); w.U16(0);
                    WriteType(w, types[i]); WriteValue(w, types[i], args[i].Value);
                }
            w.Done(0xFE, (ushort)(more ? 1 : 0), 0, 0);
        }
        Send(w);
    }

    void Tm(byte[] p)
    {
        int req = BitConverter.ToUInt16(p, Headers(p));
        // Every transaction gets the same fixed descriptor, while SQL Server hands out a distinct
        // descriptor for each transaction.
        var w = new W(); byte[] desc = [1, 0, 0, 0, 0, 0, 0, 0];
        try
        {
            switch (req)
            {
                case 5: eng.Begin(); w.EnvChange(8, desc, [], false); break;
                case 7: eng.Commit(); w.EnvChange(9, [], desc, false); break;
                case 8: eng.Rollback(); w.EnvChange(10, [], desc, false); break;
                default: throw new NotSupportedException($"transaction request {req} is not supported");
            }
            w.Done(0xFD, 0, 0, 0);
        }
        catch (Exception e) { w.Error(e); w.Done(0xFD, 2, 0, 0); }
        Send(w);
    }

    // Result sets and row counts; done: 0xFD (batch) or 0xFF (inside a procedure).
    static void Results(W w, List<TSqlResult> res, byte done)
    {
        foreach (var r in res)
        {
            if (r.Table == null) { w.Done(done, 0x11, 0xC3, r.RecordsAffected); continue; }
            var t = r.Table; var tis = t.Columns.Cast<DataColumn>().Select(c => ColumnType(c, t)).ToArray();
            w.B(0x81); w.U16(tis.Length);
            for (int i = 0; i < tis.Length; i++)
            {
                w.I32(0); w.U16(1); WriteType(w, tis[i]);
                w.BStr(t.Columns[i].ExtendedProperties.ContainsKey("noname") ? "" : t.Columns[i].ColumnName);
            }
            foreach (DataRow row in t.Rows) { w.B(0xD1); for (int i = 0; i < tis.Length; i++) WriteValue(w, tis[i], row[i]); }
            w.Done(done, 0x11, 0xC1, t.Rows.Count);
        }
    }

    /// <summary>
    /// Column metadata comes from the .NET type of the DataTable column, so every string or unknown
    /// column is sent as nvarchar(max) and every decimal with precision 38 and the largest scale
    /// among its rows, whereas SQL Server reports the declared column types.
    /// </summary>
    static TI ColumnType(DataColumn c, DataTable t)
    {
        var ty = c.DataType;
        if (ty == typeof(int)) return new TI { Type = 0x26, Len = 4 };
        if (ty == typeof(long)) return new TI { Type = 0x26, Len = 8 };
        if (ty == typeof(short)) return new TI { Type = 0x26, Len = 2 };
        if (ty == typeof(byte)) return new TI { Type = 0x26, Len = 1 };
        if (ty == typeof(bool)) return new TI { Type = 0x68, Len = 1 };
        if (ty == typeof(double)) return new TI { Type = 0x6D, Len = 8 };
        if (ty == typeof(float)) return new TI { Type = 0x6D, Len = 4 };
        if (ty == typeof(Guid)) return new TI { Type = 0x24, Len = 16 };
        if (ty == typeof(byte[])) return new TI { Type = 0xA5, Len = 0xFFFF };
        if (ty == typeof(DateTime)) return c.ExtendedProperties.ContainsKey("date") ? new TI { Type = 0x28 } : new TI { Type = 0x6F, Len = 8 };
        if (ty == typeof(decimal))
        {
            int scale = t.Rows.Cast<DataRow>().Select(r => r[c] is decimal d ? d.Scale : 0).DefaultIfEmpty(0).Max();
            return new TI { Type = 0x6A, Len = 17, Prec = 38, Scale = (byte)scale };
        }
        return new TI { Type = 0xE7, Len = 0xFFFF };
    }

    static bool IsChar(byte t) => t is 0xE7 or 0xEF or 0xA7 or 0xAF;
    static bool IsUShortLen(byte t) => t is 0xE7 or 0xEF or 0xA7 or 0xAF or 0xA5 or 0xAD;

    // The nullable types SqlClient sends: INTN BITN DECIMALN/NUMERICN FLTN MONEYN DATETIMN DATEN GUID,
    // (N)(VAR)CHAR and (VAR)BINARY (Len 0xFFFF: (max), sent in PLP chunks).
    static TI ReadType(BinaryReader r)
    {
        var ti = new TI { Type = r.ReadByte() };
        if (IsUShortLen(ti.Type)) { ti.Len = r.ReadUInt16(); if (IsChar(ti.Type)) r.ReadBytes(5); }
        else if (ti.Type is 0x63 or 0x23 or 0x22) { ti.Len = r.ReadInt32(); if (ti.Type != 0x22) r.ReadBytes(5); }   // ntext/text/image
        else if (ti.Type is 0x26 or 0x68 or 0x6D or 0x6E or 0x6F or 0x24 or 0x6A or 0x6C)
        {
            ti.Len = r.ReadByte();
            if (ti.Type is 0x6A or 0x6C) { ti.Prec = r.ReadByte(); ti.Scale = r.ReadByte(); }
        }
        else if (ti.Type != 0x28) throw new NotSupportedException($"parameter type 0x{ti.Type:X2} is not supported");
        return ti;
    }

    static object ReadValue(BinaryReader r, TI ti)
    {
        byte[] d;
        if (IsUShortLen(ti.Type) && ti.Len == 0xFFFF)
        {
            if (r.ReadUInt64() == ulong.MaxValue) return DBNull.Value;
            var ms = new MemoryStream();
            for (uint n; (n = r.ReadUInt32()) != 0;) ms.Write(r.ReadBytes((int)n));
            d = ms.ToArray();
        }
        else if (IsUShortLen(ti.Type)) { int n = r.ReadUInt16(); if (n == 0xFFFF) return DBNull.Value; d = r.ReadBytes(n); }
        else if (ti.Type is 0x63 or 0x23 or 0x22) { int n = r.ReadInt32(); if (n == -1) return DBNull.Value; d = r.ReadBytes(n); }
        else { int n = r.ReadByte(); if (n == 0) return DBNull.Value; d = r.ReadBytes(n); }
        switch (ti.Type)
        {
            case 0x26: return d.Length switch { 1 => d[0], 2 => BitConverter.ToInt16(d), 4 => BitConverter.ToInt32(d), _ => BitConverter.ToInt64(d) };
            case 0x68: return d[0] != 0;
            case 0x6D: return d.Length == 4 ? BitConverter.ToSingle(d) : BitConverter.ToDouble(d);
            case 0x6E: return (d.Length == 4 ? BitConverter.ToInt32(d) : (long)BitConverter.ToInt32(d) << 32 | BitConverter.ToUInt32(d, 4)) / 10000m;
            case 0x6A or 0x6C:
                {
                    var b = new byte[12]; d.AsSpan(1, Math.Min(12, d.Length - 1)).CopyTo(b);
                    return new decimal(BitConverter.ToInt32(b), BitConverter.ToInt32(b, 4), BitConverter.ToInt32(b, 8), d[0] == 0, ti.Scale);
                }
            case 0x6F:
                return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(d)).AddTicks((long)Math.Round(BitConverter.ToUInt32(d, 4) * 100000.0 / 3));
            case 0x28: return Day(d, 0);
            case 0x24: return new Guid(d);
            case 0xA7 or 0xAF or 0x23: return Encoding.Latin1.GetString(d);
            case 0xE7 or 0xEF or 0x63: return U.GetString(d);
            default: return d;
        }
    }

    static DateTime Day(byte[] d, int at) => new DateTime(1, 1, 1).AddDays(d[at] | d[at + 1] << 8 | d[at + 2] << 16);

    static void WriteType(W w, TI ti)
    {
        w.B(ti.Type);
        if (IsUShortLen(ti.Type)) { w.U16(ti.Len); if (IsChar(ti.Type)) w.M.Write(Collation); }
        else if (ti.Type != 0x28) { w.B((byte)ti.Len); if (ti.Type is 0x6A or 0x6C) { w.B(ti.Prec); w.B(ti.Scale); } }
    }

    static void WriteValue(W w, TI ti, object v)
    {
        bool plp = IsUShortLen(ti.Type) && ti.Len == 0xFFFF;
        if (v is null or DBNull) { if (plp) w.M.Write(BitConverter.GetBytes(ulong.MaxValue)); else if (IsUShortLen(ti.Type)) w.U16(0xFFFF); else w.B(0); return; }
        byte[] d;
        switch (ti.Type)
        {
            case 0x26: d = BitConverter.GetBytes(Convert.ToInt64(v))[..ti.Len]; break;
            case 0x68: d = [(byte)(Convert.ToBoolean(v) ? 1 : 0)]; break;
            case 0x6D: d = ti.Len == 4 ? BitConverter.GetBytes(Convert.ToSingle(v)) : BitConverter.GetBytes(Convert.ToDouble(v)); break;
            case 0x6E:
                long m = (long)Math.Round(Convert.ToDecimal(v) * 10000);
                d = ti.Len == 4 ? BitConverter.GetBytes((int)m) : [.. BitConverter.GetBytes((int)(m >> 32)), .. BitConverter.GetBytes((uint)m)];
                break;
            case 0x6A or 0x6C:
                {
                    var x = Math.Round(Convert.ToDecimal(v), ti.Scale); var bits = decimal.GetBits(x);
                    var n = (new BigInteger((uint)bits[2]) << 64 | new BigInteger((uint)bits[1]) << 32 | (uint)bits[0]) * BigInteger.Pow(10, ti.Scale - x.Scale);
                    var b = n.ToByteArray(isUnsigned: true);
                    d = new byte[ti.Len]; d[0] = (byte)(x < 0 ? 0 : 1); b.AsSpan(0, Math.Min(b.Length, ti.Len - 1)).CopyTo(d.AsSpan(1));
                    break;
                }
            case 0x6F:
                {
                    var t = Convert.ToDateTime(v); if (t.Year < 1753) t = new DateTime(1753, 1, 1);
                    d = [.. BitConverter.GetBytes((t.Date - new DateTime(1900, 1, 1)).Days), .. BitConverter.GetBytes((uint)Math.Round(t.TimeOfDay.Ticks * 3 / 100000.0))];
                    break;
                }
            case 0x28: d = Days(Convert.ToDateTime(v)); break;
            case 0x24: d = (v is Guid g ? g : Guid.Parse(v.ToString()!)).ToByteArray(); break;
            case 0xA7 or 0xAF: d = Encoding.Latin1.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture)!); break;
            case 0xE7 or 0xEF: d = U.GetBytes(v is DateTime dt ? dt.ToString("yyyy-MM-dd HH:mm:ss.fff") : Convert.ToString(v, CultureInfo.InvariantCulture)!); break;
            default: d = v as byte[] ?? []; break;
        }
        if (plp) { w.M.Write(BitConverter.GetBytes((ulong)d.Length)); if (d.Length > 0) { w.I32(d.Length); w.M.Write(d); } w.I32(0); }
        else if (IsUShortLen(ti.Type)) { if (d.Length > ti.Len) d = d[..ti.Len]; w.U16(d.Length); w.M.Write(d); }
        else { w.B((byte)d.Length); w.M.Write(d); }
    }

    static byte[] Days(DateTime t) { int n = (t.Date - DateTime.MinValue).Days; return [(byte)n, (byte)(n >> 8), (byte)(n >> 16)]; }

    // A growing response.
    sealed class W
    {
        public MemoryStream M = new();
        public void B(byte b) => M.WriteByte(b);
        public void U16(long v) => M.Write(BitConverter.GetBytes((ushort)v));
        public void I32(int v) => M.Write(BitConverter.GetBytes(v));
        public void BStr(string s) { s = s.Length > 255 ? s[..255] : s; B((byte)s.Length); M.Write(U.GetBytes(s)); }
        public void Done(byte tok, ushort status, ushort cmd, long rows) { B(tok); U16(status); U16(cmd); M.Write(BitConverter.GetBytes(rows)); }
        public void EnvChange(byte type, byte[] nv, byte[] ov, bool chars)
        {
            B(0xE3); U16(3 + nv.Length + ov.Length); B(type);
            B((byte)(chars ? nv.Length / 2 : nv.Length)); M.Write(nv); B((byte)(chars ? ov.Length / 2 : ov.Length)); M.Write(ov);
        }
        /// <summary>
        /// Every exception but TSqlException gets number 50000, and every error gets severity 16,
        /// where SQL Server gives each error its own number and severity.
        /// </summary>
        public void Error(Exception e) => Error(e is TSqlException t ? t.Number : 50000, e.Message, 16);
        public void Error(int number, string msg, byte cls)
        {
            var b = new W(); b.I32(number); b.B(1); b.B(cls);
            if (msg.Length > 4000) msg = msg[..4000];
            // State and line number are always 1 here; SQL Server reports the actual ones.
            b.U16(msg.Length); b.M.Write(U.GetBytes(msg)); b.BStr("AdsPanel-SqlServer"); b.BStr(""); b.I32(1);
            B(0xAA); U16(b.M.Length); M.Write(b.M.ToArray());
        }
    }
}
