namespace Besst.Core.Services.Abstractions.Models.ParameterSetting
{
    /// <summary>
    /// 客户端封装读取信息结果集
    /// </summary>
    public class ReadOrWriteParameterResult
    {
        /// <summary>
        /// 封装读取或写入数据结果集
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// 封装读取或写入数据结果集消息
        /// </summary>
        public string Message { get; set; }
    }
}
