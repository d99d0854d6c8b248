namespace Besst.Core.Services.CanDataAnalysis.CanReadAndWrite
{
    /// <summary>
    /// Battery details kept as display strings. Numeric readings such as voltage or temperature are
    /// not parsed here, so callers must convert them before doing any arithmetic.
    /// </summary>
    public class BatteryBasicInfo
    {
        /// <summary>序列号:SN</summary>
        public string SerialNumber { get; set; }
        /// <summary>软件版本号 :FW Rev</summary>
        public string SoftwareVersionNumber { get; set; }
        /// <summary>硬件版本号 :HW Rev</summary>
        public string HardwareVersinNumber { get; set; }
        /// <summary>设备类型 :Device X</summary>
        public string DeviceType { get; set; }
        /// <summary>剩余容量百分比显示:ASoc</summary>
        public string Asoc { get; set; }
        /// <summary>剩余容量百分比显示:RSoc</summary>
        public string Rsoc { get; set; }
        /// <summary>电池电压: Voltage</summary>
        public string BatteryVoltage { get; set; }
        /// <summary>电池剩余容量:Remaining Capacity</summary>
        public string RemainingCapacity { get; set; }
        /// <summary>电池总容量:Full Charge Capacity </summary>
        public string FullChargeCapacity { get; set; }
        /// <summary>电池温度: Temperature</summary>
        public string Temperature { get; set; }
        /// <summary>电池电流 :Current</summary>
        public string BatCurrent { get; set; }
        /// <summary>电池1-7串电压 </summary>
        public string Cell1To7Voltage { get; set; }
        /// <summary>电池8-14串电压 </summary>
        public string Cell8To14Voltage { get; set; }
        /// <summary>充电循环次数 </summary>
        public string ChargingCyclenumber { get; set; }
        /// <summary>最高温度历程表 </summary>
        public string CurrentUnchargeDinterval { get; set; }
        /// <summary>最高循环电流放历程表 </summary>
        public string MaxUnchargeDinterval { get; set; }

    }
}
