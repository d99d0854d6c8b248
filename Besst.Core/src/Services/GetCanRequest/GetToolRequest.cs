using System;
using ElneLia.BasePacket;
using ElneLia.Common;

namespace Besst.Core.Services.GetCanRequest
{
    /// <summary>
    /// Each factory pairs a USB command with a hex payload string of eight characters; the text
    /// argument is the status shown when the command completes.
    /// </summary>
    public class GetToolRequest
    {
        public static RequestTool wakeUp(string hex)
        {
            // An empty hex falls back to the default wake payload; a null hex throws here.
            string data = hex.Equals("") ? "01010000" : hex;
            return new RequestTool(USB_CMD.USB_CMD_DATA_WAKE, "USB controller woken up", data);
        }

        public static RequestTool reset()
        {
            string data = "00000000";
            return new RequestTool(USB_CMD.USB_CMD_DATA_RESET, "USB controller reset sucessful", data);
        }

        public static RequestTool switchModel(string mode)
        {
            // The mode string is padded with six zeros, so it must be two hex characters to give
            // the eight-character payload, e.g. "02" becomes "02000000".
            string data = mode + "000000";
            return new RequestTool(USB_CMD.USB_VERI_CMD_SEND, "Switch completed", data);
        }

        public static RequestTool serialNumber()
        {
            // Queries send an all-zero payload; the empty status text means no completion message.
            string data = "00000000";
            return new RequestTool(USB_CMD.USB_VERI_CMD_SERIALNUM_SET, "", data);
        }

        public static RequestTool softwareVersion()
        {
            string data = "00000000";
            return new RequestTool(USB_CMD.USB_VERI_CMD_SOFTVERNUM_SET, "", data);
        }

        public static RequestTool hardwareVersion()
        {
            string data = "00000000";
            return new RequestTool(USB_CMD.USB_VERI_CMD_HARDVERNUM_SET, "", data);
        }
        public static RequestTool clean()
        {
            string data = "00000000";
            return new RequestTool(USB_CMD.USB_CMD_CLEAN_SCORE_SET, "", data);
        }
        public static RequestTool getCTLVol()
        {
            string data = "00000000";
            return new RequestTool(USB_CMD.USB_CMD_GET_CTL_VOL, "", data);
        }
        public static RequestTool clearBoxBin()
        {
            string data = "00000000";
            return new RequestTool(USB_CMD.USB_CMD_DATA_CLEAR_BOX, "", data);
        }
    }
}
