/*
 * Contract for the system-diagnosis view model. It raises GoToMechanicalEvent with
 * GoToMechanicalEventArgs, alongside a cancel command and dialog open and close events.
 */
using System;
using System.Reactive;
using Besst.Core.Services.Abstractions.Models.SystemDiagnosis;
using Besst.Events;
using ReactiveUI;

namespace Besst.Core.ViewModels.Interfaces.MainWindow.SystemDiagnosis;

/// <summary>
/// 系统诊断
/// </summary>
public interface ISystemDiagnosisViewModel
{
    event EventHandler<GoToMechanicalEventArgs> GoToMechanicalEvent;

    ReactiveCommand<Unit, Unit> CancelCommand { get; }

    event OpenDialogEventHandler OpenDialog;

    event OpenDialogEventHandler CloseDialog;
}
