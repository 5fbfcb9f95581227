// Stand-in for the host's web services, one HTTP program on 127.0.0.1 (the host's settings point
// FormPlugin.WebApiUrl at it):
// - the host SDK's web API: exec_sql / exec_sql_query / exec_sql_webtoken (rows as [[v,...],...]),
//   exec_proc / exec_sql_dataset ({is_succeeded, msg, tables}) and the REST routes the plug-in calls, all
//   run on the central database (Central.cs: a PostgreSQL database loaded fresh from central/*.sql at start,
//   its T-SQL run through the SQL Server stand-in's engine);
// - the update server: GET /files/<name> serves the files folder given on the command line (Ads.xml, ad
//   and announcement pictures), PUT /files/<name> stores one there;
// - the tax (POSAPI / e-barimt), insurance (EMD) and payment (QPay) services: each answers from the
//   central database's tables (central/03_services.sql), which a test or try fills through exec_sql.
//   Sign-in answers a token to any filled user; payment answers unpaid.
// Usage: Services [--port 5080] [--files DIR] [--central DIR] [--data DIR] [--pg CONNECTIONSTRING] [--db NAME (central_PORT)]
using System.Data;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Services;

Dictionary<string, string> opt = new(StringComparer.OrdinalIgnoreCase)
{
    ["port"] = "5080",
    ["files"] = Path.Combine(AppContext.BaseDirectory, "files"),
    ["central"] = Path.Combine(AppContext.BaseDirectory, "central"),
    ["pg"] = "Host=127.0.0.1;Port=5432;Username=services;Password=services;Database=postgres",
};
for (int i = 0; i + 1 < args.Length; i += 2)
    opt[args[i].TrimStart('-')] = args[i + 1];
// One central database a port, so stand-ins of other work trees on this machine keep theirs.
opt.TryAdd("db", "central_" + opt["port"]);

// The port is checked before the database is touched: a second stand-in on a taken port stops here.
try
{
    using System.Net.Sockets.TcpClient probe = new System.Net.Sockets.TcpClient();
    probe.Connect(System.Net.IPAddress.Loopback, int.Parse(opt["port"]));
    Console.WriteLine("port " + opt["port"] + " is in use: another services stand-in runs there");
    return 1;
}
catch (System.Net.Sockets.SocketException)
{
    // Nothing listens there: the port is free.
}

