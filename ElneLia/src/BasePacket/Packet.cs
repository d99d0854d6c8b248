/*
 * Defines plain data carriers for a request/response exchange. A Packet base holds addressing
 * codes and a data string, and RequsetPacket and ResponsePacket are built on it. Small result
 * holders cover tool commands, firmware replies and set operations. None of the classes parse,
 * validate or send anything, and every member is a field with a pass-through property. Values are
 * derived only in the RequsetPacket constructors, which turn the DEVICE and CAN enums into string
 * codes through Utils.EnumHelper and, in two overloads, split a combined code string.
 */
using System;
using System.Collections.Generic;
using ElneLia.Common;

namespace ElneLia.BasePacket
{
    /// <summary>
    /// Shared header shape for requests and responses, where each enum (Can, Source, Target) sits
    /// beside a string code. DataLen is a separate value that nothing here keeps in step with the
    /// length of Data.
    /// </summary>
    public class Packet
    {
        private string code;
        private string subCode;
        /// <summary>
        /// Setting Can later does not refresh CanCode; only the RequsetPacket constructors derive
        /// the code from the enum, and after that the two are stored independently.
        /// </summary>
        private CAN can;
        private string canCode;
        private DEVICE source;
        private string sourceCode;
        private DEVICE target;
        private string targetCode;
        private int dataLen;
        private string data;


        public string Code { 
            get 
            {  
                return code; 
            }
            set 
            { 
                code = value; 
            }
        }

        public string SubCode
        {
            get
            {
                return subCode;
            }
            set
            {
                subCode = value;
            }
        }

        public CAN Can
        {
            get
            {
                return can;
            }
            set
            {
                can = value;
            }
        }

        public string CanCode
        {
            get
            {
                return canCode;
            }
            set
            {
                canCode = value;
            }
        }

        public DEVICE Source
        {
            get
            {
                return source;
            }
            set
            {
                source = value;
            }
        }

        public string SourceCode
        {
            get
            {
                return sourceCode;
            }
            set
            {
                sourceCode = value;
            }
        }

        public DEVICE Target
        {
            get
            {
                return target;
            }
            set
            {
                target = value;
            }
        }

        public string TargetCode
        {
            get
            {
                return targetCode;
            }
            set
            {
                targetCode = value;
            }
        }

