namespace Besst.Core
{
	/// <summary>
	/// Action paths are relative, with no leading slash. The const ones are compiled into their
	/// callers.
	/// </summary>
	public class BesstService
	{
		/// <summary>
		/// 服务超时时间
		/// </summary>
		public const int Timeout = 10000;
		/// <summary>
		/// 故障码列表接口
		/// </summary>
		public const string GetErrorCodeAction = "error/list";

		public const string GetAllErrorCodeActionByLanguage = "componentError/findAllByLanguage";

		public const string GetAllErrorCodeAction = "componentError/findAllGroupByCode";
		/// <summary>
		/// Client类型
		/// </summary>
		public const string ErrorCodeClient = "3";

		/// <summary>
		/// 版本
		/// </summary>
		public const string ErrorCodeVersion = "1";

		/// <summary>
		/// 诊断报告保存
		/// </summary>
		public const string SaveReportAction = "vehicle/report-save";

		/// <summary>
		/// 获取BikeId
		/// </summary>
		public const string GetBikeIdAction = "vehicle/bom-by-component-sn";

		/// <summary>
		/// 用户登录
		/// </summary>
		public const string UserLoginAction = "user/login";

		/// <summary>
		/// 用户注册
		/// </summary>
		public const string UserRegisterAction = "orgAudit/save";

		/// <summary>
		/// 根据邀请码获取通知
		/// </summary>
		public const string InviteCodeAction = "invite/detail";

		/// <summary>
		/// 重置密码
		/// </summary>
		public const string ResetPasswordAction = "user/password-reset";

		/// <summary>
		/// 获取验证码
		/// </summary>
		public const string VerificationCodeAction = "common/email-verification-code-send";

		/// <summary>
		/// 日志记录
		/// </summary>
		public const string SaveLogAction = "object-record/save";

		/// <summary>
		/// 升级服务地址
		/// </summary>
		public const string BesstUpgradeApi = "http://test.api.besst.example/client/v2/";

		/// <summary>
		/// 获取升级信息
		/// </summary>
		public const string GetUpgrateInfo = "firmware/upgrade/item/list";

		/// <summary>
		/// 获取审核人
		/// </summary>
		public const string GetAuditorAction = "orgAudit/selectAll";

		/// <summary>
		/// 发送邮件
		/// </summary>

		public const string SendEmailAction = "email/send";
		/// <summary>
		/// Being const, this token is fixed at compile time, unlike BesstToken below, which can be
		/// reassigned.
		/// </summary>
		public const string SendEmailToken = "YOUR_SEND_EMAIL_TOKEN";

		/// <summary>
		/// 基础地址
		/// </summary>
		public static string BesstIOTApi = "http://test.api.besst.example/";

		public static string BesstApi = "http://test.api.besst.example/client/1/";

		/// <summary>
		/// Token
		/// </summary>
		public static string BesstToken = "YOUR_API_TOKEN";

		 

		/// <summary>
		/// 云端文件路径
		/// </summary>
		public static string CloudFileApi = "http://static.besst.example/besst/file/";

		internal static string GetBinFileAction = "firmware/record-bininfo-by-sn";
		/// <summary>
		/// Unlike the other action paths, this one starts with its own client/v2/ segment.
		/// </summary>
		internal static string GetBinFileActionByList = "client/v2/firmware/upgrade/list";
	}
}
