/*
 * Forwards taps on five named borders in the special-functions control to the view model's
 * TabTapped method. Each border passes its own fixed string key, so TabTapped receives a different
 * value for each border. The constructor attaches the Tapped handlers after InitializeComponent
 * has loaded the markup.
 */
using System.Reactive.Disposables;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.ReactiveUI;
using Besst.Core.ViewModels.Interfaces.MainWindow.SpecialFunctions;
using ReactiveUI;

namespace Velrivel.Desktop.Views.Main.Controls;

public partial class SpecialFunctionsView : ReactiveUserControl<ISpecialFunctionsViewModel>
{
    public SpecialFunctionsView()
    {
        InitializeComponent();
        // The border fields are set by InitializeComponent, so these subscriptions must follow
        // that call.
        SetServiceTipBorder.Tapped += SetServiceTipBorder_Tapped;
        SetODOBorder.Tapped += SetODOBorder_Tapped;
        BindKeyCardBorder.Tapped += BindKeyCardBorder_Tapped;
        ResetPasswordBorder.Tapped += ResetPasswordBorder_Tapped;
        CalibrationBorder.Tapped += CalibrationBorder_Tapped;
        // Activating the view activates its view model.
        this.WhenActivated(d => { });
    }

    private void CalibrationBorder_Tapped(object? sender, RoutedEventArgs e)
    {
        // The key is a literal, so renaming it here changes the value TabTapped receives.
        ViewModel.TabTapped("Calibration");
    }

    private void ResetPasswordBorder_Tapped(object? sender, RoutedEventArgs e)
    {
        ViewModel.TabTapped("ResetPassword");
    }

    private void BindKeyCardBorder_Tapped(object? sender, RoutedEventArgs e)
    {
        ViewModel.TabTapped("BindKeyCard");
    }

    private void SetODOBorder_Tapped(object? sender, RoutedEventArgs e)
    {
        ViewModel.TabTapped("SetODO");
    }

    private void SetServiceTipBorder_Tapped(object? sender, RoutedEventArgs e)
    {
        ViewModel.TabTapped("SetServiceTip");
    }
}
