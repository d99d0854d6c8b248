namespace Besst.Core.Services.Abstractions.Models.FirmWare
{
    /// <summary>
    /// Page is zero-based, so with PageSize 20 page 2 covers items 41 to 60.
    /// </summary>
    public class GetBinFileByListRequest
    {
        /// <summary>
        /// 硬件版本号
        /// </summary>
        public string Hard_Ver { get; set; }
        /// <summary>
        /// 软件版本号
        /// </summary>
        public string Soft_Ver { get; set; }
        /// <summary>
        /// 设备序列号
        /// </summary>
        public string SN { get; set; }
        /// <summary>
        /// 第几页 从0开始计数
        /// </summary>
        public int Page { get; set; }
        /// <summary>
        /// 每页条数
        /// </summary>
        public int PageSize { get; set; }
    }
}
