/*
 * Contract for the special-functions view model. It adds ReactiveUI validation and activation, a
 * TabTapped method taking tab text, a DialogHost closing callback and dialog events.
 */
using System.Reactive;
using Besst.Events;
using ReactiveUI;
using ReactiveUI.Validation.Abstractions;

namespace Besst.Core.ViewModels.Interfaces.MainWindow.SpecialFunctions;

/// <summary>
/// 特殊功能
/// </summary>
public interface ISpecialFunctionsViewModel : IValidatableViewModel, IActivatableViewModel
{
    void TabTapped(string tabText);

    ReactiveCommand<Unit, Unit> CancelCommand { get; }

    DialogHost.DialogClosingEventHandler DialogClosingCallback { get; }

    event OpenDialogEventHandler OpenDialog;

    event OpenDialogEventHandler CloseDialog;
}
