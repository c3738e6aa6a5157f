// Stand-in for the PAX mPOS pinpad SDK (com.pax.mposapi): the data blocks that its callers fill.
// Written from the callers in SyvoVel; see README.md.
namespace com.pax.mposapi.DataModel
{
    public enum EncryptionMode
    {
        CLEAR
    }

    public class DataWithEncryptionMode
    {
        public byte[] data;
        public EncryptionMode encMode;
    }
}

namespace com.pax.mposapi.model
{
    public class EMV_APPLIST
    {
        public byte[] AppName = new byte[16];
        public byte[] AID = new byte[16];
        public byte AidLen;
        public byte SelFlag;
        public byte TargetPer;
        public byte MaxTargetPer;
        public byte FloorLimitCheck;
        public int FloorLimit;
        public int Threshold;
        public byte[] TACDenial = new byte[5];
        public byte[] TACOnline = new byte[5];
        public byte[] TACDefault = new byte[5];
        public byte[] AcquierId = new byte[6];
        public byte[] dDOL = new byte[64];
        public byte[] tDOL = new byte[64];
        public byte[] Version = new byte[2];
    }

    public class EMV_CAPK
    {
        public byte[] RID = new byte[5];
        public byte KeyID;
        public byte HashInd;
        public byte ArithInd;
        public byte ModulLen;
        public byte[] Modul = new byte[248];
        public byte ExpLen;
        public byte[] Exp = new byte[3];
        public byte[] ExpDate = new byte[3];
        public byte[] CheckSum = new byte[20];
    }

    public class EMV_PARAM
    {
        public byte[] MerchId = new byte[15];
        public byte[] TermId = new byte[8];
        public byte[] CountryCode = new byte[2];
        public byte[] TransCurrCode = new byte[2];
        public byte[] Capability = new byte[3];
        public byte[] MerchCateCode = new byte[2];
        public byte TerminalType;
        public byte TransType;
    }

    /// <summary>
    /// A candidate application, as the kernel would offer it to onCandAppSel.
    /// </summary>
    public class EMV_CANDLIST
    {
    }
}
