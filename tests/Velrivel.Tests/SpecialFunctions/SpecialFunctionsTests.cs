/*
 * Runs the special functions view model, resolved from the app's locator, against the shared box
 * object. Each test checks both what the view model writes to the box and the dialogs it raises. A
 * test sets the box's fields, drives a tab or a command, and waits on the dialog list filled
 * through OpenDialog. The dialog flagged IsNeedClose carries the job's result message. Membership
 * in the Box collection makes these tests run one at a time with the other tests of that
 * collection, and a test that sets a box fault clears it in finally.
 */
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Besst.Avalonia.Interfaces;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.ViewModels.Implementations.MainWindow.SpecialFunctions;
using Besst.Core.ViewModels.Interfaces.MainWindow.SpecialFunctions;
using DialogHost;
using Splat;
using Velrivel.Desktop.DependencyInjection;
using Velrivel.Desktop.Views;
using Velrivel.Tests.Device;
using Xunit;

namespace Velrivel.Tests.SpecialFunctions;

/// <summary>The special functions view model as the start registers it, against the stand-in box.</summary>
[Collection("Box")]
public class SpecialFunctionsTests
{
    /// <summary>
    /// Every dialog model opened since the last Result call, in order.
    /// </summary>
    readonly List<MainDialogModel> dialogs = new();
    readonly BoxSimulator.Box box = SimBox.Box;

    SpecialFunctionsViewModel Vm()
    {
        var vm = (SpecialFunctionsViewModel)Locator.Current.GetRequiredService<ISpecialFunctionsViewModel>();
        // Dialog requests are recorded and answered at once, and closing does nothing, so jobs
        // never wait on a window.
        vm.OpenDialog += (_, e) => { dialogs.Add(e.Value); return Task.CompletedTask; };
        vm.CloseDialog += (_, _) => Task.CompletedTask;
        return vm;
    }

    async Task Until(Func<bool> done)
    {
        // Waits at most 60 × 50 ms, three seconds, then fails the test if the condition still does
        // not hold.
        for (int i = 0; i < 60 && !done(); i++) await Task.Delay(50);
        Assert.True(done());
    }

    /// <summary>The message of the result dialog the last job opened.</summary>
    async Task<string> Result()
    {
        // The result dialog is the one flagged to close. Single fails if a job opened more than
        // one, and clearing the list lets the next call see only the next job's dialogs.
        await Until(() => dialogs.Any(d => d.IsNeedClose));
        var message = dialogs.Single(d => d.IsNeedClose).Message;
        dialogs.Clear();
        return message;
    }

    [AvaloniaFact]
    public async Task Service_reminder_is_read_written_and_read_back()
    {
        var vm = Vm();
        // The box holds ten times the shown mileage: 20000 reads as "2000", and writing "3500"
        // stores 35000.
        box.ServiceMileage = 20000;
        vm.TabTapped("SetServiceTip");
        await Until(() => vm.ServiceMile == "2000");
        vm.ServiceMile = "3500";
        Assert.True(await vm.ResetServiceCommand.Execute());
        Assert.Equal("Set successfully", await Result());
        Assert.Equal(35000, box.ServiceMileage);
        // Blanking the field first shows that the next value comes from a fresh read of the box.
        vm.ServiceMile = "";
        vm.TabTapped("SetServiceTip");
        await Until(() => vm.ServiceMile == "3500");
    }

    [AvaloniaFact]
    public async Task Odometer_and_trip_are_read_and_a_new_odometer_reads_back()
    {
        var vm = Vm();
        (box.Odometer, box.Trip) = (1234, 56);
        vm.TabTapped("SetODO");
        // Odometer and trip are shown as stored, with no scaling.
        await Until(() => vm.ODOMeter == "1234" && vm.Trip == "56");
        vm.ODOMeter = "4321";
        Assert.True(await vm.SetODOCommand.Execute());
        Assert.Equal(4321, box.Odometer);
        vm.ODOMeter = "";
        vm.TabTapped("SetODO");
        await Until(() => vm.ODOMeter == "4321");
    }

    [AvaloniaFact]
    public async Task Key_card_is_bound()
    {
        // Starting unbound shows that the command did the binding.
        box.KeyCardBound = false;
        Assert.True(await Vm().BindCardCommand.Execute());
        Assert.Equal("Set successfully", await Result());
        Assert.True(box.KeyCardBound);
    }

    [AvaloniaFact]
    public async Task Display_password_is_reset_to_the_four_digits()
    {
        var vm = Vm();
        vm.NewPassword = "4321";
        Assert.True(await vm.ResetPassWordCommand.Execute());
        Assert.Equal("Reset successfully", await Result());
        // The box keeps the password as the typed four-character text.
        Assert.Equal("4321", box.Password);
    }

