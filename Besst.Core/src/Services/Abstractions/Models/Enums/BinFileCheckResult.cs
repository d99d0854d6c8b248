namespace Besst.Core.Services.Abstractions.Models.Enums
{
    /// <summary>
    /// bin文件检查的结果
    /// </summary>
    public enum BinFileCheckResult
    {
        /// <summary>
        /// 成功
        /// </summary>
        SUCCESS,
        /// <summary>
        /// 错误crc
        /// </summary>
        ERROR_CRC,
        /// <summary>
        /// 错误bin文件
        /// </summary>
        ERROR_BIN_DATA
    }
}
