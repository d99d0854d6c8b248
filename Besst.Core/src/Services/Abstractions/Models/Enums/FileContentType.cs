namespace Besst.Core.Services.Abstractions.Models.Enums
{
    /// <summary>
    /// 报告附件类型
    /// </summary>
    public enum FileContentType
    {
        /// <summary>
        /// 音频
        /// </summary>
        Audio,

        /// <summary>
        /// PPT
        /// </summary>
        PowerPoint,

        /// <summary>
        /// Word
        /// </summary>
        Word,

        /// <summary>
        /// Excel
        /// </summary>
        Excel,

        /// <summary>
        /// 视频
        /// </summary>
        Video,

        /// <summary>
        /// 图片
        /// </summary>
        Image,

        /// <summary>
        /// PDF
        /// </summary>
        Pdf,

        /// <summary>
        /// 压缩包
        /// </summary>
        Archive,

        /// <summary>
        /// 代码
        /// </summary>
        Code,

        /// <summary>
        /// 其他
        /// </summary>
        Other
    }
}
