/*
 * Builds read request packets, one static factory per item. Each call returns a new RequsetPacket
 * carrying USB_CMD.USB_READ, a source and target DEVICE, CAN.CAN_ADDR and a two-character hex code
 * and subcode; nothing is sent or cached here. Methods taking source and target let callers route
 * the request to any device. The parameterless ones fix the route: mostly MAIN_CTL to REQUEST,
 * with battery items going to BMS_OLD_VERSION and Bluetooth items to COM_MODULE.
 */
using ElneLia.Common;
using ElneLia.Utils;
using ElneLia.BasePacket;

namespace ElneLia
{
	public class GetCanReadRequest
	{
		#region 00-03


		/// <summary>
		/// 00 获取硬件版本号
		/// </summary>
		public static RequsetPacket hardwareVersionNumber(DEVICE source, DEVICE target)
		{
			// Code 60 is shared by the four identity reads below; the subcode alone tells them
			// apart.
			return new RequsetPacket(USB_CMD.USB_READ, source, target, CAN.CAN_ADDR, "60", "00");
		}

		/// <summary>
		/// 01 获取软件版本号
		/// </summary>
		public static RequsetPacket softwareVersionNumber(DEVICE source, DEVICE target)
		{
			return new RequsetPacket(USB_CMD.USB_READ, source, target, CAN.CAN_ADDR, "60", "01");
		}

		/// <summary>
		/// 02 获取型号 
		/// </summary>
		public static RequsetPacket modelNumber(DEVICE source, DEVICE target)
		{
			return new RequsetPacket(USB_CMD.USB_READ, source, target, CAN.CAN_ADDR, "60", "02");
		}

		/// <summary>
		/// 03 获取序列号
		/// </summary>
		public static RequsetPacket serialNumber(DEVICE source, DEVICE target)
		{
			return new RequsetPacket(USB_CMD.USB_READ, source, target, CAN.CAN_ADDR, "60", "03");
		}

		/// <summary>
		/// Uses the same 63 01 pair as the parameterless dataOfHmi_1 below, but the caller chooses
		/// the route instead of it being fixed to MAIN_CTL and REQUEST.
		/// </summary>
		public static RequsetPacket dataOfHmi_1(DEVICE source, DEVICE target)
		{
			return new RequsetPacket(USB_CMD.USB_READ, source, target, CAN.CAN_ADDR, "63", "01");
		}
		#endregion

		#region 主控器
		/// <summary>
		/// 10 读取起步加速度和助力比
		/// </summary>
		public static RequsetPacket getStartAccelerationAndAssistRatio()
		{
			// Parameterless main controller reads hard-code MAIN_CTL and REQUEST, so they cannot
			// be pointed at another device without the overloads above.
			return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.REQUEST, CAN.CAN_ADDR, "60", "10");
		}

		/// <summary>
		/// F5 读取助力比上限
		/// </summary>
		/// <returns></returns>
		public static RequsetPacket getAssistRatioUpperLimit()
		{
			return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.REQUEST, CAN.CAN_ADDR, "60", "F5");
		}

		/// <summary>
		/// 11 读取助力
		/// </summary>
		public static RequsetPacket getAssitance()
		{
			return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.REQUEST, CAN.CAN_ADDR, "60", "11");
		}

		/// <summary>
		/// 12 读取启动角度
		/// </summary>
		public static RequsetPacket getStartAngle()
		{
			return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.REQUEST, CAN.CAN_ADDR, "60", "12");
		}

		/// <summary>
		/// 63 读取HMI数据_1
		/// </summary>
		public static RequsetPacket dataOfHmi_1()
		{
			return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.REQUEST, CAN.CAN_ADDR, "63", "01");
		}
		#endregion

		#region 电池
		/// <summary>
		/// 64 读BMS充电信息
		/// </summary>
		public static RequsetPacket chargingInformation()
		{
			// Every battery read targets BMS_OLD_VERSION. Subcodes 00 to 04 under code 64 select
			// the block, and 00 is used by batteryStringNum.
			return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.BMS_OLD_VERSION, CAN.CAN_ADDR, "64", "01");
		}

		/// <summary>
		/// 64 读BMS电池单体信息
		/// </summary>
		public static RequsetPacket batteryCellsInformation()
		{
			return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.BMS_OLD_VERSION, CAN.CAN_ADDR, "64", "02");
		}

		/// <summary>
		/// Subcodes 03 and 04 continue from 02, so the three fixed batteryCellsInformation variants
		/// cover consecutive subcodes under 64.
		/// </summary>
		public static RequsetPacket batteryCellsInformation_1()
		{
			return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.BMS_OLD_VERSION, CAN.CAN_ADDR, "64", "03");
		}

		public static RequsetPacket batteryCellsInformation_2()
		{
			return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.BMS_OLD_VERSION, CAN.CAN_ADDR, "64", "04");
		}

		/// <summary>
		/// Sends any code and subcode pair to the same BMS target; both strings are passed through
		/// as given, with no checks here.
		/// </summary>
		public static RequsetPacket batteryCellsInformation(string code, string subcode)
		{
			return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.BMS_OLD_VERSION, CAN.CAN_ADDR, code, subcode);
		}

		public static RequsetPacket batteryStringNum()
		{
			return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.BMS_OLD_VERSION, CAN.CAN_ADDR, "64", "00");
		}
		#endregion

		#region 蓝牙
		/// <summary>
		/// 13 获取蓝牙IMEI
		/// </summary>
		public static RequsetPacket IMEI()
		{
			// Bluetooth reads go to COM_MODULE rather than REQUEST, still as subcodes of code 60.
			return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.COM_MODULE, CAN.CAN_ADDR, "60", "13");
		}

		/// <summary>
		/// 14 获取蓝牙MAC
		/// </summary>
		public static RequsetPacket MAC()
		{
			return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.COM_MODULE, CAN.CAN_ADDR, "60", "14");
		}
		#endregion

		#region Hmi

		/// <summary>
		/// 0B 查询维护里程
		/// </summary>
		public static RequsetPacket hmiServiceMile(DEVICE source, DEVICE target)
		{
			// Matches the 63 0B pair that setServiceThreshold in GetCanWriteRequest writes, though
			// the route here is chosen by the caller.
			return new RequsetPacket(USB_CMD.USB_READ, source, target, CAN.CAN_ADDR, "63", "0B");
		}


		/// <summary>
		/// D9 读取启动角度值
		/// </summary>
		public static RequsetPacket getStartAngleValue()
		{
			// Same 62 D9 pair that setStartAngleValue writes.
			return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.REQUEST, CAN.CAN_ADDR, "62", "D9");
		}

		#endregion

		#region AoTu

		public static RequsetPacket getGitNum()
		{
			// Code F2 with subcode 03 lies outside the 60 to 64 codes used elsewhere in this
			// class.
			return new RequsetPacket(USB_CMD.USB_READ, DEVICE.MAIN_CTL, DEVICE.REQUEST, CAN.CAN_ADDR, "F2", "03");
		}


		#endregion
	}
}
