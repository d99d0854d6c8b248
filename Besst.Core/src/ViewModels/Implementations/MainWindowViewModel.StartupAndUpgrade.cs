/*
 * Drives the main window's startup, login-choice and application-update dialogs through
 * _openMainWindowDialog: each (true, identity) call is preceded by a (false, "") call that closes
 * the current dialog. The update path runs from GetUpgradeInfoAsync or ShowUpgradeWindowHandler to
 * the system update dialog, then to ChangeSetting, which saves the ignore choice and starts
 * downloading lastAppCastItem through _sparkle. DownLoadFirmwarePacketWhenUp reports download
 * progress, and DownLoadComplete reports the result and then closes the app. IsFirstSetting is
 * shared state: StartLoginProcess sets it, and StartSettingAsync reads it to decide whether the
 * offline dialog follows.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Besst.Core.DataAccess.Models;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.Users;
using Besst.Core.ViewModels.Interfaces;
using Besst.Events;
using ReactiveUI;
using ReactiveUI.Validation.Helpers;

namespace Besst.Core.ViewModels.Implementations
{
    /// <summary>
    /// ViewModel for Main window.
    /// </summary>
    public partial class MainWindowViewModel : ReactiveValidationObject, IMainWindowViewModel
    {
        /// <summary>
        /// Save Setting When Start Applciation
        /// </summary>
        public async Task StartSettingAsync()
        {
            await _openMainWindowDialog.Handle((false, ""));
            //加载语言设置
            settingsViewModel.SaveChanges();

            //如果是第一次加载
            if (IsFirstSetting)
            {
                //打开第一次开始界面
                await _openMainWindowDialog.Handle((true, DialogIdentityConsts.OffLine));
            }
        }

        /// <summary>
        /// 检查升级
        /// </summary>
        public async Task GetUpgradeInfoAsync()
        {
            await _openMainWindowDialog.Handle((false, ""));
            // lastAppCastItem is read right after this check. A null value counts as a failed
            // check and shows an error dialog instead of the update dialog.
            await RunCheckAppUpdateAsync();
            if (lastAppCastItem != null)
            {
                // The flag is set before the update dialog opens, so it is already true when that
                // dialog appears.
                IsSettingCheckUpdate = true;
                await _openMainWindowDialog.Handle((true, DialogIdentityConsts.SystemUpdate));
            }
            else
            {
                await OnOpenDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel { Identity = DialogIdentityConsts.Error, Message = "Fail", IsNeedClose = true }));
                return;
            }
        }

        /// <summary>
        /// Start Login Process
        /// </summary>
        private async Task StartLoginProcess(string type)
        {
            // "ChangeLanguage" sets IsFirstSetting and opens the settings dialog, so
            // StartSettingAsync later chains to the offline dialog. "OnlineLogin" opens the login
            // dialog. Any other value clears IsFirstSetting and IsFirstLogin and hands off to
            // _appSession.
            if (type == "ChangeLanguage")
            {
                IsFirstSetting = true;
                await _openMainWindowDialog.Handle((false, ""));
                await _openMainWindowDialog.Handle((true, DialogIdentityConsts.Setting));
            }
            else
            {
                IsFirstSetting = false;
                await _openMainWindowDialog.Handle((false, ""));
                if (type == "OnlineLogin")
                {
                    // User info is loaded before the login dialog opens, so the dialog has it from
                    // the start.
                    await GetUserLoginInfo();
                    await _openMainWindowDialog.Handle((true, DialogIdentityConsts.UserLogin));
                }
                else
                {
                    if (IsFirstLogin)
                    {
                        IsFirstLogin = false;
                    }
                    await _appSession.SetDialogAsync(true);
                }
            }
        }

        /// <summary>
        /// Shows the progress dialog while the upgrade packet is downloading.
        /// </summary>
        private async void DownLoadFirmwarePacketWhenUp(bool isExecuting)
        {
            // Only a true value opens the progress dialog. A false value does nothing here,
            // because DownLoadComplete closes the dialog.
            if (isExecuting)
            {
                await OnOpenDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel { Identity = "InProgress", Message = $"下载升级包 {UpdateVersion}", Model = "ParameterSetting" }));
            }
        }

        /// <summary>
        /// Shows the download result, opens the packet folder and closes the application.
        /// </summary>
        private async void DownLoadComplete(DownloadUpgradeResult x)
        {
            bool isSuccess = x.IsSuccess;
            IsDownLoadUpdate = false;
            // The progress dialog is closed before the result dialog opens, so the two are never
            // shown together.
            await OnCloseDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
            var message = isSuccess ? "下载成功" : "下载失败";
            await OnOpenDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel { Identity = isSuccess ? DialogIdentityConsts.Success : DialogIdentityConsts.Error, Message = message, IsNeedClose = true }));
            // The loop polls the clock until two seconds pass, which keeps the result dialog on
            // screen. The packet folder opens only on Windows, and the app closes whether the
            // download succeeded or failed.
            await Task.Run(async () =>
            {
                var startTime = DateTime.Now;
                TimeSpan timeSpan;
                do
                {
                    timeSpan = DateTime.Now - startTime;
                } while (timeSpan.TotalSeconds < 2);
                var directoryPath = AppDomain.CurrentDomain.BaseDirectory + "UpdatePackets";
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    Process.Start("explorer.exe", directoryPath);
                }
                _applicationCloser.CloseApp();
            });
        }

        /// <summary>
        /// Closes the dialog and cancels the update process.
        /// </summary>
        private async Task CancelUpdateProcess()
        {
            await _openMainWindowDialog.Handle((false, ""));
            // Emitting on _cancel lets any subscriber stop the update in progress.
            _cancel.OnNext(Unit.Default);
        }

        /// <summary>
        /// Shows the upgrade window unless the update was ignored within the last seven days.
        /// </summary>
        private async Task ShowUpgradeWindowHandler()
        {
            // The update dialog is shown unless an ignore record exists, is checked and has a time
            // within the last seven days. Example: a record ignored on day 1 at 10:00 and read on
            // day 5 gives day 1 plus 7, which is day 8, later than now, so the offline dialog
            // opens instead. From day 8 at 10:00 onward, the update dialog shows again.
            bool isShowLogin = true;
            var res = (await _firmWareService.GetIngoreInfoList());
            if (res != null && res.Count > 0)
            {
                var systemUpdateIgnore = res.FirstOrDefault(x => x.Code == "SystemUpdateCode");
                if (systemUpdateIgnore != null && systemUpdateIgnore.IsChecked)
                {
                    if (systemUpdateIgnore.CheckedTime != null)
                    {
                        var checkTime = systemUpdateIgnore.CheckedTime.Value;
                        bool isNeedCheck = checkTime.AddDays(7) <= DateTime.Now;
                        if (!isNeedCheck)
                        {
                            isShowLogin = false;
                        }
                    }
                }
            }

            if (isShowLogin)
            {
                await _openMainWindowDialog.Handle((true, DialogIdentityConsts.SystemUpdate));
            }
            else
            {
                await ShowOffLineDialogCommand.Execute();
            }
        }

        public async Task ChangeSetting()
        {
            // ResetType is 0 on entry and becomes 2 only when there is no update item to download.
            ResetType = 0;

            // CheckedTime is set to now only when the box is checked and is null otherwise.
            // ShowUpgradeWindowHandler reads this record, so checking the box starts a new
            // seven-day window.
            var model = new IngoreInfoModel()
            {
                Code = "SystemUpdateCode",
                IsChecked = SystemUpdateIgnoreChecked,
                CheckedTime = !SystemUpdateIgnoreChecked ? null as DateTime? : DateTime.Now,
            };
            await _firmWareService.SaveIngoreInfo(model);

            await _openMainWindowDialog.Handle((false, ""));
            if (lastAppCastItem != null)
            {
                // The flag is cleared before the download begins.
                IsAlreadyShowUpdateProcess = false;
                await _sparkle.InitAndBeginDownload(lastAppCastItem);
            }
            else
            {
                ResetType = 2;
                await OnOpenDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel { Identity = DialogIdentityConsts.Error, Message = "Fail", IsNeedClose = true }));
            }
        }
    }
}
