/*
 * Collects dialog identifiers as string constants, along with one shared auto-close time, so
 * callers can name a dialog through a field instead of repeating its text.
 */
namespace Besst.Core
{
	/// <summary>
	/// Not every value ends in Dialog: ParameterSetting, SpecialFunctions, InProgress and
	/// InUpdateProgress do not. UpdatePrompt's value is UpdatePromptsDialog.
	/// </summary>
	public class DialogIdentityConsts
	{
		/// <summary>
		/// These are const fields, so each assembly that uses them gets a copy of the value at
		/// compile time, and changing a value means rebuilding those callers.
		/// </summary>
		public const string OffLine = "OffLineDialog";
		public const string OnLine = "OnLineDialog";
		public const string ExitSystem = "ExitSystemDialog";
		public const string FirmWareUpdate = "FirmWareUpdateDialog";
		public const string ParameterSetting = "ParameterSetting";
		public const string SpecialFunctions = "SpecialFunctions";

		/// <summary>
		/// Every value in this class is different from the others, so no two constants name the
		/// same dialog.
		/// </summary>
		public const string UpdateSteps = "UpdateStepsDialog";

		public const string ShowTips = "ShowTipsDialog";

		public const string Success = "SuccessDialog";

		public const string Error = "ErrorDialog";

		public const string ChoosePart = "ChoosePartDialog";
		public const string ChooseTestSystem = "ChooseTestSystemDialog";
		public const string UserLogin = "UserLoginDialog";
		public const string PreUserLogin = "PreUserLoginDialog";
		/// <summary>
		/// This value extends PreUserLogin's value with ForCustomerParam, so the two remain
		/// separate identifiers.
		/// </summary>
		public const string PreUserLoginForCustomerParam = "PreUserLoginForCustomerParamDialog";
		public const string Precautions = "PrecautionsDialog";
		public const string InProgress = "InProgress";
		public const string InUpdateProgress = "InUpdateProgress";
		public const string FmDigNotice = "FmDigNoticeDialog";
		public const string EleDigNotice = "EleDigNoticeDialog";
		public const string ResetPassword = "ResetPasswordDialog";
		public const string Setting = "SettingDialog";
		public const string ShowCAN = "ShowCANDialog";
		public const string ShowPowerOn = "ShowPowerOnDialog";
		public const string UpdatePrompt = "UpdatePromptsDialog";
		public const string RegGuide = "RegGuideDialog";
		/// <summary>
		/// The value is spelled PosCliabTipDialog, not PosCalibTipDialog, so any text compared
		/// against it must use that exact spelling.
		/// </summary>
		public const string PosCalibTip = "PosCliabTipDialog";
		public const string SetServiceTip = "SetServiceTipDialog";
		public const string TestBreak = "TestBreakDialog";
		public const string Register = "RegisterDialog";
		public const string SystemUpdate = "SystemUpdateDialog";
		public const string PartsNotConsistent = "PartsNotConsistentDialog";

		/// <summary>
		/// Declared as a double, so fractional values are allowed. No unit is given here.
		/// </summary>
		public const double AutoCloseTime = 4;

	}
}
