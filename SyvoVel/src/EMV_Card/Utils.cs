using System;

namespace EMV_Card
{
    public class Utils
    {
        /// <summary>
        /// Packs a digit string two digits to a byte: "000000001250" gives 00 00 00 00 12 50.
        /// </summary>
        public static byte[] str2Bcd(string sDigits)
        {
            byte[] bcd = new byte[sDigits.Length / 2];
            for (int i = 0; i < bcd.Length; i++)
            {
                bcd[i] = (byte)(((sDigits[2 * i] - '0') << 4) | (sDigits[2 * i + 1] - '0'));
            }
            return bcd;
        }

        /// <summary>
        /// Writes value into the four bytes at offset, most significant byte first.
        /// </summary>
        public static void int2ByteArray(int value, byte[] buf, int offset)
        {
            buf[offset] = (byte)(value >> 24);
            buf[offset + 1] = (byte)(value >> 16);
            buf[offset + 2] = (byte)(value >> 8);
            buf[offset + 3] = (byte)value;
        }
    }
}
