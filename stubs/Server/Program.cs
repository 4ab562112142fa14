// Stand-in for the app's backend, written for this build: the HTTPS server and the routes the app calls
// (shared/server-protocol.md §3), under /jobsite-{code}/api/ where {code} is the site code typed at registration.
// Start: dotnet run --project stubs/Server -- --urls https://127.0.0.1:7443 --data DIR --cert CERT.pfx [--cert-password PW] [--seed FILE]
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Communication;
using ZalreTia.Server;
using ForbiddenReason = ZalreTia.CommonNoninjectables.Enums.ForbiddenReason;
using ResetReason = ZalreTia.CommonNoninjectables.Enums.MobileAppFactoryResetReason;

var builder = WebApplication.CreateBuilder(args);
string dataDir = Path.GetFullPath(builder.Configuration["data"] ?? "server-data");
string seedFile = builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
string certFile = builder.Configuration["cert"];
string certPassword = builder.Configuration["cert-password"];
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("https://127.0.0.1:7443");
}
builder.WebHost.ConfigureKestrel(kestrel =>
{
    // The whole SQLite file comes up in one diagnostics upload.
    kestrel.Limits.MaxRequestBodySize = 512L * 1024 * 1024;
    if (!string.IsNullOrEmpty(certFile))
    {
        kestrel.ConfigureHttpsDefaults(https => https.ServerCertificate = X509CertificateLoader.LoadPkcs12FromFile(certFile, certPassword));
    }
});
builder.Logging.SetMinimumLevel(LogLevel.Warning);

var store = new Store(dataDir, seedFile);
var app = builder.Build();

