/*
 * Settings dialog code-behind; its controls are declared only in the paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Besst.Desktop.Views.Dialogs
{
    public partial class SettingsDialog : DialogWindowBase
    {
        public SettingsDialog()
        {
            // Builds the XAML-defined content when the dialog is constructed.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
