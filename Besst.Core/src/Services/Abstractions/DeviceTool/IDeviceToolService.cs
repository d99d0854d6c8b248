using ElneLia;
using ElneLia.BasePacket;
using ElneLia.Common;
using System.Threading.Tasks;

namespace Besst.Core.Services.Abstractions.DeviceTool
{
    /// <summary>
    /// 设备调试工具
    /// </summary>
    public interface IDeviceToolService
    {
        /// <summary>
        /// 唤醒指令
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        Task<bool> WakeUpAsync(string hex);

        /// <summary>
        /// 复位区域/解锁
        /// </summary>
        /// <returns></returns>
        Task<bool> Reset();

        /// <summary>
        /// 切换型号
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        Task<bool> SwitchModel(string model);

        /// <summary>
        /// 清除盒子缓存
        /// </summary>
        /// <returns></returns>
        Task<bool> ClearBoxBin();
    }
}
