/*
 * Drives ProcessEMVTxn through whole chip-card reads. Each read writes the card's fields as
 * TAG=value lines to a temporary file, sets MPOS_CARD to its path and calls ProcessEMVCard, which
 * fills seven ref strings. Tag values afterwards are read back through a new EmvManager, so what
 * one transaction leaves in the kernel is seen by later calls in the same process. Other tests
 * call the kernel callbacks on ProcessEMVTxn directly, or load the application and CA key tables
 * through EmvTest.
 */
using System;
using System.IO;
using System.Linq;
using com.pax.mposapi;
using com.pax.mposapi.DataModel;
using com.pax.mposapi.model;
using EMV_Card;
using SyvoVel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The chip-card jobs and the EMV tables, on the pinpad stand-in: one simulated device for the
    /// whole process, so these run in one collection.
    /// </summary>
    [Collection("hosts")]
    public class ProcessEMVTxnTests
    {
        /// <summary>
        /// Card fields used by most tests, keyed by EMV tag; PIN is the entered PIN rather than a
        /// tag. Tag 57 is track-2 data: PAN, a D separator, the rest, then F padding. 8F names the
        /// CA key index that CaKeyTableLoadsTheKeyACardNames loads.
        /// </summary>
        private static readonly string[] visaCard =
        {
            "4F=A0000000031010", "57=4761739001010010D25122011143804400000F", "5F20=534D4954482F4A4F484E",
            "8F=92", "82=3C00", "9F26=8E32B2C9B1F7A3D4", "9F27=80", "9F34=420300", "9F36=0027", "PIN=1234"
        };

        private string sException, sCardNumber, sTrack2, sTrack1, sName, sPinBlock, sTLV;

        private ProcessEMVTxn readCard(string sTxnType, params string[] card)
        {
            string sCardFile = Path.GetTempFileName();
            File.WriteAllLines(sCardFile, card);
            Environment.SetEnvironmentVariable("MPOS_CARD", sCardFile);
            // The sentinel "unset" lets a test tell which outputs ProcessEMVCard wrote, as
            // CardThatNoApplicationFitsLeavesOutputs relies on.
            sException = sCardNumber = sTrack2 = sTrack1 = sName = sPinBlock = sTLV = "unset";
            ProcessEMVTxn objTxn = new ProcessEMVTxn();
            // 1250 is the amount; it reappears as 9F02:000000001250 in the TLV list and through
            // onInputAmount.
            objTxn.ProcessEMVCard(sTxnType, 1250, ref sException, ref sCardNumber, ref sTrack2, ref sTrack1, ref sName, ref sPinBlock, ref sTLV);
            return objTxn;
        }

        private static byte[] tag(int iTag)
        {
            // A fresh EmvManager reads the tag from kernel state, so the value reflects the latest
            // read or completion. The encryption mode is left at its default.
            return new EmvManager().getTLVData(iTag, default(EncryptionMode), 0).data;
        }

        [Fact]
        public void ReadsVisaCard()
        {
            readCard("NE", visaCard);
            Assert.Equal("4761739001010010", sCardNumber);
            // Track 2 is tag 57 with D turned into '=' and the F padding dropped.
            Assert.Equal("4761739001010010=25122011143804400000", sTrack2);
            // Substring(17) skips the sixteen PAN digits and '=', so track 1 ends with the rest of
            // track 2 followed by eleven zeros.
            Assert.Equal("B4761739001010010^SMITHJOHN^" + sTrack2.Substring(17) + "00000000000", sTrack1);
            Assert.Equal("SMITHJOHN", sName);
            // ISO 9564 format 0: 0, PIN length, PIN, F padding, XOR 0000 and the twelve PAN digits
            // left of the check digit.
            string sPinField = "041234FFFFFFFFFF", sPanField = "0000" + sCardNumber.Substring(3, 12);
            // XORs the two fields one hex pair at a time. With this PAN the second field is
            // 0000173900101001, so the block is 041223C6FFEFEFFE; for example, 34 ^ 17 = 23 and FF
            // ^ 39 = C6.
            string sExpected = string.Concat(Enumerable.Range(0, 8).Select(i => (Convert.ToByte(sPinField.Substring(2 * i, 2), 16) ^ Convert.ToByte(sPanField.Substring(2 * i, 2), 16)).ToString("X2")));
            Assert.Equal(sExpected, sPinBlock);
            string[] entries = sTLV.Split('|');
            // Entries are TAG:hex joined by '|'. Amounts are twelve digits, so 1250 becomes
            // 000000001250, and the other amount 9F03 is zero.
            Assert.Contains("9F02:000000001250", entries);
            Assert.Contains("9F03:000000000000", entries);
            // Values come back in lower-case hex, unlike the card file.
            Assert.Contains("9F06:a0000000031010", entries);
            Assert.Contains("9F09:0096", entries);
            Assert.Contains("9F27:80", entries);
            // Tag 81 holds the same amount in binary: 1250 = 0x04E2, as four big-endian bytes.
            Assert.Equal(new byte[] { 0x00, 0x00, 0x04, 0xE2 }, tag(0x81));

            // A PAN of nineteen digits: track 1 takes track 2 from behind its separator.
            readCard("NE", visaCard.Select(s => s.StartsWith("57=") ? "57=4761739001010010123D2512201F" : s).ToArray());
            // The shorter data after D gives a track 2 of 27 characters; track 1 still appends
            // eleven zeros to what follows '='.
            Assert.Equal("4761739001010010123=2512201", sTrack2);
            Assert.Equal("B4761739001010010123^SMITHJOHN^251220100000000000", sTrack1);
        }

        [Fact]
        public void CardThatNoApplicationFitsLeavesOutputs()
        {
            readCard("NE", "4F=A0000009999999", "57=5500000000000004D2512F", "PIN=1234");
            // No loaded application matches this AID, so not one of the seven outputs, the
            // exception text included, is written.
            Assert.True(new[] { sException, sCardNumber, sTrack2, sTrack1, sName, sPinBlock, sTLV }.All(s => s == "unset"));
        }

        [Fact]
        public void N1SetsFloorLimitAndTvr()
        {
            readCard("N1", visaCard);
            // tag reads kernel state after the N1 read, so this is the floor limit N1 left in
            // place.
            Assert.Equal(new byte[4], tag(0x9F1B));
            Assert.Contains("95:8000048000", sTLV.Split('|'));

            // The kernel's own results stay: here DDA failed, for want of the CA key 07.
            readCard("N1", visaCard.Select(s => s == "8F=92" ? "8F=07" : s).ToArray());
            Assert.Contains("95:8800048000", sTLV.Split('|'));
        }

        [Fact]
        public void CompletesWithTheIssuersAnswer()
        {
            byte[] objVal = { 0x1A, 0x2B, 0x3C, 0x4D, 0x5E, 0x6F, 0x70, 0x80, 0x30, 0x30 };
            ProcessEMVTxn objTxn = readCard("NE", visaCard);
            // The issuer answer: objVal is stored as tag 91. Code "000" gives 9F27 40 and 8A the
            // ASCII bytes of "00".
            objTxn.setField55Data(objVal, "000");
            Assert.Equal(new byte[] { 0x40 }, tag(0x9F27));
            Assert.Equal(new byte[] { 0x30, 0x30 }, tag(0x8A));
            Assert.Equal(objVal, tag(0x91));
            // A second completion on the same object overwrites the results: code "51" gives 8A
            // the ASCII bytes of "51" and 9F27 00.
            objTxn.setField55Data(objVal, "51");
            Assert.Equal(new byte[] { 0x35, 0x31 }, tag(0x8A));
            Assert.Equal(new byte[] { 0x00 }, tag(0x9F27));

            objTxn = readCard("NE", visaCard);
            byte[] objVal71 = { 0x72, 0x0B, 0x9F, 0x18, 0x04, 0x00, 0x00, 0x00, 0x07, 0x86, 0x02, 0x80, 0xCA };
            // The overload with a second array writes the code "05" to both 8A and 89 as ASCII,
            // and here also leaves 9F27 at 00.
            objTxn.setField55Data(objVal, objVal71, "05");
            Assert.Equal(new byte[] { 0x30, 0x35 }, tag(0x8A));
            Assert.Equal(new byte[] { 0x30, 0x35 }, tag(0x89));
            Assert.Equal(new byte[] { 0x00 }, tag(0x9F27));

            // "00" approves as "000" does, in both overloads.
            readCard("NE", visaCard).setField55Data(objVal, "00");
            Assert.Equal(new byte[] { 0x40 }, tag(0x9F27));
            readCard("NE", visaCard).setField55Data(objVal, objVal71, "00");
            Assert.Equal(new byte[] { 0x40 }, tag(0x9F27));
        }

        [Fact]
        public void AnswersTheKernelsQuestions()
        {
            ProcessEMVTxn objTxn = readCard("NE", visaCard);
            string[] amts = new string[2];
            // The amounts come back as plain decimal strings: the 1250 passed to ProcessEMVCard,
            // and a zero other amount.
            Assert.Equal(0, objTxn.onInputAmount(amts));
            Assert.Equal(new[] { "1250", "0" }, amts);
            // onGetHolderPwd answers 0, -8 or -7 depending on its first and fourth arguments, as
            // the cases below trace; the second and third arguments stay 0 and 3 throughout.
            Assert.Equal(0, objTxn.onGetHolderPwd(1, 0, 3, 0));
            Assert.Equal(0, objTxn.onGetHolderPwd(2, 0, 3, 0));
            Assert.Equal(-8, objTxn.onGetHolderPwd(2, 0, 3, 1));
            Assert.Equal(-7, objTxn.onGetHolderPwd(2, 0, 3, 3));
            Assert.Equal(-7, objTxn.onGetHolderPwd(5, 0, 3, 0));
            Assert.Equal(0, objTxn.onWaitAppSel(0, 2, new EMV_APPLIST[2]));
        }

        [Fact]
        public void ApplicationTableLoadsAndFinds()
        {
            EmvTest objEmv = new EmvTest();
            // The buffer takes EMV_APPLIST's fixed AID length. Only the first seven bytes are set
            // and the rest stay zero, so lookups are made with a zero-padded AID.
            byte[] abAid = new byte[new EMV_APPLIST().AID.Length];
            Array.Copy(new byte[] { 0xA0, 0x00, 0x00, 0x00, 0x03, 0x20, 0x10 }, abAid, 7);
            // EmvAid knows this AID before AddApp loads anything. AppName is a fixed byte field,
            // so trailing NULs are trimmed before comparing.
            Assert.Equal("ELECTRON", System.Text.Encoding.ASCII.GetString(new EmvAid().GetSpecificApp(abAid).AppName).TrimEnd('\0'));
            // GetSpecificApp hands back the very entry held third in getAlEmvApp, not a copy.
            Assert.Same(objEmv.getAlEmvApp()[2], objEmv.GetSpecificApp(abAid));
            EMV_APPLIST objPboc = objEmv.getAlEmvApp()[0];
            Assert.Equal(new byte[] { 0x03, 0x9F, 0x37, 0x04, 0x00 }, objPboc.dDOL.Take(5));
            Assert.Equal(new byte[] { 0x0F, 0x9F, 0x02, 0x06, 0x5F }, objPboc.tDOL.Take(5));
            foreach (string sApp in new[] { "Diners", "Rupay" })
            {
                abAid = new byte[abAid.Length];
                Array.Copy(sApp == "Diners" ? new byte[] { 0xA0, 0x00, 0x00, 0x01, 0x52, 0x30, 0x10 } : new byte[] { 0xA0, 0x00, 0x00, 0x05, 0x24, 0x10, 0x10 }, abAid, 7);
                EMV_APPLIST objApp = objEmv.GetSpecificApp(abAid);
                Assert.Equal(sApp, System.Text.Encoding.ASCII.GetString(objApp.AppName).TrimEnd('\0'));
                // AidLen counts the seven set bytes, not the padded buffer.
                Assert.Equal(7, objApp.AidLen);
            }

            // Only the table holds Visa Electron: once it is loaded, such a card is read.
            objEmv.AddApp();
            readCard("NE", "4F=A0000000032010", "57=4000000000000002D2512F", "5F20=4C4545", "8F=92", "9F26=0102030405060708", "9F27=80", "9F34=1F0000", "PIN=1234");
            Assert.Equal("4000000000000002", sCardNumber);
        }

        [Fact]
        public void CaKeyTableLoadsTheKeyACardNames()
        {
            byte[] abRid = { 0xA0, 0x00, 0x00, 0x00, 0x03 };
            EmvTest objEmv = new EmvTest();
            // AddCapk returns 0 when the table holds both RID and index, and -1 when either is
            // unknown. Index 146 is 0x92, the value in visaCard's 8F entry.
            Assert.Equal(0, objEmv.AddCapk(EmvTest.dataOperType.DATA_OPER_SPECIFIC, abRid, 146));
            Assert.Equal(-1, objEmv.AddCapk(EmvTest.dataOperType.DATA_OPER_SPECIFIC, abRid, 7));
            Assert.Equal(-1, objEmv.AddCapk(EmvTest.dataOperType.DATA_OPER_SPECIFIC, new byte[] { 0xA0, 0x00, 0x00, 0x00, 0x99 }, 146));
            EMV_CAPK objCapk = new EMVCAPK().GetSpecificApp(abRid, 146);
            Assert.Equal(146, objCapk.KeyID);
            Assert.Equal(abRid, objCapk.RID);
            // GetSpecificApp gives null for index 7, matching AddCapk's -1 for the same key.
            Assert.Null(new EMVCAPK().GetSpecificApp(abRid, 7));
        }
    }
}
