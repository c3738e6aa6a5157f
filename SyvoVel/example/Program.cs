using System;
using com.pax.mposapi;
using SyvoVel;

namespace SyvoVelExample
{
    /// <summary>
    /// Reads the card in the pinpad for the amount given (minor units), prints what was read, then
    /// completes the card with an approval from the issuer.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            ProcessEMVTxn objTxn = new ProcessEMVTxn();
            string sException = "", sCardNumber = "", sTrack2 = "", sTrack1 = "", sName = "", sPinBlock = "", sTLV = "";
            objTxn.ProcessEMVCard("NE", int.Parse(args[0]), ref sException, ref sCardNumber, ref sTrack2, ref sTrack1, ref sName, ref sPinBlock, ref sTLV);
            if (sCardNumber == "")
            {
                Console.WriteLine("No card read.");
                return;
            }
            Console.WriteLine("Card number: " + sCardNumber);
            Console.WriteLine("Track 1:     " + sTrack1);
            Console.WriteLine("Track 2:     " + sTrack2);
            Console.WriteLine("Name:        " + sName);
            Console.WriteLine("PIN block:   " + sPinBlock);
            Console.WriteLine("TLV:         " + sTLV);

            byte[] issuerAuthData = objTxn.StringToByteArray("1A2B3C4D5E6F70803030");
            objTxn.setField55Data(issuerAuthData, "000");
            byte[] cid = new EmvManager().getTLVData(0x9F27, default(com.pax.mposapi.DataModel.EncryptionMode), 0).data;
            Console.WriteLine("Completed, 9F27: " + objTxn.ByteArrayToHexString(cid));
        }
    }
}
