/*
 * Drives ParameterSettingViewModel, taken from the main window view model resolved from Locator,
 * against the SimBox box's byte blocks keyed 6010, 6011 and 6012 and one Cloud server shared by
 * the class. xUnit creates a new instance of the class for each test. The constructor therefore
 * points the proxy at the server again, registers a dialog handler, activates the view model and
 * resets its mode and input fields; Dispose removes the handler. The tests read, write, reset,
 * export and import dealer and customer parameters, and check the speed-limit, wheel-size and
 * circumference rules by comparing view-model values with the box's bytes. Tests that change box
 * values set them back at the end.
 */
using System.Net;
using System.Reactive.Linq;
using System.Xml.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Besst.Avalonia.Interfaces;
using Besst.Core.Converters;
using Besst.Core.DataAccess.LiteDb;
using Besst.Core.Services;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Core.Services.Abstractions.FirmWares;
using Besst.Core.Services.Abstractions.ParameterSettings;
using Besst.Core.ViewModels.Implementations;
using Besst.Core.ViewModels.Implementations.MainWindow.ParameterSettings;
using Besst.Core.ViewModels.Interfaces;
using Besst.DataAccess.Configuration;
using ElneLia.Common;
using Splat;
using Velrivel.Desktop.DependencyInjection;
using Velrivel.Desktop.Views.Main.Controls;
using Velrivel.Tests.Device;
using Xunit;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using NullLogger = Microsoft.Extensions.Logging.Abstractions.NullLogger;

namespace Velrivel.Tests.Parameters;

/// <summary>The parameter page's jobs through its view model as the start wires it, against the stand-in box and server.</summary>
public class ParameterJobTests : IDisposable
{
    /// <summary>
    /// Static, so a single server serves every test in the class.
    /// </summary>
    static readonly CloudServer.Cloud Cloud = CloudServer.Cloud.Start(0);
    readonly MainWindowViewModel _main;
    readonly ParameterSettingViewModel _vm;
    readonly ILoginService _login;
    readonly List<string> _dialogs = new();
    readonly IDisposable _dialogHandler;

    public ParameterJobTests()
    {
        _ = SimBox.Box;
        HttpClient.DefaultProxy = new WebProxy(Cloud.App.Urls.First());
        _main = (MainWindowViewModel)Locator.Current.GetRequiredService<IMainWindowViewModel>();
        _vm = (ParameterSettingViewModel)_main.ParameterSetting;
        _login = Locator.Current.GetRequiredService<ILoginService>();
        _dialogHandler = _main.OpenMainWindowDialog.RegisterHandler(c =>
        {
            // Only dialogs whose first input item is true are recorded by name, for checks such as
            // SuccessDialog and PreUserLoginDialog. Every dialog is answered with an empty string
            // so none waits.
            if (c.Input.Item1) _dialogs.Add(c.Input.Item2);
            c.SetOutput("");
        });
        _vm.Activator.Activate();
        (_vm.IsHandInput, _vm.IsShowTip, _vm.SelectedParamNum, _vm.LastWriteWeelTime) = (false, false, 0, default);
    }

    public void Dispose() => _dialogHandler.Dispose();

    /// <summary>
    /// Returns the box's own array, so a test can both read box bytes and change them through it.
    /// </summary>
    static byte[] Block(string codeSub) => SimBox.Box.Blocks[codeSub];

