// Stand-in for the outside web services the app calls: wallpaper API, relay (register, unregister, feedback), promoted apps, reverse geocoding.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using BigGustave;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;

// Settings: --urls (default http://127.0.0.1:8780;https://127.0.0.1:8781), --data (default "data" in the working folder, which
// `dotnet run` sets to this folder): wallpapers/<category>/<image>
// (a category holding a file ".adult" is left out when adult=false), promoted/popularize_<region>.json
// and promoted/<appId>.png, places.csv (lat,lon,address); --cert (default appdata/servers.pfx in the working folder):
// the HTTPS certificate for relay.transfer.example, made once, with its public part beside it (servers.crt) for the
// devices to trust (WINRT_TRUSTED_CERT).
var b = WebApplication.CreateBuilder(args);
if (b.Configuration["urls"] == null) b.WebHost.UseUrls("http://127.0.0.1:8780;https://127.0.0.1:8781");
var pfx = Path.GetFullPath(b.Configuration["cert"] ?? "appdata/servers.pfx");
if (!File.Exists(pfx))
{
    using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
    var request = new CertificateRequest("CN=relay.transfer.example", key, HashAlgorithmName.SHA256);
    var names = new SubjectAlternativeNameBuilder();
    names.AddDnsName("relay.transfer.example");
    request.CertificateExtensions.Add(names.Build());
    using var made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
    Directory.CreateDirectory(Path.GetDirectoryName(pfx));
    File.WriteAllText(Path.ChangeExtension(pfx, ".crt"), made.ExportCertificatePem());
    File.WriteAllBytes(pfx, made.Export(X509ContentType.Pfx));
}
var cert = X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
b.WebHost.ConfigureKestrel(k => k.ConfigureHttpsDefaults(h => h.ServerCertificate = cert));
var app = b.Build();
var data = Path.GetFullPath(app.Configuration["data"] ?? "data");
var inv = CultureInfo.InvariantCulture;
var types = new FileExtensionContentTypeProvider();
IResult Send(string p) => File.Exists(p) ? Results.File(p, types.TryGetContentType(p, out var t) ? t : "application/octet-stream") : Results.NotFound();

// Wallpaper API: categories are the folders, wallpapers their images, newest first; ids are hashes of the names.
string Id(string s) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)))[..24];
long Time(FileSystemInfo f) => new DateTimeOffset(f.LastWriteTimeUtc).ToUnixTimeSeconds();
(string name, bool adult, FileInfo[] files)[] Cats() => Directory.Exists(Path.Combine(data, "wallpapers"))
    ? new DirectoryInfo(Path.Combine(data, "wallpapers")).GetDirectories().OrderBy(d => d.Name, StringComparer.Ordinal)
        .Select(d => (d.Name, File.Exists(Path.Combine(d.FullName, ".adult")), d.GetFiles().Where(f => f.Name[0] != '.' && types.TryGetContentType(f.Name, out var t) && t.StartsWith("image/"))
            .OrderByDescending(f => f.LastWriteTimeUtc).ThenBy(f => f.Name, StringComparer.Ordinal).ToArray())).ToArray()
    : [];
string Url(HttpRequest r, string cat, FileInfo f) => $"{r.Scheme}://{r.Host}/v1/wallpaper/image?id={Id(cat + "/" + f.Name)}";
bool Adult(Dictionary<string, string> a) => !"false".Equals(a.GetValueOrDefault("adult"), StringComparison.OrdinalIgnoreCase);
int Int(Dictionary<string, string> a, string k, int d) => int.TryParse(a.GetValueOrDefault(k), out var i) && i >= 0 ? i : d;

