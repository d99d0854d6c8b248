using ElneLia.Common;

namespace Besst.Core.Services.CanDataAnalysis.CanReadAndWrite
{
    /// <summary>
    ///  设备的基础信息
    /// </summary>
    public class DeviceBasicInfo
    {
        /// <summary>序列号:SN</summary>
        public string SerialNumber { get; set; }
        /// <summary>软件版本号 :FW Rev</summary>
        public string SoftwareVersionNumber { get; set; }
        /// <summary>硬件版本号 :HW Rev</summary>
        public string HardwareVersinNumber { get; set; }
        /// <summary>设备类型 :Device X</summary>
        public string DeviceType { get; set; }
        /// <summary>设备</summary>
        public DEVICE Device { get; set; }
        /// <summary>总里程:Odo:1-2</summary>
        public string TotalMileage { get; set; }
        /// <summary>IOT模块IMEI</summary>
        public string IOTIMEI { get; set; }
        /// <summary>IOT模块MAC</summary>
        public string IOTMAC { get; set; }
    }
}