    static string TempFile(string text = null)
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        if (text != null) File.WriteAllText(path, text);
        return path;
    }

    /// <summary>The page's activation is done and the controller's broadcasts have reached it.</summary>
    static Task Ready() => Task.Delay(600);

    /// <summary>
    /// Waits for the page to settle, then logs in with the dealer account the tests use throughout.
    /// </summary>
    async Task Login()
    {
        await Ready();
        await _login.LoginAsync("dealer@example.com", "Dealer1234");
    }

    async Task Read()
    {
        await Ready();
        Assert.True((await _vm.ReadCommand.Execute()).IsSuccess);
    }

    /// <summary>
    /// Polls up to 100 times at 50 ms, about 5 s, then asserts. Unlike the firmware tests' version,
    /// this one fails the test on timeout.
    /// </summary>
    static async Task Until(Func<bool> done)
    {
        for (var i = 0; i < 100 && !done(); i++) await Task.Delay(50);
        Assert.True(done());
    }

    /// <summary>
    /// Builds a separate view model that uses the given login service and Locator's other services.
    /// Its dialog events are answered with completed tasks so nothing waits.
    /// </summary>
    static ParameterSettingViewModel NewViewModel(ILoginService login)
    {
        T Get<T>() => Locator.Current.GetRequiredService<T>();
        var vm = new ParameterSettingViewModel(Get<ILogger>(), Get<ICanReadService>(), Get<ICanWriteService>(), Get<IParameterSettingService>(), login,
            Get<INotityService>(), Get<IFirmWareService>(), Get<IMainWindowProvider>(), Get<IResource>());
        vm.OpenDialog += (_, _) => Task.CompletedTask;
        vm.CloseDialog += (_, _) => Task.CompletedTask;
        return vm;
    }

    [AvaloniaFact]
    public async Task ReadShowsTheBikesDealerParameters()
    {
        await Read();

        // The nine speed limits are bytes 49 to 57 of block 6011, and the nine assist powers are
        // bytes 40 to 48.
        Assert.Equal(Block("6011")[49..58].Select(b => (int)b), _vm.ViewSpeedLimits.Select(x => x.Value));
        Assert.Equal(Block("6011")[40..49].Select(b => (int)b), _vm.ViewAssistPowers.Select(x => x.Value));
        Assert.Equal((SimBox.Box.StartAngle, (int)Block("6012")[54]), (_vm.StartupAngle.Value, _vm.ResponseTime.Value));
        // The box holds the speed limit in hundredths, so 2500 reads as 25. The wheel diameter
        // holds whole inches above the low four bits, so the default 27<<4|5 reads as 27.5.
        Assert.Equal((SimBox.Box.SpeedLimit / 100f, 27.5f, (float)SimBox.Box.Circumference),
            (_vm.SelectedRateLimiting.Value, _vm.SelectedWheelSize.Inch, _vm.SelectedCircumference.Value));
        // The success dialog can arrive after the command ends, so it is polled for.
        await Until(() => _dialogs.Contains("SuccessDialog"));
    }

    [AvaloniaFact]
    public async Task TheModeRadioButtonsSwitchThePage()
    {
        var view = new ParameterSettingView { DataContext = _vm };
        var window = new Window { Content = view };
        window.Show();
        var tabs = view.GetVisualDescendants().OfType<TabControl>().First();

        // Customer mode gives SelectedParamNum 1 and tab 1, and dealer mode gives 0 and 0, both
        // reached through the real radio buttons.
        view.FindControl<RadioButton>("CustomerRadioButton").IsChecked = true;
        await Until(() => _vm.SelectedParamNum == 1 && tabs.SelectedIndex == 1);
        view.FindControl<RadioButton>("DealerRadioButton").IsChecked = true;
        await Until(() => _vm.SelectedParamNum == 0 && tabs.SelectedIndex == 0);
        window.Close();
    }

    [AvaloniaFact]
    public async Task AModeSwitchHasRefreshedTheLevelsWhenItsCommandEnds()
    {
        await Ready();
        var (level, changes) = (_vm.AssistRatioes[1], 0);
        level.Value = 5;
        // The handler is added only after the value is set to 5, so it counts just the changes the
        // mode switch makes. It counts two, and the value ends at 5 by the time the command
        // completes.
        level.PropertyChanged += (_, e) => changes += e.PropertyName == "Value" ? 1 : 0;
        await _vm.CheckedCustomerCommand.Execute();
        Assert.Equal((1, 2, 5), (_vm.SelectedParamNum, changes, level.Value));
    }

    [AvaloniaFact]
    public async Task AWriteAsksForALoginFirstThenWritesTheWheelAndBothBlocks()
    {
        await _login.LogoutAsync();
        await Read();
        _vm.SpeedLimits[1].Value = 20;
        _vm.AssistPowers[2].Value = 33;
        (_vm.StartupAngle.Value, _vm.ResponseTime.Value) = (40, 3);
        _vm.SelectedWheelSize = _vm.WheelSizes.First(x => x.Inch == 28f);
        _vm.SelectedCircumference = _vm.Circumferences.First(x => x.Value == 2230f);
        _vm.SelectedRateLimiting = _vm.RateLimitings.First(x => x.Value == 22f);

        // While logged out, the write returns null and asks for a pre-user login, and byte 50
        // (speed level 1) stays unwritten.
        Assert.Null(await _vm.WriteCommand.Execute());
        Assert.True(_main.IsPreUserLogin);
        Assert.Contains("PreUserLoginDialog", _dialogs);
        Assert.NotEqual(20, Block("6011")[50]);

        // What the main window's login does next: the user's speed limit, then the held-back write.
        await Login();
        // The rate limits are widened for the user, the write runs, and then the limits are reset
        // with an empty user and true.
        await _vm.AdjustRateLimitingAsync("dealer@example.com");
        Assert.True((await _vm.WriteCommand.Execute()).IsSuccess);
        await _vm.AdjustRateLimitingAsync("", true);

        // Speed level 1 is byte 50 and assist level 2 is byte 42 of block 6011, and the response
        // time is byte 54 of block 6012.
        Assert.Equal((20, 33, 40, 3), (Block("6011")[50], Block("6011")[42], SimBox.Box.StartAngle, Block("6012")[54]));
        // For example, 22 km/h is stored as 2200 and a 28-inch wheel as 28<<4 = 448.
        Assert.Equal((2200, 28 << 4, 2230), (SimBox.Box.SpeedLimit, SimBox.Box.WheelDiam, SimBox.Box.Circumference));
        _vm.LastWriteWeelTime = default;
        await Read();
        Assert.Equal((20, 33, 40, 28f, 2230f), (_vm.SpeedLimits[1].Value, _vm.AssistPowers[2].Value, _vm.StartupAngle.Value,
            _vm.SelectedWheelSize.Inch, _vm.SelectedCircumference.Value));
        (SimBox.Box.WheelDiam, SimBox.Box.Circumference, SimBox.Box.SpeedLimit) = (27 << 4 | 5, 2200, 2500);
    }

    [AvaloniaFact]
    public async Task CustomerParametersReadAndWriteBack()
    {
        await Login();
        // The customer read goes through InitCustomerParamForRead after a login.
        Assert.True(await _vm.InitCustomerParamForRead());
        Assert.True((await _vm.ReadCustomerParamCommand.Execute()).IsSuccess);
        // In block 6010, bytes 1 to 9 hold the start accelerations. Level 0's assist ratio is a
        // UInt16 at byte 10, and the upper ratio limit is a UInt16 at byte 28.
        Assert.Equal(Block("6010")[1..10].Select(b => (int)b), _vm.ViewStartAccelerationes.Select(x => x.Value));
        Assert.Equal(BitConverter.ToUInt16(Block("6010"), 10), _vm.AssistRatioes[0].Value);
        Assert.Equal(BitConverter.ToUInt16(Block("6010"), 28), _vm.UseRatioUpperLimit);

        (_vm.AssistRatioes[0].Value, _vm.StartAccelerationes[1].Value, _vm.AssistPowers[0].Value, _vm.UseRatioUpperLimit) = (77, 6, 12, 900);
        Assert.True((await _vm.WriteCustomerParamCommand.Execute()).IsSuccess);
        // The customer write also puts assist power level 0 into byte 40 of block 6011.
        Assert.Equal((77, 6, 12, 900), (BitConverter.ToUInt16(Block("6010"), 10), Block("6010")[2], Block("6011")[40], BitConverter.ToUInt16(Block("6010"), 28)));

        _vm.AssistRatioes[0].Value = 0;
        // A read after zeroing the value brings back the written 77.
        await _vm.ReadCustomerParamCommand.Execute();
        Assert.Equal((77, 900), (_vm.AssistRatioes[0].Value, _vm.UseRatioUpperLimit));
    }

    [AvaloniaFact]
    public async Task EachModesWriteNeedsOnlyItsOwnReadAndItsRecordsReachTheServer()
    {
        var db = TempFile();
        // A LoginService of its own with a temp LiteDb file keeps these object records apart from
        // the shared login's records.
        var login = new LoginService(NullLogger.Instance, new LiteDbUnitOfWorkFactory(new DatabaseConfiguration { ConnectionString = db }));
        var (dealer, customer) = (NewViewModel(login), NewViewModel(login));
        await login.LoginAsync("dealer@example.com", "Dealer1234");
        await Ready();

        Assert.True((await dealer.ReadCommand.Execute()).IsSuccess);
        // Toggling between 23 and 24 means the write always changes the value, whatever an earlier
        // test left.
        dealer.SpeedLimits[0].Value = dealer.SpeedLimits[0].Value == 24 ? 23 : 24;
        Assert.True((await dealer.WriteCommand.Execute()).IsSuccess);
        // The customer view model only reads its own mode before writing; it never makes a dealer
        // read.
        Assert.True((await customer.ReadCustomerParamCommand.Execute()).IsSuccess);
        customer.AssistRatioes[1].Value += 5;
        Assert.True((await customer.WriteCustomerParamCommand.Execute()).IsSuccess);

        Assert.True(await login.SyncObjectRecord());
        // The last two save requests are the dealer record and then the customer record, and each
        // carries the controller's serial.
        var sent = Cloud.Received.Where(x => x.Path == "/client/1/object-record/save").TakeLast(2).Select(x => x.Form).ToList();
        Assert.All(sent, x => Assert.Equal(SimBox.Box.Nodes[DEVICE.CTL].Sn, x["sn"]));
        Assert.Contains("SpeedLimit1", sent[0]["data"]);
        Assert.Contains("AssistRatio2", sent[1]["data"]);
        File.Delete(db);
    }

    [AvaloniaFact]
    public async Task RestoreDefaultsForEachModeReadsTheDefaultsBack()
    {
        await Ready();
        (Block("6011")[40], Block("6010")[1], SimBox.Box.StartAngle) = (77, 7, 45);

        Assert.True(await _vm.ResetCtlParmCommand.Execute());
        // The dealer reset reads back assist power level 0 as 10 and the start angle as 30.
        Assert.Equal((10, 30), (_vm.AssistPowers[0].Value, _vm.StartupAngle.Value));

        Block("6010")[1] = 7;
        Assert.True(await _vm.ResetCtlCustomerParmCommand.Execute());
        // The customer reset reads back start acceleration level 0 as 1, assist ratio level 0 as
        // 50 and the upper ratio limit as 1000.
        Assert.Equal((1, 50, 1000), (_vm.StartAccelerationes[0].Value, _vm.AssistRatioes[0].Value, _vm.UseRatioUpperLimit));
    }

    [AvaloniaFact]
    public async Task AHandTypedCircumferenceShowsTheTipOutsideItsWheelsRangeAndIsWrittenInside()
    {
        await Login();
        await Read();
        _vm.SelectedWheelSize = _vm.WheelSizes.First(x => x.Inch == 27.5f);
        _vm.IsHandInput = true;
        await _vm.HandInputCheckCommand.Execute(true);

        // 9999 lies outside the 27.5-inch wheel's range, so the tip shows, the write fails and the
        // box keeps 2200.
        _vm.HandInput = "9999";
        Assert.True(_vm.IsShowTip);
        Assert.False((await _vm.WriteCommand.Execute()).IsSuccess);
        Assert.Equal(2200, SimBox.Box.Circumference);

        // 2215 lies inside the range, so it is written. After hand input is unticked it stays as
        // the selected circumference.
        _vm.HandInput = "2215";
        Assert.False(_vm.IsShowTip);
        Assert.True((await _vm.WriteCommand.Execute()).IsSuccess);
        Assert.Equal(2215, SimBox.Box.Circumference);
        _vm.IsHandInput = false;
        await _vm.HandInputCheckCommand.Execute(false);
        Assert.Equal(2215f, _vm.SelectedCircumference.Value);
        SimBox.Box.Circumference = 2200;
    }

    [AvaloniaFact]
    public async Task AnExportedFileImportsBackForEachMode()
    {
        await Read();
        // The file dialogs return Picker.File, so the export writes to this temp path and the
        // import reads from it.
        Picker.File = TempFile();
        Assert.Equal("", await _vm.ExportCommand.Execute());
        // The export stores the controller's hardware version on the root, and the import compares
        // it (see the first check of the next test).
        Assert.Equal(SimBox.Box.Nodes[DEVICE.CTL].Hw, XDocument.Load(Picker.File).Root.Attribute("HardwareVersion").Value);
        var speed = _vm.SpeedLimits[2].Value;
        _vm.SpeedLimits[2].Value = 6;
        Assert.Equal("", await _vm.ImportParamCommand.Execute());
        Assert.Equal(speed, _vm.SpeedLimits[2].Value);

        await _vm.ReadCustomerParamCommand.Execute();
        Picker.File = TempFile();
        Assert.Equal("", await _vm.ExportCustomerParamCommand.Execute());
        var ratio = _vm.AssistRatioes[3].Value;
        _vm.AssistRatioes[3].Value = 1;
        Assert.Equal("", await _vm.ImportCustomerParamCommand.Execute());
        Assert.Equal(ratio, _vm.AssistRatioes[3].Value);
    }

    [AvaloniaFact]
    public async Task ImportRefusesAnotherBikesOrABrokenFileAndKeepsEachLevelInItsRange()
    {
        await Ready();
        // A wrong hardware version, malformed XML and a root without the attribute each give their
        // own message.
        Picker.File = TempFile("<ParamConfig HardwareVersion=\"XX-H9.9\"><Item Name=\"SpeedLimit1\" Value=\"20\" Index=\"0\" /></ParamConfig>");
        Assert.Equal("The file does not match the controller", await _vm.ImportParamCommand.Execute());
        Picker.File = TempFile("<ParamConfig HardwareVersion=");
        Assert.Equal("Import failed", await _vm.ImportParamCommand.Execute());
        Picker.File = TempFile("<ParamConfig />");
        Assert.Equal("No controller found", await _vm.ImportParamCommand.Execute());

        // Out-of-range values are brought into range: a speed of 99 becomes 25, and assist power 1
        // at index 8 becomes 45.
        Picker.File = TempFile($"<ParamConfig HardwareVersion=\"{SimBox.Box.Nodes[DEVICE.CTL].Hw}\"><Item Name=\"SpeedLimit1\" Value=\"99\" Index=\"0\" />" +
            "<Item Name=\"AssistPower9\" Value=\"1\" Index=\"8\" /></ParamConfig>");
        Assert.Equal("", await _vm.ImportParamCommand.Execute());
        Assert.Equal((25, 45), (_vm.SpeedLimits[0].Value, _vm.AssistPowers[8].Value));
    }

    [AvaloniaFact]
    public async Task TheUsersUpperSpeedLimitWidensTheChoicesAndASpeedAboveTheMaximumIsRefused()
    {
        await Login();
        await Read();
        // The tester account caps the choices at 25, and the dealer account opens 25 to 32.
        await _vm.AdjustRateLimitingAsync("tester@example.com");
        Assert.Equal(25f, _vm.RateLimitings.Max(x => x.Value));
        await _vm.AdjustRateLimitingAsync("dealer@example.com");
        Assert.Equal(Enumerable.Range(25, 8).Select(x => (float)x), _vm.RateLimitings.Select(x => x.Value).Where(x => x >= 25));

        _vm.SelectedRateLimiting = _vm.RateLimitings.First(x => x.Value == 30f);
        Assert.True((await _vm.WriteCommand.Execute()).IsSuccess);
        // A choice of 30 is written as 3000, and the box is then set back to 2500.
        Assert.Equal(3000, SimBox.Box.SpeedLimit);
        SimBox.Box.SpeedLimit = 2500;

        // After the limits are reset, the selected 30 is above the maximum, so the write is
        // refused with IsSpeedOver and the dialog text.
        await _vm.AdjustRateLimitingAsync("", true);
        Assert.False((await _vm.WriteCommand.Execute()).IsSuccess);
        Assert.True(_vm.IsSpeedOver);
        await Until(() => _main.DialogText == "The speed limit is over the allowed maximum");
    }

    [AvaloniaFact]
    public async Task EachWheelSizeHasItsOwnCircumferencesAndAnUnlistedSizeIsNotWritten()
    {
        await Login();
        _vm.SelectedWheelSize = _vm.WheelSizes.First(x => x.Inch == 26f);
        // A 26-inch wheel offers three circumferences, with the first also serving as the minimum
        // and the last as the maximum.
        Assert.Equal(new[] { 2050f, 2070f, 2100f }, _vm.Circumferences.Select(x => x.Value));
        Assert.Equal((2050f, 2050f, 2100f), (_vm.SelectedCircumference.Value, _vm.CircumferenceMin.Value, _vm.CircumferenceMax.Value));

        // 27<<4 is 27.0 inches, which is not a listed size. The read shows it with IsDefault
        // false, the write is refused and the box keeps the value.
        SimBox.Box.WheelDiam = 27 << 4;
        try
        {
            await Read();
            Assert.Equal((27f, false), (_vm.SelectedWheelSize.Inch, _vm.SelectedWheelSize.IsDefault));
            Assert.False((await _vm.WriteCommand.Execute()).IsSuccess);
            Assert.True(_vm.WheelSizeOutOfRange);
            Assert.Equal(27 << 4, SimBox.Box.WheelDiam);
        }
        finally
        {
            // Restores the 27.5-inch value the other tests expect.
            SimBox.Box.WheelDiam = 27 << 4 | 5;
        }
    }

    [AvaloniaFact]
    public async Task HiddenSpeedLevelsAreFilledInStepsBetweenTheirShownNeighbours()
    {
        await Read();
        var levels = _vm.SpeedLimits;
        (levels[0].Value, levels[3].Value, levels[1].IsShow, levels[2].IsShow) = (10, 22, false, false);
        try
        {
            Assert.True(await _vm.SetParam1("test"));
        }
        finally
        {
            // The hidden flags are restored even if SetParam1 throws.
            levels[1].IsShow = levels[2].IsShow = true;
        }
        Assert.Equal(new byte[] { 10, 14, 18, 22 }, Block("6011")[49..53]);
    }
}
