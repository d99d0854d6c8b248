// Stand-in for the remote services the program calls (sign-in, registration, error codes, reports,
// firmware, updates, authorisation). Requests arrive through the http_proxy setting with the code's
// own hosts, so routing is on the path alone. See README.md.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace CloudServer;

public static class Program
{
    public static void Main(string[] args) => Cloud.Start(args.Length > 0 ? int.Parse(args[0]) : 5080).App.WaitForShutdown();
}

public class User
{
    public long Id; public string Email, Password, Name, UId, UpperLimit;
}

public record Firmware(string Type, byte Code, string Sn, string Hardware, string Version)
{
    public string File => $"{Type}-{Version}.bin";
    public byte[] Bin { get; } = Cloud.MakeBin(Code, Version);
}

public class Cloud
{
    public const string AppVersion = "2.1.0";
    /// <summary>The version the update appcast offers; a test lowers it to offer nothing newer.</summary>
    public string Release = AppVersion;

    public readonly List<User> Users =
    [
        new() { Id = 1001, Email = "tester@example.com", Password = "Test1234", Name = "Test Technician", UId = "U1001", UpperLimit = "0" },
        new() { Id = 1002, Email = "dealer@example.com", Password = "Dealer1234", Name = "Test Dealer", UId = "U1002", UpperLimit = "32" },
    ];

    // code -> (target_org_type, target_org_email, status); status 3 or -1 is an invite already used.
    public readonly Dictionary<string, (string Type, string Email, int Status)> Invites = new()
    {
        ["INVITE01"] = ("2", "new.dealer@example.com", 0),
        ["INVITE02"] = ("2", "old.dealer@example.com", 3),
    };

    public static readonly Firmware[] Firmwares =
    [
        new("BST", 0xFC, "BST2024000001", "BST-H1.0", "BST-S3.2"),
        new("CR", 0x82, "CR2024000101", "CR-H2.1", "CR-S1.0.4"),
        new("DP", 0x83, "DP2024000202", "DP-H1.2", "DP-S2.0.2"),
        new("BT", 0x84, "BT2024000303", "BT-H1.0", "BT-S1.1.1"),
        new("SR", 0x81, "SR2024000404", "SR-H1.0", "SR-S1.0.1"),
        new("IOT", 0x89, "IT2024000505", "IT-H1.0", "IT-S1.0.3"),
    ];

    // controller serial number -> vehicle
    public readonly Dictionary<string, (long Id, long Brand, string Sn)> Bikes = new() { ["CR2024000101"] = (501, 7, "VRBIKE0001") };

    public readonly Dictionary<string, string> Codes = new();
    public readonly List<(string Path, Dictionary<string, string> Form)> Received = new();
    public WebApplication App;
    public static readonly byte[] Package = MakePackage();

    public static Cloud Start(int port)
    {
        var c = new Cloud();
        var b = WebApplication.CreateBuilder();
        b.WebHost.UseUrls($"http://127.0.0.1:{port}");
        b.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        c.App = b.Build();
        c.Map(c.App);
        c.App.StartAsync().Wait();
        return c;
    }

    static string Q(HttpRequest r, string k) => r.Query[k].ToString();

    async Task<Dictionary<string, string>> Keep(HttpRequest r)
    {
        var form = r.HasFormContentType ? await r.ReadFormAsync() : FormCollection.Empty;
        var d = form.ToDictionary(x => x.Key, x => x.Value.ToString());
        foreach (var x in r.Query) d.TryAdd(x.Key, x.Value.ToString());
        if (!r.HasFormContentType) d["body"] = await new StreamReader(r.Body).ReadToEndAsync();
        lock (Received) Received.Add((r.Path, d));
        Console.WriteLine($"kept {r.Path}: {string.Join(", ", d.Select(x => x.Key + "=" + x.Value))}");
        return d;
    }

