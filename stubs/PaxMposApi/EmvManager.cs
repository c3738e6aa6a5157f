// Stand-in for the PAX mPOS pinpad SDK (com.pax.mposapi): the EMV kernel of one simulated pinpad
// per process. The inserted card is the text file named by the MPOS_CARD environment variable:
// one TAG=HEX a line, and PIN=digits for the PIN that the cardholder types. See README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.pax.mposapi.DataModel;
using com.pax.mposapi.model;

namespace com.pax.mposapi
{
    public class EmvException : Exception
    {
        public EmvException(string sMessage) : base(sMessage)
        {
        }
    }

    /// <summary>
    /// The questions that the kernel asks the application during the chip flow.
    /// </summary>
    public interface EmvCallbackHandler
    {
        int onWaitAppSel(int tryCnt, int appNum, EMV_APPLIST[] apps);
        int onCandAppSel(int tryCnt, int appNum, EMV_CANDLIST[] apps);
        int onInputAmount(string[] amts);
        int onGetHolderPwd(int pinFlag, int tryFlag, int remainCnt, int pinStatus);
        int onReferProc();
        int onOnlineProc(byte[] respCode, byte[] authCode, byte[] authData, byte[] script);
        void onAdviceProc();
        void onVerifyPinOk();
        int onUnknownTLVData(short tag, int len, byte[] value);
        int onCertVerify();
        int onSetParam();
    }

    public class EmvManager
    {
        public const int NO_CARD = -1;
        public const int NO_APP = -2;
        public const int NO_CAPK = -3;
        private const int AC_AAC = 0;
        private const int AC_TC = 1;
        private const int AC_ARQC = 2;

        // The terminal's tags, set from the parameter block; a new transaction keeps them.
        private static readonly int[] terminalTags = { 0x9F1A, 0x5F2A, 0x9F33, 0x9F35, 0x9C, 0x9F16, 0x9F1C, 0x9F15 };

        private static readonly Dictionary<int, byte[]> tagStore = new Dictionary<int, byte[]>();
        private static readonly List<EMV_APPLIST> apps = new List<EMV_APPLIST>();
        private static readonly List<EMV_CAPK> capks = new List<EMV_CAPK>();
        private static EMV_PARAM param = new EMV_PARAM();
        private static EmvCallbackHandler handler;
        private static Dictionary<int, byte[]> cardTags;
        private static bool bCardAuthOk;
        private static byte[] scriptData;
        private static readonly Random random = new Random();

        internal static string sCardPin;

        /// <summary>
        /// An application with the same AID as one held replaces it.
        /// </summary>
        public void addApp(EMV_APPLIST app)
        {
            int i = apps.FindIndex(a => a.AidLen == app.AidLen && a.AID.Take(a.AidLen).SequenceEqual(app.AID.Take(app.AidLen)));
            if (i >= 0)
            {
                apps[i] = app;
            }
            else
            {
                apps.Add(app);
            }
        }

        public void addCAPK(EMV_CAPK capk)
        {
            int i = capks.FindIndex(k => k.KeyID == capk.KeyID && k.RID.SequenceEqual(capk.RID));
            if (i >= 0)
            {
                capks[i] = capk;
            }
            else
            {
                capks.Add(capk);
            }
        }

        public EMV_PARAM getParameter()
        {
            return param;
        }

        public void setParameter(EMV_PARAM emvParam)
        {
            param = emvParam;
            tagStore[0x9F1A] = (byte[])emvParam.CountryCode.Clone();
            tagStore[0x5F2A] = (byte[])emvParam.TransCurrCode.Clone();
            tagStore[0x9F33] = (byte[])emvParam.Capability.Clone();
            tagStore[0x9F35] = new byte[] { emvParam.TerminalType };
            tagStore[0x9C] = new byte[] { emvParam.TransType };
            tagStore[0x9F16] = (byte[])emvParam.MerchId.Clone();
            tagStore[0x9F1C] = (byte[])emvParam.TermId.Clone();
            tagStore[0x9F15] = (byte[])emvParam.MerchCateCode.Clone();
        }

        public void setCallbackHandler(EmvCallbackHandler callbackHandler)
        {
            handler = callbackHandler;
        }

        public void setTLVData(int tag, byte[] value)
        {
            if (value == null)
            {
                throw new EmvException(string.Format("no value for tag {0:X}", tag));
            }
            tagStore[tag] = (byte[])value.Clone();
        }

        public DataWithEncryptionMode getTLVData(int tag, EncryptionMode encMode, byte bKeyIdx)
        {
            byte[] value;
            if (!tagStore.TryGetValue(tag, out value))
            {
                throw new EmvException(string.Format("tag {0:X} not present", tag));
            }
            return new DataWithEncryptionMode { data = (byte[])value.Clone(), encMode = default(EncryptionMode) };
        }

