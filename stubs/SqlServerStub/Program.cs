// Stand-in for SQL Server: a small TDS server on 127.0.0.1 that hands each SQL batch to SQLite (Microsoft.Data.Sqlite)
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

class Result
{
    public string[] Names;  // null: no result set, only a count
    public List<object[]> Rows;
    public long Count = -1;
    public string Error;
}

static class Program
{
    static string connStr;

    // SQL Server catalog views (sysobjects, syscolumns, systypes) over SQLite's schema.
    const string Views = @"
create temp view if not exists systypes(name, xtype, length) as values
    ('text', 35, 16), ('tinyint', 48, 1), ('smallint', 52, 2), ('int', 56, 4), ('real', 59, 4),
    ('datetime', 61, 8), ('float', 62, 8), ('ntext', 99, 16), ('bit', 104, 1), ('decimal', 106, 17),
    ('numeric', 108, 17), ('bigint', 127, 8), ('varbinary', 165, 8000), ('varchar', 167, 8000),
    ('binary', 173, 8000), ('char', 175, 8000), ('nvarchar', 231, 8000), ('nchar', 239, 8000);
create temp view if not exists sysobjects(id, name, type) as
    select rowid, name, 'U' from main.sqlite_master where type = 'table' and name not like 'sqlite_%';
create temp view if not exists syscolumns(id, name, xtype, length, isnullable) as
    select c.id, c.name, t.xtype, coalesce(c.len, t.length), c.nullable
    from (select o.id, p.name,
              lower(trim(substr(p.type, 1, instr(p.type || '(', '(') - 1))) as base,
              nullif(cast(substr(p.type, instr(p.type, '(') + 1) as integer), 0) as len,
              case when p.""notnull"" or p.pk then 0 else 1 end as nullable
          from sysobjects o, pragma_table_info(o.name) p) c
    join systypes t on t.name = coalesce((select s.name from systypes s
        where s.name = case c.base when 'integer' then 'int' else c.base end), 'varchar');";

