using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Besst.Avalonia.Interfaces;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.FirmWares;
using Splat;
using Velrivel.Desktop.DependencyInjection;

namespace Velrivel.Desktop
{
    public class App : Application
    {
        public override void Initialize() => AvaloniaXamlLoader.Load(this);

        public override void OnFrameworkInitializationCompleted()
        {
            Bootstrapper.Register(Locator.CurrentMutable, Locator.Current);
            // The language saved in an earlier run is this run's language.
            var savedLanguage = Locator.Current.GetRequiredService<ILocalizationService>().GetSavedLanguage();
            if (savedLanguage != null)
                Locator.Current.GetRequiredService<ILanguageManager>().SetLanguage(savedLanguage.Code);
            // The box is opened once at start; the firmware service (a monitoring driver) follows its link.
            _ = Locator.Current.GetRequiredService<IFirmWareService>().ConnectionAsync(false);
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
                desktop.MainWindow = Locator.Current.GetRequiredService<IMainWindowProvider>().GetMainWindow();

            base.OnFrameworkInitializationCompleted();
        }
    }
}
