/*
 * Validates a firmware image header and splits an image into 65-byte upgrade packets. binFileCheck
 * inspects a type byte, the reserved bytes and, for extended headers, a CRC16 of the payload.
 * convertBufferToPacketList builds a start packet holding the body length, CRC and leading header
 * bytes, then one packet per 60-byte body chunk.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ElneLia.Common;
using Besst.Core.Services.Abstractions.Models.Enums;
using ElneLia.Utils;

namespace ElneLia
{
	public class GetFirmwareRequest
	{
		/// <summary>
		/// 校验固件文件头
		/// </summary>
		public static BinFileCheckResult binFileCheck(byte[] buffer)
		{
			bool invalidType = false;
			bool extendedHeader = false;
			// Byte 2 picks the layout: 0x81 to 0x87 is extended, 0x01 to 0x07 or 0xFC is standard,
			// and anything else is invalid (for example, 0x08 gives ERROR_BIN_DATA).
			if (buffer[2] > 0x80 && buffer[2] < 0x88)
			{
				extendedHeader = true;
			}
			else if (buffer[2] > 0x00 && buffer[2] < 0x08)
			{
				extendedHeader = false;
			}
			else if (buffer[2] != 0xFC)
			{
				invalidType = true;
			}

			bool reservedNotEmpty = false;
			if (extendedHeader)
			{
				bool hasReservedData = false;
				for (int index = 18; index < 32; index++)
				{
					hasReservedData |= buffer[index] != 0;
				}
				// The CRC of bytes 32 onward is compared with bytes 16 to 17 only when bytes 18 to
				// 31 are all zero; otherwise an extended image returns SUCCESS.
				if (!hasReservedData)
				{
					string crc = CRC16.Crc16xmodem(buffer.Skip(32).ToArray(), 0xFFFF, 0).ToString("X4");
					string headerCrc = MyConverts.ToHexString(buffer.Skip(16).Take(2).ToArray());
					if (!crc.Equals(headerCrc))
					{
						return BinFileCheckResult.ERROR_CRC;
					}
				}
			}
			else
			{
				for (int index = 4; index < 16; index++)
				{
					if (buffer[index] != 0)
					{
						reservedNotEmpty = true;
					}
				}
			}

			if (reservedNotEmpty | invalidType)
			{
				return BinFileCheckResult.ERROR_BIN_DATA;
			}
			return BinFileCheckResult.SUCCESS;
		}

		/// <summary>
		/// 将固件拆分为升级数据包
		/// </summary>
		public static List<byte[]> convertBufferToPacketList(byte[] buffer)
		{
			List<byte[]> packets = new List<byte[]>();
			// Null or empty input returns an empty list, without the trailing zero-length entry.
			if (buffer == null || buffer.Length == 0)
			{
				return packets;
			}

			byte[] header = buffer.Take(16).ToArray();
			byte[] body = buffer.Skip(16).Take(buffer.Length - 16).ToArray();
			string crc = CRC16.Crc16xmodem(body, 0xFFFF, 0).ToString("X4");
			int bodyLength = body.Length;
			int discarded = 0;
			byte[] lengthBytes = MyConverts.GetBytes(bodyLength.ToString("X8"), ref discarded);
			byte[] length = new byte[4];
			for (int index = 0; index < lengthBytes.Length; index++)
			{
				length[length.Length - 1 - index] = lengthBytes[lengthBytes.Length - 1 - index];
			}

			// When byte 4 equals 0x40, the longer start prefix is used and 5 header bytes are
			// copied instead of 3.
			bool longHeader = buffer[4] == 0x40;
			string startCommand = (longHeader ? "0029000009" : "0024000009") + MyConverts.ToHexString(length) + crc;
			byte[] startBytes = MyConverts.GetBytes(startCommand, ref discarded);
			byte[] headerPart = header.Take(longHeader ? 5 : 3).ToArray();

			byte[] startPacket = new byte[65];
			startBytes.CopyTo(startPacket, 0);
			headerPart.CopyTo(startPacket, startBytes.Length);
			packets.Add(startPacket);

			// For example, a 130-byte body gives 3 packets carrying 60, 60 and 10 bytes.
			int packetCount = (int)Math.Ceiling(bodyLength / 60d);
			for (int packetIndex = 0; packetIndex < packetCount; packetIndex++)
			{
				int start = packetIndex * 60;
				int end = bodyLength - start <= 60 ? bodyLength : (packetIndex + 1) * 60;
				byte[] data = body.Skip(start).Take(end - start).ToArray();

				byte[] packet = new byte[65];
				byte[] command = MyConverts.GetBytes("0023", ref discarded);
				command.CopyTo(packet, 0);
				// The packet index is written big-endian in two bytes, followed by the chunk
				// length as one byte.
				packet[command.Length] = Convert.ToByte((packetIndex >> 8) & 0xFF);
				packet[command.Length + 1] = Convert.ToByte(packetIndex & 0xFF);
				packet[command.Length + 2] = BitConverter.GetBytes(data.Length)[0];
				data.CopyTo(packet, command.Length + 3);
				packets.Add(packet);
			}

			// A zero-length array is appended as the last element.
			packets.Add(new byte[0]);
			return packets;
		}
	}
}
