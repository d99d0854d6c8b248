/*
 * Runs the firmware-upgrade and registration dialog steps of the main window view model. Each
 * upgrade step saves the user's ignore choice through the firmware service, with a timestamp only
 * when the box is checked, and then drives the shared dialog interaction with a flag and a dialog
 * name. Checking parts consistency needs an online login: offline, it sets a flag and goes to the
 * login dialog instead. Registration builds a new form object with country data and an invite-code
 * lookup before the register dialog is requested.
 */
using Avalonia.Controls.Shapes;
using Avalonia.Threading;
using Besst.Core.DataAccess.Models;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.FirmWare;
using Besst.Core.ViewModels.Interfaces;
using Besst.Events;
using ReactiveUI;
using ReactiveUI.SourceGenerators;


using System;
using System.Collections.ObjectModel;
using System.Linq;

using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Media;
using Avalonia.VisualTree;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.Users;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Helpers;

namespace Besst.Core.ViewModels.Implementations
{
    public partial class MainWindowViewModel : ReactiveValidationObject, IValidatableViewModel, IMainWindowViewModel, IActivatableViewModel
    {
        /// <summary>
        /// 升级固件-记录系统更新忽略状态
        /// </summary>
        public async Task ToUpgradeTheFirmware()
        {
            // The system-update ignore state is stored under one fixed code. CheckedTime stays
            // null when unchecked, so no timestamp is kept.
            var ingoreInfoModel = new IngoreInfoModel()
            {
                Code =  "SystemUpdateCode",
                IsChecked = SystemUpdateIgnoreChecked,
                CheckedTime = SystemUpdateIgnoreChecked ? DateTime.Now : null
            };

            await _firmWareService.SaveIngoreInfo(ingoreInfoModel);

            await _openMainWindowDialog.Handle((false, ""));

            // When the check came from settings, the flag is only reset and the offline dialog is
            // skipped.
            if (IsSettingCheckUpdate)
            {
                IsSettingCheckUpdate = false;
            }
            else
            {
                await ShowOffLineDialogCommand.Execute();
            }
        }

        /// <summary>
        /// 升级固件-验证零部件配比
        /// </summary>
        public async Task VerifyPartsNotConsistent()
        {
            // Anything other than OnLine goes to the login dialog. IsShowPartsNotConsistent is set
            // first, and the login info is loaded before the dialog is requested.
            if (LoginState != LoginState.OnLine)
            {
                IsShowPartsNotConsistent = true;
                await _openMainWindowDialog.Handle((false, ""));
                await GetUserLoginInfo();
                await _openMainWindowDialog.Handle((true, "UserLoginDialog"));
            }
            else
            {
                var apply = await FirmWareUpdate.PartsNotConsistentCommand.Execute();

                var applyResult = apply.Result;

                // The email send is started on a background task and not awaited, so the result
                // dialog does not wait for it.
                if (applyResult)
                {
                    /*申请成功发送邮件*/
                    Task.Run(async () =>
                    {
                        await _firmWareService.SendEmailByFirmwareApply();
                    });
                }

                // A successful application counts as ignored even if the box is unchecked. For
                // example, applyResult true and checkbox false still saves IsChecked true with the
                // current time.
                bool isIgnored = applyResult || PartsNotConsistentIgnoreChecked;

                // One record is saved per code in DataList, one after another. An empty list saves
                // nothing.
                for (int i = 0; i < DataList.Count; i++)//记录忽略状态
                {
                    var firmwareModel = new FirmWareIngoreInfoModel()
                    {
                        Code = DataList[i],
                        IsChecked = isIgnored,
                        CheckedTime = isIgnored ? DateTime.Now : null
                    };

                    await _firmWareService.SaveFirmWareIngoreInfo(firmwareModel);
                }

                await _openMainWindowDialog.Handle((false, ""));

                // The message and the dialog identity both follow applyResult, giving
                // SuccessDialog with the success text or ErrorDialog with the failure text.
                string text = applyResult ? _textApplicationSuccessful : _textApplicationFailed;

                await OnOpenDialog(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel
                {
                    Identity = applyResult ? "SuccessDialog" : "ErrorDialog",
                    Message = text,
                    IsNeedClose = true
                }));
            }
        }

        /// <summary>
        /// 升级固件-忽略零部件配比维护
        /// </summary>
        public async Task IgnorePartsNotConsistent()
        {
            // Unlike VerifyPartsNotConsistent, only the checkbox decides the saved state here.
            for (int i = 0; i < DataList.Count; i++)
            {
                var firmwareModel = new FirmWareIngoreInfoModel()
                {
                    Code = DataList[i],
                    IsChecked = PartsNotConsistentIgnoreChecked,
                    CheckedTime = PartsNotConsistentIgnoreChecked ? DateTime.Now : null
                };
                /*保存用户选择保存信息*/
                await _firmWareService.SaveFirmWareIngoreInfo(firmwareModel);
            }

            await _openMainWindowDialog.Handle((false, ""));
        }

        /// <summary>
        /// 升级固件-是否联机
        /// </summary>
        public async Task IsOnLine()
        {
            await _openMainWindowDialog.Handle((true, "OffLineDialog"));
        }

        public async Task CreateRegisterDialogAsync()
        {
            // A new form object is created on each call, and the invite-code subscription below is
            // attached to it.
            RegisterInfoInfo = new RegisterInfoInfo();

            // Invite-code lookups start only after 800 ms of no typing. A trimmed value equal to
            // the last one is dropped, and InviteCodeSelect runs on the UI thread, which the form's
            // bindings need.
            RegisterInfoInfo
                .WhenAnyValue(r => r.InviteCode)
                .Throttle(TimeSpan.FromMilliseconds(800))
                .Select(code => code?.Trim())
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(InviteCodeSelect);

            // The form gets its own collection built from CountryDatas, so adding or removing
            // items there leaves the source list as it is.
            RegisterInfoInfo.CountryDatas = new ObservableCollection<CountryData>(CountryDatas);

            GetAuditorList();

            // The request with false and an empty name is sent before the request for
            // RegisterDialog, as in the other steps.
            await _openMainWindowDialog.Handle((false, ""));

            await _openMainWindowDialog.Handle((true, "RegisterDialog"));
        }
    }
}
