/*
 * Decodes live CAN notification packets from the shared BSTDevice singleton into named float
 * readings and publishes them. StartParseNotityCan adds ProcessPacket to the device's
 * canpacketDelegate, and StopParseNotityCan removes it, so packets are handled only between those
 * calls. For each packet, ProcessPacket picks a branch by Code and SubCode, and in some branches
 * also by CAN channel, Source or Target. It decodes payload bytes into the Concurrent cache and
 * may set the static online flags or calibration fields. It then raises NotifyParsedEvent with a
 * copy of the cache and clears it, so each event holds only that one packet's readings.
 */
using ElneLia;
using ElneLia.BasePacket;
using ElneLia.Common;
using ElneLia.Utils;
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Extensions;
using System;
using System.Collections.Concurrent;
using System.Globalization;

namespace Besst.Core.Services.CanDataAnalysis.CanReadAndWrite
{
    /// <summary>
    /// 主动通知
    /// </summary>
    public class NotityService : INotityService
    {
        /// <summary>主动通知代理实体缓存</summary>
        public ConcurrentDictionary<string, float> Concurrent { get; set; } = new ConcurrentDictionary<string, float>();
        /// <summary>主动通知代理实体缓存刷新事件</summary>
        public event EventHandler<GetNotifyParsedEventArgs> NotifyParsedEvent;

        /// <summary>设备实体</summary>
        private static BSTDevice device = BSTDevice.GetSingleton();
        /// <summary>状态</summary>
        public static bool HMIOnline = false;

        /// <summary>
        /// Set true when a 32/01 controller status packet arrives. Within this class the online
        /// flags are only ever set to true, never reset.
        /// </summary>
        public static bool CTLOnline = false;

        /// <summary>
        /// Set true by a 34/00 battery packet whose Source is ABAT.
        /// </summary>
        public static bool BATOnline = false;

        /// <summary>
        /// Set true by a 39/03 packet from the IOT source, which adds no readings to the cache.
        /// </summary>
        public static bool IOTOnline = false;

        /// <summary>是否同时切换在线状态</summary>
        public static  bool OnlineChanging = false;
        /// <summary>
        /// Decimal text of byte 0 of a 62/00 packet sent from CT to BESST on CAN1, e.g. byte 0x0C
        /// gives "12"; it is "0" when that packet has an empty payload.
        /// </summary>
        public static string ClibPos;
        /// <summary>
        /// True when the last such 62/00 packet had payload bytes and false when it was empty. Both
        /// fields are static, so every instance sees the same values.
        /// </summary>
        public static bool ClibFlag;
        /// <summary>Packets from different receive threads fill and clear the cache one at a time.</summary>
        private readonly object _lock = new object();

        /// <summary>
        /// 开启主动代理通知报文解析
        /// </summary>
        public void StartParseNotityCan()
        {
            // Each call adds another subscription, so calling this twice makes ProcessPacket run
            // twice per packet.
            BSTDevice.DelegatePacket delegatePacket = new BSTDevice.DelegatePacket(this.ProcessPacket);
            device.canpacketDelegate += delegatePacket;
        }


        /// <summary>
        /// 关闭主动代理通知报文解析
        /// </summary>
        public void StopParseNotityCan()
        {
            // A fresh delegate still removes the one added by StartParseNotityCan, because
            // delegates compare equal when they wrap the same method on the same instance.
            BSTDevice.DelegatePacket delegatePacket = new BSTDevice.DelegatePacket(this.ProcessPacket);
            device.canpacketDelegate -= delegatePacket;
        }

