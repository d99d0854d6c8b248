/*
 * Handles the registration form and the main-window dialog flow. RegisterAsync checks every form
 * field, copies the chosen country into the request, sends it through the app session, and maps
 * the reply to a success or error dialog. The other methods open, switch or close the main-window
 * dialog through the _openMainWindowDialog interaction. Sending (false, "") closes the current
 * dialog, and each helper sends it before opening another dialog, before showing a result, or
 * after opening the browser.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.Users;
using Besst.Events;
using Microsoft.Extensions.Logging;
using ReactiveUI;

namespace Besst.Core.ViewModels.Implementations
{
    public partial class MainWindowViewModel
    {
        private async Task RegisterAsync()
        {
            try
            {
                // Every check runs even after one fails, so all invalid fields are flagged at
                // once. The error flags are only ever set here, never cleared.
                var hasError = false;
                if (string.IsNullOrWhiteSpace(RegisterInfoInfo.InviteCode))
                {
                    RegisterInfoInfo.InviteCodeValidation = _textInviteEmpty;
                    RegisterInfoInfo.InviteCodeError = true;
                    hasError = true;
                }
                if (string.IsNullOrWhiteSpace(RegisterInfoInfo.Name))
                {
                    RegisterInfoInfo.NameValidation = _textNameValidation;
                    RegisterInfoInfo.NameError = true;
                    hasError = true;
                }
                if (RegisterInfoInfo.SelectedCountryData == null)
                {
                    RegisterInfoInfo.CountryValidation = _textCountryValidation;
                    RegisterInfoInfo.CountryError = true;
                    hasError = true;
                }
                if (string.IsNullOrWhiteSpace(RegisterInfoInfo.Address))
                {
                    RegisterInfoInfo.AddressValidation = _textAddressValidation;
                    RegisterInfoInfo.AddressError = true;
                    hasError = true;
                }
                if (string.IsNullOrWhiteSpace(RegisterInfoInfo.Postcode))
                {
                    RegisterInfoInfo.PostcodeValidation = _textPostcodeValidation;
                    RegisterInfoInfo.PostcodeError = true;
                    hasError = true;
                }
                // An empty email gets the "required" text; a non-empty address that fails IsEmail
                // gets the "incorrect" text instead.
                if (string.IsNullOrWhiteSpace(RegisterInfoInfo.Email) || !IsEmail(RegisterInfoInfo.Email))
                {
                    if (string.IsNullOrWhiteSpace(RegisterInfoInfo.Email))
                    {
                        RegisterInfoInfo.EmailValidation = _textEmailValidation;
                    }
                    else
                    {
                        RegisterInfoInfo.EmailValidation = _textIncorrectEmail;
                    }
                    RegisterInfoInfo.EmailError = true;
                    hasError = true;
                }
                if (hasError)
                {
                    return;
                }

                // SelectedCountryData is non-null here because a null selection returned above.
                // Its English name and code are copied into the request fields.
                RegisterInfoInfo.Country = RegisterInfoInfo.SelectedCountryData.area_en;
                RegisterInfoInfo.CountryStatus = RegisterInfoInfo.SelectedCountryData.country_code;
                var result = await _appSession.RegisterAccount(RegisterInfoInfo);
                // A zero outer code means the request succeeded, and result.Data.Code then gives
                // the registration outcome. If Data is null nothing is shown and the form stays as
                // it is.
                if (result.Code == 0)
                {
                    if (result.Data != null)
                    {
                        var dialogType = 1;
                        var message = "";
                        // Only outcome 0 counts as success (type 1). Outcomes 1 and 3 get their
                        // own error texts, and any other value, such as 2, gets the generic
                        // failure text.
                        switch (result.Data.Code)
                        {
                            case 0:
                                dialogType = 1;
                                message = _textApplicationSubmitted;
                                break;
                            case 1:
                                dialogType = 2;
                                message = _textApplicationSubmittedWait;
                                break;
                            case 3:
                                dialogType = 2;
                                message = _textEmailRegistered;
                                break;
                            default:
                                dialogType = 2;
                                message = _textRegistrationFailed;
                                break;
                        }

                        // The current dialog is closed first so the result dialog opens alone.
                        await _openMainWindowDialog.Handle((false, ""));
                        await OnOpenDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel
                        {
                            Identity = dialogType == 1 ? "SuccessDialog" : "ErrorDialog",
                            Message = message
                        }));
                        if (dialogType == 1)
                        {
                            // Only after a success, the first value from _cancel (the result
                            // dialog being dismissed) triggers OnRegisterDialogClosed once,
                            // because FirstAsync completes after one item.
                            _cancel.FirstAsync().Subscribe(_ => OnRegisterDialogClosed());
                        }
                    }
                }
                else
                {
                    await _openMainWindowDialog.Handle((false, ""));
                    await OnOpenDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel
                    {
                        Identity = "ErrorDialog",
                        Message = _textRegistrationFailed
                    }));
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so callers never see a failed task, and
                // no dialog is shown.
                _logger.LogError(ex, "Register login error");
            }
        }

        public async Task OpenUserLoginDialogAsync()
        {
            await _openMainWindowDialog.Handle((false, ""));
            // Closes whatever dialog is open and then opens the login dialog, so two dialogs never
            // stack.
            await _openMainWindowDialog.Handle((true, "UserLoginDialog"));
        }

        private async Task OpenRegGuideDialogAsync()
        {
            await _openMainWindowDialog.Handle((false, ""));
            await _openMainWindowDialog.Handle((true, "RegGuideDialog"));
        }

        private async Task CloseMainWindowDialogAsync()
        {
            await _openMainWindowDialog.Handle((false, ""));
        }

        private async Task OpenServicePageAsync()
        {
            // The service page opens in the browser before the dialog closes.
            await OpenBrowserAsync("https://www.vendor.example/en/oem-area/service/tool/");
            await _openMainWindowDialog.Handle((false, ""));
        }

        private async Task RunCheckAppUpdateAsync()
        {
            await CheckAppUpdate();
        }

        private async Task<DownloadUpgradeResult> DownloadUpgradeAsync(CancellationToken ct)
        {
            await _openMainWindowDialog.Handle((false, ""));
            // DownloadUpgrade runs on the thread pool. The token can only stop it before it
            // starts, because Task.Run does not pass the token into the delegate.
            return await Task.Run(() => DownloadUpgrade(), ct);
        }

        /// <summary>
        /// Starts the offline-dialog command without returning a task, so callers cannot await it
        /// or observe its errors.
        /// </summary>
        private async void ShowOffLineDialog()
        {
            await ShowOffLineDialogCommand.Execute();
        }
    }
}
