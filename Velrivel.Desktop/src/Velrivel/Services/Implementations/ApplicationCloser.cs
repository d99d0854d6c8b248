/*
 * Ends the app by calling Shutdown on the current application's classic desktop lifetime.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Besst.Avalonia.Interfaces;

namespace Velrivel.Services.Implementations
{
    public class ApplicationCloser : IApplicationCloser
    {
        public void CloseApp() => ((IClassicDesktopStyleApplicationLifetime)Application.Current.ApplicationLifetime).Shutdown();
    }
}
