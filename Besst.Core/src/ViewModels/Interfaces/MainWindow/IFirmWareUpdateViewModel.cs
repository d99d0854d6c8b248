/*
 * Contract for the firmware-update view model. It holds a selected firmware, a reset flag and
 * three commands, including a bool-returning clear command and one yielding a
 * VerifyFirmwareApplyResult. It also has an awaitable GetFirmwareList and OpenDialog and
 * CloseDialog events.
 */
using System.Reactive;
using System.Threading.Tasks;
using Besst.Core.Services.Abstractions.Models.FirmWare;
using Besst.Events;
using ReactiveUI;

namespace Besst.Core.ViewModels.Interfaces.MainWindow.FirmWareUpdates;

/// <summary>
/// 固件更新
/// </summary>
public interface IFirmWareUpdateViewModel
{
    bool IsSendResetCommand { get; set; }

    ReactiveCommand<Unit, bool> ClearBoxBinCommand { get; }

    FirmWare SelectedFirmware { get; set; }

    ReactiveCommand<Unit, Unit> CancelCommand { get; }

    ReactiveCommand<Unit, VerifyFirmwareApplyResult> PartsNotConsistentCommand { get; }

    Task GetFirmwareList();

    event OpenDialogEventHandler OpenDialog;

    event OpenDialogEventHandler CloseDialog;
}
