/*
 * Handles the login dialog's confirm and cancel actions, the download of a new version, and the
 * steps taken when the main window closes or the user is asked to exit. Login checks the user
 * name, then the password, then the agreement, and stops at the first one that is missing with a
 * message for the view. On success it stores the user with an encrypted password, signals the
 * dialog through _openMainWindowDialog, and then runs any parameter writes that were waiting for a
 * login. Each dialog change passes a (flag, name) pair to that same interaction.
 */
#region

using System;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Notifications;
using Avalonia.Media;
using ReactiveUI;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Helpers;
using ReactiveUI.Validation.Extensions;
using Besst.Core.DataAccess;
using Besst.Core.DataAccess.Models;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.ParameterSetting;
using Besst.Core.Services.Abstractions.Models;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.Users;
using Besst.Core.ViewModels.Interfaces;
using DynamicData.Binding;
using Microsoft.Extensions.Logging;
using Besst.Core.Services;
using Besst.Core.Services.FirmWares;
using Avalonia.Threading;
using Newtonsoft.Json;
using System.Reactive.Disposables;
using Besst.Helper;
using Besst.Events;

#endregion

namespace Besst.Core.ViewModels.Implementations
{
    public partial class MainWindowViewModel : ReactiveValidationObject, IMainWindowViewModel
    {
        /// <summary>
        /// 登录ConfirmCommand
        /// </summary>
        public async Task<bool> ShowLoginWindowHandle(string type)
        {
            // The result stays false unless the server login succeeds, so every validation return
            // and the cancel path report false.
            var result = false;
            try
            {
                if (type == "LoginConfirm")
                {
                    if (string.IsNullOrWhiteSpace(this.UserName))
                    {
                        // The password check runs only after a user name is present, so only one
                        // message shows at a time.
                        this.HasLoginValidation = true;
                        this.LoginValidation = _textPleaseEnterUserName;

                        return result;
                    }

                    if (string.IsNullOrWhiteSpace(this.Password))
                    {
                        this.HasLoginValidation = true;
                        this.LoginValidation = _textPleaseEnterPassword;

                        return result;
                    }

                    if (!this.IsAgree)
                    {
                        // The agreement message goes to PrecautionsValidation, not
                        // LoginValidation, and HasLoginValidation keeps whatever value it already
                        // had.
                        this.PrecautionsValidation = _textPleaseAgree;

                        return result;
                    }

                    // The typed password is sent as entered; only the copy saved below is
                    // encrypted.
                    var loginResultModel = await _appSession.LoginAsync(this.UserName, this.Password); //业务层的登陆方法
                    if (loginResultModel.IsSuccess) //登陆成功
                    {
                        this.HasLoginValidation = false;
                        this.LoginValidation = string.Empty;

                        var userData = loginResultModel.Data;

                        // The stored password is encrypted with PasswordKey.PublicKey rather than
                        // kept in the form the user typed.
                        var password = EncryptHelper.Encrypt(this.Password, PasswordKey.PublicKey);
                        var userModel = new UserModel
                        {
                            UserId = userData.User != null ? userData.User.Id : 0,
                            UserName = this.UserName,
                            Password = password,
                            IsRemember = this.IsRemember,
                            IsAgree = this.IsAgree,
                            Token = userData.Token,
                            User = userData.User
                        };
                        await _appSession.SetUserToDB(userModel);

                        // The dialog is told "LoginSuccess" before the first-login flag and the
                        // pending writes are handled, so those steps run only after this call
                        // returns.
                        await _openMainWindowDialog.Handle((false, "LoginSuccess"));
                        // SetDialogAsync(true) is recorded only once, on the first successful
                        // login, because the flag is cleared here.
                        if (this.IsFirstLogin)
                        {
                            this.IsFirstLogin = false;
                            await _appSession.SetDialogAsync(true);
                        }

                        // Result is set before the rate-limit call and pending writes. If one of
                        // them throws, the catch logs it and the method still returns true.
                        result = true;
                        await this.ParameterSetting.AdjustRateLimitingAsync(this.UserName, false);
                        
                        // Pending writes run in a fixed order: parameters, then customer
                        // parameters, then the parts dialog.
                        if (this.IsPreUserLogin)
                        {
                            await this.ParameterSetting.WriteCommand.Execute();
                        }

                        if (this.IsPreUserLoginForCustomerParam)
                        {
                            await this.ParameterSetting.WriteCustomerParamCommand.Execute();
                        }

                        if (this.IsShowPartsNotConsistent)
                        {
                            await _openMainWindowDialog.Handle((true, "PartsNotConsistentDialog"));
                        }
                    }
                    else //登陆失败
                    {
                        this.HasLoginValidation = true;
                        this.LoginValidation = loginResultModel.Message;
                    }
                }
                //登录界面的取消按钮
                else if (type == "LoginCancel")
                {
                    if (IsFirstLogin)
                    {
                        this.IsFirstLogin = false;
                        // A cancelled first login still calls LoginAsync with empty credentials,
                        // then closes and records the dialog the same way as a successful first
                        // login.
                        await _appSession.LoginAsync("", "");
                        await _openMainWindowDialog.Handle((false, ""));
                        await _appSession.SetDialogAsync(true);
                    }
                    else
                    {
                        await _openMainWindowDialog.Handle((false, ""));
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged and the exception is not rethrown, so callers just
                // see the current result.
                _logger.LogError($"【LoginCommand】Error：{ex.Message}");
            }

            // The early validation returns skip this line, so the parts flag survives a rejected
            // attempt and is cleared only after a login call or cancel.
            this.IsShowPartsNotConsistent = false;

            return result;
        }

        /// <summary>
        /// 下载新版本
        /// </summary>
        public async Task<DownloadUpgradeResult> DownloadUpgrade()
        {
            var downloadUpgradeResult = new DownloadUpgradeResult();

            // IsDownLoadUpdate is set before the download and is not reset here, even when the
            // download fails.
            this.IsDownLoadUpdate = true;

            // Success means the service returned a non-empty string. An exception is not caught
            // here and reaches the caller.
            downloadUpgradeResult.IsSuccess =
                !string.IsNullOrEmpty(await FirmWareService.DownBesstNewVersion(this.upgradeVelrivelBaseInfo.downloadUrl,
                    this.upgradeVelrivelBaseInfo.firmwareName, this.upgradeVelrivelBaseInfo.sha256));

            return downloadUpgradeResult;
        }

        /// <summary>
        /// 关闭软件时调用方法
        /// </summary>
        /// <returns></returns>
        public async Task OnClosingMainWindow()
        {
            // The update progress state is reset before the dialog is closed, so a later update
            // starts from an empty, indeterminate bar.
            this.updateCastItem = null;
            this.UpdateProcessVersion = "";
            this.UpdateProcessText = "";
            this.UpdateProcessIndeterminate = true;
            this.UpdateProcessValue = 0;
            this.IsAlreadyShowUpdateProcess = false;
            await OnCloseDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
            // The offline dialog is shown only when IsSettingCheckUpdate is false.
            if (!IsSettingCheckUpdate)
                await ShowOffLineDialogCommand.Execute();
        }

        /// <summary>
        /// 退出系统确认
        /// </summary>
        private async Task ShowExitSystemDialog()
        {
            var dialogResult = await _confirm.Handle("ExitSystemDialog");
            // Any answer other than Yes leaves the application running.
            if (dialogResult == DialogResult.Yes)
            {
                _applicationCloser.CloseApp();
            }
        }

        /// <summary>
        /// 关闭主窗口对话框
        /// </summary>
        private async Task CloseMainWindowDialog()
        {
            // Sends the same (false, "") pair used by the login cancel path.
            await _openMainWindowDialog.Handle((false, ""));
        }
    }
}
