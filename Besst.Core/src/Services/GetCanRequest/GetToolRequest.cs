/*
 * Builds RequestTool commands for the USB controller, one static factory per command, each pairing
 * a USB_CMD code with a status message and a hex payload string. The methods share no state and
 * can be called in any order; every one except wakeUp and switchModel sends the fixed payload
 * "00000000".
 */
using System;
using ElneLia.BasePacket;
using ElneLia.Common;

namespace Besst.Core.Services.GetCanRequest
{
    public class GetToolRequest
    {
        public static RequestTool wakeUp(string hex)
        {
            // An empty hex falls back to the default payload, and any other value passes through
            // unchanged; a null hex throws at the Equals call.
            return new RequestTool(USB_CMD.USB_CMD_DATA_WAKE, "USB controller woken up", hex.Equals("") ? "01010000" : hex);
        }

        public static RequestTool reset()
        {
            return new RequestTool(USB_CMD.USB_CMD_DATA_RESET, "USB controller reset sucessful", "00000000");
        }

        public static RequestTool switchModel(string mode)
        {
            // The mode string becomes the start of the payload with six zeros appended, so mode
            // "01" yields "01000000".
            return new RequestTool(USB_CMD.USB_VERI_CMD_SEND, "Switch completed", mode + "000000");
        }

        public static RequestTool serialNumber()
        {
            return new RequestTool(USB_CMD.USB_VERI_CMD_SERIALNUM_SET, "", "00000000");
        }

        public static RequestTool softwareVersion()
        {
            return new RequestTool(USB_CMD.USB_VERI_CMD_SOFTVERNUM_SET, "", "00000000");
        }

        public static RequestTool hardwareVersion()
        {
            return new RequestTool(USB_CMD.USB_VERI_CMD_HARDVERNUM_SET, "", "00000000");
        }
        public static RequestTool clean()
        {
            return new RequestTool(USB_CMD.USB_CMD_CLEAN_SCORE_SET, "", "00000000");
        }
        public static RequestTool getCTLVol()
        {
            return new RequestTool(USB_CMD.USB_CMD_GET_CTL_VOL, "", "00000000");
        }
        public static RequestTool clearBoxBin()
        {
            return new RequestTool(USB_CMD.USB_CMD_DATA_CLEAR_BOX, "", "00000000");
        }
    }
}
