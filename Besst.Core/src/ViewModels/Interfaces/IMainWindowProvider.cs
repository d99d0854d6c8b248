using Avalonia.Controls;

namespace Besst.Avalonia.Interfaces;

/// <summary>
/// Gives view models the main window, as owner of the file dialogs they open.
/// </summary>
public interface IMainWindowProvider
{
    Window GetMainWindow();
}
