/*
 * Gets the main window from the service locator as the started app does, then checks its view
 * model parts and its views, and separately checks a point-distance helper.
 */
using Aura.UI.Extensions;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Besst.Avalonia.Interfaces;
using Besst.Core.ViewModels.Implementations;
using Splat;
using Velrivel.Desktop.DependencyInjection;
using Velrivel.Desktop.Views;
using Xunit;

namespace Velrivel.Tests.Desktop;

public class StartTests
{
    [AvaloniaFact]
    public void Start_opens_the_main_window_with_its_view_models_and_views()
    {
        var window = Assert.IsType<MainWindow>(Locator.Current.GetRequiredService<IMainWindowProvider>().GetMainWindow());
        window.Show();

        var viewModel = Assert.IsType<MainWindowViewModel>(window.ViewModel);
        Assert.NotNull(viewModel.ParameterSetting);
        Assert.NotNull(viewModel.SystemDiagnosis);
        Assert.NotNull(viewModel.SpecialFunctions);
        Assert.NotNull(window.FindControl<TextBox>("UserName"));

        // Selecting each tab and running the queued UI jobs makes each tab build its content, so a
        // tab whose view cannot be built shows up as null content.
        var tabs = window.GetVisualDescendants().OfType<TabControl>().First();
        for (var i = 0; i < tabs.ItemCount; i++)
        {
            tabs.SelectedIndex = i;
            Dispatcher.UIThread.RunJobs();
            Assert.NotNull(tabs.SelectedContent);
        }
        window.Close();
    }

    /// <summary>
    /// A 3-4-5 triangle: sqrt(3² + 4²) = sqrt(25) = 5.
    /// </summary>
    [Fact]
    public void DistanceWith_gives_the_straight_line_distance() =>
        Assert.Equal(5, new Point(0, 0).DistanceWith(new Point(3, 4)));
}
