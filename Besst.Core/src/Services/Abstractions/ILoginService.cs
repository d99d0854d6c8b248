using Besst.Core.DataAccess.Models;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.Users;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Besst.Core.Services.Abstractions
{
    /// <summary>
    /// Login and session state are published as observables, so subscribers receive each change
    /// over time rather than reading a value once. Changing that state goes through async Set
    /// methods, not property setters. The CAN bus connection flag and the independent-controller
    /// flag live here too, so views reach them through the login session. GetUserFormDB and
    /// SetUserToDB keep the remembered user in the local database. SaveObjectRecord caches an
    /// operation record locally, and SyncObjectRecord checks that cache and syncs it; each reports
    /// success as a bool.
    /// </summary>
    public interface ILoginService
    {
        /// <summary>
        /// 订阅登录类型
        /// </summary>
        IObservable<LoginState> LoginState { get; }

        /// <summary>
        /// 指示登录操作类型
        /// </summary>
        IObservable<LoginCountType> LoginCountType { get; }

        /// <summary>
        /// 指示窗口是否打开
        /// </summary>
        IObservable<bool> IsClosed { get; }

        /// <summary>
        /// 授权信息
        /// </summary>
        IObservable<AuthInfoModel> AuthInfoModel { get; }

        /// <summary>
        /// CAN总线
        /// </summary>
        IObservable<bool> IsConnected { get; }

        /// <summary>
        /// 当前登录用户 (权限和有效期)
        /// </summary>
        UserInfo CurrenUser { get; }

        /// <summary>
        /// 登录请求方法
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="Password"></param>
        /// <returns></returns>
        Task<LoginResultModel> LoginAsync(string userName, string Password);

        /// <summary>
        /// 退出登录
        /// </summary>
        /// <returns></returns>
        Task LogoutAsync();

        /// <summary>
        /// 设置弹窗关闭与否
        /// </summary>
        /// <param name="isClosed"></param>
        /// <returns></returns>
        Task SetDialogAsync(bool isClosed);

        /// <summary>
        /// 设置总线连接状态
        /// </summary>
        /// <param name="isConnected"></param>
        /// <returns></returns>
        Task SetConnectionStatusAsync(bool isConnected);

        /// <summary>
        /// 订阅独立控制器
        /// </summary>
        IObservable<bool> IsIndependent { get; }

        /// <summary>
        /// 否为独立控制器
        /// </summary>
        /// <returns></returns>
        Task SetIsIndependentControlAsync(bool isIndependent);

        /// <summary>
        /// 获取DB保存的记住密码及登录用户的此信息
        /// </summary>
        /// <returns></returns>
        Task<UserModel> GetUserFormDB();

        /// <summary>
        /// 向DB表保存记住密码的登录用户
        /// </summary>
        /// <returns></returns>
        Task<UserModel> SetUserToDB(UserModel userModel);

        /// <summary>
        /// 发送邮件获取验证码
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        Task<InterfaceReturnResult> SendEmailGetVerificationCode(string email);

        /// <summary>
        /// 忘记密码接口
        /// </summary>
        /// <param name="code"></param>
        /// <param name="email"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        Task<InterfaceReturnResult> ResetCommit(string code, string email, string password);

        /// <summary>
        /// 保存操作缓存（lite记录文件）
        /// </summary>
        /// <returns></returns>
        Task<bool> SaveObjectRecord(ObjectRecordLog objectRecordLog);

        /// <summary>
        /// 检查缓存并同步
        /// </summary>
        /// <returns></returns>
        Task<bool> SyncObjectRecord();

        /// <summary>
        /// 注册账号
        /// </summary>
        /// <param name="registerInfoInfo"></param>
        /// <returns></returns>
        Task<RegisterReturnResult> RegisterAccount(RegisterInfoInfo registerInfoInfo);

        /// <summary>
        /// 校验店铺邀请码（店铺邀请码）
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        Task<InviteReturnResult> CheckInviteCode(string code);

        ///<summary>
        /// 获取授权审计员列表
        /// </summary>
        /// <returns></returns>
        Task<List<AuditorModel>> GetAuditorList();
    }
}
