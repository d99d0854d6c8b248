/*
 * Sets up the main window view model in its constructor. It resolves the firmware and login
 * services, routes the dialog events of four feature view models into its own open and close
 * handlers, and builds the reactive commands for login, password reset, update, cancelling and
 * registration. A one-second Timer runs the wait before another reset code can be requested.
 * AutoCloseDialogCommand picks a follow-up from ResetType once a dialog has closed itself.
 * Subscriptions on the registration fields check the invite code and clear each field's error as
 * soon as that field changes.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Threading;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.FirmWares;
using Besst.Core.Services.Abstractions.Models;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.Users;
using Besst.Core.ViewModels.Interfaces;
using Besst.Events;
using DynamicData;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Contexts;
using ReactiveUI.Validation.Extensions;
using ReactiveUI.Validation.Helpers;
using ReactiveUI.Validation.Abstractions;
using Splat;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.IO;
using Avalonia;
using DialogHost;
using Avalonia.Controls.ApplicationLifetimes;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using Avalonia.Input;
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;
using System.Linq;
using Avalonia.Media;

namespace Besst.Core.ViewModels.Implementations {
    public partial class MainWindowViewModel : ReactiveValidationObject,IValidatableViewModel, Interfaces.IMainWindowViewModel {
        public MainWindowViewModel()
        {
            #region 变量赋值

            _firmWareService = Splat.Locator.Current.GetService<IFirmWareService>();
            _appSession = Splat.Locator.Current.GetService<ILoginService>();
            // All four feature view models raise their dialogs through the same two handlers, so
            // they share this window's single dialog host and Model tells them apart.
            SpecialFunctions.OpenDialog += OnOpenDialog;
            SpecialFunctions.CloseDialog += OnCloseDialog;
            FirmWareUpdate.OpenDialog += OnOpenDialog;
            FirmWareUpdate.CloseDialog += OnCloseDialog;
            ParameterSetting.OpenDialog += OnOpenDialog;
            ParameterSetting.CloseDialog += OnCloseDialog;
            SystemDiagnosis.OpenDialog += OnOpenDialog;
            SystemDiagnosis.CloseDialog += OnCloseDialog;
            RegisterInfoInfo = new RegisterInfoInfo();
            CountryDatas = GetCountryList();
            // LoginState follows the session's stream, so every later LoginState check reads the
            // last state pushed here rather than asking the session.
            _appSession.LoginState.Subscribe(state => LoginState = state);
            // Only SendResetVerificationCode starts this timer; the tick handler below is the only
            // code here that stops it.
            Timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            Timer.Tick += (_, _) =>
            {
                // CountDown is decremented before the test, so the timer keeps running while the
                // value stays above zero. Starting from 60, the sixtieth tick brings it to 0,
                // stops the timer and clears IsWaitingVerify, so another code can be requested
                // again.
                if (--ResetPasswordInfo.CountDown > 0) return;
                Timer.Stop();
                ResetPasswordInfo.IsWaitingVerify = false;
            };
            #endregion   

            #region 命令
            // Takes the string returned by the login dialog (see LoginOrLogoutAsync) and yields
            // the bool result of ShowLoginWindowHandle.
            LoginCommand = ReactiveCommand.CreateFromTask<string, bool>(ShowLoginWindowHandle);
            LogoutCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await _appSession.LogoutAsync();
                // After logout, rate limiting is adjusted for the current UserName with the extra
                // argument true; SetUserLoginInfoWhenReset calls the same method without it.
                await ParameterSetting.AdjustRateLimitingAsync(UserName, true);
            });
            GetVerificationCodeCommand = ReactiveCommand.CreateFromTask(SendResetVerificationCode);
            ResetCommitCommand = ReactiveCommand.CreateFromTask(CommitResetPassword);
            FirstUserLoginCommand = ReactiveCommand.CreateFromTask<string>(StartLoginProcess);
            ShowOffLineDialogCommand = ReactiveCommand.CreateFromTask(IsOnLine);
            ShowSystemUpdateCommand = ReactiveCommand.CreateFromTask(ShowUpgradeWindowHandler);
            this.WhenActivated(OnActivated);

            WindoClosedCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                // 当前的设备状态为烧录中、正在升级，提示是否确认关闭程序   
                if (UpdateProcessValue > 0 || !IsUpdateDownloadFinished)
                {
                    _sparkle.CancelFileDownload();
                    return;
                }
                await OnCloseDialog(this, new BesstEventArgs<Core.Services.Abstractions.Models.Dialogs.MainDialogModel>(new Core.Services.Abstractions.Models.Dialogs.MainDialogModel()));
            });
            CancelUpdateCommand = ReactiveCommand.CreateFromTask(CancelUpdateProcess);

            AutoCloseDialogCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                // Errors are logged and not rethrown, so a failed follow-up never faults the
                // command itself.
                try
                {
                    // AutoCloseTime is set by OpenMainDialogAsync just before it executes this
                    // command, so the wait uses that dialog's own delay in seconds.
                    await Task.Delay(TimeSpan.FromSeconds(AutoCloseTime));
                    await _openMainWindowDialog.Handle((false, ""));

                    // ResetType picks what follows the close. A value of 1, set after a successful
                    // password reset, logs out if online, reloads the user state and reopens the
                    // login dialog. A value of 2, set when ChangeSetting has no update, goes on to
                    // the offline dialog. Any other value does nothing more. Both handled branches
                    // set it back to 0, so the follow-up runs only once.
                    if (ResetType == 1)
                    {
                        ResetType = 0;

                        if(LoginState == LoginState.OnLine)
                        {
                            await _appSession.LogoutAsync();
                        }
                        await SetUserLoginInfoWhenReset();

                        await _openMainWindowDialog.Handle((true, "UserLoginDialog"));
                        return;
                    }
                    else if (ResetType == 2)
                    {
                        ResetType = 0;
                        await ShowOffLineDialogCommand.Execute();
                        return;
                    }
                }
                catch (Exception ex)
                {
                    (_logger).LogError($"【AutoCloseDialogCommand】Error：{ex.Message}");
                }


            });

            BackItemCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await _openMainWindowDialog.Handle((false, ""));
                // Besides closing, this signals _cancel, which also fires the one-shot handler
                // that RegisterAsync leaves after a successful registration.
                _cancel.OnNext(default(Unit));
            });



            SpecialFunctionsCancelCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                    await _openMainWindowDialog.Handle((false, ""));

                    // Model holds the feature name passed to the last OpenMainDialogAsync call;
                    // the matching view model's CancelCommand runs only after the dialog has
                    // closed, and any other value just closes it.
                    if (Model == "SpecialFunction")
                    {
                        await SpecialFunctions.CancelCommand.Execute();
                    }
                    else if (Model == "ParameterSetting")
                    {
                        await ParameterSetting.CancelCommand.Execute();
                    }
                    else if (Model == "SystemDiagnosis")
                    {
                        await SystemDiagnosis.CancelCommand.Execute();
                    }
                    else if (Model == "FirmWareUpdate")
                    {
                        await FirmWareUpdate.CancelCommand.Execute();
                    }
            });
            #endregion

            ShowPrecautionsDialogCommand = ReactiveCommand.CreateFromTask(async () =>
            {

                await _openMainWindowDialog.Handle((false, ""));

                await _openMainWindowDialog.Handle((true, "PrecautionsDialog"));
            });

            ShowRegisterDialogCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                // Unlike most dialog openers here, this one and the OnLine opener below do not
                // close the current dialog first.
                await _openMainWindowDialog.Handle((true, "RegisterDialog"));
            });
            ShowOnLineDialogCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await _openMainWindowDialog.Handle((true, "OnLineDialog"));
            });

            
            RegisterInfoInfo.WhenAnyValue(x => x.InviteCode)
              .Subscribe(InviteCodeSelect = async code =>
              {
                  // A blank code, or one shorter than six characters, clears Email without calling
                  // the service; for example "AB12C" (five characters) never reaches
                  // CheckInviteCode.
                  if (string.IsNullOrWhiteSpace(code) || code.Length < 6)
                  {
                      RegisterInfoInfo.Email = null;
                      return;
                  }
                  var result = await _appSession.CheckInviteCode(RegisterInfoInfo.InviteCode);

                  // A failed request, missing data or a missing invite all show the same invalid
                  // message, while an invite that exists but reports Invalid() shows the separate
                  // already-used message; each of these clears Email.
                  if (result.Code != 0 || result.Data is null || result.Data.Invite is null)
                  {
                      RegisterInfoInfo.InviteCodeValidation = _textInviteValidation;
                      RegisterInfoInfo.InviteCodeError = true;
                      RegisterInfoInfo.Email = null;
                      return;
                  }

                  if (result.Data.Invite.Invalid())
                  {
                      RegisterInfoInfo.InviteCodeValidation = _textInviteUsedValidation;
                      RegisterInfoInfo.InviteCodeError = true;
                      RegisterInfoInfo.Email = null;
                      return;
                  }

                  // Filling Email also triggers the Email subscription below, which removes any
                  // earlier e-mail error.
                  RegisterInfoInfo.Email = result.Data.Invite.TargetOrgEmail;
              });
            // Each of these six subscriptions removes its field's error text and flag on the
            // field's next change while the flag is set. For the invite code, this runs right away
            // on the change, before the check above can set the error again after its await.
            this.WhenAnyValue(x => x.RegisterInfoInfo.InviteCode)
                .Where(val => RegisterInfoInfo.InviteCodeError == true)
                .Subscribe(val =>
                {
                    if (RegisterInfoInfo.InviteCodeError == true)
                    {
                        RegisterInfoInfo.InviteCodeValidation = "";
                        RegisterInfoInfo.InviteCodeError = false;
                    }
                });

            this.WhenAnyValue(x => x.RegisterInfoInfo.Name)
                .Where(val => RegisterInfoInfo.NameError == true)
                .Subscribe(val =>
                {
                    if (RegisterInfoInfo.NameError == true)
                    {
                        RegisterInfoInfo.NameValidation = "";
                        RegisterInfoInfo.NameError = false;
                    }
                });

            this.WhenAnyValue(x => x.RegisterInfoInfo.SelectedCountryData)
                .Where(val => RegisterInfoInfo.CountryError == true)
                .Subscribe(val =>
                {
                    if (RegisterInfoInfo.CountryError == true)
                    {
                        RegisterInfoInfo.CountryValidation = "";
                        RegisterInfoInfo.CountryError = false;
                    }
                });

            this.WhenAnyValue(x => x.RegisterInfoInfo.Address)
                .Where(val => RegisterInfoInfo.AddressError == true)
                .Subscribe(val =>
                {
                    if (RegisterInfoInfo.AddressError == true)
                    {
                        RegisterInfoInfo.AddressValidation = "";
                        RegisterInfoInfo.AddressError = false;
                    }
                });

            this.WhenAnyValue(x => x.RegisterInfoInfo.Postcode)
                .Where(val => RegisterInfoInfo.PostcodeError == true)
                .Subscribe(val =>
                {
                    if (RegisterInfoInfo.PostcodeError == true)
                    {
                        RegisterInfoInfo.PostcodeValidation = "";
                        RegisterInfoInfo.PostcodeError = false;
                    }
                });

            this.WhenAnyValue(x => x.RegisterInfoInfo.Email)
                .Where(val => RegisterInfoInfo.EmailError == true)
                .Subscribe(val =>
                {
                    if (RegisterInfoInfo.EmailError == true)
                    {
                        RegisterInfoInfo.EmailValidation = "";
                        RegisterInfoInfo.EmailError = false;
                    }
                });

            RegisterCommand = ReactiveCommand.CreateFromTask(RegisterAsync);

            SendCodeCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await _firmWareService.SendEmailByFirmwareApply();
            });

            // Started here at construction, not on activation, with the interval given in
            // milliseconds by SystemDiagnosisSyncInterval.
            _syncTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(Besst.Core.SystemDiagnosis.SystemDiagnosisSyncInterval) };
            _syncTimer.Tick += Sync_Tick;
            _syncTimer.Start();
        }

        /// <summary>
        /// Reloads the role after a password reset. The firmware list loads only when the role is
        /// non-negative and the account date has not yet passed; otherwise, if still online, the
        /// online dialog opens. Rate limiting for UserName is adjusted in both cases.
        /// </summary>
        public async Task SetUserLoginInfoWhenReset()
        {
            // 登录后：
            //     如果权限不够
            //           不弹出用户登录界面
            //     如果权限已经过期
            //           弹出用户登录界面
            Role = _appSession.CurrenUser.Role;
            // For example, a role of 0 with a date of yesterday fails this test, so the firmware
            // list is skipped.
            if (Role >= 0 && _appSession.CurrenUser.Date >= DateTime.Now)
            {
                await FirmWareUpdate.GetFirmwareList();
            }
            else
            {
                if (LoginState == LoginState.OnLine)
                {
                    await _openMainWindowDialog.Handle((true, "OnLineDialog"));
                }
            }
            await ParameterSetting.AdjustRateLimitingAsync(UserName);
        }
    }
}
