namespace Besst.Core.Services.Abstractions.Models.Enums
{
    /// <summary>
    /// Bin文件类型
    /// </summary>
    public enum BinFileType
    {
        /// <summary>
        /// 通用的类型
        /// </summary>
        UART_BIN,
        /// <summary>
        /// can bin
        /// </summary>
        CAN_BIN,
        /// <summary>
        /// Returned when a file matches neither UART nor CAN; callers should not pass it to
        /// transfer.
        /// </summary>
        UNKNOWN_BIN
    }
}
