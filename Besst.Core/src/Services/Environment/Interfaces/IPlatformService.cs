using Besst.Core.Services.Environment.Enums;

namespace Besst.Core.Services.Environment.Interfaces
{
    /// <summary>
    /// 平台服务
    /// </summary>
    public interface IPlatformService
    {
        /// <summary>
        /// 获得当前平台类型
        /// </summary>
        /// <returns></returns>
        Platform GetPlatform();
    }
}
