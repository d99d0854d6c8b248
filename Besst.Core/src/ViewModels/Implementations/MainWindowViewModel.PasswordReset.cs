/*
 * Runs the main window's dialog flows for installing updates, user info, settings, password reset
 * and startup on activation. Dialogs are switched through the _openMainWindowDialog interaction:
 * each opener first sends (false, "") and then (true, dialog name). Password reset is a three-step
 * flow: an opener builds a fresh ResetPasswordInfo, SendResetVerificationCode requests an emailed
 * code and starts a countdown, and CommitResetPassword validates the form and submits it. On
 * activation the updater is created and checked, and the result picks whether the update dialog or
 * the offline dialog is shown.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.Users;
using Besst.Core.ViewModels.Interfaces;
using Besst.Events;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Helpers;
using Splat;
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Besst.Core.ViewModels.Implementations
{
    public partial class MainWindowViewModel : ReactiveValidationObject, IMainWindowViewModel
    {
        /// <summary>
        /// Installs only once the download has finished. Otherwise it closes the current dialog and
        /// shows an error dialog that the user must close.
        /// </summary>
        async Task InstallDownloadedUpdate()
        {
            if (IsUpdateDownloadFinished)
            {
                // Passes the stored updateCastItem to the updater, with null as the second
                // argument.
                _sparkle.InstallUpdate(updateCastItem, null);
            }
            else
            {
                await OnCloseDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
                string message = "Update Fail";
                await OnOpenDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel
                {
                    Identity = "ErrorDialog",
                    Message = message,
                    IsNeedClose = true
                }));
            }
        }

        /// <summary>
        /// Online users get OnLineDialog. Otherwise GetUserLoginInfo is awaited before
        /// UserLoginDialog opens, so the login data is loaded first.
        /// </summary>
        async Task OpenUserInfo()
        {
            if (LoginState == LoginState.OnLine)
            {
                await _openMainWindowDialog.Handle((false, ""));
                await _openMainWindowDialog.Handle((true, "OnLineDialog"));
            }
            else
            {
                await _openMainWindowDialog.Handle((false, ""));
                await GetUserLoginInfo();
                await _openMainWindowDialog.Handle((true, "UserLoginDialog"));
            }
        }

        async Task OpenResetPassword()
        {
            await _openMainWindowDialog.Handle((false, ""));
            // A new instance discards anything typed in an earlier reset attempt. The email is
            // pre-filled only when UserName passes IsEmail; for example, a phone-style name gives
            // an empty email.
            ResetPasswordInfo = new ResetPasswordInfo();
            bool isEmail = IsEmail(UserName);
            ResetPasswordInfo.Email = isEmail ? UserName : "";
            await _openMainWindowDialog.Handle((true, "ResetPasswordDialog"));
        }

        public async Task OpenForgetPassword()
        {
            await _openMainWindowDialog.Handle((false, ""));
            // Same steps as OpenResetPassword, but this method is public.
            ResetPasswordInfo = new ResetPasswordInfo();
            bool isEmail = IsEmail(UserName);
            ResetPasswordInfo.Email = isEmail ? UserName : "";
            await _openMainWindowDialog.Handle((true, "ResetPasswordDialog"));
        }

        public async Task OpenSetting()
        {
            await _openMainWindowDialog.Handle((false, ""));
            await _openMainWindowDialog.Handle((true, "SettingDialog"));
        }

        async Task SendResetVerificationCode()
        {
            // EmailValidation holds both input errors and the send result, so it is cleared once
            // the email is non-blank.
            string email = ResetPasswordInfo.Email;
            if (string.IsNullOrWhiteSpace(email))
            {
                ResetPasswordInfo.EmailValidation = _textPleaseEnterEmail;
                return;
            }
            ResetPasswordInfo.EmailValidation = "";
            if (!IsEmail(email))
            {
                ResetPasswordInfo.EmailValidation = _textIncorrectEmail;
                return;
            }
            // Blocks repeat sends while a countdown is active. The flag is set before the request
            // is awaited, so a second click during the request also returns here.
            if (ResetPasswordInfo.IsWaitingVerify)
            {
                return;
            }
            ResetPasswordInfo.IsWaitingVerify = true;
            // The countdown and timer start before the request, so they run whether or not the
            // send succeeds.
            ResetPasswordInfo.CountDown = 60;
            Timer.Start();
            var result = await _appSession.SendEmailGetVerificationCode(email);
            // A result code of 0 counts as success; any other code shows the failure text.
            if (result.Code == 0)
            {
                ResetPasswordInfo.EmailValidation = _textEmailSentSuccessfully;
            }
            else
            {
                ResetPasswordInfo.EmailValidation = _textEmailSentFailed;
            }
        }

        async Task CommitResetPassword()
        {
            // ResetType stays 0 unless the commit succeeds. The checks below run in order and stop
            // at the first failure. For example, a valid email with a blank code shows the
            // enter-code message, and the password is not checked.
            ResetType = 0;
            ResetPasswordInfo.ResetValidation = "";
            if (string.IsNullOrWhiteSpace(ResetPasswordInfo.Email))
            {
                ResetPasswordInfo.ResetValidation = _textPleaseEnterEmail;
                return;
            }
            if (!IsEmail(ResetPasswordInfo.Email))
            {
                ResetPasswordInfo.ResetValidation = _textIncorrectEmail;
                return;
            }
            if (string.IsNullOrWhiteSpace(ResetPasswordInfo.Code))
            {
                ResetPasswordInfo.ResetValidation = _textPleaseEnterVerificationCode;
                return;
            }
            if (string.IsNullOrWhiteSpace(ResetPasswordInfo.Password))
            {
                ResetPasswordInfo.ResetValidation = _textPleaseEnterPassword;
                return;
            }
            if (!IsNumAndEnCh(ResetPasswordInfo.Password))
            {
                ResetPasswordInfo.ResetValidation = _textPasswordRule;
                return;
            }
            if (string.IsNullOrWhiteSpace(ResetPasswordInfo.ConfirmPassword))
            {
                ResetPasswordInfo.ResetValidation = _textPleaseEnterConfirmPassword;
                return;
            }
            // Exact, case-sensitive string comparison.
            if (ResetPasswordInfo.ConfirmPassword != ResetPasswordInfo.Password)
            {
                ResetPasswordInfo.ResetValidation = _textPasswordNotMatch;
                return;
            }
            var result = await _appSession.ResetCommit(ResetPasswordInfo.Code, ResetPasswordInfo.Email, ResetPasswordInfo.Password);
            if (result.Code == 0)
            {
                ResetType = 1;
                ResetPasswordInfo.ResetValidation = _textPasswordResetSuccessfully;
                // Closes the reset dialog before showing a success dialog with AutoCloseTime 1.
                await _openMainWindowDialog.Handle((false, ""));
                await OnOpenDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel
                {
                    Identity = "SuccessDialog",
                    Message = _textPasswordResetSuccessfully,
                    IsNeedClose = true,
                    AutoCloseTime = 1
                }));
            }
            else
            {
                // On failure the reset dialog stays open and keeps the entered values.
                ResetPasswordInfo.ResetValidation = _textPasswordResetFailed;
            }
        }

        async Task ShowSettingDialog()
        {
            // InitSettingAsync is started on the thread pool and not awaited, so the settings
            // dialog opens without waiting for it.
            Task.Run(InitSettingAsync);
            await _openMainWindowDialog.Handle((true, "SettingDialog"));
        }

        /// <summary>
        /// Runs as async void. CreateSparkleUpdater must run before CheckAppUpdate, and NeedUpdate
        /// is read only after the check completes.
        /// </summary>
        async void OnActivated(CompositeDisposable disposables)
        {
            // Registers a disposable that does nothing when the activation scope is disposed.
            Disposable.Create(() => { }).DisposeWith(disposables);
            CreateSparkleUpdater();
            await CheckAppUpdate();
            if (NeedUpdate)
            {
                await ShowSystemUpdateCommand.Execute();
            }
            else
            {
                await ShowOffLineDialogCommand.Execute();
            }
        }
    }
}
