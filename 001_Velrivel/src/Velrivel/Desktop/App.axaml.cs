using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Besst.Avalonia.Interfaces;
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
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
                desktop.MainWindow = Locator.Current.GetRequiredService<IMainWindowProvider>().GetMainWindow();

            base.OnFrameworkInitializationCompleted();
        }
    }
}