        /// <summary>
        /// Reads the inserted card and starts a new transaction: the last one's tags go, but for
        /// the terminal's and the amount. The first application held whose AID (AidLen bytes)
        /// begins the card's AID (4F) is selected.
        /// </summary>
        public int appSelect(int iSlot, int iTransNo, int iReadLogFlag)
        {
            cardTags = readCard(out sCardPin);
            if (cardTags == null || !cardTags.ContainsKey(0x4F))
            {
                return NO_CARD;
            }
            foreach (int tag in tagStore.Keys.ToList())
            {
                if (tag != 0x9F02 && !terminalTags.Contains(tag))
                {
                    tagStore.Remove(tag);
                }
            }
            bCardAuthOk = false;
            scriptData = null;
            byte[] cardAid = cardTags[0x4F];
            EMV_APPLIST app = apps.FirstOrDefault(a => a.AidLen <= cardAid.Length && a.AID.Take(a.AidLen).SequenceEqual(cardAid.Take(a.AidLen)));
            if (app == null)
            {
                return NO_APP;
            }
            tagStore[0x9F06] = app.AID.Take(app.AidLen).ToArray();
            tagStore[0x84] = (byte[])cardAid.Clone();
            return 0;
        }

        public void readAppData()
        {
            if (cardTags == null)
            {
                throw new EmvException("no card");
            }
            foreach (KeyValuePair<int, byte[]> cardTag in cardTags)
            {
                tagStore[cardTag.Key] = cardTag.Value;
            }
        }

        /// <summary>
        /// Offline data authentication needs the CA key that the card names: RID from 9F06, index
        /// from 8F. Its result goes into the TVR (95).
        /// </summary>
        public int cardAuth()
        {
            byte[] aid, keyIdx, aip;
            byte[] tvr = new byte[5];
            tagStore[0x95] = tvr;
            if (!tagStore.TryGetValue(0x9F06, out aid) || aid.Length < 5 || !tagStore.TryGetValue(0x8F, out keyIdx))
            {
                // offline data authentication was not performed
                tvr[0] |= 0x80;
                return NO_CAPK;
            }
            bCardAuthOk = capks.Any(k => k.KeyID == keyIdx[0] && k.RID.SequenceEqual(aid.Take(5)));
            if (!bCardAuthOk)
            {
                // SDA failed for a card whose AIP (82) offers SDA alone, else DDA failed
                tvr[0] |= (byte)(tagStore.TryGetValue(0x82, out aip) && (aip[0] & 0x61) == 0x40 ? 0x40 : 0x08);
            }
            return bCardAuthOk ? 0 : NO_CAPK;
        }

        /// <summary>
        /// The transaction flow behind Proto.sendRecv(EMV_TRANSFLOW): amounts, cardholder
        /// verification through the callback handler, TVR, TSI and unpredictable number. Returns
        /// the AC type that the card asks for in 9F27.
        /// </summary>
        internal static int transFlow(int iAuthAmt, int iCashBackAmt)
        {
            // 81 is the authorised amount in binary; 9F02 and 9F03 are numeric, unless already set.
            tagStore[0x81] = new byte[] { (byte)(iAuthAmt >> 24), (byte)(iAuthAmt >> 16), (byte)(iAuthAmt >> 8), (byte)iAuthAmt };
            if (!tagStore.ContainsKey(0x9F02))
            {
                tagStore[0x9F02] = toBcd(iAuthAmt);
            }
            if (!tagStore.ContainsKey(0x9F03))
            {
                tagStore[0x9F03] = toBcd(iCashBackAmt);
            }
            byte[] tvr;
            if (!tagStore.TryGetValue(0x95, out tvr))
            {
                tvr = new byte[5];
                if (!bCardAuthOk)
                {
                    // offline data authentication was not performed
                    tvr[0] |= 0x80;
                }
            }
            byte[] cvm;
            int pinFlag = 0;
            if (tagStore.TryGetValue(0x9F34, out cvm))
            {
                int iMethod = cvm[0] & 0x3F;
                pinFlag = iMethod == 0x02 ? 1 : (iMethod == 0x01 || (iMethod >= 0x03 && iMethod <= 0x05)) ? 2 : 0;
            }
            if (pinFlag != 0 && handler != null && handler.onGetHolderPwd(pinFlag, 0, 3, 0) != 0)
            {
                // cardholder verification was not successful
                tvr[2] |= 0x80;
            }
            tagStore[0x95] = tvr;
            if (!tagStore.ContainsKey(0x9B))
            {
                tagStore[0x9B] = new byte[] { (byte)((bCardAuthOk ? 0x80 : 0) | (pinFlag != 0 ? 0x40 : 0) | 0x28), 0x00 };
            }
            byte[] unpredictable = new byte[4];
            random.NextBytes(unpredictable);
            tagStore[0x9F37] = unpredictable;
            byte[] cid;
            return cardTags != null && cardTags.TryGetValue(0x9F27, out cid) ? cid[0] >> 6 : AC_ARQC;
        }

