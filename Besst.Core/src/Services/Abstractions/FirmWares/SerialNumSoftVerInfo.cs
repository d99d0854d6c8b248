/*
 * Carries the serial number, device type, software and hardware version strings together with a
 * DEVICE value; each is an independent settable property.
 */
using ElneLia.Common;

namespace Besst.Core.Services.Abstractions.FirmWares
{
    ///<summary>
    /// 序列号和软件版本信息
    ///</summary>
    public class SerialNumSoftVerInfo
    {
        public string SerialNumber { get; set; }

        public string DeviceType { get; set; }

        public string SoftwareVersionNumber { get; set; }

        public string HardwareVersion { get; set; }

        public DEVICE Device { get; set; }
    }
}
