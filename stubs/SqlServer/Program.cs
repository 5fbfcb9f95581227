// Stand-in for SQL Server: a TDS server on 127.0.0.1 that runs the T-SQL it gets on PostgreSQL.
// Usage: SqlServer [--port 14330] [--pg "Host=127.0.0.1;Username=..;Password=.."] --database NAME=FOLDER [--database ...]
// Each database is created afresh and loaded from its folder's *.sql files; a login picks one by its database
// name (Initial Catalog); an empty or unknown name gets the first. On PostgreSQL each is NAME_PORT, so stand-ins on
// other ports keep their own.
using System.Net;
using System.Net.Sockets;
using Npgsql;
using SqlServerStandIn;

int port = 14330;
string pg = TSqlEngine.DefaultServer;
var dbs = new List<(string Name, string Folder)>();
for (int i = 0; i < args.Length; i++)
    switch (args[i])
    {
        case "--port": port = int.Parse(args[++i]); break;
        case "--pg": pg = args[++i]; break;
        case "--database": var kv = args[++i].Split('=', 2); dbs.Add((kv[0], kv[1])); break;
        default: port = int.Parse(args[i]); break;
    }
void Log(string m) => Console.WriteLine($"{DateTime.Now:HH:mm:ss} {m}");
foreach (var (name, folder) in dbs)
{
    int n = TSqlEngine.LoadDatabase(pg, name + "_" + port, folder, Log);
    Log($"database {name} loaded from {folder}" + (n > 0 ? $" with {n} failed batches" : ""));
}
NpgsqlConnection Open(string db)
{
    var (name, _) = dbs.FirstOrDefault(d => string.Equals(d.Name, db, StringComparison.OrdinalIgnoreCase));
    var c = new NpgsqlConnection(TSqlEngine.ConnectionString(pg, (name ?? (dbs.Count > 0 ? dbs[0].Name : db)) + "_" + port));
    c.Open();
    return c;
}
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Log($"listening on 127.0.0.1:{port}");
while (true)
{
    var client = listener.AcceptTcpClient();
    client.NoDelay = true;
    new Thread(() => new TdsSession(client.GetStream(), Open, Log).Run()) { IsBackground = true }.Start();
}
