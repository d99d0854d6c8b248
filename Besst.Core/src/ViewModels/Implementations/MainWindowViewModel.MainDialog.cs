/*
 * Opens the main window dialog described by a MainDialogModel event. It first resets the shared
 * dialog state (text, model, data list and both pre-login flags). It then branches on the identity
 * string to load login info or a parts list. Next it raises the dialog interaction and can start
 * an auto-close. The two pre-login identities return right after the interaction, so they never
 * auto-close. LoginOrLogoutAsync logs out when online; otherwise it shows the pre-login dialog and
 * feeds its result to the login command.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.ViewModels.Interfaces;
using ReactiveUI;
using ReactiveUI.Validation.Helpers;

namespace Besst.Core.ViewModels.Implementations;

public partial class MainWindowViewModel : ReactiveValidationObject, IMainWindowViewModel
{
    #region MAIN窗口对话框模块

    async Task OpenMainDialogAsync(Besst.Events.BesstEventArgs<MainDialogModel> args)
    {
        DialogText = string.Empty;

        var identity = args.Value.Identity;
        var message = args.Value.Message;
        DialogText = message;

        var isNeedClose = args.Value.IsNeedClose;
        var model = args.Value.Model;
        var autoCloseTime = args.Value.AutoCloseTime;
        Model = model;
        var dlist = args.Value.DataList;
        // Reset to an empty list on every call, so a previous parts list does not carry into
        // another dialog; only the parts-not-consistent branch assigns the event's list.
        DataList = new List<string>();

        // Both flags are cleared before branching, so at most one of them is true after this
        // method runs.
        IsPreUserLogin = false;
        IsPreUserLoginForCustomerParam = false;

        if (identity == "PreUserLoginDialog")
        {
            IsPreUserLogin = true;
            await GetUserLoginInfo();

            await _openMainWindowDialog.Handle(new ValueTuple<bool, string>(true, identity));
            return;
        }

        else if (identity == "PreUserLoginForCustomerParamDialog")
        {
            IsPreUserLoginForCustomerParam = true;
            await GetUserLoginInfo();
            await _openMainWindowDialog.Handle(new ValueTuple<bool, string>(true, identity));
            return;
        }
        else if (identity == "UserLoginDialog")
        {
            await GetUserLoginInfo();
        }
        else if (identity == "SuccessDialog" || identity == "ErrorDialog")
        {
        }

        else if (identity == "PartsNotConsistentDialog")
        {
            PartsNotConsistentName = args.Value.Message;
            DataList = dlist;
        }

        await _openMainWindowDialog.Handle(new ValueTuple<bool, string>(true, args.Value.Identity));
        if (isNeedClose)
        {
            // A null AutoCloseTime from the event falls back to the default constant in
            // DialogIdentityConsts.
            AutoCloseTime = autoCloseTime != null ? (double)(autoCloseTime) : DialogIdentityConsts.AutoCloseTime;
            // Subscribed without awaiting, so this method returns while the close countdown runs
            // on its own.
            AutoCloseDialogCommand.Execute().Subscribe();
        }
    }

    /// <summary>
    /// 显示部件不一致对话框
    /// </summary>
    private async Task ShowPartsNotConsistentAsync()
    {
        await ShowPartsNotConsistentCommand.Execute();
    }

    /// <summary>
    /// 显示系统升级对话框
    /// </summary>
    private async Task ShowSystemUpdateAsync()
    {
        await ShowSystemUpdateCommand.Execute();
    }

    /// <summary>
    /// 已登录时注销，否则弹出登录对话框并登录
    /// </summary>
    private async Task LoginOrLogoutAsync()
    {
        if (LoginState == LoginState.OnLine)
        {
            await LogoutCommand.Execute();
            return;
        }

        await GetUserLoginInfo();
        // The value the dialog interaction returns is passed straight to LoginCommand as its
        // input.
        var dialogContent = await _openMainWindowDialog.Handle(new ValueTuple<bool, string>(true, "PreUserLoginDialog"));
        await LoginCommand.Execute(dialogContent);
    }

    #endregion MAIN窗口对话框模块
}
