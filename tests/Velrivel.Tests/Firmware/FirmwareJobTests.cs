/*
 * Drives FirmWareUpdateViewModel, resolved from Splat's Locator as the app wires it, against the
 * SimBox box and a Cloud server. The server is reached because HttpClient.DefaultProxy points at
 * it. The tests cover listing the firmware, loading local bin files, looking up, downloading and
 * cancelling server firmware, checking the app package hash, flashing a component, a refused
 * transfer, the send-reset checkbox, and the parts-not-consistent application. Tests that change
 * shared state (node power, RefuseFirmware, the reset flag, node software version, database
 * settings) set it back in finally blocks, so later tests start from the same state.
 */
using System.Net;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Besst.Core.Services.Abstractions.FirmWares;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.FirmWare;
using Besst.Core.Services.FirmWares;
using Besst.Core.ViewModels.Implementations;
using Besst.Core.ViewModels.Implementations.MainWindow.FirmWareUpdates;
using Besst.Core.ViewModels.Interfaces;
using Besst.Core.ViewModels.Interfaces.MainWindow.FirmWareUpdates;
using Besst.DataAccess.Configuration;
using ElneLia.Common;
using Splat;
using Velrivel.Desktop.DependencyInjection;
using Velrivel.Desktop.Views.Main.Controls;
using Velrivel.Tests.Device;
using Xunit;

namespace Velrivel.Tests.Firmware;

using Cloud = CloudServer.Cloud;

/// <summary>The firmware jobs through the view model and service as the start wires them, against the stand-ins.</summary>
public class FirmwareJobTests
{
    /// <summary>
    /// Each read resolves the view model from Locator again. The tests rely on getting the instance
    /// on which Controller sets SelectedFirmware.
    /// </summary>
    static FirmWareUpdateViewModel Vm => (FirmWareUpdateViewModel)Locator.Current.GetRequiredService<IFirmWareUpdateViewModel>();

    /// <summary>
    /// Every HttpClient that sets no proxy of its own uses DefaultProxy, so service calls go to the
    /// first URL of the started server. The server is stopped even if the job throws.
    /// </summary>
    static async Task WithStandIns(Func<Cloud, Task> job)
    {
        _ = SimBox.Box;
        var cloud = Cloud.Start(0);
        HttpClient.DefaultProxy = new WebProxy(cloud.App.Urls.First());
        try { await job(cloud); }
        finally { await cloud.App.StopAsync(); }
    }

    /// <summary>
    /// Polls up to 100 times at 100 ms, about 10 s in all. On timeout it returns quietly, and the
    /// asserts that follow then report the failure.
    /// </summary>
    static async Task Until(Func<bool> done)
    {
        for (var i = 0; i < 100 && !done(); i++) await Task.Delay(100);
    }

    /// <summary>
    /// Each call writes a new GUID-named file, so no load picks up a file from an earlier call.
    /// </summary>
    static string BinFile(byte code, string version)
    {
        var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.bin");
        File.WriteAllBytes(path, Cloud.MakeBin(code, version));
        return path;
    }

    /// <summary>
    /// Sets and returns the selected row, the CTL component with a fixed serial and hardware
    /// version. LoadBinFile and UploadCommand below act on this row.
    /// </summary>
    static FirmWare Controller() => Vm.SelectedFirmware = new FirmWare { Device = DEVICE.CTL, Name = "CR", CurrentSerialNumber = "CR2024000101", HardwareVersion = "CR-H2.1" };

    [AvaloniaFact]
    public Task ListsTheBoxAndEachOnlineComponentAndOffersTheUnauthorisedOnes() => WithStandIns(async _ =>
    {
        MainDialogModel offered = null;
        // The handler records the dialog model instead of showing a dialog, so the list call does
        // not wait for a user.
        Vm.OpenDialog += (_, e) => Task.FromResult(offered = e.Value);
        // With the BAT node off, the list holds only the box and the components still on. The
        // finally block turns BAT back on.
        SimBox.Box.Nodes[DEVICE.BAT].On = false;
        try { await Vm.GetFirmwareList(); }
        finally { SimBox.Box.Nodes[DEVICE.BAT].On = true; }

        Assert.Equal(new[] { "BST", "CR", "DP", "SR", "IOT" }, Vm.FirmWares.Select(x => x.Name));
        var cr = Vm.FirmWares[1];
        var node = SimBox.Box.Nodes[DEVICE.CTL];
        Assert.Equal((node.Sn, node.Sw, node.Hw, node.Model), (cr.CurrentSerialNumber, cr.SoftwareVersion, cr.HardwareVersion, cr.DeviceType));
        Assert.Equal((SimBox.Box.BoxInfo.Sn, SimBox.Box.BoxInfo.Sw), (Vm.FirmWares[0].CurrentSerialNumber, Vm.FirmWares[0].SoftwareVersion));
        Assert.Equal("5A3C017F", Vm.GitInfo);
        // The authorisation stand-in refuses every part, so all are offered for an application.
        Assert.All(Vm.FirmWares, x => Assert.False(x.IsAuth));
        Assert.Equal("PartsNotConsistentDialog", offered.Identity);
        // The dialog lists the serial numbers in the same order as the firmware rows.
        Assert.Equal(Vm.FirmWares.Select(x => x.CurrentSerialNumber), offered.DataList);
    });

