using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Velrivel.Desktop;

[assembly: AvaloniaTestApplication(typeof(Velrivel.Tests.Desktop.TestAppBuilder))]
// One box, one proxy setting and static online flags are shared by the whole process: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: Velrivel.Tests.Desktop.CloseLeftWindows]

namespace Velrivel.Tests.Desktop;

/// <summary>The app as Program builds it (incognito: nothing stored), on the headless platform.</summary>
public static class TestAppBuilder
{
    public static AppBuilder BuildAvaloniaApp() => Parameters.Picker.Use(
        Program.BuildAvaloniaApp(new CommandLineOptions { IsIncognitoModeEnabled = true })
            .UseHeadless(new AvaloniaHeadlessPlatformOptions()));
}

/// <summary>
/// Closes the windows a test left open (as when it failed before closing them): a window outlives its test's
/// app, and a main window left open keeps its dialog host registered beside the next test's.
/// </summary>
public sealed class CloseLeftWindows : Xunit.Sdk.BeforeAfterTestAttribute
{
    static readonly List<Window> open = new();

    static CloseLeftWindows()
    {
        Window.WindowOpenedEvent.AddClassHandler(typeof(Window), (w, _) => open.Add((Window)w));
        Window.WindowClosedEvent.AddClassHandler(typeof(Window), (w, _) => open.Remove((Window)w));
    }

    public override void After(MethodInfo test)
    {
        foreach (var w in open.ToList())
            if (w.CheckAccess()) w.Close();
    }
}
