/*
 * Plain data classes for server replies: a base carries Code and Message, and each subclass adds a
 * Data property of its own shape, such as a saved report id, a vehicle record, a list of error
 * entries, or error entries grouped under string keys. Nothing here fills, checks or converts the
 * values.
 */
namespace Besst.Core.Services.Abstractions.Models.SystemDiagnosis
{
    /// <summary>
    /// Shared Code and Message of a server reply; subclasses add a typed Data payload.
    /// </summary>
    public class ReturnResult
    {
        public int Code { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// The base declares no Data, so a caller must pick the matching subclass to read the payload.
    /// </summary>
    public class ReturnSaveReportResult : ReturnResult
    {
        public SaveReportData Data { get; set; }
    }

    public class SaveReportData
    {
        /// <summary>
        /// Ids are long, so they can hold values beyond the int range.
        /// </summary>
        public long Report_Id { get; set; }
    }

    public class ReturnBikeResult : ReturnResult
    {
        public BikeData Data { get; set; }
    }
    public class BikeData
    {
        public BikeInfo Vehicle { get; set; }
    }
    public class BikeInfo
    {
        public long Id { get; set; }
        public long Brand_Id { get; set; }
        public string SN { get; set; }
    }

    public class CloudErrorCode : ReturnResult
    {
        public List<ErrorInfo> Data { get; set; }
    }

    public class CloudErrorCodeByLanguage : ReturnResult
    {
        public List<AllErrorInfo> Data { get; set; }
    }

    public class AllCloudErrorCode : ReturnResult
    {
        /// <summary>
        /// Each string key maps to a list, so one key can hold several error entries.
        /// </summary>
        public Dictionary<string, List<AllErrorInfo>> Data { get; set; }
    }

    public class ErrorInfo
    {
        public int Id { get; set; }
        public int Code { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
        public string Desc { get; set; }
        public string Target { get; set; }
        public string File { get; set; }
        public string Video { get; set; }
        public List<string> Solution { get; set; }
    }

    /// <summary>
    /// Compared with ErrorInfo, this adds Weight and Language and names its solutions SolutionList
    /// instead of Solution.
    /// </summary>
    public class AllErrorInfo
    {
        public int Id { get; set; }
        public int Code { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
        public string Desc { get; set; }
        public string Target { get; set; }
        public string File { get; set; }
        public string Video { get; set; }
        public int Weight { get; set; }
        public string Language { get; set; }
        public List<string> SolutionList { get; set; }
    }
}
