/*
 * Dialog window code-behind; its constructor only loads the layout from paired XAML markup.
 */
using Avalonia.Markup.Xaml;

namespace Besst.Desktop.Views.Dialogs
{
    public partial class TestCanReadDialog : DialogWindowBase
    {
        public TestCanReadDialog()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
