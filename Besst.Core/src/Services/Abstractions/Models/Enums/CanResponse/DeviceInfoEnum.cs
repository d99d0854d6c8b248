using System;

namespace Besst.Core.Services.Abstractions.Models.Enums.CanResponse
{
    /// <summary>
    /// 设备信息类型
    /// </summary>
    public enum DeviceInfoEnum
    {
        /// <summary>
        /// SN号
        /// </summary>
        SN,
        /// <summary>
        /// Type
        /// </summary>
        Type,
        /// <summary>
        /// Soft Ver
        /// </summary>
        SoftVer,
        /// <summary>
        /// Hard Ver
        /// </summary>
        HardVer,
        /// <summary>
        /// IMEI
        /// </summary>
        IMEI,
        /// <summary>
        /// MAC
        /// </summary>
        MAC
    }
}