        /// <summary>
        /// Completes after the host's answer: ONLINEAPPROVED (0) gives a TC, anything else an AAC.
        /// Returns {0, AC type}.
        /// </summary>
        public int[] completeTrans(int iResult, byte[] script)
        {
            int acType = iResult == 0 ? AC_TC : AC_AAC;
            tagStore[0x9F27] = new byte[] { (byte)(acType << 6) };
            scriptData = script;
            return new int[] { 0, acType };
        }

        /// <summary>
        /// Five bytes for each issuer script template (71 or 72) given to completeTrans: 0x20
        /// (script processed), then its script identifier 9F18, zeros where it has none.
        /// </summary>
        public byte[] getScriptResult()
        {
            List<byte> result = new List<byte>();
            foreach (KeyValuePair<int, byte[]> template in parseTlv(scriptData))
            {
                if (template.Key == 0x71 || template.Key == 0x72)
                {
                    byte[] scriptId = parseTlv(template.Value).Where(t => t.Key == 0x9F18).Select(t => t.Value).FirstOrDefault() ?? new byte[4];
                    result.Add(0x20);
                    result.AddRange(scriptId.Concat(new byte[4]).Take(4));
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// The transaction's tags as TLV bytes.
        /// </summary>
        public byte[] getLogData()
        {
            List<byte> log = new List<byte>();
            foreach (KeyValuePair<int, byte[]> tag in tagStore)
            {
                if (tag.Key > 0xFF)
                {
                    log.Add((byte)(tag.Key >> 8));
                }
                log.Add((byte)tag.Key);
                int len = tag.Value.Length;
                if (len >= 0x100)
                {
                    log.AddRange(new byte[] { 0x82, (byte)(len >> 8) });
                }
                else if (len >= 0x80)
                {
                    log.Add(0x81);
                }
                log.Add((byte)len);
                log.AddRange(tag.Value);
            }
            return log.ToArray();
        }

        /// <summary>
        /// The card file's tags, held as the card holds them: track 2 (57) in packed digits, D
        /// between PAN and expiry, F padding. Null when no card is inserted.
        /// </summary>
        private static Dictionary<int, byte[]> readCard(out string sPin)
        {
            sPin = null;
            string sFile = Environment.GetEnvironmentVariable("MPOS_CARD");
            if (string.IsNullOrEmpty(sFile) || !File.Exists(sFile))
            {
                return null;
            }
            Dictionary<int, byte[]> card = new Dictionary<int, byte[]>();
            foreach (string sLine in File.ReadAllLines(sFile))
            {
                string[] parts = sLine.Trim().Split('=');
                if (parts.Length != 2)
                {
                    continue;
                }
                if (parts[0] == "PIN")
                {
                    sPin = parts[1];
                }
                else
                {
                    card[Convert.ToInt32(parts[0], 16)] = Enumerable.Range(0, parts[1].Length / 2).Select(i => Convert.ToByte(parts[1].Substring(2 * i, 2), 16)).ToArray();
                }
            }
            return card;
        }

        private static byte[] toBcd(int iAmount)
        {
            string sDigits = iAmount.ToString().PadLeft(12, '0');
            return Enumerable.Range(0, 6).Select(i => Convert.ToByte(sDigits.Substring(2 * i, 2), 16)).ToArray();
        }

        /// <summary>
        /// BER-TLV objects at one level; parsing stops where the data is not TLV.
        /// </summary>
        private static List<KeyValuePair<int, byte[]>> parseTlv(byte[] data)
        {
            List<KeyValuePair<int, byte[]>> tlvs = new List<KeyValuePair<int, byte[]>>();
            int i = 0;
            while (data != null && i < data.Length)
            {
                int tag = data[i++];
                if ((tag & 0x1F) == 0x1F)
                {
                    while (i < data.Length && (data[i] & 0x80) != 0)
                    {
                        tag = (tag << 8) | data[i++];
                    }
                    if (i >= data.Length)
                    {
                        break;
                    }
                    tag = (tag << 8) | data[i++];
                }
                if (i >= data.Length)
                {
                    break;
                }
                int len = data[i++];
                if (len > 0x80)
                {
                    int nLen = len & 0x7F;
                    if (nLen > 2 || i + nLen > data.Length)
                    {
                        break;
                    }
                    len = nLen == 1 ? data[i] : (data[i] << 8) | data[i + 1];
                    i += nLen;
                }
                if (i + len > data.Length)
                {
                    break;
                }
                tlvs.Add(new KeyValuePair<int, byte[]>(tag, data.Skip(i).Take(len).ToArray()));
                i += len;
            }
            return tlvs;
        }
    }
}