    [AvaloniaFact]
    public async Task LoadsAGoodFileWarnsOfAnotherTargetAndRefusesABrokenOne()
    {
        var row = Controller();
        // A file whose type matches the selected CR row loads, and both note texts stay empty.
        await Vm.LoadBinFile(BinFile(0x82, "CR-S2"));
        Assert.True(row.IsLoad);
        Assert.Equal(("", ""), (Vm.VersionInfo.CheckBinFileNotes, Vm.VersionInfo.WarnNotes));

        // A type 0x83 file gives a warning that names the row's component, CR, and the file's, DP.
        await Vm.LoadBinFile(BinFile(0x83, "DP-S2"));
        Assert.Equal(("The file does not match this component", "CR", "DP"), (Vm.VersionInfo.WarnNotes, Vm.VersionInfo.WarnNotesOriginName, Vm.VersionInfo.WarnNotesMatchName));

        var corrupt = Cloud.MakeBin(0x82, "CR-S2");
        corrupt[100] ^= 1;
        var path = BinFile(0x82, "");
        File.WriteAllBytes(path, corrupt);
        await Vm.LoadBinFile(path);
        Assert.Equal("The file is corrupted (CRC error)", Vm.VersionInfo.CheckBinFileNotes);
        Assert.False(row.IsLoad);

        // An unknown type 0x70 is refused as not a bin file, and the row's Path is cleared.
        await Vm.LoadBinFile(BinFile(0x70, "XX"));
        Assert.Equal("The file is not a valid bin file", Vm.VersionInfo.CheckBinFileNotes);
        Assert.Null(row.Path);
    }

    [AvaloniaFact]
    public Task LooksUpTheServerFirmwareDownloadsItCheckedAndCancels() => WithStandIns(async _ =>
    {
        var row = Controller();
        // Only the one row is kept, so the server lookup runs for CR alone.
        Vm.FirmWares = new() { row };
        await Vm.CloudCommand.Execute();
        // CheckSum shows Cloud.Crc over the whole server file as four lowercase hex digits.
        Assert.Equal(("CR-S1.0.4", Cloud.Crc(Cloud.MakeBin(0x82, "CR-S1.0.4")).ToString("x4")), (row.CloudVersion, row.CheckSum));

        var path = await Vm.DownloadCommand.Execute();
        Assert.Equal(Cloud.MakeBin(0x82, "CR-S1.0.4"), File.ReadAllBytes(path));
        Assert.Equal((100, "Download successfully", path), (Vm.VersionInfo.CloudBinFileProgress, Vm.VersionInfo.CloudBinFileDownText, row.Path));

        var service = Locator.Current.GetRequiredService<IFirmWareService>();
        // Cancelling from inside the progress event stops the second download mid-transfer. The
        // handler is removed in finally so later downloads run to the end.
        EventHandler<UpdateCloudBinFileEventArgs> cancel = (_, _) => Vm.CancelCommand.Execute().Subscribe();
        service.CloudBinFileProgressUpdateEvent += cancel;
        try { Assert.Equal("", await Vm.DownloadCommand.Execute()); }
        finally { service.CloudBinFileProgressUpdateEvent -= cancel; }
        // A cancelled download deletes the earlier file, returns an empty path and unloads the
        // row.
        Assert.False(File.Exists(path));
        Assert.Equal(("Download failed", false), (Vm.VersionInfo.CloudBinFileDownText, row.IsLoad));
    });

    /// <summary>
    /// A plain Fact, since only static service methods are called and no UI thread is needed.
    /// </summary>
    [Fact]
    public Task TheAppPackageIsKeptOnlyWhenItMatchesTheListedHash() => WithStandIns(async _ =>
    {
        var latest = await FirmWareService.GetBesstNewVersion();
        Assert.NotEmpty(await FirmWareService.DownBesstNewVersion(latest.downloadUrl, latest.firmwareName, latest.sha256));
        // When the listed sha256 is replaced by another string, the download returns an empty
        // result.
        Assert.Empty(await FirmWareService.DownBesstNewVersion(latest.downloadUrl, latest.firmwareName, new string('0', 64)));
    });

