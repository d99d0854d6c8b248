/*
 * Converts between hex strings and packets for the device protocol. hexStrToPacket splits a
 * received hex string into 13-byte frames and decodes each frame's 4-byte identifier through
 * parseCommand, followed by its length byte and its data. buildRequestData lays out an outgoing
 * command and pads short ones with zeros to 65 bytes. buildRequestByte feeds a RequsetPacket's
 * fields through buildHexStringCommand and buildRequestData before turning the result into bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ElneLia.BasePacket;
using ElneLia.Common;
using static ElneLia.Common.HexHelper;

namespace ElneLia
{
    public class PacketParse
    {
        public static List<Packet> hexStrToPacket(string hexstr)
        {
            var list = new List<Packet>();
            // The first six hex characters (three bytes) are skipped; a string shorter than six
            // characters throws.
            var currenthex = hexstr.Substring(6);
            while (true)
            {
                if (currenthex.Equals(""))
                {
                    break;
                }
                // Frames are 26 hex characters long; the last one may be shorter.
                int len = currenthex.Length >= 26 ? 26 : currenthex.Length;
                string hexdata = currenthex.Substring(0, len);
                // Frames made only of 0 characters are padding and produce no packet.
                if (hexdata.Replace("0", "").Equals(""))
                {
                    len = currenthex.Length >= 26 ? 26 : currenthex.Length;
                    currenthex = currenthex.Substring(len);
                    continue;
                }
                // Characters 0-7 are the identifier and characters 8-9 the data length; a non-zero
                // frame shorter than ten characters makes Substring throw.
                Packet pack = parseCommand(hexdata.Substring(0, 8));
                int datalen = Convert.ToInt32(hexdata.Substring(8, 2), 16);
                len = datalen * 2;
                // Data is clipped to what the frame holds: with 16 characters left after the
                // length byte, a length of 0x0F asks for 30 and gets 16, while DataLen keeps 15.
                len = hexdata.Length - 10 >= len ? len : hexdata.Length - 10;
                string data = hexdata.Substring(10, len);
                pack.CanCode = pack.CanCode;
                pack.SourceCode = pack.SourceCode;
                pack.TargetCode = pack.TargetCode;
                pack.DataLen = datalen;
                pack.Data = data;
                list.Add(pack);
                len = currenthex.Length >= 26 ? 26 : currenthex.Length;
                currenthex = currenthex.Substring(len);
            }
            return list;
        }
        /// <summary>
        /// 从hexstring解析包
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public static Packet parseCommand(string cmd)
        {
            Packet packet = new Packet();
            var hexstr = hexReverse(cmd);
            // The first four characters of the hexReverse result become a 13-character binary
            // string. Its characters 1-4 give the source and 6-9 the target, so each is 0-15, and
            // characters 10-12 give the CAN value 0-7.
            var binarystr = hexAllocToBinaryStr(hexstr.Substring(0, 4), 13);
            int source = Convert.ToInt32(binarystr.Substring(0, 5).Substring(1), 2);
            int target = Convert.ToInt32(binarystr.Substring(5, 5).Substring(1), 2);
            int canmodel = Convert.ToInt32("0" + binarystr.Substring(10, 3), 2);
            // Characters 4-5 and 6-7 of the same string are kept as the code and subcode hex text.
            string code = hexstr.Substring(4, 2);
            string subcode = hexstr.Substring(6, 2);

            packet.Code = code;
            packet.SubCode = subcode;
            packet.Source = (DEVICE)source;
            // Codes are stored as two uppercase hex digits; for example, a source of 10 becomes
            // 0A.
            packet.SourceCode = source.ToString("X2");
            packet.Target = (DEVICE)target;
            packet.TargetCode = target.ToString("X2");
            packet.Can = (CAN)canmodel;
            packet.CanCode = canmodel.ToString("X2");

            return packet;
        }
        /// <summary>
        /// 构造要发送的命令
        /// </summary>
        /// <param name="header"></param>
        /// <param name="usbCmd"></param>
        /// <param name="requestIndexs"></param>
        /// <param name="cmdString"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string buildRequestData(string header, string usbCmd, string requestIndexs, string cmdString, string data)
        {
            // Layout: header, USB command code, two numberToHexStr("00") fields, the command body,
            // a data length field, then the data, or 00 when data is empty.
            string requestCmd = header + usbCmd;
            requestCmd = requestCmd + numberToHexStr("00");
            requestCmd = requestCmd + numberToHexStr("00");
            requestCmd = requestCmd + cmdString;
            // The length is data.Length / 2 written as two hex digits, so six characters of data
            // give 03, and it is then passed through numberToHexStr.
            requestCmd = requestCmd + numberToHexStr((data.Length / 2).ToString("X2").Equals("") ? "00" : (data.Length / 2).ToString("X2"));
            requestCmd = requestCmd + ((data.Equals("")) ? "00" : data);
            // Commands under 65 bytes are padded with 00 pairs to exactly 65; for example, 20
            // bytes get 45 pairs. Longer commands are returned unchanged.
            if ((requestCmd.Length / 2) < 65)
            {
                var footstr = string.Empty;
                for (int i = 0; i < 65 - (requestCmd.Length / 2); i++)
                {
                    footstr += "00";
                }
                requestCmd += footstr;
            }
            return requestCmd;
        }
        /// <summary>
        /// packet类型为RequsetPacket构造命令
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static byte[] buildRequestByte(RequsetPacket request)
        {
            // The request's five identifier fields become the command body, and its Payload goes
            // in as the data part.
            var cmdHexStr = buildHexStringCommand(request.SourceCode, request.TargetCode, request.CanCode, request.Code, request.SubCode);
            var reqString = buildRequestData((0).ToString("X2"), ((int)request.UsbCommand).ToString("X2"), (0).ToString("X2"), cmdHexStr, request.Payload);
            // size is filled by GetBytes and is not used here.
            int size = 0;
            return Utils.MyConverts.GetBytes(reqString, ref size);
        }


    }
}
