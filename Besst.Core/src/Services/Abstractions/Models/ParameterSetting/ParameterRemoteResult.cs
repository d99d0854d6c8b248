/*
 * Generic wrapper for a remote parameter request: a success flag, message, numeric code,
 * timestamp, and a payload typed as T.
 */
namespace Besst.Core.Services.Abstractions.Models.ParameterSetting
{
    /// <summary>
    /// 请求参数的结果集
    /// </summary>
    public class ParameterRemoteResult<T>
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public int Code { get; set; }
        public long Timestamp { get; set; }
        public T Data { get; set; }
    }
}