        public int DataLen
        {
            get
            {
                return dataLen;
            }
            set
            {
                dataLen = value;
            }
        }
        public string Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }
    }

    /// <summary>
    /// Groups a USB command with a response message and a hex string exactly as passed to the
    /// constructor; no conversion between the hex text and bytes happens here.
    /// </summary>
    public class RequestTool
    {
        private USB_CMD usbCommand;
        private string responseMessage;
        private string hex;

        public RequestTool(USB_CMD usbCommand, string responseMessage, string hex)
        {
            this.usbCommand = usbCommand;
            this.responseMessage = responseMessage;
            this.hex = hex;
        }
        public USB_CMD UsbCommand
        {
            get
            {
                return usbCommand;
            }
            set
            {
                usbCommand = value;
            }
        }

        public string ResponseMessage
        {
            get
            {
                return responseMessage;
            }
            set
            {
                responseMessage = value;
            }
        }

        public string Hex
        {
            get
            {
                return hex;
            }
            set
            {
                hex = value;
            }
        }

    }

    /// <summary>
    /// Outgoing packet that adds a USB command, a payload string, a deferred string and a no-wait
    /// flag to the Packet header. Every constructor fills the whole header, so Deferred and Data
    /// start as empty strings, Payload is non-null unless null is passed as the payload, and
    /// DataLen stays 0.
    /// </summary>
    public class RequsetPacket : Packet
    {
        private USB_CMD usbCommand;
        private string  payload;
        private string  deferred;
        /// <summary>
        /// False after every constructor; only a caller setting DoNotWait changes it.
        /// </summary>
        private bool    doNotWait;

        /// <summary>
        /// Takes code and subcode separately and leaves Payload empty.
        /// </summary>
        public RequsetPacket(USB_CMD usbCommand, DEVICE source, DEVICE target, CAN can, string code, string subcode)
        {
            this.UsbCommand = usbCommand;
            this.Source = source;
            // The code is looked up by the enum member's name (source.ToString()), not its numeric
            // value, so renaming a DEVICE member changes the key passed to getDeviceValue.
            this.SourceCode = Utils.EnumHelper.getDeviceValue(source.ToString());
            this.Target = target;
            this.TargetCode = Utils.EnumHelper.getDeviceValue(target.ToString());
            this.Can = can;
            // Same name-based lookup, through getCanValue for the CAN enum.
            this.CanCode = Utils.EnumHelper.getCanValue(can.ToString());
            this.Code = code;
            this.SubCode = subcode;
            this.Payload = string.Empty;
            this.Deferred = string.Empty;
            this.DoNotWait = false;
            this.Data = string.Empty;
        }

        /// <summary>
        /// Gives the same result as the first constructor, but code and subcode come from one
        /// delimited string.
        /// </summary>
        public RequsetPacket(string codeAndSubcode, USB_CMD usbCommand, DEVICE source, DEVICE target, CAN can)
        {
            // codeAndSubcode must contain a ',' or ';'. For example, "10,02" gives Code "10" and
            // SubCode "02", and "10;02,07" keeps only the first two parts. A string with neither
            // separator yields one element, so codes[1] throws IndexOutOfRangeException. Empty
            // parts are kept, so ",02" yields an empty Code.
            string[] codes = (codeAndSubcode.Split(',', ';'));
            string code = codes[0];
            string subcode = codes[1];
            this.UsbCommand = usbCommand;
            this.Source = source;
            this.SourceCode = Utils.EnumHelper.getDeviceValue(source.ToString());
            this.Target = target;
            this.TargetCode = Utils.EnumHelper.getDeviceValue(target.ToString());
            this.Can = can;
            this.CanCode = Utils.EnumHelper.getCanValue(can.ToString());
            this.Code = code;
            this.SubCode = subcode;
            this.Payload = string.Empty;
            this.Deferred = string.Empty;
            this.DoNotWait = false;
            this.Data = string.Empty;
        }

        /// <summary>
        /// Parses codeAndSubcode the same way as the constructor above, with the same separator
        /// rules; newvalue is the payload.
        /// </summary>
        public RequsetPacket(string codeAndSubcode, string newvalue, USB_CMD usbCommand, DEVICE source, DEVICE target, CAN can)
        {
            string[] codes = (codeAndSubcode.Split(',', ';'));
            string code = codes[0];
            string subcode = codes[1];
            this.UsbCommand = usbCommand;
            this.Source = source;
            this.SourceCode = Utils.EnumHelper.getDeviceValue(source.ToString());
            this.Target = target;
            this.TargetCode = Utils.EnumHelper.getDeviceValue(target.ToString());
            this.Can = can;
            this.CanCode = Utils.EnumHelper.getCanValue(can.ToString());
            this.Code = code;
            this.SubCode = subcode;
            // newvalue is stored as given, including null.
            this.Payload = newvalue;
            this.Deferred = string.Empty;
            this.DoNotWait = false;
            this.Data = string.Empty;
        }

        /// <summary>
        /// Sets Payload from an argument, as the newvalue constructor does; the others leave it empty.
        /// </summary>
        public RequsetPacket(USB_CMD usbCommand, DEVICE source, DEVICE target, CAN can , 
                    string code, string subcode, string payload)
        {
            this.UsbCommand = usbCommand;
            this.Source = source;
            this.SourceCode = Utils.EnumHelper.getDeviceValue(source.ToString());
            this.Target = target;
            this.TargetCode = Utils.EnumHelper.getDeviceValue(target.ToString());
            this.Can = can;
            this.CanCode = Utils.EnumHelper.getCanValue(can.ToString());
            this.Code = code;
            this.SubCode = subcode;
            this.Payload = payload;
            this.Deferred = string.Empty;
            this.DoNotWait = false;
            this.Data = string.Empty;
        }

        public USB_CMD UsbCommand
        {
            get
            {
                return usbCommand;
            }
            set
            {
                usbCommand = value;
            }
        }

        public string Payload
        {
            get
            {
                return payload;
            }
            set
            {
                payload = value;
            }
        }

        public string Deferred
        {
            get
            {
                return deferred;
            }
            set
            {
                deferred = value;
            }
        }

        public bool DoNotWait
        {
            get
            {
                return doNotWait;
            }
            set
            {
                doNotWait = value;
            }
        }
    }

    /// <summary>
    /// Holds one firmware reply: Buffer and RequestBuffer byte arrays, a Hex string, and HeadCode,
    /// Index, Data and Crc integers, all set by callers. Nothing here computes or checks Crc.
    /// </summary>
    public class ResponseFirmware
    {
        private byte[] buffer;
        private byte[] requestBuffer;
        private string hex;
        private int headCode;
        private int index;
        private int data;
        private int crc;
        private REQUEST_RESULT requestStatus;

        /// <summary>
        /// Arrays start as zero-length rather than null, so Length can be read before any
        /// assignment. RequestStatus is not set and holds REQUEST_RESULT's zero value.
        /// </summary>
        public ResponseFirmware()
        {
            buffer = new byte[0];
            requestBuffer = new byte[0];
            hex = string.Empty;
            headCode = 0x00;
            index = 0x00;
            data = 0x00;
            crc = 0x00;
        }

        public byte[] Buffer
        {
            get
            {
                return buffer;
            }
            set
            {
                buffer = value;
            }
        }
        public byte[] RequestBuffer
        {
            get
            {
                return requestBuffer;
            }
            set
            {
                requestBuffer = value;
            }
        }

        public int HeadCode
        {
            get
            {
                return headCode;
            }
            set
            {
                headCode = value;
            }
        }

        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }
        }
        public int Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }
        public int Crc
        {
            get
            {
                return crc;
            }
            set
            {
                crc = value;
            }
        }
        public REQUEST_RESULT RequestStatus
        {
            get
            {
                return requestStatus;
            }
            set
            {
                requestStatus = value;
            }
        }

        public string Hex
        {
            get
            {
                return hex;
            }
            set
            {
                hex = value;
            }
        }
    }

    /// <summary>
    /// Incoming packet: the Packet header plus a list of sub-packets, a parsed-data string and a
    /// status. DataPackets has no initializer and is null until a caller assigns a list. Because
    /// the list is List&lt;Packet&gt;, it can also hold RequsetPacket or ResponsePacket instances.
    /// </summary>
    public class ResponsePacket : Packet
    {
        private List<Packet> dataPackets;
        private string dataParsed;
        private REQUEST_RESULT requestStatus;

        public List<Packet> DataPackets
        {
            get
            {
                return dataPackets;
            }
            set
            {
                dataPackets = value;
            }
        }

        public string DataParsed
        {
            get
            {
                return dataParsed;
            }
            set
            {
                dataParsed = value;
            }
        }

        public REQUEST_RESULT RequestStatus
        {
            get
            {
                return requestStatus;
            }
            set
            {
                requestStatus = value;
            }
        }
    }


    /// <summary>
    /// Result of a tool command: status, message and an OriginalData string, all taken from the
    /// constructor and writable later.
    /// </summary>
    public class ResponseTool
    {
        private REQUEST_RESULT requestStatus;
        private string responseMessage;
        private string originalData;

        /// <summary>
        /// Assigns through the properties rather than the fields, so anything placed in the setters
        /// also runs at construction.
        /// </summary>
        public ResponseTool(REQUEST_RESULT requestStatus, string responseMessage, string originalData)
        {
            RequestStatus = requestStatus;
            ResponseMessage = responseMessage;
            OriginalData = originalData;
        }

        public REQUEST_RESULT RequestStatus
        {
            get
            {
                return requestStatus;
            }
            set
            {
                requestStatus = value;
            }
        }

        public string ResponseMessage
        {
            get
            {
                return responseMessage;
            }
            set
            {
                responseMessage = value;
            }
        }

        public string OriginalData
        {
            get
            {
                return originalData;
            }
            set
            {
                originalData = value;
            }
        }
    }

    /// <summary>
    /// Outcome of a set operation; with the empty constructor, IsSuccess starts false and OriginHex
    /// null until assigned.
    /// </summary>
    public class SetResult
    {
        public bool IsSuccess { get; set; }
        public string OriginHex { get; set; }

        public SetResult()
        {

        }
    }
}
