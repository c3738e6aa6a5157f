// Stand-in for the PAX mPOS pinpad SDK (com.pax.mposapi): configuration, screen, beeper and PIN
// pad. It holds no keys, so the PIN block comes back in the clear (ISO 9564 format 0), not
// encrypted as a real pinpad returns it. See README.md.
using System;
using System.Linq;

namespace com.pax.mposapi
{
    public class ConfigManager
    {
        private static readonly ConfigManager instance = new ConfigManager();

        public int receiveTimeout;

        public static ConfigManager getInstance()
        {
            return instance;
        }
    }

    /// <summary>
    /// Writes to standard output what the pinpad's screen would show.
    /// </summary>
    public class UIManager
    {
        public void scrShowText(string sText)
        {
            Console.WriteLine(sText);
        }

        public void scrCls()
        {
            Console.WriteLine();
        }
    }

    public class BaseSystemManager
    {
        public void beep()
        {
        }

        public void beepF(byte bMode, int iDurationMs)
        {
        }

        public byte[] readVerInfo()
        {
            return new byte[] { 1, 0, 0 };
        }
    }

    public class PedManager
    {
        /// <summary>
        /// The cardholder types the PIN of the inserted card. sLengths lists the PIN lengths
        /// allowed, comma-separated; pan holds the PAN as ASCII digits.
        /// </summary>
        public byte[] pedGetPinBlock(byte bKeyIdx, string sLengths, byte[] pan, byte bMode, int iTimeoutMs)
        {
            string sPin = EmvManager.sCardPin;
            if (sPin == null)
            {
                throw new EmvException("no card");
            }
            if (!sLengths.Split(',').Contains(sPin.Length.ToString()))
            {
                throw new EmvException("PIN length " + sPin.Length + " not allowed");
            }
            string sPan = System.Text.Encoding.ASCII.GetString(pan);
            string sPinField = (sPin.Length.ToString("X2") + sPin).PadRight(16, 'F');
            string sPanField = "0000" + sPan.Substring(sPan.Length - 13, 12);
            byte[] block = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                block[i] = (byte)(Convert.ToByte(sPinField.Substring(2 * i, 2), 16) ^ Convert.ToByte(sPanField.Substring(2 * i, 2), 16));
            }
            return block;
        }
    }
}
