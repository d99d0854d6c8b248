/*
 * Shows system diagnosis controls for an ISystemDiagnosisViewModel and lets the view model switch
 * between electronic and mechanical modes. The constructor loads the XAML and caches the named
 * controls. On each activation it subscribes to the view model's GoToMechanicalEvent and
 * unsubscribes when that activation is disposed. The handler checks one of two radio buttons,
 * looked up by name.
 */
using System;
using System.Reactive.Disposables;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Besst.Core;
using Besst.Core.ViewModels.Interfaces.MainWindow.SystemDiagnosis;
using Avalonia.Controls.Primitives;
using Besst.Core.Services.Abstractions.Models.SystemDiagnosis;
using ReactiveUI;

namespace Besst.Desktop.Views.Main.Controls;

public class SystemDiagnosisView : ReactiveUserControl<ISystemDiagnosisViewModel>
{

    /// <summary>
    /// Each field holds the control that InitializeComponent finds under the field's own name.
    /// </summary>
    internal RadioButton ElectronicRadioButton;
    internal ListBox DeviceListBox;
    internal ListBox DiagnosisItemListBox;
    internal ContentControl DiagnosisItemCtl;
    internal ComboBox codeComboBox;
    internal RadioButton MechanicalRadioButton;
    internal ItemsControl MechanicalDiagnosisFirmwares;
    public SystemDiagnosisView()
    {
        InitializeComponent();

        // ViewModel is read on activation, so it must be assigned by then.
        this.WhenActivated(d =>
        {
            ViewModel.GoToMechanicalEvent += ViewModel_GoToMechanicalEvent;
            // The view model captured here is the one that gets unsubscribed, even if ViewModel is
            // replaced before deactivation; without this, every reactivation would add another
            // handler.
            Disposable.Create(ViewModel, viewModel => viewModel.GoToMechanicalEvent -= ViewModel_GoToMechanicalEvent).DisposeWith(d);
        });
    }

    private void ViewModel_GoToMechanicalEvent(object sender, GoToMechanicalEventArgs e)
    {
        // Exact, case-sensitive match; any other value, including null, selects the mechanical
        // button.
        if (e.Type == "Electronic")
        {
            // Both buttons are set explicitly so exactly one stays checked.
            this.Find<RadioButton>("ElectronicRadioButton").IsChecked = true;
            this.Find<RadioButton>("MechanicalRadioButton").IsChecked = false;
        }
        else
        {
            this.Find<RadioButton>("ElectronicRadioButton").IsChecked = false;
            this.Find<RadioButton>("MechanicalRadioButton").IsChecked = true;
        }
    }

    /// <summary>
    /// Fields are filled by name from the loaded XAML; with loadXaml false nothing is loaded first.
    /// </summary>
    public void InitializeComponent(Boolean loadXaml = true)
    {
        
        if (loadXaml) {
            AvaloniaXamlLoader.Load(this);
        }
        this.ElectronicRadioButton = this.FindControl<global::Avalonia.Controls.RadioButton>("ElectronicRadioButton");
        this.DeviceListBox = this.FindControl<global::Avalonia.Controls.ListBox>("DeviceListBox");
        this.DiagnosisItemListBox = this.FindControl<global::Avalonia.Controls.ListBox>("DiagnosisItemListBox");
        this.DiagnosisItemCtl = this.FindControl<global::Avalonia.Controls.ContentControl>("DiagnosisItemCtl");
        this.codeComboBox = this.FindControl<global::Avalonia.Controls.ComboBox>("codeComboBox");
        this.MechanicalRadioButton = this.FindControl<global::Avalonia.Controls.RadioButton>("MechanicalRadioButton");
        this.MechanicalDiagnosisFirmwares = this.FindControl<global::Avalonia.Controls.ItemsControl>("MechanicalDiagnosisFirmwares");
    }
}
