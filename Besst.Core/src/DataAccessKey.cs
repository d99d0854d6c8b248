/*
 * Groups string key constants, each equal to its own name, plus IsRemove, a boolean constant fixed
 * at false that callers read at compile time.
 */
namespace Besst.Core
{
	public class DataAccessKey
	{
		public const string ErrorCodeKey = "ErrorCodeKey";
		public const string AllErrorCodeKey = "AllErrorCodeKey";
		public const string ReportKey = "ReportKey";
		public const string DiagnosisKey = "DiagnosisKey";
		public const string ObjectRecordKey = "ObjectRecordKey";
		public const string IngoreKey = "IngoreKey";
		public const string FirmWareIngoreKey = "FirmWareIngoreKey";

		public const bool IsRemove = false;
	}
}