app.MapMethods("/v1/wallpaper/category", ["GET", "POST"], async (HttpRequest r) =>
{
    var a = await Args(r);
    var cats = Cats().Where(c => Adult(a) || !c.adult).Select((c, i) => new
    {
        id = Id(c.name), name = c.name, rname = c.name, count = c.files.Length, rank = i + 1,
        cover = c.files.Length > 0 ? Url(r, c.name, c.files[0]) : null,
        atime = c.files.Length > 0 ? Time(c.files[0]) : 0
    });
    return Results.Json(new { msg = "success", res = new { category = cats } });
});
async Task<IResult> Walls(HttpRequest r, string cat)
{
    var a = await Args(r);
    var list = Cats().Where(c => (Adult(a) || !c.adult) && (cat == null || Id(c.name) == cat))
        .SelectMany(c => c.files.Select(f => (c.name, f))).OrderByDescending(w => w.f.LastWriteTimeUtc)
        .Skip(a.GetValueOrDefault("first") == "1" ? 0 : Int(a, "skip", 0)).Take(Int(a, "limit", 30))
        .Select(w => new { id = Id(w.name + "/" + w.f.Name), wp = Url(r, w.name, w.f), preview = Url(r, w.name, w.f), img = Url(r, w.name, w.f),
            desc = Path.GetFileNameWithoutExtension(w.f.Name), atime = Time(w.f) });
    return Results.Json(new { msg = "success", res = new { wallpaper = list } });
}
app.MapMethods("/v1/wallpaper/wallpaper", ["GET", "POST"], (HttpRequest r) => Walls(r, null));
app.MapMethods("/v1/wallpaper/category/{id}/wallpaper", ["GET", "POST"], (HttpRequest r, string id) => Walls(r, id));
// The image itself; a PNG asked with `reso` (WxH) is scaled to fit it, each pixel from the nearest one of the original.
app.MapGet("/v1/wallpaper/image", (string id, string reso) =>
{
    var p = Cats().SelectMany(c => c.files.Where(f => Id(c.name + "/" + f.Name) == id)).FirstOrDefault()?.FullName ?? "";
    var r = (reso ?? "").Split('x').Select(s => int.TryParse(s, out var v) ? v : 0).ToArray();
    if (r.Length != 2 || r.Min() <= 0 || !p.EndsWith(".png", StringComparison.OrdinalIgnoreCase)) return Send(p);
    Png png;
    using (var s = File.OpenRead(p)) png = Png.Open(s);
    double k = Math.Min((double)r[0] / png.Width, (double)r[1] / png.Height);
    int w = Math.Max(1, (int)(png.Width * k)), h = Math.Max(1, (int)(png.Height * k));
    var img = PngBuilder.Create(w, h, true);
    for (var y = 0; y < h; y++)
        for (var x = 0; x < w; x++) img.SetPixel(png.GetPixel(Math.Min(png.Width - 1, (int)(x / k)), Math.Min(png.Height - 1, (int)(y / k))), x, y);
    return Results.Bytes(img.Save(), "image/png");
});

// Relay: each device's last registration (network id, address, OS); the answer lists the other live devices of its network.
var devices = new Dictionary<string, (string net, string ip, string os, DateTime seen)>();
foreach (var op in new[] { "register", "unregister" }) app.MapGet("/relayserver/" + op, (HttpRequest r) =>
{
    var q = r.Query;
    string dev = q["device_id"], net = q["net_id"].ToString();
    lock (devices)
    {
        devices.Remove(dev ?? "");
        if (op == "register" && !string.IsNullOrEmpty(dev))
            devices[dev] = (net, (string)q["ip"] ?? r.HttpContext.Connection.RemoteIpAddress?.ToString(), q["os_type"], DateTime.UtcNow);
        var peers = devices.Where(d => d.Key != dev && d.Value.net == net && d.Value.seen > DateTime.UtcNow.AddMinutes(-3))
            .Select(d => new { ip = d.Value.ip, device_id = d.Key, os_type = d.Value.os }).ToList();
        return Results.Json(new { peers });
    }
});

