/*
 * Defines the shapes exchanged with the account service and bound to account screens. Several
 * response types pair an integer Code, and sometimes a Message, with a nested Data payload.
 * Callers should read the outcome before touching Data, which Newtonsoft.Json leaves null when the
 * key is absent. Invite maps two snake_case JSON keys through JsonProperty and derives its expiry
 * from Status. RegisterInfoInfo and ResetPasswordInfo are ReactiveUI form objects. Their
 * [Reactive] partial properties are implemented by the ReactiveUI source generator, so each
 * assignment raises a change notification for bound views.
 */
using Besst.Core.Services.Abstractions.Models.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace Besst.Core.Services.Abstractions.Models.Users
{
    /// <summary>
    /// 授权人返回结果Model
    /// </summary>
    public class AuditorRetrunResult
    {
        public int Code { get; set; }

        public AuditorRetrunList Data { get; set; }
    }

    /// <summary>
    /// Wraps the auditor array one level below Data, so the list is reached as result.Data.List,
    /// and either step may be null when the response omits it.
    /// </summary>
    public class AuditorRetrunList
    {
        public List<AuditorModel> List { get; set; }
    }

    /// <summary>
    /// 授权人Model
    /// </summary>
    public class AuditorModel
    {
        /// <summary>帐号ID</summary>
        public int Id { get; set; }
        /// <summary>账号邮箱帐号</summary>
        public string Account { get; set; }
        /// <summary>帐号描述</summary>
        public string Description { get; set; }
        /// <summary>签核权重</summary>
        public int Weight { get; set; }
        /// <summary>签核权利1=提交读取权限 2=提交写入权限 3=批准读取权限 4=批准写入权限 5=授权读取权限 6=授权写入权利</summary>
        public int Account_Type { get; set; }
    }

    /// <summary>云账号密钥类</summary>
    public class AuthInfoModel
    {
        public string UserName { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string Token { get; set; }

        public string UId { get; set; }

        /// <summary>当离线登录的时候，相关盐值需要使用</summary>
        public string Password { get; set; }

        /// <summary>在线账户信息</summary>
        public UserInfo User { get; set; }
    }
    /// <summary>
    /// APP升级更新结果
    /// </summary>
    public class DownloadUpgradeResult
    {
        /// <summary>
        /// 是否下载成功
        /// </summary>
        public bool IsSuccess { get; set; }
        /// <summary>
        /// 详细提示信息
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// 通用的API接口返回值
    /// </summary>
    public class InterfaceReturnResult
    {
        /// <summary>
        /// 描述信息
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 返回的代码
        /// </summary>
        public int Code { get; set; }

    }

    /// <summary>
    /// 云账号邀请-返回值
    /// </summary>
    public class InviteReturnResult
    {
        /// <summary>
        /// 服务器返回的代码
        /// </summary>
        public int Code { get; set; }
        /// <summary>
        /// 详细描述
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        public InviteReturnData Data { get; set; }
    }
    /// <summary>
    /// 邀请接口返回的数据
    /// </summary>
    public class InviteReturnData
    {
        /// <summary>
        /// 邀请Model
        /// </summary>
        public Invite Invite { get; set; }

    }
    /// <summary>
    /// 邀请实体Model
    /// </summary>
    public class Invite
    {
        /// <summary>
        /// 目标企业类型
        /// </summary>
        [JsonProperty(PropertyName = "target_org_type")]
        public string TargetOrgType { get; set; }

        /// <summary>
        /// 目标企业域名
        /// </summary>
        [JsonProperty(PropertyName = "target_org_email")]
        public string TargetOrgEmail { get; set; }

        /// <summary>
        /// 目标E-Mail地址
        /// </summary>
        public string Contact { get; set; }

        /// <summary>
        /// 该邀请的当前状态。 
        /// state-0: 待确认状态
        /// state-1: 已接受
        /// state-2: 已警告未接受, 
        /// state-3: 已接受但不加入
        /// state--1: 已拒绝
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 是否失效
        /// </summary>
        /// <returns></returns>
        public bool Invalid()
        {
            // Only Status 3 (accepted but not joining) and -1 (rejected) count as invalid. Pending
            // 0, accepted 1, warned 2 and any unlisted value return false, so an invite with
            // Status 2 still counts as live.
            return (3 == this.Status || -1 == this.Status);
        }
    }

    /// <summary>
    /// 日志对象，离线日志同步
    /// </summary>
    public class ObjectRecordLog
    {
        /// <summary>日志类型</summary>
        public ObjectRecordType Type { get; set; }

        /// <summary>当日日志的序号，从0开始自增</summary>
        public string SN { get; set; }

        /// <summary>时间戳，毫秒数</summary>
        public long Time { get; set; }

        /// <summary>
        /// 内容数据片段
        /// </summary>
        public string Data { get; set; }
    }

    public class UserInfo
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string UId { get; set; }
        public int Role { get; set; }
        /// <summary>账户有效期</summary>
        public DateTime Date { get; set; }
        /// <summary>
        /// Org may be null when the response carries no organisation object, so check it before
        /// reading its fields.
        /// </summary>
        public OrgInfo Org { get; set; }
    }

    public class OrgInfo
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
    }

    /// <summary>
    /// Login payload shared by UserLoginResponseModel and LoginResultModel. Account_Type here is a
    /// list of long values, unlike AuditorModel.Account_Type, which is a single int.
    /// </summary>
    public class UserData
    {
        public UserInfo User { get; set; }
        public string Token { get; set; }
        public List<long> Account_Type { get; set; }
    }

    /// <summary>
    /// Raw login reply keyed by an integer Code, whereas LoginResultModel below reduces the outcome
    /// to IsSuccess plus Message around the same UserData.
    /// </summary>
    public class UserLoginResponseModel
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public UserData Data { get; set; }
    }

    public class LoginResultModel
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public UserData Data { get; set; }
    }

    /// <summary>
    /// 注册返回值: Code 为请求结果, Data.Code 为注册结果
    /// </summary>
    public class RegisterReturnResult
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public RegisterData Data { get; set; }
    }

    public class RegisterData
    {
        public int Code { get; set; }
    }

    /// <summary>
    /// Property names are lower-case snake_case so they match the JSON keys without JsonProperty
    /// attributes. area_code and country_code are ints, so they can hold only numeric codes.
    /// </summary>
    public class CountryData
    {
        public string area_en { get; set; }
        public string area { get; set; }
        public int area_code { get; set; }
        public string country { get; set; }
        public int country_code { get; set; }
    }

    /// <summary>
    /// 注册表单, 每个字段带校验文字和错误标志
    /// </summary>
    public partial class RegisterInfoInfo : ReactiveObject
    {
        /// <summary>
        /// Each validated field comes as a triple of value, validation text and error flag, e.g.
        /// InviteCode, InviteCodeValidation and InviteCodeError.
        /// </summary>
        [Reactive] public partial string InviteCode { get; set; }
        [Reactive] public partial string InviteCodeValidation { get; set; }
        [Reactive] public partial bool InviteCodeError { get; set; }
        [Reactive] public partial string Name { get; set; }
        [Reactive] public partial string NameValidation { get; set; }
        [Reactive] public partial bool NameError { get; set; }
        /// <summary>
        /// SelectedCountryData holds the picked entry from CountryDatas, while Country holds a text
        /// value with its own validation pair; nothing in this class keeps the two in step.
        /// </summary>
        [Reactive] public partial CountryData SelectedCountryData { get; set; }
        [Reactive] public partial string Country { get; set; }
        [Reactive] public partial string CountryValidation { get; set; }
        [Reactive] public partial bool CountryError { get; set; }
        /// <summary>
        /// CountryStatus is a plain auto-property, not [Reactive], so changing it raises no
        /// property-change notification and bound views will not refresh from it.
        /// </summary>
        public int CountryStatus { get; set; }
        [Reactive] public partial string Address { get; set; }
        [Reactive] public partial string AddressValidation { get; set; }
        [Reactive] public partial bool AddressError { get; set; }
        [Reactive] public partial string Postcode { get; set; }
        [Reactive] public partial string PostcodeValidation { get; set; }
        [Reactive] public partial bool PostcodeError { get; set; }
        [Reactive] public partial string Email { get; set; }
        [Reactive] public partial string EmailValidation { get; set; }
        [Reactive] public partial bool EmailError { get; set; }
        /// <summary>
        /// Phone, Website and Describe have no validation text or error flag.
        /// </summary>
        [Reactive] public partial string Phone { get; set; }
        [Reactive] public partial string Website { get; set; }
        [Reactive] public partial string Describe { get; set; }
        /// <summary>
        /// Replacing either collection raises a notification for the property itself. Additions and
        /// removals inside an existing collection are reported only by ObservableCollection's own
        /// change events.
        /// </summary>
        [Reactive] public partial ObservableCollection<AuditorModel> AuditorModels { get; set; }
        [Reactive] public partial ObservableCollection<CountryData> CountryDatas { get; set; }
    }

    /// <summary>
    /// 忘记密码表单
    /// </summary>
    public partial class ResetPasswordInfo : ReactiveObject
    {
        [Reactive] public partial string Email { get; set; }
        [Reactive] public partial string EmailValidation { get; set; }
        /// <summary>
        /// Code, Password and ConfirmPassword share the single ResetValidation message, unlike
        /// Email, which has its own EmailValidation.
        /// </summary>
        [Reactive] public partial string Code { get; set; }
        [Reactive] public partial string Password { get; set; }
        [Reactive] public partial string ConfirmPassword { get; set; }
        [Reactive] public partial string ResetValidation { get; set; }
        [Reactive] public partial bool IsWaitingVerify { get; set; }
        [Reactive] public partial int CountDown { get; set; }
    }
}
