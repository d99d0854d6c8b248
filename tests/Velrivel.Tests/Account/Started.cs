using System.Net;
using Avalonia.Controls;
using Avalonia.Threading;
using Besst.Avalonia.Interfaces;
using Besst.Core.ViewModels.Implementations;
using Splat;
using Velrivel.Desktop.DependencyInjection;
using Velrivel.Desktop.Views;
using Xunit;

namespace Velrivel.Tests.Account;

/// <summary>
/// A start of the program (the test's own app, as Program builds it) with its main window shown, against the stand-in
/// server; once the view model is activated, the first-login dialog is open. Disposing closes the window.
/// </summary>
public sealed class Started : IAsyncDisposable
{
    public readonly CloudServer.Cloud Cloud = CloudServer.Cloud.Start(0);
    public readonly MainWindow Window;
    public MainWindowViewModel Vm => (MainWindowViewModel)Window.ViewModel;

    Started(MainWindow window)
    {
        HttpClient.DefaultProxy = new WebProxy(Cloud.App.Urls.First());
        Window = window ?? (MainWindow)Locator.Current.GetRequiredService<IMainWindowProvider>().GetMainWindow();
        Window.Show();
    }

    public static async Task<Started> Begin(MainWindow window = null)
    {
        var s = new Started(window);
        await Until(() => s.Showing("OffLineDialog"));
        return s;
    }

    DialogHost.DialogHost Host => Window.FindControl<DialogHost.DialogHost>("MainDialogHost");

    public bool Open => Host.IsOpen;

    public bool Showing(string dialog) => Host.IsOpen && Host.DialogContent == Window.Resources[dialog];

    public T Find<T>(string name) where T : Control => Window.FindControl<T>(name);

    public void CloseDialog(object result = null)
    {
        if (Host.IsOpen) Host.CloseDialogCommand.Execute(result);
    }

    public static async Task Until(Func<bool> done)
    {
        for (var i = 0; i < 500 && !done(); i++)
        {
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(20);
        }
        Assert.True(done());
    }

    public async ValueTask DisposeAsync()
    {
        Window.Close();
        await Cloud.App.StopAsync();
    }
}
