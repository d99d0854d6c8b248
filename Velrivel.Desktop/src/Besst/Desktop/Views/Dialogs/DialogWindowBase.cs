/*
 * Adds nothing to Avalonia's Window; a shared base type for dialog windows.
 */
using Avalonia.Controls;

namespace Besst.Desktop.Views.Dialogs
{
    public class DialogWindowBase : Window
    {
    }
}
