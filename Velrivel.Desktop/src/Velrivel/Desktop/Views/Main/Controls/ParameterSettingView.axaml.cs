/*
 * Turns the parameter settings control's radio-button and checkbox events into runs of its view
 * model's reactive commands. Each handler subscribes to the observable that Execute returns,
 * because the command does not run until that observable is subscribed. The dealer and customer
 * handlers do nothing while ViewModel is null.
 */
using System.Reactive.Disposables;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using Besst.Core.ViewModels.Interfaces.MainWindow.ParameterSettings;
using ReactiveUI;

namespace Velrivel.Desktop.Views.Main.Controls;

public partial class ParameterSettingView : ReactiveUserControl<IParameterSettingViewModel>
{
    public ParameterSettingView()
    {
        InitializeComponent();
        // The activation block registers no disposables.
        this.WhenActivated(disposable => { });
    }

    private void DealerRadioButton_Checked(object? sender, RoutedEventArgs e)
    {
        ViewModel?.CheckedDelearCommand.Execute().Subscribe();
    }

    private void CustomerRadioButton_Checked(object? sender, RoutedEventArgs e)
    {
        ViewModel?.CheckedCustomerCommand.Execute().Subscribe();
    }

    private void HandInputCheckBox_Unchecked(object? sender, RoutedEventArgs e)
    {
        // Both hand-input handlers share one command, and the bool argument carries the new
        // checked state.
        ViewModel.HandInputCheckCommand.Execute(false).Subscribe();
    }

    private void HandInputCheckBox_Checked(object? sender, RoutedEventArgs e)
    {
        ViewModel.HandInputCheckCommand.Execute(true).Subscribe();
    }
}