    User Find(string email) => Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));

    static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    void Map(WebApplication app)
    {
        const string api = "/client/1/";

        app.MapPost(api + "user/login", async (HttpRequest r) =>
        {
            await Keep(r);
            var u = Find(r.Form["email"].ToString());
            if (u == null || u.Password != r.Form["password"].ToString())
                return Results.Json(new { code = 1, message = "Incorrect e-mail or password", data = (object)null });
            return Results.Json(new
            {
                code = 0, message = "success",
                data = new
                {
                    user = new { id = u.Id, name = u.Name, uId = u.UId, org = new { name = "Test Workshop", email = u.Email, phone = "+1 555 0100", address = "1 Test Street" } },
                    token = Guid.NewGuid().ToString("N"),
                    account_Type = Array.Empty<long>()
                }
            });
        });

        app.MapPost(api + "common/email-verification-code-send", async (HttpRequest r) =>
        {
            var email = (await Keep(r)).GetValueOrDefault("email");
            if (Find(email) == null) return Results.Json(new { code = 1, message = "E-mail not registered" });
            var code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
            lock (Codes) Codes[email.ToLowerInvariant()] = code;
            Console.WriteLine($"verification code for {email}: {code}");
            return Results.Json(new { code = 0, message = "Verification code sent" });
        });

        app.MapPost(api + "user/password-reset", async (HttpRequest r) =>
        {
            var f = await Keep(r);
            var u = Find(f.GetValueOrDefault("email"));
            string sent = null;
            lock (Codes) if (u != null && Codes.TryGetValue(u.Email.ToLowerInvariant(), out sent) && sent == f.GetValueOrDefault("code")) Codes.Remove(u.Email.ToLowerInvariant());
            if (u == null || sent == null || sent != f.GetValueOrDefault("code")) return Results.Json(new { code = 1, message = "Wrong verification code" });
            u.Password = f.GetValueOrDefault("password");
            return Results.Json(new { code = 0, message = "Password reset" });
        });

        app.MapPost(api + "object-record/save", async (HttpRequest r) =>
        {
            await Keep(r);
            return Results.Json(new { code = 0, message = "success" });
        });

        app.MapPost(api + "invite/detail", async (HttpRequest r) =>
        {
            var code = (await Keep(r)).GetValueOrDefault("code") ?? "";
            if (!Invites.TryGetValue(code, out var i)) return Results.Json(new { code = 1, message = "Invite code not found", data = (object)null });
            return Results.Json(new { code = 0, message = "", data = new { invite = new { target_org_type = i.Type, target_org_email = i.Email, contact = i.Email, status = i.Status } } });
        });

        app.MapGet(api + "orgAudit/selectAll", (HttpRequest r) => Results.Json(new
        {
            code = 0,
            data = new { list = new[] { new { id = 1, account = "auditor@example.com", description = "Test auditor", weight = 1, account_Type = 3 } } }
        }));

        // Inner code: 0 submitted, 1 already waiting for approval, 3 e-mail registered, 2 invite refused.
        app.MapPost(api + "orgAudit/save", async (HttpRequest r) =>
        {
            var f = await Keep(r);
            var email = f.GetValueOrDefault("email") ?? "";
            int result;
            lock (Invites)
            {
                var known = Invites.TryGetValue(f.GetValueOrDefault("invite_code") ?? "", out var i);
                if (Find(email) != null) result = 3;
                else if (known && i.Status == 1 && i.Email == email) result = 1;
                else if (!known || i.Status is 3 or -1) result = 2;
                else { Invites[f["invite_code"]] = i with { Status = 1 }; result = 0; }
            }
            return Results.Json(new { code = 0, message = "", data = new { code = result } });
        });

        app.MapPost(api + "error/list", async (HttpRequest r) =>
        {
            await Keep(r);
            return Results.Json(new { code = 0, message = "", data = ErrorList("en").Select(e => new { e.id, e.code, e.desc, e.file, e.video, e.remark, e.target, e.name, solution = e.solutionList }) });
        });

        app.MapGet(api + "componentError/findAllByLanguage", (HttpRequest r) => Results.Json(ErrorList(Q(r, "language"))));

        app.MapGet(api + "componentError/findAllGroupByCode", (HttpRequest r) =>
            Results.Json(Errors.Keys.SelectMany(ErrorList).GroupBy(e => e.code.ToString()).ToDictionary(g => g.Key, g => g.ToList())));

        app.MapGet(api + "vehicle/bom-by-component-sn", (HttpRequest r) =>
        {
            if (!Bikes.TryGetValue(Q(r, "sn"), out var v)) return Results.Json(new { code = 1, message = "Vehicle not found", data = (object)null });
            return Results.Json(new { code = 0, message = "", data = new { vehicle = new { id = v.Id, brand_Id = v.Brand, sn = v.Sn } } });
        });

        app.MapPost(api + "vehicle/report-save", async (HttpRequest r) =>
        {
            await Keep(r);
            int id;
            lock (Received) id = Received.Count(x => x.Path.EndsWith("report-save"));
            return Results.Json(new { code = 0, message = "", data = new { report_Id = 9000 + id } });
        });

        app.MapPost("/sysDiagonsisReport/adds", async (HttpRequest r) =>
        {
            await Keep(r);
            return Results.Json(new { success = true, code = 0, message = "", data = new { result = true, message = "" } });
        });

        app.MapPost(api + "firmware/record-bininfo-by-sn", async (HttpRequest r) =>
        {
            var f = await Keep(r);
            var infos = Firmwares.Where(w => f.GetValueOrDefault(w.Type.ToLowerInvariant() + "_sn") == w.Sn).Select(w => new
            {
                message = "", file = "http://static.besst.example/besst/file/" + w.File, type = w.Type,
                update_Time = 1748858400000, version = w.Version, release_Note = $"{w.Type} firmware {w.Version}"
            });
            return Results.Json(new { code = 0, data = new { firmWareInfos = infos } });
        });

        app.MapGet(api + "firmware/upgrade/list", (HttpRequest r) =>
        {
            var list = Firmwares.Where(w => w.Sn == Q(r, "sn")).Select(w => new
            {
                firmwareName = w.File, filename = w.File, version = w.Version, fileSize = w.Bin.LongLength,
                sha256 = Convert.ToHexStringLower(SHA256.HashData(w.Bin)), checkSum = Crc(w.Bin).ToString("x4"),
                publishDate = "2025-06-02", remark = $"{w.Type} firmware {w.Version}",
                downloadUrl = "http://static.besst.example/besst/file/" + w.File, type = (int)w.Code, hardware = w.Hardware, software = w.Version
            }).ToList();
            return Results.Json(new { content = list, totalPages = 1, totalElements = list.Count, last = true, number = 0, size = 10, first = true, numberOfElements = list.Count });
        });

        app.MapGet("/besst/file/{name}", (string name) =>
            Firmwares.FirstOrDefault(w => w.File == name) is { } w ? Results.Bytes(w.Bin, "application/octet-stream") : Results.NotFound());

        app.MapPost(api + "email/send", async (HttpRequest r) =>
        {
            await Keep(r);
            return Results.Ok();
        });

        app.MapPost("/FirmWareApply/adds", async (HttpRequest r) =>
        {
            await Keep(r);
            return Results.Json(new { success = true, code = 0, message = "", data = new { result = true, message = "Application received", isUpdate = false } });
        });

        // The authorisation (licence) service: every device is refused, and nothing is ever added.
        app.MapPost("/sysProAuth/verifyV2", async (HttpRequest r) =>
        {
            var inputs = System.Text.Json.JsonDocument.Parse((await Keep(r)).GetValueOrDefault("inputs") ?? "[]").RootElement.EnumerateArray().Select(i => new
            {
                device = i.GetProperty("Device").GetInt32(), hardwareVersion = i.GetProperty("HardwareVersion").ToString(),
                softwareVersion = i.GetProperty("SoftwareVersion").ToString(), status = 0
            }).ToList();
            return Results.Json(new { success = true, code = 0, message = "", data = new { result = true, message = "Not authorised", verifyProAuthOutputs = inputs } });
        });

        app.MapPost("/sysProAuth/addsV2", async (HttpRequest r) =>
        {
            await Keep(r);
            return Results.Json(new { success = false, code = 403, message = "Not authorised", data = new { result = false, message = "Not authorised" } });
        });

        app.MapGet("/userLimit/getUpperValue", (HttpRequest r) =>
            Results.Json(new { success = true, message = "", code = 0, timestamp = Now, data = Find(Q(r, "userName"))?.UpperLimit ?? "0" }));

        const string pkg = "Velrivel-" + AppVersion + ".zip", pkgUrl = "http://upgrade-server.example:9899/upgrade/download/" + pkg;

        app.MapGet("/upgrade/xml", () => Results.Text($"""
            <?xml version="1.0" encoding="utf-8"?>
            <rss version="2.0" xmlns:sparkle="http://www.andymatuschak.org/xml-namespaces/sparkle">
            <channel><title>Velrivel</title>
            <item><title>Velrivel {Release}</title><description>Stand-in release {Release}</description>
            <pubDate>Mon, 02 Jun 2025 10:00:00 +0000</pubDate>
            <enclosure url="{pkgUrl}" sparkle:version="{Release}" length="{Package.Length}" type="application/octet-stream"/>
            </item></channel></rss>
            """, "application/xml"));

        app.MapGet("/upgrade/download/" + pkg, () => Results.Bytes(Package, "application/zip"));

        app.MapGet("/client/v2/firmware/upgrade/item/list", () => Results.Json(new
        {
            content = new[] { new { firmwareName = pkg, filename = pkg, version = AppVersion, fileSize = Package.Length.ToString(), sha256 = Convert.ToHexStringLower(SHA256.HashData(Package)),
                checkSum = Crc(Package).ToString("x4"), publishDate = "2025-06-02", remark = $"Stand-in release {AppVersion}", downloadUrl = pkgUrl, type = 1 } },
            last = true, totalElements = 1, totalPages = 1, first = true, numberOfElements = 1, size = 10, number = 0
        }));
    }

    public record ErrorInfo(int id, int code, string desc, string file, string video, string remark, string target, string name, string language, int weight, string[] solutionList);

    static readonly (int Code, string Target)[] ErrorCodes = [(21, "Controller"), (25, "Sensor"), (30, "Display")];

    // language -> (description, solution) for each of ErrorCodes
    static readonly Dictionary<string, string[]> Errors = new()
    {
        ["en"] = ["Abnormal current detected by the controller.", "Switch the system off and on; if the fault stays, replace the controller.",
            "Torque sensor signal out of range.", "Check the sensor cable, then run the torque calibration.",
            "The display receives no data from the controller.", "Check the cable and connectors between display and controller."],
        ["zh"] = ["控制器检测到电流异常。", "关闭并重新开启系统；若故障仍在，请更换控制器。",
            "力矩传感器信号超出范围。", "检查传感器线缆，然后执行力矩校准。",
            "仪表收不到控制器的数据。", "检查仪表与控制器之间的线缆和接头。"],
        ["de"] = ["Der Controller hat einen abnormalen Strom erkannt.", "System aus- und wieder einschalten; bleibt der Fehler, Controller tauschen.",
            "Signal des Drehmomentsensors außerhalb des Bereichs.", "Sensorkabel prüfen und danach die Drehmomentkalibrierung ausführen.",
            "Das Display erhält keine Daten vom Controller.", "Kabel und Stecker zwischen Display und Controller prüfen."],
        ["fr"] = ["Courant anormal détecté par le contrôleur.", "Éteignez puis rallumez le système ; si le défaut persiste, remplacez le contrôleur.",
            "Signal du capteur de couple hors plage.", "Vérifiez le câble du capteur, puis lancez l'étalonnage du couple.",
            "L'écran ne reçoit aucune donnée du contrôleur.", "Vérifiez le câble et les connecteurs entre l'écran et le contrôleur."],
        ["it"] = ["Il controller ha rilevato una corrente anomala.", "Spegnere e riaccendere il sistema; se il guasto persiste, sostituire il controller.",
            "Segnale del sensore di coppia fuori intervallo.", "Controllare il cavo del sensore, poi eseguire la calibrazione della coppia.",
            "Il display non riceve dati dal controller.", "Controllare il cavo e i connettori tra display e controller."],
        ["nl"] = ["De controller heeft een abnormale stroom gedetecteerd.", "Schakel het systeem uit en weer in; blijft de fout, vervang dan de controller.",
            "Signaal van de koppelsensor buiten bereik.", "Controleer de sensorkabel en voer daarna de koppelkalibratie uit.",
            "Het display ontvangt geen gegevens van de controller.", "Controleer de kabel en connectoren tussen display en controller."],
        ["cs"] = ["Řídicí jednotka zjistila neobvyklý proud.", "Vypněte a znovu zapněte systém; pokud závada trvá, vyměňte řídicí jednotku.",
            "Signál snímače točivého momentu je mimo rozsah.", "Zkontrolujte kabel snímače a poté proveďte kalibraci momentu.",
            "Displej nepřijímá data z řídicí jednotky.", "Zkontrolujte kabel a konektory mezi displejem a řídicí jednotkou."],
    };

    static List<ErrorInfo> ErrorList(string lang) => Errors.TryGetValue(lang ?? "", out var t)
        ? ErrorCodes.Select((e, i) => new ErrorInfo(Errors.Keys.ToList().IndexOf(lang) * 100 + e.Code, e.Code, t[2 * i], "", "", "", e.Target, "E" + e.Code, lang, i, [t[2 * i + 1]])).ToList()
        : [];

    // CRC-16/XMODEM (poly 0x1021, init 0), as the program checks bin files.
    public static ushort Crc(ReadOnlySpan<byte> data)
    {
        ushort c = 0;
        foreach (var x in data)
        {
            c ^= (ushort)(x << 8);
            for (var i = 0; i < 8; i++) c = (ushort)((c & 0x8000) != 0 ? (c << 1) ^ 0x1021 : c << 1);
        }
        return c;
    }

    // A bin image: bytes 0-1 header, byte 2 type code, 16-17 CRC of bytes 32.. (CAN images), 18-31 zero,
    // the version in ASCII where the stand-in box reads it (32, or 16 for the box image), then filler.
    public static byte[] MakeBin(byte code, string version)
    {
        var b = new byte[48 + 2000];
        b[0] = 0x5A; b[1] = 0xA5; b[2] = code;
        Encoding.ASCII.GetBytes(version).CopyTo(b, code == 0xFC ? 16 : 32);
        for (var i = 48; i < b.Length; i++) b[i] = (byte)(i * 31 + code);
        if (code != 0xFC)
        {
            var crc = Crc(b.AsSpan(32));
            b[16] = (byte)(crc >> 8); b[17] = (byte)crc;
        }
        return b;
    }

    static byte[] MakePackage()
    {
        using var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create))
        using (var w = new StreamWriter(zip.CreateEntry("README.txt").Open()))
            w.Write($"Velrivel {AppVersion} stand-in update package");
        return ms.ToArray();
    }
}