// Feedback, kept in memory: a POST of the app's form stores it and answers it with its new id; GET ?feedbackId= answers
// it with its reply; a POST ?feedbackId=&reply= (the service's side) sets that reply.
var feedback = new List<Dictionary<string, object>>();
app.MapMethods("/relayserver/feedback", ["GET", "POST"], async (HttpRequest r) =>
{
    var a = await Args(r);
    lock (feedback)
    {
        if (a.ContainsKey("feedbackId"))
        {
            var f = double.TryParse(a["feedbackId"], NumberStyles.Float, inv, out var id) && id >= 1 && id <= feedback.Count ? feedback[(int)id - 1] : null;
            if (f == null) return Results.NotFound();
            if (r.Method == "POST") f["reply"] = a.GetValueOrDefault("reply") ?? "";
            return Results.Json(f);
        }
        if (r.Method != "POST" || string.IsNullOrWhiteSpace(a.GetValueOrDefault("content"))) return Results.BadRequest();
        var m = new Dictionary<string, object>
        {
            ["feedbackId"] = feedback.Count + 1, ["createDate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", inv), ["content"] = a["content"], ["reply"] = "",
            ["app"] = a.GetValueOrDefault("app_id"), ["appVersion"] = a.GetValueOrDefault("app_ver"), ["deviceModel"] = a.GetValueOrDefault("device_model"),
            ["os"] = a.GetValueOrDefault("os_type"), ["osVersion"] = a.GetValueOrDefault("os_ver")
        };
        feedback.Add(m);
        return Results.Json(m);
    }
});

// Promoted apps: the region's list and the icons, as files of the data folder.
app.MapGet("/r/{name}", (string name) => Send(Path.Combine(data, "promoted", Path.GetFileName(name))));

// Reverse geocoding: the place of places.csv nearest to the asked "lat,lon", in the shape of each of the two services.
string Nearest(string at)
{
    double[] p = (at ?? "").Split(',').Select(s => double.TryParse(s, NumberStyles.Float, inv, out var v) ? v : double.NaN).ToArray();
    var file = Path.Combine(data, "places.csv");
    if (p.Length != 2 || p.Any(double.IsNaN) || !File.Exists(file)) return null;
    double D(double la, double lo) => Math.Pow(la - p[0], 2) + Math.Pow(Math.IEEERemainder(lo - p[1], 360) * Math.Cos(p[0] * Math.PI / 180), 2);
    return File.ReadLines(file).Select(l => l.Split(',', 3)).Where(x => x.Length == 3)
        .Select(x => (ok: double.TryParse(x[0], NumberStyles.Float, inv, out var la) & double.TryParse(x[1], NumberStyles.Float, inv, out var lo), la, lo, addr: x[2].Trim()))
        .Where(x => x.ok).OrderBy(x => D(x.la, x.lo)).Select(x => x.addr).FirstOrDefault();
}
app.MapGet("/maps/api/geocode/json", (string latlng) => Nearest(latlng) is string s
    ? Results.Json(new { results = new[] { new { formatted_address = s } }, status = "OK" })
    : Results.Json(new { results = Array.Empty<object>(), status = "ZERO_RESULTS" }));
app.MapGet("/geocoder/v2", (string location, string callback) =>
{
    var s = Nearest(location);
    var json = JsonSerializer.Serialize(s == null ? new { status = 1, result = (object)null } : new { status = 0, result = (object)new { formatted_address = s } });
    return string.IsNullOrEmpty(callback) ? Results.Text(json, "application/json") : Results.Text($"{callback}&&{callback}({json})", "text/javascript");
});

app.Run();

// The query's and the urlencoded form's fields.
static async Task<Dictionary<string, string>> Args(HttpRequest r)
{
    var d = r.Query.ToDictionary(q => q.Key, q => q.Value.ToString(), StringComparer.OrdinalIgnoreCase);
    if (r.HasFormContentType) foreach (var f in await r.ReadFormAsync()) d[f.Key] = f.Value.ToString();
    return d;
}
