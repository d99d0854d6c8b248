using Avalonia;
using Avalonia.ReactiveUI;
using Besst.DataAccess.Configuration;
using CommandLine;
using Splat;

// The updater compares the appcast's versions with this one.
[assembly: System.Reflection.AssemblyVersion(Besst.Core.BesstInfo.Version)]

namespace Velrivel.Desktop
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args) =>
            Parser.Default.ParseArguments<CommandLineOptions>(args)
                .WithParsed(options => BuildAvaloniaApp(options).StartWithClassicDesktopLifetime(args));

        /// <summary>
        /// Registers where the app's LiteDB data lives (nowhere but memory with -i) and builds the app.
        /// </summary>
        public static AppBuilder BuildAvaloniaApp(CommandLineOptions options)
        {
            var dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "Velrivel");
            Directory.CreateDirectory(dataFolder);
            Locator.CurrentMutable.RegisterConstant(new DatabaseConfiguration
            {
                UseInMemoryDatabase = options.IsIncognitoModeEnabled,
                ConnectionString = $"Filename={Path.Combine(dataFolder, "Velrivel.db")};Connection=shared"
            });

            return AppBuilder.Configure<App>().UsePlatformDetect().LogToTextWriter(Console.Out).UseReactiveUI();
        }
    }
}