    static void Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: SqlServerStub PORT DBFILE [SCRIPT.sql]");
            Environment.Exit(2);
        }
        int port = int.Parse(args[0]);
        connStr = new SqliteConnectionStringBuilder { DataSource = args[1], Pooling = false }.ToString();
        if (args.Length > 2)
        {
            using var db = new SqliteConnection(connStr);
            db.Open();
            Execute(db, File.ReadAllText(args[2]));
        }
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"listening on 127.0.0.1:{port}");
        Console.Out.Flush();
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        try
        {
            using (client)
            using (var db = new SqliteConnection(connStr))
            {
                db.Open();
                Execute(db, Views);
                var s = client.GetStream();
                while (true)
                {
                    byte[] data = ReadMessage(s, out byte type);
                    var w = new BinaryWriter(new MemoryStream());
                    if (type == 0x12)       // PRELOGIN: VERSION 11.0, ENCRYPTION = NOT_SUP
                        w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 11, 0, 0, 0, 0, 0, 2 });
                    else if (type == 0x10)  // LOGIN7
                        Login(w, data);
                    else if (type == 0x01)  // SQL batch: skip ALL_HEADERS
                    {
                        int skip = BitConverter.ToInt32(data, 0);
                        WriteResults(w, Run(db, Encoding.Unicode.GetString(data, skip, data.Length - skip)));
                    }
                    else if (type == 0x06)  // attention
                        Done(w, 0x20, 0);
                    else
                        WriteResults(w, new List<Result> { new Result { Error = $"SqlServerStub: unsupported TDS request type 0x{type:X2}" } });
                    w.Flush();
                    Send(s, ((MemoryStream)w.BaseStream).ToArray());
                }
            }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
    }

    static byte[] ReadMessage(Stream s, out byte type)
    {
        var msg = new MemoryStream();
        var header = new byte[8];
        while (true)
        {
            s.ReadExactly(header);
            type = header[0];
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            s.ReadExactly(body);
            msg.Write(body);
            if ((header[1] & 1) != 0)
                return msg.ToArray();
        }
    }

    static void Send(Stream s, byte[] body)
    {
        int pos = 0;
        byte id = 1;
        do
        {
            int len = Math.Min(4096 - 8, body.Length - pos);
            var p = new byte[len + 8];
            p[0] = 0x04;
            p[1] = (byte)(pos + len == body.Length ? 1 : 0);
            p[2] = (byte)((len + 8) >> 8);
            p[3] = (byte)(len + 8);
            p[6] = id++;
            Array.Copy(body, pos, p, 8, len);
            s.Write(p, 0, p.Length);
            pos += len;
        } while (pos < body.Length);
    }

    /// <summary>
    /// Any login succeeds here. The user name and password are never read, and the requested
    /// database name is echoed back unchecked, whereas SQL Server refuses an unknown login or
    /// database.
    /// </summary>
    static void Login(BinaryWriter w, byte[] data)
    {
        string dbName = "master";
        int offset = BitConverter.ToUInt16(data, 68), chars = BitConverter.ToUInt16(data, 70);
        if (chars > 0)
            dbName = Encoding.Unicode.GetString(data, offset, chars * 2);
        Token(w, 0xAD, t =>
        {
            t.Write((byte)1);
            t.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarChar(t, "SqlServerStub");
            t.Write(new byte[] { 11, 0, 0, 0 });
        });
        Token(w, 0xE3, t =>     // ENVCHANGE: database
        {
            t.Write((byte)1);
            BVarChar(t, dbName);
            BVarChar(t, "");
        });
        Done(w, 0, 0);
    }

    static List<Result> Run(SqliteConnection db, string sql)
    {
        var results = new List<Result>();
        try
        {
            // Only a batch that is a single sp_helpindex call on a quoted name takes this path.
            // Every other batch goes to SQLite as written, so T-SQL that SQLite does not
            // understand comes back as an error where SQL Server would run it.
            var m = Regex.Match(sql, @"^\s*(exec(ute)?\s+)?sp_helpindex\s+N?'([^']*)'\s*;?\s*$", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                results.Add(HelpIndex(db, m.Groups[3].Value));
                return results;
            }
            using var cmd = db.CreateCommand();
            cmd.CommandText = sql;
            using var r = cmd.ExecuteReader();
            do
            {
                if (r.FieldCount == 0)
                    continue;
                var names = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray();
                results.Add(new Result { Names = names, Rows = ReadRows(r) });
            } while (r.NextResult());
            if (results.Count == 0)
                results.Add(new Result { Count = r.RecordsAffected });
        }
        catch (Exception e)
        {
            results.Add(new Result { Error = e.Message });
        }
        return results;
    }

    static void Execute(SqliteConnection db, string sql)
    {
        using var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    static List<object[]> ReadRows(SqliteDataReader r)
    {
        var rows = new List<object[]>();
        while (r.Read())
        {
            var row = new object[r.FieldCount];
            r.GetValues(row);
            rows.Add(row);
        }
        return rows;
    }

    static List<object[]> Query(SqliteConnection db, string sql, string arg)
    {
        using var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        cmd.Parameters.AddWithValue("$a", arg);
        using var r = cmd.ExecuteReader();
        return ReadRows(r);
    }

    static Result HelpIndex(SqliteConnection db, string table)
    {
        var res = new Result { Names = new[] { "index_name", "index_description", "index_keys" }, Rows = new() };
        bool hasPk = false;
        foreach (var ix in Query(db, "select name, \"unique\", origin from pragma_index_list($a)", table))
        {
            bool pk = (string)ix[2] == "pk";
            hasPk |= pk;
            var keys = Query(db, "select name from pragma_index_info($a) order by seqno", (string)ix[0]);
            res.Rows.Add(new object[] { ix[0], Describe(pk, (long)ix[1] != 0), string.Join(", ", keys.Select(k => k[0])) });
        }
        var pkCols = Query(db, "select name from pragma_table_info($a) where pk > 0 order by pk", table);
        if (!hasPk && pkCols.Count > 0)
            res.Rows.Insert(0, new object[] { "PK_" + table, Describe(true, true), string.Join(", ", pkCols.Select(k => k[0])) });
        return res;
    }

    static string Describe(bool pk, bool unique) =>
        pk ? "clustered, unique, primary key located on PRIMARY"
        : unique ? "nonclustered, unique located on PRIMARY" : "nonclustered located on PRIMARY";

    static void WriteResults(BinaryWriter w, List<Result> results)
    {
        for (int i = 0; i < results.Count; i++)
        {
            var res = results[i];
            int more = i < results.Count - 1 ? 0x01 : 0;
            if (res.Error != null)
            {
                Token(w, 0xAA, t =>
                {
                    // Every failure is reported as error 50000, state 1, severity 16, carrying
                    // SQLite's message text. SQL Server would give that error's own number and
                    // severity instead.
                    t.Write(50000);
                    t.Write((byte)1);
                    t.Write((byte)16);
                    t.Write((ushort)res.Error.Length);
                    t.Write(Encoding.Unicode.GetBytes(res.Error));
                    BVarChar(t, "SqlServerStub");
                    BVarChar(t, "");
                    t.Write(1);
                });
                Done(w, 0x02 | more, 0);
            }
            else if (res.Names == null)
                Done(w, (res.Count >= 0 ? 0x10 : 0) | more, Math.Max(res.Count, 0));
            else
            {
                WriteResultSet(w, res);
                Done(w, 0x10 | more, res.Rows.Count);
            }
        }
    }

    // Column kinds: 'i' INTN(4), 'l' INTN(8), 'f' FLTN(8), 's' NVARCHAR(4000)
    static void WriteResultSet(BinaryWriter w, Result res)
    {
        int n = res.Names.Length;
        var kinds = new char[n];
        for (int c = 0; c < n; c++)
        {
            var values = res.Rows.Select(row => row[c]).Where(v => v is not DBNull).ToList();
            // Column types are inferred from the returned values, not from declared types as SQL
            // Server reports them. A column holding any text, blob or only NULLs is sent as
            // nvarchar, and any real value makes it float. Integers become int when all fit in 32
            // bits, otherwise bigint.
            kinds[c] = values.Count == 0 || values.Any(v => v is not long && v is not double) ? 's'
                : values.Any(v => v is double) ? 'f'
                : values.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? 'i' : 'l';
        }
        w.Write((byte)0x81);
        w.Write((ushort)n);
        for (int c = 0; c < n; c++)
        {
            w.Write(0);
            w.Write((ushort)0x0001);
            if (kinds[c] == 's')
            {
                w.Write((byte)0xE7);
                w.Write((ushort)8000);
                w.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 });
            }
            else
            {
                w.Write((byte)(kinds[c] == 'f' ? 0x6D : 0x26));
                w.Write((byte)(kinds[c] == 'i' ? 4 : 8));
            }
            BVarChar(w, res.Names[c]);
        }
        foreach (var row in res.Rows)
        {
            w.Write((byte)0xD1);
            for (int c = 0; c < n; c++)
            {
                object v = row[c];
                if (kinds[c] == 's')
                {
                    if (v is DBNull)
                    {
                        w.Write((ushort)0xFFFF);
                        continue;
                    }
                    string text = v is byte[] b ? Convert.ToHexString(b) : Convert.ToString(v, CultureInfo.InvariantCulture);
                    // Text is cut to 4000 characters and blobs are sent as hex text, whereas SQL
                    // Server returns stored values in full and binary columns as bytes.
                    var bytes = Encoding.Unicode.GetBytes(text.Length > 4000 ? text.Substring(0, 4000) : text);
                    w.Write((ushort)bytes.Length);
                    w.Write(bytes);
                }
                else if (v is DBNull)
                    w.Write((byte)0);
                else
                {
                    w.Write((byte)(kinds[c] == 'i' ? 4 : 8));
                    if (kinds[c] == 'i')
                        w.Write((int)(long)v);
                    else if (kinds[c] == 'l')
                        w.Write((long)v);
                    else
                        w.Write(Convert.ToDouble(v, CultureInfo.InvariantCulture));
                }
            }
        }
    }

    static void Token(BinaryWriter w, byte token, Action<BinaryWriter> body)
    {
        var ms = new MemoryStream();
        var t = new BinaryWriter(ms);
        body(t);
        t.Flush();
        w.Write(token);
        w.Write((ushort)ms.Length);
        w.Write(ms.ToArray());
    }

    static void BVarChar(BinaryWriter w, string s)
    {
        if (s.Length > 255)
            s = s.Substring(0, 255);
        w.Write((byte)s.Length);
        w.Write(Encoding.Unicode.GetBytes(s));
    }

    static void Done(BinaryWriter w, int status, long count)
    {
        w.Write((byte)0xFD);
        w.Write((ushort)status);
        w.Write((ushort)0);
        w.Write(count);
    }
}