    [AvaloniaFact]
    public async Task Calibrations_succeed_after_the_controller_reports_busy_then_done()
    {
        var vm = Vm();
        // The box reports busy before done; each command waits this out and still succeeds.
        Assert.True(await vm.PosCalibCommand.Execute());
        Assert.Equal("Calibrate the position sensor successfully", await Result());
        Assert.True(await vm.TorqueCalibCommand.Execute());
        Assert.Equal("Calibrate the torque successfully", await Result());
    }

    [AvaloniaFact]
    public async Task Calibrations_refused_by_a_faulty_controller_show_the_failure_text()
    {
        var vm = Vm();
        // A box fault makes the controller refuse, so each command returns false and its result
        // dialog shows the failure text.
        box.Fault = true;
        try
        {
            Assert.False(await vm.PosCalibCommand.Execute());
            Assert.Equal("Fail to calibrate the position sensor", await Result());
            Assert.False(await vm.TorqueCalibCommand.Execute());
            Assert.Equal("Fail to calibrate the torque", await Result());
        }
        finally { box.Fault = false; }
    }

    [AvaloniaFact]
    public async Task Closing_the_dialog_with_No_cancels_the_running_job_and_other_results_do_not()
    {
        var vm = Vm();
        // Subscribe starts the job without awaiting it, so the closing callback can be sent while
        // the job runs.
        vm.PosCalibCommand.Execute().Subscribe();
        await Until(() => dialogs.Any());
        // A closing parameter that is not a dialog result, and Yes, both leave the job running to
        // its success.
        vm.DialogClosingCallback(null, new DialogClosingEventArgs("LoginConfirm"));
        vm.DialogClosingCallback(null, new DialogClosingEventArgs(DialogResult.Yes));
        Assert.Equal("Calibrate the position sensor successfully", await Result());

        vm.PosCalibCommand.Execute().Subscribe();
        await Until(() => dialogs.Any());
        // No cancels the job: two seconds later no result dialog has appeared.
        vm.DialogClosingCallback(null, new DialogClosingEventArgs(DialogResult.No));
        await Task.Delay(2000);
        Assert.DoesNotContain(dialogs, d => d.IsNeedClose);

        // The main window's dialog host closes its dialogs through this callback.
        var window = (MainWindow)Locator.Current.GetRequiredService<IMainWindowProvider>().GetMainWindow();
        // Ties the callback tested above to the dialog host the app's main window uses.
        Assert.Same(vm.DialogClosingCallback, window.FindControl<DialogHost.DialogHost>("MainDialogHost").DialogClosingCallback);
    }

    [AvaloniaFact]
    public async Task Bad_input_gives_the_validation_text_and_is_not_written()
    {
        var vm = Vm();
        const string range = "Enter a multiple of 100 from 1000 to 5000", odo = "Enter an integer from 0 to 9999", pass = "Password Requirements";
        // Service mileage must be a multiple of 100 from 1000 to 5000. Text and 1550 get the range
        // text, 6000 gets the separate maximum text, and 1500 passes with empty text.
        foreach (var (mile, text) in new[] { ("abc", range), ("1550", range), ("6000", "The maximum mileage does not exceed 5000km"), ("1500", "") })
        {
            vm.ServiceMile = mile;
            Assert.Equal(text, vm.ServiceMileValidation);
        }
        // The trip is set first because the odometer's validation compares the odometer with it,
        // as the "5" case shows.
        vm.Trip = "56";
        foreach (var (meter, text) in new[] { ("x", odo), ("10000", odo), ("5", "The ODO should be set larger than the single trip"),
                     ("0", "When the ODO is set to 0, the system will clear the single trip and maximum speed."), ("6", "") })
        {
            vm.ODOMeter = meter;
            Assert.Equal(text, vm.ODOMeterValidation);
        }
        // The password must be four digits; "0042" passes, so leading zeros are kept.
        foreach (var (password, text) in new[] { ("123", pass), ("12a4", pass), ("0042", "") })
        {
            vm.NewPassword = password;
            Assert.Equal(text, vm.ResetPasswordValidation);
        }

        box.ServiceMileage = 20000;
        // Invalid input makes the command return false and report "Set failed", and the box keeps
        // 20000.
        vm.ServiceMile = "6000";
        Assert.False(await vm.ResetServiceCommand.Execute());
        Assert.Equal("Set failed", await Result());
        Assert.Equal(20000, box.ServiceMileage);
    }
}
