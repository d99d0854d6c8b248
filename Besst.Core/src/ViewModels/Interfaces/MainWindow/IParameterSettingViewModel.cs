/*
 * Contract for the parameter-setting view model. It exposes commands that write parameters and
 * yield a ReadOrWriteParameterResult, commands without results, and dialog open and close events.
 * AdjustRateLimitingAsync takes a user name and a reset flag that defaults to false.
 */
using System.Reactive;
using System.Threading.Tasks;
using Besst.Core.Services.Abstractions.Models.ParameterSetting;
using Besst.Events;
using ReactiveUI;

namespace Besst.Core.ViewModels.Interfaces.MainWindow.ParameterSettings;

/// <summary>
/// 参数设置
/// </summary>
public interface IParameterSettingViewModel
{
    ReactiveCommand<Unit, Unit> CheckedDelearCommand { get; }

    ReactiveCommand<Unit, Unit> CheckedCustomerCommand { get; }

    /// <summary>
    /// Takes a nullable bool as its parameter, so a view can pass a three-state value.
    /// </summary>
    ReactiveCommand<bool?, Unit> HandInputCheckCommand { get; }

    ReactiveCommand<Unit, ReadOrWriteParameterResult> WriteCommand { get; }

    ReactiveCommand<Unit, ReadOrWriteParameterResult> WriteCustomerParamCommand { get; }

    ReactiveCommand<Unit, Unit> CancelCommand { get; }

    Task AdjustRateLimitingAsync(string userName, bool reset = false);

    event OpenDialogEventHandler OpenDialog;

    event OpenDialogEventHandler CloseDialog;
}