string filesDir = Path.GetFullPath(opt["files"]);
Directory.CreateDirectory(filesDir);
Central central = new Central(opt["pg"], opt["db"]);
central.LoadFresh(opt["central"]);
// Rows a try brings along (--data DIR: *.sql files of T-SQL batches, run after the schema).
if (opt.TryGetValue("data", out string dataDir) && dataDir.Length > 0)
    foreach (string file in Directory.GetFiles(dataDir, "*.sql").Order(StringComparer.Ordinal))
        foreach (string batch in System.Text.RegularExpressions.Regex.Split(File.ReadAllText(file), @"^\s*GO\s*;?\s*$",
                     System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            if (batch.Trim().Length > 0)
                central.Batch(batch, new List<SqlParam>());

WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
builder.WebHost.UseUrls("http://127.0.0.1:" + opt["port"]);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
WebApplication app = builder.Build();
// One log line a call: time, method, route, status.
app.Use(async (ctx, next) =>
{
    await next();
    Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + ctx.Request.Method + " " + ctx.Request.Path + " " + ctx.Response.StatusCode);
});

// The SDK's connectivity check reads the root.
app.MapGet("/", () => "AdsPanel services stand-in");

// ---- The web API: SQL text and procedures on the central database ----
foreach (string method in new[] { "exec_sql", "exec_sql_query", "exec_sql_webtoken", "ws/ws_local_warehouse_id.php" })
    app.MapPost("/" + method, async (HttpContext ctx) =>
    {
        SqlInput input = SqlInput.Parse(await Body(ctx));
        try
        {
            List<DataTable> sets = method.EndsWith(".php") ? central.Procedure(input.Query, input.Params) : central.Batch(input.Query, input.Params);
            return Results.Text(Json.Rows(sets.FirstOrDefault(t => t.Columns.Count > 0)), "application/json");
        }
        catch (Exception ex)
        {
            Console.WriteLine(method + ": " + ex.Message + " | " + input.Query);
            return Results.Text(ex.Message, statusCode: 500);
        }
    });

// Procedures and data sets: {is_succeeded, msg, tables}. A query that is a REST route of the web API
// (webapi_dbres_fill_full with a route) runs the procedure that route stands for.
Dictionary<string, string> routeProcedures = new(StringComparer.OrdinalIgnoreCase)
{
    ["api/ads/get_for_today"] = "ads.get_for_today",
    ["Exclusive/Ad/PanelAdsFillList"] = "ads.PanelAdsFillList",
};
IResult Tables(Func<List<DataTable>> run)
{
    try
    {
        return Results.Text(Json.Tables(true, string.Empty, run()), "application/json");
    }
    catch (Exception ex)
    {
        Console.WriteLine("  " + ex.Message);
        return Results.Text(Json.Tables(false, ex.Message, new List<DataTable>()), "application/json");
    }
}
app.MapPost("/exec_proc", async (HttpContext ctx) =>
{
    SqlInput input = SqlInput.Parse(await Body(ctx));
    return Tables(() => central.Procedure(routeProcedures.GetValueOrDefault(input.Query.Trim(), input.Query), input.Params));
});
app.MapPost("/exec_sql_dataset", async (HttpContext ctx) =>
{
    SqlInput input = SqlInput.Parse(await Body(ctx));
    string query = input.Query.Trim();
    if (routeProcedures.TryGetValue(query, out string procedure))
        return Tables(() => central.Procedure(procedure, input.Params));
    return Tables(() => central.Dataset(query, input.Params));
});
foreach (KeyValuePair<string, string> route in routeProcedures)
    app.MapPost("/" + route.Key, async (HttpContext ctx) =>
    {
        SqlInput input = SqlInput.Parse(await Body(ctx));
        return Tables(() => central.Procedure(route.Value, input.Params));
    });

// ---- The update server: files from the folder given on the command line ----
app.MapGet("/files/{**name}", (string name) =>
{
    string path = Path.GetFullPath(Path.Combine(filesDir, name));
    if (!path.StartsWith(filesDir + Path.DirectorySeparatorChar) || !File.Exists(path))
        return Results.NotFound();
    string type = Path.GetExtension(path).ToLowerInvariant() switch
    {
        ".xml" => "application/xml", ".jpg" or ".jpeg" => "image/jpeg", ".png" => "image/png", ".bmp" => "image/bmp", ".gif" => "image/gif",
        _ => "application/octet-stream"
    };
    return Results.File(path, type);
});
app.MapPut("/files/{**name}", async (string name, HttpContext ctx) =>
{
    string path = Path.GetFullPath(Path.Combine(filesDir, name));
    if (!path.StartsWith(filesDir + Path.DirectorySeparatorChar))
        return Results.BadRequest();
    Directory.CreateDirectory(Path.GetDirectoryName(path));
    using (FileStream file = File.Create(path))
        await ctx.Request.Body.CopyToAsync(file);
    return Results.Text("stored " + name);
});

// ---- Sign-in (plain stand-ins) ----
app.MapPost("/orion/token", () => Json.Object(new { is_succeeded = true, msg = "", data = "orion-" + Guid.NewGuid().ToString("N") }));
app.MapPost("/emd/token", async (HttpContext ctx) =>
{
    JsonNode body = await Body(ctx);
    bool filled = !string.IsNullOrWhiteSpace(Str(body, "username")) && !string.IsNullOrWhiteSpace(Str(body, "password"));
    return filled
        ? Json.Object(new { success = true, message = "", access_token = "emd-" + Guid.NewGuid().ToString("N"), expires_in = 3600 })
        : Json.Object(new { success = false, message = "username and password are required", status_code = 401 });
});

// ---- Tax office (POSAPI / e-barimt) ----
app.MapPost("/posapi/getInformation", () =>
{
    DataTable t = central.Query("SELECT TOP 1 register_no FROM dbo.posapi_terminal ORDER BY id DESC");
    return t.Rows.Count == 0
        ? Json.Object(new { success = false, registerNo = "", message = "the terminal is not registered" })
        : Json.Object(new { success = true, registerNo = t.Rows[0][0].ToString(), message = "" });
});
app.MapPost("/posapi/districts", () =>
{
    DataTable t = central.Query("SELECT aimag_code, soum_code, is_inactive FROM dbo.posapi_district ORDER BY aimag_code, soum_code");
    return Json.Object(new { rows = t.Rows.Cast<DataRow>().Select(r => new { aimag_code = r[0].ToString(), soum_code = r[1].ToString(), is_inactive = Convert.ToBoolean(r[2]) }) });
});
app.MapPost("/posapi/put", async (HttpContext ctx) =>
{
    JsonNode body = await Body(ctx);
    central.Query("INSERT INTO dbo.posapi_vat_receipt (bill_id, record_no) VALUES (@bill_id, @record_no)",
        P("@bill_id", Str(body, "billId")), P("@record_no", Str(body, "recordNo")));
    return Json.Object(new { success = true, message = "", result = true });
});
app.MapPost("/posapi3/exchangeUrls", async (HttpContext ctx) =>
{
    JsonNode body = await Body(ctx);
    DataTable t = central.Query("SELECT url FROM dbo.posapi3_exchange_url WHERE base_url = @base_url ORDER BY id", P("@base_url", Str(body, "baseUrl")));
    return Json.Object(new { urls = t.Rows.Cast<DataRow>().Select(r => new { url = r[0].ToString() }) });
});
app.MapPost("/posapi3/exchangeUrls/create", async (HttpContext ctx) =>
{
    JsonNode body = await Body(ctx);
    central.Query("INSERT INTO dbo.posapi3_exchange_url (base_url, url) VALUES (@base_url, @base_url)", P("@base_url", Str(body, "baseUrl")));
    return Json.Object(new { success = true, message = "", result = true });
});
app.MapPost("/posapi3/exchangeUrls/delete", async (HttpContext ctx) =>
{
    JsonNode body = await Body(ctx);
    DataTable t = central.Query("SELECT COUNT(*) FROM dbo.posapi3_exchange_url WHERE base_url = @base_url", P("@base_url", Str(body, "baseUrl")));
    central.Query("DELETE FROM dbo.posapi3_exchange_url WHERE base_url = @base_url", P("@base_url", Str(body, "baseUrl")));
    bool deleted = Convert.ToInt32(t.Rows[0][0]) > 0;
    return Json.Object(new { success = deleted, message = deleted ? "" : "no exchange URL for this box", result = deleted });
});
app.MapPost("/posapi3/emiinsanBox", async (HttpContext ctx) =>
{
    JsonNode body = await Body(ctx);
    DataTable t = central.Query("SELECT is_set FROM dbo.posapi3_emiinsan_box WHERE base_url = @base_url", P("@base_url", Str(body, "baseUrl")));
    return Json.Object(new { success = true, message = "", result = t.Rows.Count > 0 && Convert.ToBoolean(t.Rows[0][0]) });
});
app.MapPost("/posapi3/emiinsanBox/set", async (HttpContext ctx) =>
{
    JsonNode body = await Body(ctx);
    bool value = body?["value"]?.GetValue<bool>() ?? false;
    central.Query("DELETE FROM dbo.posapi3_emiinsan_box WHERE base_url = @base_url", P("@base_url", Str(body, "baseUrl")));
    central.Query("INSERT INTO dbo.posapi3_emiinsan_box (base_url, is_set) VALUES (@base_url, @is_set)", P("@base_url", Str(body, "baseUrl")), P("@is_set", value));
    return Json.Object(new { success = true, message = "", result = value });
});
app.MapPost("/ebarimt/merchantTin", async (HttpContext ctx) =>
{
    JsonNode body = await Body(ctx);
    DataTable t = central.Query("SELECT merchant_tin FROM dbo.tax_taxpayer WHERE regno = @regno", P("@regno", Str(body, "regno")));
    return t.Rows.Count == 0 || t.Rows[0][0] is DBNull
        ? Json.Object(new { is_succeeded = false, msg = "no merchant TIN for this register number", data = "" })
        : Json.Object(new { is_succeeded = true, msg = "", data = t.Rows[0][0].ToString() });
});
app.MapPost("/ebarimt/taxpayer", async (HttpContext ctx) =>
{
    JsonNode body = await Body(ctx);
    DataTable t = central.Query("SELECT citypayer, vatpayer FROM dbo.tax_taxpayer WHERE regno = @regno", P("@regno", Str(body, "regno")));
    return t.Rows.Count == 0
        ? Json.Object(new { found = false, citypayer = false, vatpayer = false })
        : Json.Object(new { found = true, citypayer = Convert.ToBoolean(t.Rows[0][0]), vatpayer = Convert.ToBoolean(t.Rows[0][1]) });
});

// ---- Insurance (EMD) ----
app.MapPost("/emd/checkJorSent", async (HttpContext ctx) =>
{
    JsonNode body = await Body(ctx);
    DataTable t = central.Query("SELECT COUNT(*) FROM dbo.emd_jor_sent WHERE jor_no = @jor_no AND office_org_no = @office_org_no",
        P("@jor_no", Str(body, "jorNo")), P("@office_org_no", Str(body, "officeOrgNo")));
    return Json.Object(new { success = true, message = "", result = Convert.ToInt32(t.Rows[0][0]) > 0, status_code = 200 });
});
app.MapPost("/emd/checkPosRno", async (HttpContext ctx) =>
{
    JsonNode body = await Body(ctx);
    DataTable t = central.Query("SELECT check_status, ins_amt FROM dbo.emd_receipt_check WHERE receipt_code = @receipt_code ORDER BY id", P("@receipt_code", Str(body, "receiptCode")));
    return t.Rows.Count == 0
        ? Json.Object(new { success = false, message = "receipt not found", status_code = 404 })
        : Json.Object(new { success = true, message = "", status_code = 200, data = t.Rows.Cast<DataRow>().Select(r => new { checkStatus = r[0].ToString(), insAmt = r[1] is DBNull ? null : r[1] }) });
});
// The insurance ministry's data-balance submit (FSendDataToEMYaam): keeps each submission; one already
// seen under the same idempotency key is answered as reused.
app.MapPost("/xes/data_balance/submit", async (HttpContext ctx) =>
{
    JsonNode body = await Body(ctx);
    string key = Str(body, "idempotency_key");
    int rows = (body?["rows"] as JsonArray)?.Count ?? 0;
    DataTable seen = central.Query("SELECT id FROM dbo.emd_data_balance WHERE idempotency_key = @key", P("@key", key));
    bool reused = seen.Rows.Count > 0;
    if (!reused)
        central.Query("INSERT INTO dbo.emd_data_balance (balance_date, idempotency_key, row_total, body) VALUES (@balance_date, @key, @row_total, @body)",
            P("@balance_date", Str(body, "balance_date")), P("@key", key), P("@row_total", rows), P("@body", body?.ToJsonString() ?? ""));
    int id = Convert.ToInt32(central.Query("SELECT id FROM dbo.emd_data_balance WHERE idempotency_key = @key", P("@key", key)).Rows[0][0]);
    return Json.Object(new { success = true, message = "", data = new { id, status = "received", row_total = rows, batch_id = id, reused } });
});
// FSetNDCred's reachability check of the insurance service.
app.MapPost("/data.php", () => Results.Text("ok"));

// ---- Payment (QPay) ----
app.MapPost("/qpay/bankAccount", async (HttpContext ctx) =>
{
    JsonNode body = await Body(ctx);
    DataTable t = central.Query("SELECT iban, holder_name FROM dbo.qpay_bank_account WHERE account_number = @account_number",
        P("@account_number", Str(body, "accountNumber")));
    return t.Rows.Count == 0
        ? Json.Object(new { success = false, message = "bank account not found", iban = "", name = "" })
        : Json.Object(new { success = true, message = "", iban = t.Rows[0][0].ToString(), name = t.Rows[0][1].ToString() });
});
// The payment request: kept, and answered unpaid.
app.MapPost("/Qpaycall.Req_Full", async (HttpContext ctx) =>
{
    JsonNode body = await Body(ctx);
    bool withLink = body?["withLink"]?.GetValue<bool>() ?? false;
    central.Query("INSERT INTO dbo.qpay_request (with_link, payment_status) VALUES (@with_link, 'NOT_PAID')", P("@with_link", withLink));
    int id = Convert.ToInt32(central.Query("SELECT MAX(id) FROM dbo.qpay_request").Rows[0][0]);
    return Json.Object(new { is_succeeded = true, msg = "", invoice_id = id, paid = false, payment_status = "NOT_PAID" });
});

Console.WriteLine("services stand-in on http://127.0.0.1:" + opt["port"] + ", files from " + filesDir + ", central database " + opt["db"]);
app.Run();
return 0;

static async Task<JsonNode> Body(HttpContext ctx)
{
    string text = await new StreamReader(ctx.Request.Body, Encoding.UTF8).ReadToEndAsync();
    try { return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text); }
    catch (JsonException) { return null; }
}

static string Str(JsonNode body, string name)
{
    JsonNode node = body?[name];
    if (node == null) return null;
    return node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
}

static SqlParam P(string name, object value) => new SqlParam { Name = name, Value = value ?? DBNull.Value };
