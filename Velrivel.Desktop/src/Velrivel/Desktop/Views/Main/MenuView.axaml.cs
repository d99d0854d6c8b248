/*
 * Code-behind for the menu view: it loads the XAML, then looks up the named MenuDockPanel.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Velrivel.Desktop.Views.Main
{
    public class MenuView : UserControl
    {
        public MenuView()
        {
            this.InitializeComponent();
        }

        #region Inits

        internal DockPanel MenuDockPanel;

        #endregion

        #region Init

        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
                AvaloniaXamlLoader.Load(this);

            MenuDockPanel = this.FindControl<DockPanel>(nameof(MenuDockPanel));
        }
        #endregion
    }
}
