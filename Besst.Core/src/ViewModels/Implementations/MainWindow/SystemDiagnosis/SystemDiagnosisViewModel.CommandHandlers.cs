/*
 * Handles the system diagnosis screen's commands: moving the selection through diagnosis items,
 * sending report requests to notice dialogs or to direct generation, and managing image and video
 * attachments. It also hooks up CAN notification and device connection handlers while the view is
 * active. Dialogs are opened and closed through the OpenDialog and CloseDialog delegates, and
 * every call checks the delegate for null first. OnActivated subscribes to service and device
 * events and registers a disposable that undoes those subscriptions when the view deactivates; if
 * a diagnosis is still running at that point, the disposable also restores the device.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia.Controls;
using Besst.Avalonia.Interfaces;
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Core.Services.Abstractions.DeviceTool;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.SystemDiagnosis;
using Besst.Core.Services.Abstractions.SystemDiagnosis;
using Besst.Core.Services.CanDataAnalysis.CanReadAndWrite;
using Besst.Core.Services.SystemDiagnosis;
using Besst.Core.ViewModels.Interfaces.MainWindow.SystemDiagnosis;
using Besst.Events;
using Besst.Extensions;
using ElneLia;
using DynamicData;
using Microsoft.Extensions.Logging;
using NPOI.XWPF.UserModel;
using ReactiveUI;
using RestSharp;
using Splat;
using static NPOI.HSSF.Util.HSSFColor;

namespace Besst.Core.ViewModels.Implementations.MainWindow.SystemDiagnosis;

public partial class SystemDiagnosisViewModel : ViewModelBase, ISystemDiagnosisViewModel
{
    #region 生成报告和对话框相关命令
    /// <summary>
    /// 选中检测项
    /// </summary>
    /// <param name="sort"></param>
    private void SelectFailedDiagnosisItem(int sort)
    {
        if (IsOnDiagnosis)
        {
            // Acts only while a diagnosis is running, and finds the item by its Sort value rather
            // than by its position in the list.
            SelectedDiagnosisItem = DiagnosisItems.FirstOrDefault(x => x.Sort == sort);
            SelectedDiagnosisItem.IsReaded = true;
            SelectedDiagnosisItem.IsFail = true;
            SelectedDiagnosisItem.IsNormal = false;
        }
    }

    /// <summary>
    /// 执行下一个诊断指令
    /// </summary>
    private void ExecuteNextDiagnosis()
    {
        // Looks up the selected item again by Sort so that its position in DiagnosisItems can be
        // compared with the count.
        var selectIndex = SelectedDiagnosisItem.Sort;
        var selecteditem = DiagnosisItems.FirstOrDefault(x => x.Sort == selectIndex);
        // If the selected item is last in the collection, a report is requested with "Electronic",
        // which opens a notice dialog rather than generating the report; the scan below still runs
        // afterwards.
        if (DiagnosisItems.IndexOf(selecteditem) + 1 == DiagnosisItems.Count)
        {
            _ = CreateReportCommand.Execute("Electronic");
        }
        // Scans higher Sort values up to 6 for the next item the user ticked. For example, from
        // Sort 2 with item 3 unticked and item 4 ticked, the selection moves to 4; if none is
        // found, the selection stays where it is.
        for (var i = selectIndex + 1; i < 7; i++)
        {
            var item = DiagnosisItems.FirstOrDefault(x => x.Sort == i);
            if (item != null && item.IsSelected == true)
            {
                SelectedDiagnosisItem = item;
                break;
            }
        }
    }

    /// <summary>
    /// 生成报告
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private async Task CreateReportAsync(string type)
    {
        try
        {
            // Problem text longer than 600 characters blocks every report type with an error
            // dialog; exactly 600 characters is still accepted.
            if (!string.IsNullOrWhiteSpace(MechanicalDiagnosisInfo.Problem) && MechanicalDiagnosisInfo.Problem.Length > 600)
            {
                if (OpenDialog != null)
                {
                    await OpenDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()
                    {
                        Identity = "ErrorDialog",
                        Message = _textMaximumCharacter
                    }));
                }
            }
            else if (type == "Electronic" || type == "Mechanical")
            {
                if (OpenDialog != null)
                {
                    // "Electronic" opens FmDigNoticeDialog and "Mechanical" opens
                    // EleDigNoticeDialog.
                    await OpenDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()
                    {
                        Identity = type == "Electronic" ? "FmDigNoticeDialog" : "EleDigNoticeDialog",
                        Model = "SystemDiagnosis"
                    }));
                }
            }
            else if (type == "DirectlyGenerated")
            {
                // Only "DirectlyGenerated" produces the report here; any other type string falls
                // through and does nothing.
                await GenerateReport();
            }
        }
        catch (Exception ex)
        {
            // Failures are logged by message only and are not rethrown, so the command itself
            // completes normally.
            _logger.LogError("【CreateReportCommand】发生错误：" + ex.Message);
        }
    }

    /// <summary>
    /// 关闭弹窗
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private async Task CloseDialogAsync(string type)
    {
        // 关闭弹窗
        try
        {
            if (CloseDialog != null)
            {
                await CloseDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
            }
        }
        catch (Exception ex)
        {
            _logger.LogError("【CloseDialogCommand】发生错误：" + ex.Message);
        }
    }

    /// <summary>
    /// 关闭提示框 并跳转
    /// </summary>
    /// <returns></returns>
    private async Task GoToMechanicalAsync()
    {
        // Raises the navigation event before closing the dialog; GoToElectronicAsync raises the
        // same event with Type "Electronic".
        GoToMechanicalEvent.Raise(this, new GoToMechanicalEventArgs { Type = "Mechanical" });
        if (CloseDialog != null)
        {
            await CloseDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
        }
    }
    /// <summary>
    /// 关闭提示框 跳转电控
    /// </summary>
    /// <returns></returns>
    private async Task GoToElectronicAsync()
    {
        GoToMechanicalEvent.Raise(this, new GoToMechanicalEventArgs { Type = "Electronic" });
        if (CloseDialog != null)
        {
            await CloseDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
        }
    }

    /// <summary>
    /// 点击上传图片
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private async Task UploadFilesAsync(string type)
    {
        var suffixes = new List<string>();
        ObservableCollection<UploadFileInfo> uploadFiles = new ObservableCollection<UploadFileInfo>();
        // Any type other than "Image" is treated as video, and only mp4 files are offered.
        if (type == "Image")
        {
            suffixes = "jpg,jpeg,bmp,png".Split(",").ToList();
            if (MechanicalDiagnosisInfo.ImageList == null)
            {
                MechanicalDiagnosisInfo.ImageList = new ObservableCollection<UploadFileInfo>();
            }
            // uploadFiles refers to the same collection held by MechanicalDiagnosisInfo, so files
            // added below go straight into the stored list.
            uploadFiles = MechanicalDiagnosisInfo.ImageList;

        }
        else
        {
            suffixes = new List<string>() { "mp4" };
            if (MechanicalDiagnosisInfo.VideoList == null)
            {
                MechanicalDiagnosisInfo.VideoList = new ObservableCollection<UploadFileInfo>();
            }
            uploadFiles = MechanicalDiagnosisInfo.VideoList;
        }

        OpenFileDialog fileDialog = new OpenFileDialog
        {
            Filters = new List<FileDialogFilter>()
            {
                new FileDialogFilter()
                {
                    Extensions = suffixes
                }
            },
            AllowMultiple = true
        };
        global::Avalonia.Controls.Window window = _mainWindowProvider.GetMainWindow();
        // A null result means no files were chosen, and nothing changes.
        var files = await fileDialog.ShowAsync(window);
        if (files != null)
        {
            var num = uploadFiles.Count;
            // Each list holds at most five files, and the whole selection is rejected if it would
            // exceed that. For example, 3 existing files plus 3 chosen makes 6 and is refused,
            // while 3 plus 2 makes 5 and is accepted.
            if (files.Length + num > 5)
            {
                if (OpenDialog != null)
                {
                    await OpenDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()
                    {
                        Identity = "ErrorDialog",
                        Message = _textMaximumPicture,
                        IsNeedClose = true
                    }));
                }
            }
            else
            {
                foreach (var file in files)
                {
                    // Each file gets a fresh Guid, which DeleteImageAsync uses to find it again.
                    var fs = new UploadFileInfo()
                    {
                        Path = file,
                        Guid = Guid.NewGuid().ToString()
                    };
                    uploadFiles.Add(fs);
                }
                // HasImage is recomputed from the image list alone, including after videos are
                // added.
                MechanicalDiagnosisInfo.HasImage = MechanicalDiagnosisInfo.ImageList?.Count > 0;
            }
        }
    }

    /// <summary>
    /// 删除图片
    /// </summary>
    /// <param name="guid"></param>
    /// <returns></returns>
    private async Task DeleteImageAsync(string guid)
    {
        // "All" replaces the list with a new empty collection instead of clearing it, so anything
        // bound to the old instance keeps its contents.
        if(guid == "All")
        {
            MechanicalDiagnosisInfo.ImageList = new ObservableCollection<UploadFileInfo>();
        }
        else
        {
            var item = MechanicalDiagnosisInfo.ImageList?.FirstOrDefault(x => x.Guid == guid);
            if(item!=null)
            {
                MechanicalDiagnosisInfo.ImageList.Remove(item);
            }
        }
        // Recomputed after either path, so the flag follows the list's current count.
        MechanicalDiagnosisInfo.HasImage = MechanicalDiagnosisInfo.ImageList.Count > 0;
    }

    private async Task CancelAsync()
    {
        // Emits on the _cancel subject; whatever subscribes to it carries out the cancellation.
        _cancel.OnNext(Unit.Default);
    }

    private async void OnActivated(CompositeDisposable disposable)
    {
        _isFirstIn = true;
        // 检测incan信号量
        if (NotityService.OnlineChanging == true)
        {
            // The loading indicator is shown while NotityService reports that an online change is
            // in progress.
            ShowLoading();
        }
        // Starts CAN notification parsing and attaches the handlers; the disposable registered
        // below reverses each of these steps when the view deactivates.
        _notityService.StartParseNotityCan();
        _notityService.NotifyParsedEvent += _notityService_NotifyParsedEvent;
        device.bstConnetStatus += NotifyBstConnect;
        // 页面关闭时，恢复就绪
        // 如果为电控诊断中 需要恢复就绪
        if (IsOnDiagnosis)
        {
            // A diagnosis still flagged as running on activation is ended by calling
            // SystemDiagnosis with false, and then the flag is flipped.
            await SystemDiagnosis(!IsOnDiagnosis);
            IsOnDiagnosis = !IsOnDiagnosis;
        }
        // 结束系统诊断时，清空或者选择诊断时，清空故障码类型
        // 设置当前选中的过滤码集合
        MechanicalDiagnosisInfo.FirmWareErrorCodes = new ObservableCollection<FirmWareErrorCode>();
        // The error code selection is rebuilt from ErrorCodes on every activation, with every
        // entry unchecked.
        foreach (var item in ErrorCodes)
        {
            // 默认新选项
            var checkItem = new FirmWareErrorCode()
            {
                Id = item.Id,
                Name = item.Name,
                IsChecked = false
            };
            MechanicalDiagnosisInfo.FirmWareErrorCodes.Add(checkItem);
        }
        // 离开页面后的逻辑处理
        Disposable.Create(() =>
        {
            _isSelfChoose = false;
            _isFirstIn = false;
            _notityService.NotifyParsedEvent -= _notityService_NotifyParsedEvent;
            _notityService.StopParseNotityCan();
            // Device cleanup runs as a fire-and-forget background task, so deactivation does not
            // wait for it. The task detaches ProcessPacket, calls WakeUpAsync with "0101" and
            // SwitchModel with "00", then disposes _checkCTLVolTimer and resets ctlvolCount.
            if (IsOnDiagnosis == true)
            {
                _ = Task.Run(async () =>
                {
                    device.canpacketDelegate -= ProcessPacket;
                    // 退出页面的时候增加判断是否唤醒
                    await _deviceToolService.WakeUpAsync("0101");
                    await _deviceToolService.SwitchModel("00");
                    _checkCTLVolTimer?.Dispose();
                    _checkCTLVolTimer = null;
                    ctlvolCount = 0;
                });
            }
            // Runs whether or not a diagnosis was active.
            device.bstConnetStatus -= NotifyBstConnect;
        }).DisposeWith(disposable);
    }
    #endregion

    private async void UpdateCheckOnlineCallBack(object? state)
    {
        try
        {
            // The timer is stopped while UpdateCheckOnline runs so that callbacks cannot overlap,
            // then it is restarted with _checkOnlinePeriod as both the due time and the period.
            _autoCheckOnlineTimer?.Change(Timeout.Infinite, Timeout.Infinite);
            UpdateCheckOnline(false);
            _autoCheckOnlineTimer?.Change(_checkOnlinePeriod, _checkOnlinePeriod);
        }
        catch (Exception ex) { }
    }
}
