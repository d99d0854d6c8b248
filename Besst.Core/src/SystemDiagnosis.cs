namespace Besst.Core
{
	public class SystemDiagnosis
	{
		/// <summary>
		/// 状态同步时间(ms)
		/// </summary>
		public const int SystemDiagnosisSyncInterval = 1000;

		/// <summary>
		/// 预览图片文件格式
		/// </summary>
		public const string UploadImageFormat = "jpg,jpeg,bmp,png";

		/// <summary>
		/// 默认车辆序列号
		/// </summary>
		public const string DefaultSN = "123456789";
	}
}
