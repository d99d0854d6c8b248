// Stand-in for the NetSparkleUpdater package: the updater, with only the members this program calls.
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Security.Authentication;
using System.Xml.Linq;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.Interfaces;

namespace NetSparkleUpdater;

/// <summary>
/// Reads a Sparkle appcast (RSS items whose enclosure carries url, sparkle:version, length,
/// sparkle:signature and sparkle:criticalUpdate), offers the items newer than the running program,
/// downloads one with progress and checks its signature.
/// </summary>
public class SparkleUpdater(string appcastUrl, ISignatureVerifier signatureVerifier, string referenceAssembly = null)
{
    private static readonly XNamespace Sparkle = "http://www.andymatuschak.org/xml-namespaces/sparkle";

    private readonly Version _installedVersion =
        (referenceAssembly == null ? Assembly.GetEntryAssembly()!.GetName() : AssemblyName.GetAssemblyName(referenceAssembly)).Version;
    private CancellationTokenSource _download;

    public string AppCastUrl { get; set; } = appcastUrl;
    public ILogger LogWriter { get; set; }
    public SecurityProtocolType SecurityProtocolType { get; set; }
    public bool RelaunchAfterUpdate { get; set; }
    public string RelaunchAfterUpdateCommandPrefix { get; set; }
    public string RestartExecutableName { get; set; }
    /// <summary>Set by the callers; this stand-in shows no windows of its own.</summary>
    public object UIFactory { get; set; }
    public bool ShowsUIOnMainThread { get; set; }

    public event Action<AppCastItem, string> DownloadStarted;
    public event Action<AppCastItem, string> DownloadCanceled;
    public event Action<AppCastItem, string> DownloadFinished;
    public event Action<AppCastItem, string, Exception> DownloadHadError;
    public event Action<object, AppCastItem, ItemDownloadProgressEventArgs> DownloadMadeProgress;
    public event Action<AppCastItem, string> DownloadedFileIsCorrupt;
    public event Action<AppCastItem, string> DownloadedFileThrewWhileCheckingSignature;
    public event Action CloseApplication;
    public event EventHandler<UpdateDetectedEventArgs> UpdateDetected;

    /// <summary>This stand-in keeps no skipped versions, so ignoreSkippedVersions changes nothing.</summary>
    public async Task<UpdateInfo> CheckForUpdatesQuietly(bool ignoreSkippedVersions)
    {
        try
        {
            LogWriter?.PrintMessage("Reading appcast {0}", AppCastUrl);
            using var http = CreateClient();
            var updates = XDocument.Parse(await http.GetStringAsync(AppCastUrl)).Descendants("item").Select(ParseItem)
                .Where(i => Version.TryParse(i.Version, out var v) && v > _installedVersion)
                .OrderByDescending(i => Version.Parse(i.Version)).ToList();
            LogWriter?.PrintMessage("{0} update(s) newer than {1}", updates.Count, _installedVersion);
            if (updates.Count == 0)
                return new UpdateInfo(UpdateStatus.UpdateNotAvailable, updates);
            UpdateDetected?.Invoke(this, new UpdateDetectedEventArgs());
            return new UpdateInfo(UpdateStatus.UpdateAvailable, updates);
        }
        catch (Exception e)
        {
            LogWriter?.PrintMessage("Could not read the appcast: {0}", e.Message);
            return new UpdateInfo(UpdateStatus.CouldNotDetermine);
        }
    }

    public async Task InitAndBeginDownload(AppCastItem item)
    {
        var path = DownloadPath(item);
        var cancel = _download = new CancellationTokenSource();
        DownloadStarted?.Invoke(item, path);
        try
        {
            using var http = CreateClient();
            using var response = await http.GetAsync(item.DownloadLink, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
            response.EnsureSuccessStatusCode();
            var total = response.Content.Headers.ContentLength ?? item.UpdateSize;
            await using var source = await response.Content.ReadAsStreamAsync(cancel.Token);
            await using var file = File.Create(path);
            var buffer = new byte[81920];
            long received = 0;
            for (int n; (n = await source.ReadAsync(buffer, cancel.Token)) > 0;)
            {
                await file.WriteAsync(buffer.AsMemory(0, n), cancel.Token);
                received += n;
                DownloadMadeProgress?.Invoke(this, item,
                    new ItemDownloadProgressEventArgs(total > 0 ? (int)(received * 100 / total) : 0, received, total));
            }
        }
        catch (OperationCanceledException) when (cancel.IsCancellationRequested)
        {
            File.Delete(path);
            DownloadCanceled?.Invoke(item, path);
            return;
        }
        catch (Exception e)
        {
            DownloadHadError?.Invoke(item, path, e);
            return;
        }

        bool valid;
        try
        {
            valid = signatureVerifier.VerifySignatureOfFile(item.DownloadSignature, path);
        }
        catch (Exception e)
        {
            LogWriter?.PrintMessage("Checking the signature of {0} failed: {1}", path, e.Message);
            DownloadedFileThrewWhileCheckingSignature?.Invoke(item, path);
            return;
        }
        if (!valid)
        {
            File.Delete(path);
            DownloadedFileIsCorrupt?.Invoke(item, path);
            return;
        }
        DownloadFinished?.Invoke(item, path);
    }

    public void CancelFileDownload() => _download?.Cancel();

    /// <summary>
    /// Opens the downloaded installer through the system shell, then (when asked) relaunches with
    /// RelaunchAfterUpdateCommandPrefix + RestartExecutableName, and asks the program to close.
    /// </summary>
    public void InstallUpdate(AppCastItem item, string installPath)
    {
        var installer = installPath ?? DownloadPath(item);
        var (shell, flag, open) = OperatingSystem.IsWindows() ? ("cmd", "/c", "start \"\" /wait")
            : ("/bin/sh", "-c", OperatingSystem.IsMacOS() ? "open -W" : "xdg-open");
        var command = $"{open} \"{installer}\"" + (RelaunchAfterUpdate ? $" && {RelaunchAfterUpdateCommandPrefix}{RestartExecutableName}" : "");
        LogWriter?.PrintMessage("Installing with: {0}", command);
        Process.Start(new ProcessStartInfo(shell) { ArgumentList = { flag, command }, WorkingDirectory = AppContext.BaseDirectory });
        CloseApplication?.Invoke();
    }

    private HttpClient CreateClient() =>
        new(new HttpClientHandler { SslProtocols = (SslProtocols)SecurityProtocolType });

    private static string DownloadPath(AppCastItem item) =>
        Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(item.DownloadLink).LocalPath));

    private static AppCastItem ParseItem(XElement item)
    {
        var enclosure = item.Element("enclosure");
        DateTime.TryParse((string)item.Element("pubDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var date);
        return new AppCastItem
        {
            Title = (string)item.Element("title"),
            Description = (string)item.Element("description"),
            PublicationDate = date,
            Version = (string)enclosure?.Attribute(Sparkle + "version"),
            DownloadLink = (string)enclosure?.Attribute("url"),
            UpdateSize = (long?)enclosure?.Attribute("length") ?? 0,
            DownloadSignature = (string)enclosure?.Attribute(Sparkle + "signature"),
            IsCriticalUpdate = (bool?)enclosure?.Attribute(Sparkle + "criticalUpdate") ?? false,
        };
    }
}
