/*
 * Runs the system diagnosis page on the headless app: choosing components and test items, reading
 * component info, fetching error codes from the cloud server or the local file, judging live test
 * items, taking mechanical-diagnosis input, and writing, storing and uploading a report. Members
 * such as Vm, Box, Until, MainWindow, StartCloud and NoCloud come in through the static using of
 * Stage. Tests that switch box nodes, start a cloud server or begin diagnosis undo that in finally
 * blocks, so the next test starts from the same state.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reactive;
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Besst.Core.DataAccess.Models;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.State;
using Besst.Core.Services.Abstractions.Models.SystemDiagnosis;
using Besst.Core.Services.Abstractions.SystemDiagnosis;
using Besst.Core.Services.CanDataAnalysis.CanReadAndWrite;
using Besst.DataAccess.UnitOfWork;
using Besst.Desktop.Views.Main.Controls;
using ElneLia.BasePacket;
using ElneLia.Common;
using NPOI.XWPF.Extractor;
using NPOI.XWPF.UserModel;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using Splat;
using Velrivel.Tests.Parameters;
using Xunit;
using static Velrivel.Tests.Diagnosis.Stage;

namespace Velrivel.Tests.Diagnosis;

/// <summary>The diagnosis jobs through the page's view model, as the started program wires it.</summary>
public class DiagnosisTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so Open runs before every test and Close after it.
    /// </summary>
    public DiagnosisTests() => Open();

    public void Dispose() => Close();

    /// <summary>
    /// Casting to the concrete ReactiveCommand lets the test await the command through ToTask,
    /// where ICommand.Execute would return without waiting; the cast throws if the command takes a
    /// parameter.
    /// </summary>
    static Task Run(ICommand command) => ((ReactiveCommand<Unit, Unit>)command).Execute().ToTask();

    /// <summary>
    /// The same for commands taking a string; the cast throws if the command's input type differs.
    /// </summary>
    static Task Run(ICommand command, string parameter) => ((ReactiveCommand<string, Unit>)command).Execute(parameter).ToTask();

    /// <summary>Lists the chosen components (the choose-components dialog, committed).</summary>
    static async Task Choose(bool hmi, bool ctl, bool bat, bool sen, bool iot)
    {
        // The five flags are set together on the shared selection, and committing them makes the
        // component rows follow.
        var parts = Vm.SelectedDiagnosisParts;
        (parts.IsHMISelected, parts.IsControlSelected, parts.IsBatterySelected, parts.IsSensorSelected, parts.IsIOTSelected) = (hmi, ctl, bat, sen, iot);
        await Run(Vm.CommitSlectedCommand);
    }

    [AvaloniaFact]
    public async Task ComponentListFollowsTheBroadcastsAndTheChosenParts()
    {
        // Everything but the sensor is chosen, which gives the four rows expected below.
        await Choose(true, true, true, false, true);
        // Turning every node off and back on shows the rows follow the broadcasts, not only the
        // selection.
        foreach (var node in Box.Nodes.Values) node.On = false;
        await Until(() => Vm.DeviceBasices.Count == 0);
        foreach (var node in Box.Nodes.Values) node.On = true;
        await Until(() => Vm.DeviceBasices.Count == 4);
        Assert.Equal(["Display", "Controller", "Battery", "IoT module"], Vm.DeviceBasices.Select(d => d.Name));
        // Switching off only the battery node must remove only its row until it comes back.
        Box.Nodes[DEVICE.BAT].On = false;
        await Until(() => Vm.DeviceBasices.All(d => d.Device != DEVICE.BAT));
        Box.Nodes[DEVICE.BAT].On = true;
        await Until(() => Vm.DeviceBasices.Any(d => d.Device == DEVICE.BAT));

        await Vm.ShowSelectListCommand.Execute();
        Assert.True(DialogOpen);
        // The dialog's Battery checkbox is found in the visual tree and must follow the battery
        // node's broadcasts while the dialog is open.
        var battery = MainWindow.GetVisualDescendants().OfType<CheckBox>().Single(c => (string)c.Content == "Battery");
        Box.Nodes[DEVICE.BAT].On = false;
        await Until(() => battery.IsChecked == false);
        Box.Nodes[DEVICE.BAT].On = true;
        await Until(() => battery.IsChecked == true);
        // Committing a new choice replaces the rows with the controller and pedal sensor and
        // closes the dialog.
        await Choose(false, true, false, true, false);
        Assert.Equal(["Controller", "Pedal sensor"], Vm.DeviceBasices.Select(d => d.Name));
        Assert.False(DialogOpen);
    }

    [AvaloniaFact]
    public async Task ReadingFillsTheRowsAndTheRefusedAuthorisationMarksThem()
    {
        // The cloud server must be running for the authorisation request looked for below.
        var cloud = StartCloud();
        // The controller's software version is kept so the finally can put it back for later
        // tests.
        var software = Box.Nodes[DEVICE.CTL].Sw;
        try
        {
            await Choose(true, true, true, false, true);
            await Run(Vm.ReadBasicInfoCommand);
            foreach (var row in Vm.DeviceBasices)
            {
                var node = Box.Nodes[row.Device];
                // Each row must match its node on serial, hardware, software and model, and read
                // "Success".
                Assert.Equal((node.Sn, node.Hw, node.Sw, node.Model, "Success"), (row.SerialNumber, row.HardwareVersion, row.SoftwareVersion, row.DeviceType, row.ReadStatus));
            }
            Assert.Equal(Box.Odometer.ToString(), Vm.DeviceBasices.Single(d => d.Device == DEVICE.HMI).TotalMileage);
            Assert.Equal("3709/3700 mV", Vm.DeviceBasices.Single(d => d.Device == DEVICE.BAT).BatHL);
            Assert.Equal(("120", "3700,3701,3702,3703,3704,3705,3706"), (Vm.BatBasicInfo.ChargingCyclenumber, Vm.BatBasicInfo.Cell1To7Voltage));
            Assert.Equal((Box.Imei, Box.Mac), (Vm.DeviceBasices.Single(d => d.Device == DEVICE.IOT).IOTIMEI, Vm.DeviceBasices.Single(d => d.Device == DEVICE.IOT).IOTMAC));
            // After the read every row ends up not authorised, and the verify request shows the
            // server check took place.
            await Until(() => Vm.DeviceBasices.All(d => !d.IsAuth));
            Assert.Contains(cloud.Received, r => r.Path == "/sysProAuth/verifyV2");

            // Changing the node after the full read, then reading only the controller row, shows
            // the single read fetches fresh data.
            Box.Nodes[DEVICE.CTL].Sw = "CR-S9.9.9";
            Vm.SelectedDevice = Vm.DeviceBasices.Single(d => d.Device == DEVICE.CTL);
            await Run(Vm.ReadSingleInfoCommand);
            Assert.Equal("CR-S9.9.9", Vm.SelectedDevice.SoftwareVersion);
        }
        finally
        {
            Box.Nodes[DEVICE.CTL].Sw = software;
            await cloud.App.StopAsync();
        }
    }

    [AvaloniaFact]
    public async Task BatteryCurrentIsReadInMilliampsLikeTheVoltage()
    {
        // The battery sends 150 (10 mA steps) in bytes 0-1 and 3600 (10 mV steps) in bytes 2-3.
        await Until(() => Vm.BatBasicInfo.BatteryVoltage == "36000");
        // Both readings come out in milli units: 3600 × 10 = 36000 mV and 150 × 10 = 1500 mA; the
        // current is checked only once the voltage has arrived.
        Assert.Equal("1500", Vm.BatBasicInfo.BatCurrent);
    }

    [AvaloniaFact]
    public async Task ErrorCodesComeFromTheServerInTheChosenLanguageAndAreStored()
    {
        var cloud = StartCloud();
        using var data = FileData();
        try
        {
            // With German saved as the language, the codes fetched below come back with German
            // texts.
            Locator.Current.GetService<ILocalizationService>().SaveLanguage(new LanguageStateModel { Name = "Deutsch", Code = "de" });
            // Clearing first means the count reaching 3 can only come from this fetch.
            Vm.ErrorCodes = new();
            Vm.GetErrorCodeList();
            await Until(() => Vm.ErrorCodes.Count == 3);
            // The fetched codes must also be stored, read back through the diagnosis service.
            var stored = await Locator.Current.GetService<ISystemDiagnosisService>().GetAllErrorCodeListBySingle();
            Assert.Equal(["E21", "E25", "E30"], stored.Select(e => e.Name));
            var e25 = Vm.ErrorCodes[1];
            Assert.Equal(("Signal des Drehmomentsensors außerhalb des Bereichs.", "Sensorkabel prüfen und danach die Drehmomentkalibrierung ausführen."),
                (e25.Desc, e25.Solution));

            // Selecting in the combo box and running the UI jobs checks the binding to
            // SelectedErrorCode and that its description and solution are shown as text.
            MainWindow.GetVisualDescendants().OfType<ComboBox>().Single(c => c.Name == "codeComboBox").SelectedItem = e25;
            Dispatcher.UIThread.RunJobs();
            Assert.Same(e25, Vm.SelectedErrorCode);
            var shown = MainWindow.GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text).ToList();
            Assert.Contains(e25.Desc, shown);
            Assert.Contains(e25.Solution, shown);
        }
        finally
        {
            await cloud.App.StopAsync();
        }
    }

    [AvaloniaFact]
    public async Task ErrorCodesFallBackToTheShippedFileWhenTheServerFails()
    {
        // With no cloud the list comes from the file, which holds four codes, E10 among them.
        NoCloud();
        using var data = FileData();
        Vm.ErrorCodes = new();
        Vm.GetErrorCodeList();
        await Until(() => Vm.ErrorCodes.Count == 4);
        Assert.Equal(["E10", "E21", "E25", "E30"], Vm.ErrorCodes.Select(e => e.Name));
        // The solution keeps its CRLF line break.
        Assert.Equal("Charge the battery fully.\r\nIf the fault stays, replace the battery.", Vm.ErrorCodes[0].Solution);
    }

    /// <summary>Keeps only the test items given by Sort (the choose-test-items dialog, committed).</summary>
    static async Task Items(params int[] sorts)
    {
        // Sort numbers map in order to the seven flags: 0 brake, 1 headlight, 2 gear mode, 3 speed
        // signal, 4 pedal sensor, 5 walk assistance, 6 motor; Items(0, 3, 4) keeps brake, speed
        // signal and pedal sensor, as the next test checks.
        var parts = Vm.SelectedDiagnosisParts;
        (parts.IsBrakeSelected, parts.IsHeadLightSelected, parts.IsGearModeSelected, parts.IsSpeedSingalSelected, parts.IsPedalSensorSelected,
            parts.IsWalkAssistanceSelected, parts.IsMotorSelected) = (sorts.Contains(0), sorts.Contains(1), sorts.Contains(2), sorts.Contains(3),
            sorts.Contains(4), sorts.Contains(5), sorts.Contains(6));
        await Run(Vm.CommitSlectedDiagnosisCommand);
    }

    [AvaloniaFact]
    public async Task TestRunSwitchesTheBoxAndJudgesTheItemsOnWhatTheBikeSends()
    {
        await Items(0, 3, 4);
        Assert.Equal(["Brake", "Speed signal", "Pedal sensor"], Vm.DiagnosisItems.Select(i => i.Name));
        // TestSystemCommand toggles diagnosis: this run starts it, and the run in finally stops
        // it.
        await Run(Vm.TestSystemCommand);
        try
        {
            Assert.Same(MainWindow.Resources["ShowPowerOnDialog"], DialogShown);
            Assert.True(Vm.IsOnDiagnosis);
            // Starting diagnosis sets the box's mode and wake values; after stopping they must be
            // back to ("00", "0101").
            await Until(() => (Box.Mode, Box.Wake) == ("01", "0000"));
            // The brake item must pass on what the box sends, without any user step.
            await Until(() => Vm.SelectedDiagnosisItem.IsNormal);
            await Run(Vm.SelectedNextCommand);
            Assert.Equal("Speed signal", Vm.SelectedDiagnosisItem.Name);
            await Until(() => Vm.SelectedDiagnosisItem.IsNormal);
            // Marking the item abnormal with 3 must turn a passed item into a failed one.
            await Vm.SelectedItemAbnormalCommand.Execute(3);
            Assert.True(Vm.SelectedDiagnosisItem.IsFail && !Vm.SelectedDiagnosisItem.IsNormal);

            // Switching off the display node changes the box's wake value; it is turned back on
            // here, and again in finally in case an assertion fails first.
            Box.Nodes[DEVICE.HMI].On = false;
            await Until(() => Box.Wake == "0100");
            Box.Nodes[DEVICE.HMI].On = true;

            await Run(Vm.SelectedNextCommand);
            await Until(() => Vm.SelectedDiagnosisItem.IsNormal);
            // The test waits for no dialog, so the dialog that opens after the next step is known
            // to come from stepping past the last item.
            await Until(() => !DialogOpen);
            await Run(Vm.SelectedNextCommand);
            await Until(() => DialogOpen);
            Assert.Same(MainWindow.Resources["FmDigNoticeDialog"], DialogShown);
            await Run(Vm.CloseDialogCommand, "");
        }
        finally
        {
            Box.Nodes[DEVICE.HMI].On = true;
            // Stopping diagnosis in finally resets IsOnDiagnosis and the box even after a failure.
            await Run(Vm.TestSystemCommand);
        }
        Assert.False(Vm.IsOnDiagnosis);
        await Until(() => (Box.Mode, Box.Wake) == ("00", "0101"));
    }

    [AvaloniaFact]
    public async Task TestItemsPassOnlyByTheirRules()
    {
        await Items(0, 1, 2, 3, 4, 5, 6);
        // With every node off, the results below follow only from the packets sent by hand.
        foreach (var node in Box.Nodes.Values) node.On = false;
        await Run(Vm.TestSystemCommand);
        try
        {
            (Vm.GearList, Vm.LightList, Vm.CadenceList, Vm.IsOnTorque) = (new(), new(), new(), false);
            // Packets go straight into the notification service as if received on CAN0 from the
            // controller, so each result can be checked right after its send.
            var notity = (NotityService)Locator.Current.GetService<INotityService>();
            void Send(string codeSub, string data) =>
                notity.ProcessPacket(new Packet { Code = codeSub[..2], SubCode = codeSub[2..], Can = CAN.CAN0, Source = DEVICE.CTL, Data = data });
            // Item makes the given item the selected one, the one the following packets are judged
            // for.
            DiagnosisItem Item(int sort) => Vm.SelectedDiagnosisItem = Vm.DiagnosisItems.Single(i => i.Sort == sort);

            var brake = Item(0);
            Send("1200", "01");
            Assert.False(brake.IsNormal);
            // Of the two brake values, the first fails and the second passes.
            Send("1200", "03");
            Assert.True(brake.IsNormal);

            var light = Item(1);
            Send("6300", "050001");
            Send("6300", "050000");
            Assert.False(light.IsNormal);
            // The same light packets fail until HeadLightState is set; after that, a new packet
            // passes.
            light.HeadLightState = true;
            Send("6300", "050001");
            Assert.True(light.IsNormal);

            var gear = Item(2);
            // Three distinct gear values, one repeated, do not pass; a fourth distinct value does.
            foreach (var code in new[] { "0B", "0D", "15", "0B" }) Send("6300", "05" + code + "00");
            Assert.False(gear.IsNormal);
            Send("6300", "051700");
            Assert.True(gear.IsNormal);

            var speed = Item(3);
            // Speed, pedal and walk each fail on one value and pass on another; walk also needs
            // the 6300 packet after the speed packet.
            Send("3201", "580200000000");
            Assert.False(speed.IsNormal);
            Send("3201", "590200000000");
            Assert.True(speed.IsNormal);

            var pedal = Item(4);
            Send("3200", "000000FFEE02");
            Assert.False(pedal.IsNormal);
            Send("3200", "000000FF2003");
            Assert.True(pedal.IsNormal);

            var walk = Item(5);
            Send("3201", "BC0200000000");
            Send("6300", "050600");
            Assert.False(walk.IsNormal);
            Send("3201", "580200000000");
            Send("6300", "050600");
            Assert.True(walk.IsNormal);

            var motor = Item(6);
            // The motor fails on this reading while torque is off, fails on another reading while
            // torque is on, and passes only on this reading with torque on.
            Send("3201", "000096000000");
            Assert.False(motor.IsNormal);
            Vm.IsOnTorque = true;
            Send("3201", "00005E010000");
            Assert.False(motor.IsNormal);
            Send("3201", "000096000000");
            Assert.True(motor.IsNormal);
        }
        finally
        {
            // Torque and nodes are reset and diagnosis stopped even if an assertion failed.
            Vm.IsOnTorque = false;
            foreach (var node in Box.Nodes.Values) node.On = true;
            await Run(Vm.TestSystemCommand);
        }
    }

    /// <summary>
    /// Reads the dialog host's current content; Assert.Same against window resources tells which
    /// dialog is open.
    /// </summary>
    static object DialogShown => MainWindow.FindControl<DialogHost.DialogHost>("MainDialogHost").DialogContent;

    [AvaloniaFact]
    public async Task MechanicalDiagnosisTakesProblemsTextUpToFivePhotosAndSwitchesTabs()
    {
        var info = Vm.MechanicalDiagnosisInfo;
        Assert.Equal(["Bike", "Motor", "Display", "Pedal sensor", "Controller", "Battery"], info.FirmWareInfos.Select(f => f.Name));
        Assert.Equal(["Frame or fork damaged", "Chain or gears slipping"], info.FirmWareInfos[0].FirmWareProblemItems.Select(p => p.Title));

        var view = MainWindow.GetVisualDescendants().OfType<SystemDiagnosisView>().Single();
        await Vm.GoToMechanicalCommand.Execute();
        // The commands must move the view's radio buttons, showing the view follows the view
        // model.
        Assert.True(view.FindControl<RadioButton>("MechanicalRadioButton").IsChecked);
        await Vm.GoToElectronicCommand.Execute();
        Assert.True(view.FindControl<RadioButton>("ElectronicRadioButton").IsChecked);

        // 601 characters is one past the limit and brings the error dialog; exactly 600 reaches
        // the notice dialog.
        info.Problem = new string('x', 601);
        await Vm.CreateReportCommand.Execute("Mechanical");
        Assert.Same(MainWindow.Resources["ErrorDialog"], DialogShown);
        Assert.Equal("A maximum of 600 characters including Spaces can be entered", Main.DialogText);
        DialogHost.DialogHost.Close("MainDialogHost");
        info.Problem = new string('x', 600);
        await Vm.CreateReportCommand.Execute("Mechanical");
        Assert.Same(MainWindow.Resources["EleDigNoticeDialog"], DialogShown);
        await Run(Vm.CloseDialogCommand, "");
        info.Problem = "";

        // Picker.File sets the file the next upload picks.
        Picker.File = Path.GetFullPath("v.mp4");
        await Run(Vm.UploadImageCommand, "Video");
        // Six photos are offered; only the first five are kept, and the sixth brings up the limit
        // message.
        foreach (var photo in new[] { "a.jpg", "b.png", "c.bmp", "d.jpg", "e.jpeg", "f.png" })
        {
            Picker.File = Path.GetFullPath(photo);
            await Run(Vm.UploadImageCommand, "Image");
        }
        Assert.Equal(["a.jpg", "b.png", "c.bmp", "d.jpg", "e.jpeg"], info.ImageList.Select(i => Path.GetFileName(i.Path)));
        Assert.Equal("Upload up to five photos", Main.DialogText);
        // Videos count against their own list, before any photo and beside five.
        Picker.File = Path.GetFullPath("v.mp4");
        await Run(Vm.UploadImageCommand, "Video");
        // The video list now holds two, while the photo list stays at five.
        Assert.Equal(2, info.VideoList.Count);
        // Deleting by the second photo's Guid removes b.png only; "All" then empties the list and
        // clears HasImage.
        await Run(Vm.DeleteImageCommand, info.ImageList[1].Guid);
        Assert.Equal(["a.jpg", "c.bmp", "d.jpg", "e.jpeg"], info.ImageList.Select(i => Path.GetFileName(i.Path)));
        await Run(Vm.DeleteImageCommand, "All");
        Assert.False(info.HasImage);
        Assert.Empty(info.ImageList);
    }

    static ReportModel StoredReports()
    {
        // Reads the stored reports straight from the unit-of-work store under "ReportKey", to see
        // what is kept locally.
        using var unit = Locator.Current.GetService<IUnitOfWorkFactory>().Create();
        return unit.GetRepository<ReportModel>().GetById("ReportKey");
    }

    [AvaloniaFact]
    public async Task ReportOfAKnownBikeIsWrittenStoredAndThenUploaded()
    {
        // With no cloud the report is stored unsynced; starting the cloud later lets it upload.
        NoCloud();
        using var data = FileData();
        var doc = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".docx");
        CloudServer.Cloud cloud = null;
        try
        {
            await Choose(true, true, true, false, false);
            await Run(Vm.ReadBasicInfoCommand);
            Vm.GetErrorCodeList();
            await Until(() => Vm.ErrorCodes.Count == 4);
            Page(0);
            Page(1);
            var info = Vm.MechanicalDiagnosisInfo;
            // The four error codes must reach the mechanical info before one can be checked.
            await Until(() => info.FirmWareErrorCodes.Count == 4);
            info.FirmWareInfos.Single(f => f.Union == "BIKE").FirmWareProblemItems[0].IsChecked = true;
            info.FirmWareErrorCodes.Single(e => e.Name == "E21").IsChecked = true;
            info.Problem = "Rear brake squeaks";
            // The same picker gives the export path for the Word file.
            Picker.File = doc;
            await Vm.CreateReportCommand.Execute("DirectlyGenerated");
            Assert.Equal("Export successfully", Main.DialogText);

            var text = new XWPFWordExtractor(new XWPFDocument(File.OpenRead(doc))).Text;
            foreach (var shown in new[] { "E-BIKE DIAGNOSIS REPORT", "Diagnosis Controller", "CR2024000101", "CR750", "DP2024000202", Box.Odometer.ToString(),
                         "Charging cycle number", "120", "Description:Rear brake squeaks", "Frame or fork damaged", "E21" })
                Assert.Contains(shown, text);
            // Carriage returns are removed so the table-row check does not depend on line endings.
            Assert.Contains("Wheel Diameter\t27.5\nCircumstance\t2200", text.Replace("\r", ""));
            var report = Assert.Single(StoredReports().Reports);
            Assert.Equal(("CR2024000101", false), (report.CTLSN, report.IsSync));
            // The checked bike problem is stored as defect B01 under parent B; the error code has
            // no parent.
            Assert.Equal([(DiagonsisType.Defect, "B01", "B"), (DiagonsisType.Error, "E21", null)],
                report.DiagnosisDatas.Select(d => (d.DiagonsisType, d.Code, d.ParentCode)));

            cloud = StartCloud();
            // Once the cloud runs, the stored report is uploaded and the local list empties.
            await Until(() => StoredReports().Reports.Count == 0);
            var saved = cloud.Received.First(r => r.Path.EndsWith("vehicle/report-save")).Form;
            var reportData = JObject.Parse(saved["report_data"]);
            // The report_data JSON carries the vehicle and controller serials, the wheel values
            // and the battery cycle count, with packChargerCapacity sent empty.
            Assert.Equal(("501", "VRBIKE0001", "CR2024000101"), (saved["vehicle_id"], (string)reportData["device"]["vehicle"]["sn"], (string)reportData["device"]["controller"]["sn"]));
            Assert.Equal(("27.5", "2200"), ((string)reportData["device"]["controller"]["wheelDiameter"], (string)reportData["device"]["controller"]["circumference"]));
            Assert.Equal(("120", ""), ((string)reportData["device"]["battery"]["loopTime"], (string)reportData["device"]["battery"]["packChargerCapacity"]));
            var records = cloud.Received.First(r => r.Path.EndsWith("sysDiagonsisReport/adds")).Form;
            // The diagnosis records go to their own endpoint and include the B01 defect.
            Assert.Contains("\"Code\":\"B01\"", records["inputs"]);
        }
        finally
        {
            File.Delete(doc);
            if (cloud != null) await cloud.App.StopAsync();
        }
    }
}
