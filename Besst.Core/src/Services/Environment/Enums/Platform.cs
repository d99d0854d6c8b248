namespace Besst.Core.Services.Environment.Enums
{
    /// <summary>
    /// 平台
    /// </summary>
    public enum Platform : byte
    {
        /// <summary>
        /// Linux操作系统
        /// </summary>
        Linux,

        /// <summary>
        /// MacOS平台
        /// </summary>
        MacOs,

        /// <summary>
        /// Windows操作系统
        /// </summary>
        Windows,

        /// <summary>
        /// Unknown platform
        /// </summary>
        Unknown,
    }
}
