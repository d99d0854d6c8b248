using Avalonia;
using Avalonia.Headless;
using Velrivel.Desktop;

[assembly: AvaloniaTestApplication(typeof(Velrivel.Tests.Desktop.TestAppBuilder))]
// One box, one proxy setting and static online flags are shared by the whole process: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Velrivel.Tests.Desktop;

/// <summary>The app as Program builds it (incognito: nothing stored), on the headless platform.</summary>
public static class TestAppBuilder
{
    public static AppBuilder BuildAvaloniaApp() => Parameters.Picker.Use(
        Program.BuildAvaloniaApp(new CommandLineOptions { IsIncognitoModeEnabled = true })
            .UseHeadless(new AvaloniaHeadlessPlatformOptions()));
}
