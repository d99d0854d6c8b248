using System;
using System.Text;

namespace ElneLia.Utils
{
    /// <summary>
    /// Hex text, byte and number conversions. Hex output is upper-case without separators.
    /// </summary>
    public static class MyConverts
    {
        /// <summary>
        /// Hex text to bytes; discarded counts the characters skipped (non-hex, and an odd last digit).
        /// </summary>
        public static byte[] GetBytes(string hexString, ref int discarded)
        {
            var hex = new StringBuilder();
            foreach (char c in hexString)
                if (Uri.IsHexDigit(c))
                    hex.Append(c);
            discarded = hexString.Length - hex.Length + hex.Length % 2;
            return Convert.FromHexString(hex.ToString(0, hex.Length - hex.Length % 2));
        }

        public static byte[] HexstrToBytes(string hex) => Convert.FromHexString(hex);

        public static string ToHexString(byte[] bytes) => Convert.ToHexString(bytes);

        public static string ByteArrayToHexString(byte[] bytes) => Convert.ToHexString(bytes);

        public static string ByteToHexString(byte b) => b.ToString("X2");

        /// <summary>Hex (up to 16 digits) to decimal text.</summary>
        public static string HexStringToDec(string hex) => Convert.ToUInt64(hex, 16).ToString();

        /// <summary>Hex to binary text without leading zeros.</summary>
        public static string HexString2BinString(string hex) => Convert.ToString(Convert.ToInt64(hex, 16), 2);

        public static string HexStringToAscii(string hex) => Encoding.ASCII.GetString(Convert.FromHexString(hex));

        /// <summary>Big-endian unsigned value of the bytes.</summary>
        public static ulong ByteArrayToDecimal(byte[] bytes)
        {
            ulong value = 0;
            foreach (byte b in bytes)
                value = value << 8 | b;
            return value;
        }
    }
}
