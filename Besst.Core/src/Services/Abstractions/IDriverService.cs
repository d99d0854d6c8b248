using System.Threading.Tasks;


namespace Besst.Core.Services.Abstractions
{
    /// <summary>
    /// 驱动包
    /// </summary>
    public interface IDriverService
    {
        #region Conection

        /// <summary>
        /// 初始化设备(判断当前CAN是否发送断电事件)
        /// </summary>
        /// <returns></returns>
        Task<bool> ConnectionAsync(bool isRefresh = true, int interval = 300);
        #endregion
        /// <summary>
        /// 暂停CAN数据采集
        /// </summary>
        /// <returns></returns>
        Task PauseDeviceMonitorAsync();
        /// <summary>
        /// 登录会话
        /// </summary>
        ILoginService AppSession { get; }
    }
}
