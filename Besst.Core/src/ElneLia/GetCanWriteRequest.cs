/*
 * Builds write request packets, one static factory per settable item, paralleling
 * GetCanReadRequest. Each returns a new RequsetPacket with USB_CMD.USB_READ, a source and target,
 * CAN.CAN_WRITE in place of CAN.CAN_ADDR, the code and subcode, and the caller's newValue string
 * as a trailing argument. newValue is passed through unchanged, so its format and length are
 * decided entirely by the caller. Most methods fix the source as MAIN_CTL, with the target set to
 * REQUEST or METER depending on the item.
 */
using ElneLia.Common;
using ElneLia.Utils;
using ElneLia.BasePacket;

namespace ElneLia
{
    public class GetCanWriteRequest
    {

        #region 00-03

        /// <summary>
        /// 03 设定序列号
        /// </summary>
        public static RequsetPacket serialNumber(DEVICE source, DEVICE target, string newValue)
        {
            // Shares the 60 03 pair with GetCanReadRequest.serialNumber; only CAN.CAN_WRITE and
            // newValue differ.
            return new RequsetPacket(USB_CMD.USB_READ, source, target, CAN.CAN_WRITE,
                                                           "60", "03",newValue);
        }

        #endregion
        #region Hmi

        /// <summary>
        /// 01 设定ODO值
        /// </summary>
        public static RequsetPacket setHmiODO(DEVICE source, DEVICE target, string newValue)
        {
            // ODO and Trip use code 62 with subcodes 01 and 03 on a caller-chosen route, unlike
            // the METER-targeted writes under code 63.
            return new RequsetPacket(USB_CMD.USB_READ, source, target, CAN.CAN_WRITE,
                                                           "62", "01", newValue);
        }

        /// <summary>
        /// 03 设定Trip值
        /// </summary>
        public static RequsetPacket setHmiTrip(DEVICE source, DEVICE target, string newValue)
        {
            return new RequsetPacket(USB_CMD.USB_READ, source, target, CAN.CAN_WRITE,
                                                           "62", "03", newValue);
        }

        #endregion

        #region 主控器

        /// <summary>
        /// 读写 12 设定启动加速度、助力、启动角度
        /// </summary>
        public static RequsetPacket setStartAngle(string newValue)
        {
            // Subcodes 12, 11 and 10 here match the reads getStartAngle, getAssitance and
            // getStartAccelerationAndAssistRatio, all routed MAIN_CTL to REQUEST.
            return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.REQUEST,
                                     CAN.CAN_WRITE, "60", "12", newValue);
        }

        /// <summary>
        /// 读写 11 设定启动加速度、助力、启动角度
        /// </summary>
        public static RequsetPacket setAssitance(string newValue)
        {
            return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.REQUEST,
                                     CAN.CAN_WRITE, "60", "11", newValue);
        }

        /// <summary>
        ///读写 10 设定启动加速度、助力比
        /// </summary>
        public static RequsetPacket setStartAccAndRatio(string newValue)
        {
            return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.REQUEST,
                                     CAN.CAN_WRITE, "60", "10", newValue);
        }


        #endregion




        /// <summary>
		/// 读写 32 设定轮径
		/// </summary>
		public static RequsetPacket setWheel(string newValue)
        {
            // The 32 03 pair has no matching read builder in GetCanReadRequest.
            return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.REQUEST,
                                     CAN.CAN_WRITE, "32", "03", newValue);
        }

        /// <summary>
        /// 读写 02 总里程设定
        /// </summary>
        public static RequsetPacket setCountMile(string newValue)
        {
            // This method and the other code 63 writes, plus blindCard, target METER rather than
            // REQUEST.
            return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.METER,
                                     CAN.CAN_WRITE, "63", "02", newValue);
        }

        /// <summary>
        /// 读写 0B 设定保养门限
        /// </summary>
        public static RequsetPacket setServiceThreshold(string newValue)
        {
            return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.METER,
                CAN.CAN_WRITE, "63", "0B", newValue);
        }

        /// <summary>
        /// 读写 65 磁卡遮蔽 00-解锁  01-加锁
        /// </summary>
        public static RequsetPacket blindCard(string newValue)
        {
            // The subcode is fixed at 00, and the lock state is carried only in newValue.
            return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.METER,
                                     CAN.CAN_WRITE, "65", "00", newValue);
        }

        /// <summary>
        /// 读写 01 扭矩标定(机械事业部调试专用)
        /// </summary>
        public static RequsetPacket torqueCalib(string newValue)
        {
            // Code 62 is shared by posCalib, the HMI ODO and Trip writes, and setStartAngleValue;
            // only the subcode, 00, 01, 03 or D9, tells them apart.
            return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.REQUEST,
                                     CAN.CAN_WRITE, "61", "01", newValue);
        }

        /// <summary>
        /// 读写 00 位置标定(机械事业部调试专用)
        /// </summary>
        public static RequsetPacket posCalib(string newValue)
        {
            return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.REQUEST,
                                     CAN.CAN_WRITE, "62", "00", newValue);
        }

        /// <summary>
        /// 读写 0A 重设密码
        /// </summary>
        public static RequsetPacket resetPassword(string newValue)
        {
            return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.METER,
                                     CAN.CAN_WRITE, "63", "0A", newValue);
        }

        /// <summary>
        /// 读写 00 恢复默认值
        /// </summary>
        public static RequsetPacket resetParam(string newValue)
        {
            // resetParam and setPermission share code 7F with subcodes 00 and 01, both routed
            // MAIN_CTL to REQUEST.
            return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.REQUEST,
                                     CAN.CAN_WRITE, "7F", "00", newValue);
        }

        /// <summary>
        /// 读写 01 获取或提交权限
        /// </summary>
        public static RequsetPacket setPermission(string newValue)
        {
            return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.REQUEST,
                                     CAN.CAN_WRITE, "7F", "01", newValue);
        }


        /// <summary>
        /// 读写 D9 写启动角度   
        /// </summary>
        public static RequsetPacket setStartAngleValue(string newValue)
        {
            // Writes the same 62 D9 pair that GetCanReadRequest.getStartAngleValue reads.
            return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.REQUEST,
                                     CAN.CAN_WRITE, "62", "D9", newValue);
        }

    }
}
