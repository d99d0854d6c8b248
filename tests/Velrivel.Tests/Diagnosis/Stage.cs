using System.Net;
using System.Reflection;
using Avalonia.Controls;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Besst.Avalonia.Interfaces;
using Besst.Core.ViewModels.Implementations;
using Besst.Core.ViewModels.Implementations.MainWindow.SystemDiagnosis;
using Besst.Core.ViewModels.Interfaces.MainWindow.SystemDiagnosis;
using Besst.DataAccess.Configuration;
using BoxSimulator;
using Splat;
using Velrivel.Desktop.DependencyInjection;
using Velrivel.Desktop.Views;
using Velrivel.Tests.Device;

namespace Velrivel.Tests.Diagnosis;

/// <summary>
/// The started program on its diagnosis page, with the stand-in box and, where a test starts one, the stand-in
/// server (the file dialogs pick <see cref="Parameters.Picker.File"/>).
/// </summary>
public static class Stage
{
    public static Box Box;
    public static MainWindow MainWindow;
    public static MainWindowViewModel Main;
    public static SystemDiagnosisViewModel Vm;

    /// <summary>The test's own start of the program (each test has its own app) on its diagnosis page, no dialog open.</summary>
    public static void Open()
    {
        Box = SimBox.Box;
        MainWindow = (MainWindow)Locator.Current.GetRequiredService<IMainWindowProvider>().GetMainWindow();
        MainWindow.Show();
        Main = (MainWindowViewModel)MainWindow.ViewModel;
        Vm = (SystemDiagnosisViewModel)Main.SystemDiagnosis;
        Retire();
        // The start dialog shows that the window answers dialogs; the user closes it.
        Settle(() => DialogOpen);
        if (DialogOpen) DialogHost.DialogHost.Close("MainDialogHost");
        Page(1);
        // The page's loading dialog closes by itself; the online list settles before a read goes through it.
        Settle(() => !DialogOpen && Vm.DeviceBasices.Count == 4);
    }

    public static void Close() => MainWindow.Close();

    static void Settle(Func<bool> done)
    {
        for (var end = DateTime.Now.AddSeconds(10); !done() && DateTime.Now < end; Thread.Sleep(50))
            Dispatcher.UIThread.RunJobs();
    }

    /// <summary>
    /// The apps of earlier tests leave their diagnosis pages behind, whose online timers would go on clearing the
    /// static online flags this page reads: they are stopped.
    /// </summary>
    public static void Retire()
    {
        var timer = typeof(SystemDiagnosisViewModel).GetField("_autoCheckOnlineTimer", BindingFlags.NonPublic | BindingFlags.Instance);
        foreach (var other in Locator.Current.GetServices<ISystemDiagnosisViewModel>().Where(v => v != Vm))
            ((Timer)timer.GetValue(other))?.Dispose();
    }

    /// <summary>Selects a tab of the main window (1 is the diagnosis page).</summary>
    public static void Page(int index)
    {
        MainWindow.GetVisualDescendants().OfType<TabControl>().First().SelectedIndex = index;
        Dispatcher.UIThread.RunJobs();
    }

    public static CloudServer.Cloud StartCloud()
    {
        var cloud = CloudServer.Cloud.Start(0);
        HttpClient.DefaultProxy = new WebProxy(cloud.App.Urls.First());
        return cloud;
    }

    /// <summary>The remote services unreachable.</summary>
    public static void NoCloud() => HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:9");

    /// <summary>
    /// Keeps the program's data in a file of its own until disposed: the tests' in-memory store does not take the
    /// page's and the sync timer's units at the same time.
    /// </summary>
    public static IDisposable FileData()
    {
        var config = Locator.Current.GetService<DatabaseConfiguration>();
        var path = Path.GetTempFileName();
        (config.UseInMemoryDatabase, config.ConnectionString) = (false, $"Filename={path};Connection=shared");
        return new Undo(() => { config.UseInMemoryDatabase = true; File.Delete(path); });
    }

    class Undo(Action undo) : IDisposable
    {
        public void Dispose() => undo();
    }

    public static async Task Until(Func<bool> done)
    {
        for (var end = DateTime.Now.AddSeconds(15); !done(); await Task.Delay(50))
            if (DateTime.Now > end) throw new TimeoutException();
    }

    public static bool DialogOpen => DialogHost.DialogHost.IsDialogOpen("MainDialogHost");
}