app.Use(async (ctx, next) =>
{
    await next();
    Console.WriteLine($"{DateTime.UtcNow:HH:mm:ss.fff} {ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
});

var api = app.MapGroup("/jobsite-{code}/api");
// An unknown site code has no host (jobsite-<code>.example does not resolve): the connection drops.
api.AddEndpointFilter(async (ctx, next) =>
{
    if (store.SiteExists((string)ctx.HttpContext.GetRouteValue("code")))
    {
        return await next(ctx);
    }
    ctx.HttpContext.Abort();
    return Results.Empty;
});

#region Registration and user
api.MapGet("diagnostic/IsServerConnectionAvailable", () => Envelope(true));

api.MapPost("deviceRegistration/Register", async (HttpContext ctx, string code) =>
{
    var registration = await Body<DeviceRegistrationDto>(ctx);
    string deviceId = ctx.Request.Headers["DeviceId"];
    lock (store.Lock)
    {
        string password = store.PasswordForSite(code).Trim();
        string expected = password.Length == 0 ? "" : BitConverter.ToString(SHA512.HashData(Encoding.UTF8.GetBytes(password)));
        bool accepted = !string.IsNullOrEmpty(deviceId) && registration?.PassCode == expected;
        if (accepted)
        {
            store.RegisterDevice(deviceId, code, registration.Metadata);
        }
        return Envelope(accepted);
    }
});

api.MapGet("users", (HttpContext ctx, string code) => ForUser(ctx, code, true, (user, device) => Envelope(store.UserModel(user, device))));

api.MapGet("users/GetAvailableJobsiteForUser", (HttpContext ctx, string code) => ForUser(ctx, code, true, (user, _) => Envelope(store.JobsitesOf(user))));

api.MapGet("users/ClearMessage", (HttpContext ctx, string code) => ForUser(ctx, code, false, (user, _) =>
{
    bool hadMessage = !string.IsNullOrEmpty((string)user["User"]["Message"]);
    user["User"]["Message"] = "";
    store.Save();
    return Envelope(hadMessage);
}));

api.MapGet("users/AuthenticateHelpUser", (HttpContext ctx, string code) => ForUser(ctx, code, false, (user, _) => Envelope(store.NewHelpToken(user))));

app.MapGet("/jobsite-{code}/MobileHelp/HelpForMobile", (string code, string token) =>
{
    string userName;
    lock (store.Lock)
    {
        userName = store.SiteExists(code) ? store.HelpTokenUserName(token) : null;
    }
    return userName == null
        ? Results.Content("<html><body><h1>Help</h1><p>The help link has expired. Open help from the app again.</p></body></html>", "text/html", statusCode: 403)
        : Results.Content($"<html><body><h1>Help for {System.Net.WebUtility.HtmlEncode(userName)}</h1><p>Site {System.Net.WebUtility.HtmlEncode(code)}: register the device, download the data, record timesheets, movements, inspections and requests, then synchronize.</p></body></html>", "text/html");
});

api.MapGet("defaultTranslation/GetDefaultTranslations/{culture?}", (string culture) =>
{
    lock (store.Lock)
    {
        return Envelope(store.GetTranslations(culture));
    }
});
#endregion

#region Privacy policy
api.MapGet("PrivacyPolicy/IsAccepted", (HttpContext ctx, string code) => ForUser(ctx, code, false, (user, _) => Envelope((bool?)user["PrivacyPolicyAccepted"] ?? false)));

api.MapGet("PrivacyPolicy/Accept", (HttpContext ctx, string code) => ForUser(ctx, code, false, (user, _) =>
{
    user["PrivacyPolicyAccepted"] = true;
    user["PrivacyPolicyAcceptedUtc"] = DateTime.UtcNow;
    store.Save();
    return Envelope(true);
}));

api.MapGet("PrivacyPolicy/GetPdf", (HttpContext ctx, string code) => ForUser(ctx, code, false, (user, _) => Results.File(Pdf(
[
    "Privacy policy",
    $"Site {code}, user {(string)user["User"]["UserName"]}",
    "This server keeps what the app sends: timesheets, movements, inspections, requests,",
    "pictures, signatures and diagnostic logs, in its data folder on this machine.",
    "Nothing is passed on to anyone else."
]), "application/pdf", "PrivacyPolicy.pdf")));
#endregion

#region Sync
api.MapPost("syncData/GetSyncData", async (HttpContext ctx, string code) =>
{
    var dates = await Body<SyncDatesDto>(ctx);
    return ForJobsite(ctx, code, true, (jobsiteId, _) => Envelope(store.GetSyncData(jobsiteId, Ticks(dates?.LastSyncDateUtcTicks))));
});

api.MapPost("syncData/NewDataExists", async (HttpContext ctx, string code) =>
{
    var dates = await Body<SyncDatesDto>(ctx);
    return ForJobsite(ctx, code, false, (jobsiteId, _) => Envelope(store.NewDataExists(jobsiteId, Ticks(dates?.LastSyncDateUtcTicks))));
});

api.MapPost("syncData/UploadLemData", async (HttpContext ctx, string code) =>
{
    var data = await Body<UploadLemDataDto>(ctx);
    return ForJobsite(ctx, code, false, (jobsiteId, _) => Envelope(store.UploadLem(jobsiteId, data)));
});

api.MapPost("syncData/UploadMovementData", async (HttpContext ctx, string code) =>
{
    var data = await Body<UploadMovementDataDto>(ctx);
    return ForJobsite(ctx, code, false, (jobsiteId, _) => Envelope(store.UploadMovement(jobsiteId, data)));
});

api.MapPost("syncData/UploadInspectionData", async (HttpContext ctx, string code) =>
{
    var data = await Body<UploadInspectionDataDto>(ctx);
    return ForJobsite(ctx, code, false, (jobsiteId, _) => Envelope(store.UploadInspection(jobsiteId, data)));
});

api.MapPost("syncData/UploadRequestData", async (HttpContext ctx, string code) =>
{
    var data = await Body<UploadRequestDataDto>(ctx);
    return ForJobsite(ctx, code, false, (jobsiteId, user) => Envelope(store.UploadRequest(jobsiteId, data, (string)user["User"]["Id"])));
});

api.MapPost("syncData/UploadScaffoldWorkLogData", async (HttpContext ctx, string code) =>
{
    var data = await Body<ScaffoldWorkLogModel>(ctx);
    return ForJobsite(ctx, code, false, (jobsiteId, _) => Envelope(store.UploadScaffoldWorkLog(jobsiteId, data)));
});

api.MapPost("syncData/UploadPictures", async (HttpContext ctx, string code) =>
{
    var picture = await Body<UploadPictureDto>(ctx);
    return ForJobsite(ctx, code, false, (jobsiteId, user) =>
    {
        (string owner, string id) = picture?.ScaffoldId != null ? ("scaffold", picture.ScaffoldId)
            : picture?.WorkPackageId != null ? ("workpackage", picture.WorkPackageId)
            : picture?.InspectionId != null ? ("inspection", picture.InspectionId)
            : picture?.RequestId != null ? ("request", picture.RequestId)
            : picture?.MovementId != null ? ("movement", picture.MovementId) : (null, null);
        if (owner == null || !long.TryParse(id, out _) || picture.Picture == null || picture.Picture.Length == 0)
        {
            return Envelope(null, status: 400);
        }
        string file = store.SaveFiles("pictures", $"{jobsiteId}-{owner}-{id}-{DateTime.UtcNow.Ticks}", [picture.Picture]).Single();
        File.AppendAllText(Path.Combine(store.DataDir, "pictures", "index.jsonl"), JsonConvert.SerializeObject(new
        {
            File = file, JobsiteId = jobsiteId, UserId = (string)ctx.Request.Headers["UserId"], picture.ScaffoldId, picture.WorkPackageId,
            picture.InspectionId, picture.RequestId, picture.MovementId, picture.Path, picture.Comment, ReceivedUtc = DateTime.UtcNow
        }) + "\n");
        return Envelope(new UploadPictureDto
        {
            ScaffoldId = picture.ScaffoldId, WorkPackageId = picture.WorkPackageId, InspectionId = picture.InspectionId,
            RequestId = picture.RequestId, MovementId = picture.MovementId, Comment = picture.Comment, Path = file
        });
    });
});
#endregion

#region Diagnostics
api.MapPost("diagnostic/UploadLogs", async (HttpContext ctx) =>
{
    var logs = await Body<List<LogDto>>(ctx) ?? [];
    lock (store.Lock)
    {
        Directory.CreateDirectory(Path.Combine(store.DataDir, "logs"));
        File.AppendAllLines(Path.Combine(store.DataDir, "logs", "uploaded-logs.jsonl"),
            logs.Select(log => JsonConvert.SerializeObject(new { DeviceId = (string)ctx.Request.Headers["DeviceId"], Log = log })));
    }
    return Envelope(logs.LastOrDefault());
});

api.MapPost("diagnostic/UploadLogsAsStream", async (HttpContext ctx, string fileName) =>
{
    string name = Store.SafeName(string.IsNullOrEmpty(fileName) ? $"{(string)ctx.Request.Headers["DeviceId"]}-{DateTime.UtcNow.Ticks}.bin" : fileName);
    string dir = Path.Combine(store.DataDir, "logs");
    Directory.CreateDirectory(dir);
    string path = Path.Combine(dir, name);
    if (File.Exists(path))
    {
        path = Path.Combine(dir, $"{DateTime.UtcNow.Ticks}-{name}");
    }
    await using (var file = File.Create(path))
    {
        await ctx.Request.Body.CopyToAsync(file);
    }
    return Envelope(new LogDto
    {
        Timestamp = DateTime.UtcNow,
        Level = "Information",
        Message = $"Stored {Path.GetFileName(path)} ({new FileInfo(path).Length} bytes)",
        MobileAppUserId = ctx.Request.Headers["MobileAppUserId"],
        ShortInstallationId = ((string)ctx.Request.Headers["DeviceId"] ?? "").Split('-')[0]
    });
});
#endregion

Console.WriteLine($"ZalreTia stand-in server: data in {dataDir}");
app.Run();

#region Helpers
// The envelope the client reads with JsonConvert: {"MobileAppFactoryResetReason":0,"Data":...}.
static IResult Envelope(object data, ResetReason reason = ResetReason.NotSet, int status = 200)
    => Results.Content(JsonConvert.SerializeObject(new CommunicationDto<object> { MobileAppFactoryResetReason = reason, Data = data }), "application/json", Encoding.UTF8, status);

// A 403 body is the bare ForbiddenReason, as the client parses it.
static IResult Forbidden(ForbiddenReason reason) => Results.Content(((int)reason).ToString(), "application/json", Encoding.UTF8, 403);

static async Task<T> Body<T>(HttpContext ctx)
{
    using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
    string text = await reader.ReadToEndAsync();
    try
    {
        return JsonConvert.DeserializeObject<T>(text);
    }
    catch (JsonException)
    {
        return default;
    }
}

static long Ticks(string ticks) => long.TryParse(ticks, out long value) ? value : 0;

// Runs the action for the user of the registered device; an unknown device gets the reset reason
// UserIsNotRegistered where the client reads one (users, jobsites, GetSyncData), else 403.
IResult ForUser(HttpContext ctx, string code, bool resetIfUnknown, Func<JObject, JObject, IResult> action)
{
    lock (store.Lock)
    {
        JObject user = store.UserOfDevice(ctx.Request.Headers["DeviceId"], code, out JObject device);
        if (user == null)
        {
            return resetIfUnknown ? Envelope(null, ResetReason.UserIsNotRegistered) : Forbidden(ForbiddenReason.UserIsNotRegistered);
        }
        return action(user, device);
    }
}

// As ForUser, for the jobsite of the MobileJobsiteId header, which must be one of the user's.
IResult ForJobsite(HttpContext ctx, string code, bool resetIfUnknown, Func<string, JObject, IResult> action)
    => ForUser(ctx, code, resetIfUnknown, (user, _) =>
    {
        string jobsiteId = ctx.Request.Headers["MobileJobsiteId"];
        return store.HasJobsite(user, jobsiteId) ? action(jobsiteId, user) : Forbidden(ForbiddenReason.UserRemovedFromJobsite);
    });

// A one-page PDF with the given lines in Helvetica.
static byte[] Pdf(string[] lines)
{
    var text = new StringBuilder("BT /F1 18 Tf 50 790 Td");
    for (int i = 0; i < lines.Length; i++)
    {
        string line = lines[i].Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        text.Append(i == 0 ? $" ({line}) Tj /F1 11 Tf" : $" 0 -{(i == 1 ? 30 : 16)} Td ({line}) Tj");
    }
    text.Append(" ET");
    string[] objects =
    [
        "<< /Type /Catalog /Pages 2 0 R >>",
        "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
        "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
        $"<< /Length {Encoding.Latin1.GetByteCount(text.ToString())} >>\nstream\n{text}\nendstream",
        "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
    ];
    var pdf = new StringBuilder("%PDF-1.4\n");
    var offsets = new List<int>();
    for (int i = 0; i < objects.Length; i++)
    {
        offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
        pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
    }
    int xref = Encoding.Latin1.GetByteCount(pdf.ToString());
    pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
    foreach (int offset in offsets)
    {
        pdf.Append($"{offset:D10} 00000 n \n");
    }
    pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
    return Encoding.Latin1.GetBytes(pdf.ToString());
}
#endregion