    [AvaloniaFact]
    public async Task FlashesAComponentFollowsTheBoxToTheEndAndResets()
    {
        var node = SimBox.Box.Nodes[DEVICE.CTL];
        var before = node.Sw;
        var row = Controller();
        await Vm.LoadBinFile(BinFile(0x82, "CR-S9.9.9"));
        // UploadCommand returns before the box finishes, so the test then waits for IsBurn and for
        // the box to lock again.
        Vm.IsSendResetCommand = true;
        SimBox.Box.Unlocked = true;
        try
        {
            Assert.Equal(FIRMWARE_RESULT.SUCCESS, await Vm.UploadCommand.Execute());
            await Until(() => row.IsBurn && !SimBox.Box.Unlocked);
            Assert.Equal("CR-S9.9.9", row.SoftwareVersion);
            Assert.Equal((100, "Upgrade successfully", 100, "SUCCESS"), (Vm.VersionInfo.FromLocalToBeestProgress, Vm.VersionInfo.FromLocalToBeestDownText,
                Vm.VersionInfo.FromBeestToFirmWareProgress, Vm.VersionInfo.FromBeestToFirmWareDownText));
            Assert.False(SimBox.Box.Unlocked);
        }
        finally
        {
            // The node's original software version is restored so later listings read it
            // unchanged.
            node.Sw = before;
            Vm.IsSendResetCommand = false;
        }
    }

    [AvaloniaFact]
    public async Task ARefusedTransferEndsWithTheFailureMessage()
    {
        var row = Controller();
        await Vm.LoadBinFile(BinFile(0x82, "CR-S9"));
        SimBox.Box.RefuseFirmware = true;
        // When the box refuses the firmware, the command returns ERROR_UNKNOWN, shows the failure
        // text and leaves the row unburnt.
        try { Assert.Equal(FIRMWARE_RESULT.ERROR_UNKNOWN, await Vm.UploadCommand.Execute()); }
        finally { SimBox.Box.RefuseFirmware = false; }
        Assert.Equal("Upgrade failed", Vm.VersionInfo.FromLocalToBeestDownText);
        Assert.False(row.IsBurn);
    }

    [AvaloniaFact]
    public async Task TheSendResetBoxSetsTheResetAndUntickedClearsTheBoxBin()
    {
        _ = SimBox.Box;
        // The real view is shown in a window so the test exercises the SendReset checkbox binding
        // itself.
        var view = new FirmWareUpdateView { DataContext = Vm };
        new Window { Content = view }.Show();
        var sendReset = view.FindControl<CheckBox>("SendReset");
        (SimBox.Box.BoxImage, Vm.VersionInfo.Notes) = (new byte[1], null);
        sendReset.IsChecked = true;
        Assert.True(Vm.IsSendResetCommand);
        sendReset.IsChecked = false;
        await Until(() => Vm.VersionInfo.Notes != null);
        Assert.Equal((false, null, "The box's bin is cleared"), (Vm.IsSendResetCommand, SimBox.Box.BoxImage, Vm.VersionInfo.Notes));
    }

    [AvaloniaFact]
    public Task PartsNotConsistentSendsTheApplicationAndEMailAndStoresTheIgnoreRecords() => WithStandIns(async cloud =>
    {
        var main = (MainWindowViewModel)Locator.Current.GetRequiredService<IMainWindowViewModel>();
        // Every main-window dialog is answered with an empty string, so none waits for a user.
        main.OpenMainWindowDialog.RegisterHandler(c => c.SetOutput(""));
        var db = Locator.Current.GetRequiredService<DatabaseConfiguration>();
        // The test uses a GUID-named temp database file, switched back to in-memory and deleted in
        // finally.
        var file = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.db");
        // Shared, as the program opens its file: the email's user lookup and the records open it at once.
        (db.UseInMemoryDatabase, db.ConnectionString) = (false, $"Filename={file};Connection=shared");
        try
        {
            Vm.FirmWares = new() { Controller() };
            main.LoginState = LoginState.OnLine;
            main.DataList = new() { "CR2024000101" };
            await main.VerifyPartsNotConsistent();
            // The email request can reach the server after VerifyPartsNotConsistent returns, so it
            // is polled for.
            await Until(() => cloud.Received.Any(x => x.Path.EndsWith("email/send")));

            // The application goes to /FirmWareApply/adds and carries the serial from DataList in
            // its inputs field.
            Assert.Contains("CR2024000101", cloud.Received.Single(x => x.Path == "/FirmWareApply/adds").Form["inputs"]);
            Assert.Contains(cloud.Received, x => x.Path.EndsWith("email/send"));
            // One ignore record is stored for the serial, with IsChecked set.
            var record = Assert.Single(await Locator.Current.GetRequiredService<IFirmWareService>().GetFirmWareIngoreInfoList());
            Assert.Equal(("CR2024000101", true), (record.Code, record.IsChecked));
        }
        finally
        {
            (db.UseInMemoryDatabase, main.LoginState) = (true, LoginState.OffLine);
            File.Delete(file);
        }
    });
}