        /// <summary>代理报文实体报文处理进程</summary>
        public void ProcessPacket(Packet pack)
        {
            // Any exception, such as a payload shorter than the indexes read below, is swallowed.
            // When that happens, no event is raised for that packet and the cache is cleared.
            try
            {
                // The event is raised while this lock is held, so subscriber code runs inside the
                // lock, and a slow handler delays every other packet waiting on it.
                lock (_lock)
                {
                    #region 主机档位灯光
                    if (pack.Code.Equals("63") && pack.SubCode.Equals("00") && pack.Can == CAN.CAN0)
                    {
                        byte[] barry = MyConverts.HexstrToBytes(pack.Data);
                        // The low nibble of byte 0 is the total gear count, byte 1 the current
                        // gear, and bit 0 of byte 2 the light state; e.g. 0x35 in byte 0 stores
                        // TotalGear 5. The update lambdas just return the new value, so an
                        // existing entry is overwritten.
                        this.Concurrent.AddOrUpdate("TotalGear", barry[0] & 0X0F, (key, oldValue) => oldValue = (barry[0] & 0X0F));
                        this.Concurrent.AddOrUpdate("Gear", barry[1], (key, oldValue) => oldValue = barry[1]);
                        this.Concurrent.AddOrUpdate("LightState", barry[2] & 0X01, (key, oldValue) => oldValue = (barry[2] & 0X01));
                        HMIOnline = true;
                    }
                    #endregion
                    #region 主机状态
                    else if (pack.Code.Equals("32") && pack.SubCode.Equals("00"))
                    {
                        byte[] barry = MyConverts.HexstrToBytes(pack.Data);
                        // Byte 3 is cadence. Bytes 4-5 form a little-endian voltage in
                        // thousandths; e.g. 0x10 then 0x27 become hex 2710, which is 10000 and is
                        // stored as 10.0.
                        string CadenceHex = MyConverts.ByteToHexString(barry[3]);
                        string VoltageHex = MyConverts.ByteToHexString(barry[5]) + MyConverts.ByteToHexString(barry[4]);

                        string Candence = MyConverts.HexStringToDec(CadenceHex);
                        string Voltage = MyConverts.HexStringToDec(VoltageHex);

                        this.Concurrent.AddOrUpdate("Candence", float.Parse(Candence), (key, oldValue) => oldValue = float.Parse(Candence));
                        this.Concurrent.AddOrUpdate("Voltage", float.Parse(Voltage, CultureInfo.InvariantCulture) / 1000f, (key, oldValue) => oldValue = (float.Parse(Voltage, CultureInfo.InvariantCulture) / 1000f));
                    }
                    #endregion

                    #region CT控制器
                    #region CT控制器实时状态
                    else if (pack.Code.Equals("32") && pack.SubCode.Equals("01"))
                    {
                        CTLOnline = true;
                        byte[] barry = MyConverts.HexstrToBytes(pack.Data);

                        /// 助力比
                        string numPercentHex = MyConverts.ByteToHexString(barry[1]) + MyConverts.ByteToHexString(barry[0]);
                        /// 助力电流
                        string numCurrentHex = MyConverts.ByteToHexString(barry[3]) + MyConverts.ByteToHexString(barry[2]);
                        /// 助力电压
                        string numVoltageHex = MyConverts.ByteToHexString(barry[5]) + MyConverts.ByteToHexString(barry[4]);

                        // Bytes 0-1 go to the "Speed" key and bytes 2-3 to "Current", each read
                        // little-endian and divided by 100; e.g. 0xC4, 0x09 gives 0x09C4 = 2500,
                        // stored as 25.0.
                        string Speed = MyConverts.HexStringToDec(numPercentHex);
                        string Current = MyConverts.HexStringToDec(numCurrentHex);

                        this.Concurrent.AddOrUpdate("Speed", float.Parse(Speed, CultureInfo.InvariantCulture) / 100, (key, oldValue) => oldValue = (float.Parse(Speed, CultureInfo.InvariantCulture) / 100));
                        this.Concurrent.AddOrUpdate("Current", float.Parse(Current, CultureInfo.InvariantCulture) / 100, (key, oldValue) => oldValue = (float.Parse(Current, CultureInfo.InvariantCulture) / 100));
                    }
                    #endregion
                    #region CT控制器实时助力比
                    else if (pack.Code.Equals("32") && pack.SubCode.Equals("02"))
                    {
                        byte[] barry = MyConverts.HexstrToBytes(pack.Data);
                        // Byte 0 is stored unscaled as the assist value, so a payload byte of 0x03
                        // stores 3.
                        string Assitance = barry[0].ToString();
                        this.Concurrent.AddOrUpdate("Assitance", float.Parse(Assitance), (key, oldValue) => oldValue = float.Parse(Assitance));
                    }
                    #endregion
                    #region CT控制器档助力反馈参数
                    else if (pack.Code.Equals("32") && pack.SubCode.Equals("03") && pack.Can == CAN.CAN0)
                    {
                        byte[] barry1 = MyConverts.HexstrToBytes(pack.Data);

                        // Bytes 0-1 give SpeedLimit and bytes 4-5 give WheelSize, each read
                        // little-endian and stored unscaled.
                        string limitHd = MyConverts.ByteToHexString(barry1[1]) + MyConverts.ByteToHexString(barry1[0]);
                        string SpeedLimit = MyConverts.HexStringToDec(limitHd);
                        this.Concurrent.AddOrUpdate("SpeedLimit", float.Parse(SpeedLimit, CultureInfo.InvariantCulture), (key, oldValue) => oldValue = float.Parse(SpeedLimit, CultureInfo.InvariantCulture));

                        string wheelHd = MyConverts.ByteToHexString(barry1[5]) + MyConverts.ByteToHexString(barry1[4]);
                        string WheelSize = MyConverts.HexStringToDec(wheelHd);
                        this.Concurrent.AddOrUpdate("WheelSize", float.Parse(WheelSize), (key, oldValue) => oldValue = float.Parse(WheelSize));


                        // The diameter's whole part is byte 3 followed by the high nibble of byte
                        // 2, and the low nibble of byte 2 is the tenths digit. For example, byte 3
                        // 0x01 and byte 2 0xA5 give hex 01A = 26 and tenths 5, so 26.5.
                        string tenthsDigit = MyConverts.HexStringToDec(barry1[2].ToString("X2").Substring(1, 1).ToUpper());
                        string integerHex = MyConverts.ByteToHexString(barry1[3]) + barry1[2].ToString("X2").Substring(0, 1);
                        string WheelDiam = MyConverts.HexStringToDec(integerHex) + "." + tenthsDigit;
                        this.Concurrent.AddOrUpdate("WheelDiam", float.Parse(WheelDiam, CultureInfo.InvariantCulture), (key, oldValue) => oldValue = float.Parse(WheelDiam, CultureInfo.InvariantCulture));
                    }
                    #endregion
                    #region CT控制器制动信号数据
                    else if (pack.Code.Equals("31") && pack.SubCode.Equals("00"))
                    {
                    }
                    else if (pack.Code.Equals("12") && pack.SubCode.Equals("00"))
                    {
                        // The whole payload string, not a single byte, is read as one hex number,
                        // so "01" stores Brake 1.
                        string Brake = MyConverts.HexStringToDec(pack.Data);
                        this.Concurrent.AddOrUpdate("Brake", float.Parse(Brake), (key, oldValue) => oldValue = float.Parse(Brake));
                    }
                    else if (pack.Code.Equals("62") && pack.SubCode.Equals("00") && pack.Source == DEVICE.CT && pack.Target == DEVICE.BESST && pack.Can == CAN.CAN1)
                    {
                        // This branch writes only the static calibration fields and adds nothing
                        // to the cache.
                        byte[] barry = MyConverts.HexstrToBytes(pack.Data);
                        if (barry.Length == 0)
                        {
                            ClibPos = "0";
                            ClibFlag = false;
                        }
                        else
                        {
                            ClibPos = barry[0].ToString();
                            ClibFlag = true;
                        }
                    }
                    #endregion
                    #endregion

                    #region 电池实时状态
                    else if (pack.Code.Equals("34") && pack.SubCode.Equals("00") && pack.Source == DEVICE.ABAT)
                    {

                        BATOnline = true;
                        byte[] barry = MyConverts.HexstrToBytes(pack.Data);

                        #region 电池上传代理
                        // Bytes 0-1 are the full charge capacity and bytes 2-3 the remaining
                        // capacity, both little-endian; e.g. 0x10, 0x27 gives 16 + 39 * 256 =
                        // 10000. Bytes 4 and 5 are stored unchanged as Asoc and Rsoc.
                        string FullChargeCapacity = ((barry[0] + (barry[1] * 256))).ToString();
                        this.Concurrent.AddOrUpdate("FullChargeCapacity", float.Parse(FullChargeCapacity), (key, oldValue) => oldValue = (float.Parse(FullChargeCapacity)));

                        string RemainingCapacity = ((barry[2] + (barry[3] * 256))).ToString();

                        this.Concurrent.AddOrUpdate("RemainingCapacity", float.Parse(RemainingCapacity), (key, oldValue) => oldValue = (float.Parse(RemainingCapacity)));

                        string Asoc = (barry[4]).ToString();

                        this.Concurrent.AddOrUpdate("Asoc", float.Parse(Asoc), (key, oldValue) => oldValue = (float.Parse(Asoc)));

                        string Rsoc = (barry[5]).ToString();

                        this.Concurrent.AddOrUpdate("Rsoc", float.Parse(Rsoc), (key, oldValue) => oldValue = (float.Parse(Rsoc)));

                        #endregion

                    }
                    else if (pack.Code.Equals("34") && pack.SubCode.Equals("01") && pack.Source == DEVICE.ABAT)
                    {
                        byte[] barry = MyConverts.HexstrToBytes(pack.Data);

                        // Bytes 0-1 are little-endian: for "AABB" byte 1 comes first, giving "BBAA".
                        // The payload needs at least four hex characters or Substring throws.
                        string strBatCurrentHex = pack.Data.Substring(2, 2) + pack.Data.Substring(0, 2);
                        var batCurrentBin = MyConverts.HexString2BinString(strBatCurrentHex);
                        // If the binary form is shorter than 16 digits, the value is positive.
                        // Otherwise the formula turns it into a negative number. Both are scaled
                        // by 10, so 0x0096 gives 1500 and 0xFF6A gives -1500.
                        string BatCurrent = batCurrentBin.Length < 16 ? (int.Parse(MyConverts.HexStringToDec(strBatCurrentHex)) * 10).ToString() : (-(~Convert.ToInt32(strBatCurrentHex, 16) + 1 + Math.Pow(2, 16)) * 10).ToString();

                        this.Concurrent.AddOrUpdate("BatCurrent", float.Parse(BatCurrent, CultureInfo.InvariantCulture), (key, oldValue) => oldValue = (float.Parse(BatCurrent, CultureInfo.InvariantCulture)));

                        // Bytes 2-3, read little-endian, are multiplied by 10 and stored under
                        // "NatteryVoltage". That is a different key from the "Voltage" written by
                        // the 32/00 branch. For example, 0x10, 0x0E gives 3600 * 10 = 36000.
                        string NatteryVoltage = (((barry[2] + (barry[3] * 256)) * 10)).ToString();

                        this.Concurrent.AddOrUpdate("NatteryVoltage", float.Parse(NatteryVoltage), (key, oldValue) => oldValue = (float.Parse(NatteryVoltage)));


                        // Byte 4 carries a +40 offset, so 0x41 (65) gives 25, and the stored range
                        // is -40 to 215.
                        string Temperature = ((barry[4]) - 40).ToString();

                        this.Concurrent.AddOrUpdate("Temperature", float.Parse(Temperature), (key, oldValue) => oldValue = (float.Parse(Temperature)));
                    }
                    #endregion
                    #region IOT实时状态
                    else if (pack.Source == DEVICE.IOT && pack.Code.Equals("39") && pack.SubCode.Equals("03"))
                    {
                        IOTOnline = true;
                    }
                    #endregion
                    // Handlers receive a copy because the cache is cleared right after this. A
                    // packet that matches no branch, or only a branch that writes nothing to the
                    // cache, still raises the event with an empty dictionary.
                    var NotifyParsed = new ConcurrentDictionary<string, float>(this.Concurrent);
                    var NotifyParsedArgs = new GetNotifyParsedEventArgs();
                    NotifyParsedArgs.NotifyParsed = NotifyParsed;
                    NotifyParsedEvent.Raise(this, NotifyParsedArgs);
                    //清空代理缓存
                    this.Concurrent.Clear();
                }
            }
            catch (Exception)
            {
                // The lock taken in the try block is released once the exception leaves it, so it
                // is taken again here before clearing whatever the failed packet had partly
                // written.
                lock (_lock) { this.Concurrent.Clear(); }
            }
        }
    }
    /// <summary>
    /// Carries the per-packet snapshot. Its keys are the string names used in ProcessPacket, and
    /// only the keys written by that one packet are present.
    /// </summary>
    public class GetNotifyParsedEventArgs : EventArgs
    {
        public ConcurrentDictionary<string, float> NotifyParsed { get; set; }
    }
}
