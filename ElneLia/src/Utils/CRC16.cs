/*
 * Provides several 16-bit CRC routines over byte arrays as static methods whose only shared state
 * is a read-only nibble table. Crc16Word walks the data in byte pairs through that table.
 * ModBusCRC16 runs a bitwise right-shifting update with 0xA001, and Crc16xmodem drives
 * XMODEMCrc16, a left-shifting update with 0x1021. Cal_crc16 drives UpdateCRC16, which shifts data
 * bits into the register and so needs two trailing zero bytes to finish.
 */
using System;

namespace ElneLia.Utils
{
    public class CRC16
    {
        /// <summary>
        /// Indexed by a 4-bit value; each byte takes two lookups, low nibble first.
        /// </summary>
        private static readonly ushort[] gs_Crc16Table = { 0, 0xCC01, 0xD801,
            0x1400, 0xF001, 0x3C00, 0x2800, 0xE401, 0xA001, 0x6C00, 0x7800,
            0xB401, 0x5000, 0x9C01, 0x8801, 0x4400 };

        public static ushort Crc16Word(byte[] Data, ushort CrcValue)
        {
            ushort crc_value = CrcValue;
            // Bytes are taken in pairs, odd index first and then even, so for 4 bytes the order is
            // 1, 0, 3, 2; an odd trailing byte is not included.
            for (uint i = 0; i < Data.Length / 2; i++)
            {
                ushort temp = Data[(int)(2 * i) + 1];
                crc_value = (ushort)(gs_Crc16Table[(temp ^ crc_value) & 0xF]
                    ^ (crc_value >> 4));
                crc_value = (ushort)(gs_Crc16Table[((temp >> 4) ^ crc_value) & 0xF]
                        ^ (crc_value >> 4));

                temp = Data[(int)(2 * i)];
                crc_value = (ushort)(gs_Crc16Table[(temp ^ crc_value) & 0xF]
                    ^ (crc_value >> 4));
                crc_value = (ushort)(gs_Crc16Table[((temp >> 4) ^ crc_value) & 0xF]
                        ^ (crc_value >> 4));
            }
            return crc_value;
        }


        /// <summary>
        /// Processes cmd[0] to cmd[len - 1] starting from CrcValue, least significant bit first; a
        /// len larger than the array throws IndexOutOfRangeException.
        /// </summary>
        public static ushort ModBusCRC16(ref byte[] cmd, int len, ushort CrcValue)
        {
            ushort i, j, tmp;
            ushort crc = CrcValue;  /*crcMod reg init to all 1111*/
            for (i = 0; i < len; i++) /*calc through all bytes*/
            {
                crc ^= cmd[i];       /*xor crc value with next byte*/
                              /* now shift or and xor reg right 8 times*/
                              /* bits thru carry*/
                for (j = 0; j < 8; j++)
                {
                    tmp = (ushort)(crc & 0x0001);
                    crc = (ushort)(crc >> 1);
                    if (tmp == 1)
                        crc ^= 0xA001; /* crcMod=crcMod^A001h*/
                }
            }

            return crc;
        }



        /// <summary>
        /// Processes Data from Index to the end through XMODEMCrc16; an Index at or past
        /// Data.Length returns 0.
        /// </summary>
        public static ushort Crc16xmodem(byte[] Data, ushort CrcValue, uint Index)
        {
            uint i;
            ushort tCrcVal = 0;
            for (i = Index; i < Data.Length; i++)
            {
                tCrcVal = XMODEMCrc16(tCrcVal, Data[(int)i]);
            }

            return tCrcVal;
        }

        private static ushort XMODEMCrc16(ushort crc, uint val)
        {
            // Moves the byte into the top eight bits, then shifts eight times, XORing 0x1021
            // whenever bit 15 was set before the shift.
            crc = (ushort)(crc ^ (val << 8));

            for (uint i = 8; i != 0; i--)
            {
                if ((crc & 0x8000) != 0)
                {
                    crc = (ushort)(crc << 1);
                    crc = (ushort)(crc ^ (0x1021));

                }
                else
                    crc = (ushort)(crc << 1);

            }
            return crc;
        }

        /// <summary>
        /// Processes data[Index] to data[size - 1]; size counts from the start of the array, not
        /// from Index.
        /// </summary>
        public static ushort Cal_crc16(byte[] data, int size, uint Index)
        {
            uint i;
            ushort crc_val = 0;

            for (i = Index; i < size; i++)
            {

                crc_val = UpdateCRC16(crc_val, data[(int)i]);
            }
            // Two zero bytes push the last sixteen message bits through UpdateCRC16's register,
            // which takes data in at the bottom.
            crc_val = UpdateCRC16(crc_val, 0);
            crc_val = UpdateCRC16(crc_val, 0);
            return crc_val;
        }

        public static ushort UpdateCRC16(ushort crcIn, byte bytee)
        {
            uint crc = crcIn;          // crcIn 是一个 16位 数，
            // The extra 0x100 is a marker bit: after eight left shifts it reaches 0x10000 and ends
            // the loop, so exactly eight data bits are fed, most significant first.
            uint inn = (uint)(bytee | 0x100);     //bytee 有8位尾 加 9位的 1；
            do
            {
                crc <<= 1;         // crc 左移1位    16位 系数  乘以 x.
                inn <<= 1;         // bytee 左移  
                // Bit 8 of inn now holds the next data bit, which is shifted into bit 0 of crc.
                if ((inn & 0x100) == 0x100)
                {
                    crc++;
                }
                // A carry out of bit 15 is reduced by XORing 0x1021; the cast on return drops bit
                // 16.
                if ((crc & 0x10000) == 0x10000)
                {
                    crc ^= 0x1021;
                }
            } while (!((inn & 0x10000) == 0x10000));   // run until the 1 out
            return (ushort)crc;
        }
    }
}
