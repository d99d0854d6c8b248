using Besst.Core.DataAccess.Models;
using Besst.Core.Services.Abstractions.Models;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.State;
using Besst.Core.Services.Abstractions.Models.Users;
using Besst.Core.ViewModels.Interfaces.MainWindow.FirmWareUpdates;
using Besst.Core.ViewModels.Interfaces.MainWindow.ParameterSettings;
using Besst.Core.ViewModels.Interfaces.MainWindow.SpecialFunctions;
using Besst.Core.ViewModels.Interfaces.MainWindow.SystemDiagnosis;
using Avalonia.Controls;
using ReactiveUI;
using ReactiveUI.Validation.Abstractions;
using System.Reactive;
using System.Threading.Tasks;

namespace Besst.Core.ViewModels.Interfaces
{
    /// <summary>
    /// 主窗口vmode
    /// </summary>
    public interface IMainWindowViewModel : IValidatableViewModel
    {
        #region-property

        /// <summary>
        /// 设备的userInfo
        /// </summary>
        UserModel DBUserModel { get; set; }

        /// <summary>
        /// 账户名称
        /// </summary>
        string UserName { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// 注意事项
        /// </summary>
        bool IsAgree { get; set; }

        /// <summary>
        /// 记住密码
        /// </summary>
        bool IsRemember { get; set; }

        /// <summary>
        /// 同意注意事项验证
        /// </summary>
        string PrecautionsValidation { get; set; }

        /// <summary>
        /// 自定义的状态
        /// </summary>
        WindowState CustomWindowState { get; set; }

        /// <summary>
        /// Holds the state for the password reset flow; it is settable, so the view may replace the
        /// whole object rather than edit its fields.
        /// </summary>
        ResetPasswordInfo ResetPasswordInfo { get; set; }
        #endregion


        #region-command/method

        /// <summary>
        /// 登录命令
        /// </summary>
        ReactiveCommand<string, bool> LoginCommand { get; }

        /// <summary>
        /// 用户退出的命令
        /// </summary>
        ReactiveCommand<Unit, Unit> LogoutCommand { get; }

        /// <summary>
        /// 第一次登陆命令
        /// </summary>
        ReactiveCommand<string, Unit> FirstUserLoginCommand { get; }

        /// <summary>
        /// 离线登录
        /// </summary>
        ReactiveCommand<Unit, Unit> ShowOffLineDialogCommand { get; }


        /// <summary>
        /// 显示系统升级
        /// </summary>
        ReactiveCommand<Unit, Unit> ShowSystemUpdateCommand { get; }

        /// <summary>
        /// 方法调用用户登陆
        /// </summary>
        Task UserLoginAsync();

        /// <summary>
        /// 退出系统
        /// </summary>
        Task ExitSystemAsync();

        /// <summary>
        /// 生成系统更新
        /// </summary>
        Task SystemUpdateAsync();

        /// <summary>
        /// 说明书和上传说明书不一致
        /// </summary>
        Task PartsNotConsistentAsync();
        #endregion

        #region-interaction

        /// <summary>
        /// 确认DB的interation
        /// </summary>
        Interaction<string, DialogResult> Confirm { get; }

        /// <summary>
        /// 打开某一个界面
        /// </summary>
        Interaction<(bool IsOpen, string DialogName), string> OpenMainWindowDialog { get; }
        #endregion

        #region-child view

        /// <summary>
        /// 固件更新控件
        /// </summary>
        IFirmWareUpdateViewModel FirmWareUpdate { get; }

        /// <summary>
        /// 参数设置
        /// </summary>
        IParameterSettingViewModel ParameterSetting { get; }
        /// <summary>
        /// 特殊功能
        /// </summary>
        ISpecialFunctionsViewModel SpecialFunctions { get; }

        /// <summary>
        /// 系统诊断
        /// </summary>
        ISystemDiagnosisViewModel SystemDiagnosis { get; }
        #endregion

        /// <summary>
        /// 当语言类型发生变化
        /// </summary>
        /// <param name="selectItem"></param>
        /// <returns></returns>
        LanguageTip Language_SelectionChanged(LanguageModel selectItem);
    }
}
