using Avalonia.Controls;
using Besst.Avalonia.Interfaces;
using Besst.Core.ViewModels.Interfaces;
using Splat;
using Velrivel.Desktop.DependencyInjection;
using Velrivel.Desktop.Views;

namespace Velrivel.Services.Implementations
{
    public class MainWindowProvider : IMainWindowProvider
    {
        private MainWindow _mainWindow;

        /// <summary>
        /// The main window, created with the registered main window view model on first use.
        /// </summary>
        public Window GetMainWindow() =>
            _mainWindow ??= new MainWindow { ViewModel = Locator.Current.GetRequiredService<IMainWindowViewModel>() };
    }
}
