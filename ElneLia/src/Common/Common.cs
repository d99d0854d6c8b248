using System;

namespace ElneLia.Common
{
    // Protocol enums and hex helpers. DEVICE: 4-bit bus node numbers (names of one node share a value);
    // CAN: 3-bit frame type; USB_CMD: report byte 1 (0x22-0x29 are the firmware opcodes).

    public enum DEVICE
    {
        None = 0,
        DEVICE_INVAILD = None,
        TOOL = 1,
        BESST = TOOL,
        MAIN_CTL = TOOL,
        CTL = 2,
        REQUEST = CTL,
        CT = CTL,
        DEVICE_CTL = CTL,
        BST_DEV_CTL = CTL,
        CONTROLLER = CTL,
        漪控 = CTL,
        UP_TO_US = CTL,
        Customer = CTL,
        HMI = 3,
        DEVICE_HMI = HMI,
        BST_DEV_HMI = HMI,
        DISPLAY = HMI,
        METER = HMI,
        POWERTRAIN = HMI,
        BAT = 4,
        DEVICE_BAT = BAT,
        BST_DEV_BAT = BAT,
        BATTERY = BAT,
        ABAT = BAT,
        BMS_OLD_VERSION = BAT,
        DEVICE_SEN = 5,
        PEDAL = DEVICE_SEN,
        IOT = 6,
        DEVICE_IOT = IOT,
        BST_DEV_IOT = IOT,
        COM_MODULE = IOT,
        FIRMWARE_BIKE = 7,
        FIRMWARE_MOTOR = 8,
    }

    public enum CAN
    {
        CAN0 = 0,
        CAN1 = 1,
        CAN_ADDR = 2,
        CAN_WRITE = 3,
    }

    public enum USB_CMD
    {
        USB_READ = 0x31,
        USB_CMD_GET_CTL_VOL = 0x33,
        USB_VERI_CMD_SERIALNUM_SET = 0x41,
        USB_VERI_CMD_SOFTVERNUM_SET = 0x42,
        USB_VERI_CMD_HARDVERNUM_SET = 0x43,
        USB_CMD_DATA_WAKE = 0x44,
        USB_CMD_VELRIVEL_KEY = USB_CMD_DATA_WAKE,
        USB_CMD_DATA_RESET = 0x45,
        USB_CMD_VELRIVEL_REST = USB_CMD_DATA_RESET,
        USB_VERI_CMD_SEND = 0x46,
        USB_CMD_PC_MODEL = USB_VERI_CMD_SEND,
        USB_CMD_CLEAN_SCORE_SET = 0x47,
        USB_CMD_DATA_CLEAR_BOX = 0x48,
    }

    public enum REQUEST_RESULT
    {
        ERROR_UNKNOWN = 0,
        SUCCESS,
        ERROR_SEND_FAIL,
        ERROR_TIME_OUT,
        ERROR_DEVICE_OFFLINE,
    }

    public enum FIRMWARE_RESULT
    {
        ERROR_UNKNOWN = 0,
        SUCCESS,
        ERROR_TIME_OUT,
        ERROR_FAIL_UPLOATE_PART,
        ERROR_DEVICE_OFFLINE,
        FIRMWARE_ERROR,
    }

    public enum BST_TOOL_CONNEC_STATUS
    {
        BST_TOOL_CONNETING,
        BST_TOOL_CONNECTED,
    }

    public static class HexHelper
    {
        /// <summary>Reverses the byte order of a hex string.</summary>
        public static string hexReverse(string hex)
        {
            var s = "";
            for (int i = hex.Length - 2; i >= 0; i -= 2)
                s += hex.Substring(i, 2);
            return s;
        }

        /// <summary>Hex to binary text exactly <paramref name="bits"/> long (left-padded, or the rightmost bits kept).</summary>
        public static string hexAllocToBinaryStr(string hex, int bits)
        {
            var s = Convert.ToString(Convert.ToInt64(hex, 16), 2).PadLeft(bits, '0');
            return s.Substring(s.Length - bits);
        }

        /// <summary>Hex number text as an even-length hex string.</summary>
        public static string numberToHexStr(string s)
        {
            return s.Length % 2 == 0 ? s : "0" + s;
        }

        /// <summary>Wire-order 4-byte frame id that PacketParse.parseCommand reads back.</summary>
        public static string buildHexStringCommand(string sourceCode, string targetCode, string canCode, string code, string subCode)
        {
            int hi = (Convert.ToInt32(sourceCode, 16) & 0x1F) << 8 | (Convert.ToInt32(targetCode, 16) & 0x1F) << 3 | (Convert.ToInt32(canCode, 16) & 7);
            return hexReverse(((uint)(hi << 16 | Convert.ToInt32(code, 16) << 8 | Convert.ToInt32(subCode, 16))).ToString("X8"));
        }
    }
}
