/*
 * Dialog window code-behind whose whole layout comes from the XAML file paired with this class.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Besst.Desktop.Views.Dialogs
{
    public partial class AboutDialog : DialogWindowBase
    {
        public AboutDialog()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
