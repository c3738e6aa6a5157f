/*
 * Runs one chip-card sale through an EMV kernel, reached through EmvManager and the mPOS protocol.
 * ProcessEMVCard sets the order of the steps. emvPreProc registers application entries, terminal
 * parameters, the amount and this object as callback handler. emvProc selects the application,
 * reads card data, loads a key, authenticates the card and starts the transaction flow;
 * emvGetTags_V1 then builds track and name data and a pipe-joined tag list, and collects a PIN
 * block. When the host answers, a setField55Data overload writes the issuer data and response code
 * into the kernel and completes the transaction, and because the steps share state through private
 * fields such as sCardNumber, sTrack2Data, sAID and sFinalData, they must run in this order on the
 * same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using com.pax.mposapi;
using com.pax.mposapi.comm;
using com.pax.mposapi.DataModel;
using com.pax.mposapi.model;
using EMV_Card;

namespace SyvoVel
{
    /// <summary>
    /// The kernel calls the EmvCallbackHandler methods on this instance once emvPreProc has passed
    /// it to setCallbackHandler. Most of them return fixed answers; only onInputAmount and
    /// onGetHolderPwd look at their inputs or at the stored amount.
    /// </summary>
    public class ProcessEMVTxn : EmvCallbackHandler
    {
        /// <summary>
        /// Result array from the last completeTrans call. The three-argument setField55Data logs
        /// index 0 as the completion code and passes index 1 to emvGetAndPrintResult as acType.
        /// </summary>
        private int[] iCompleteTranResult;
        /// <summary>
        /// Raw PIN block bytes returned by PedManager in getPinBlock; their hex text is what ends
        /// up in sFinalData and in the caller's Pindata.
        /// </summary>
        private byte[] encpindata;
        private byte[] pinblock;
        /// <summary>
        /// Amount given to ProcessEMVCard. It feeds tag 9F02 in emvPreProc, the answer in
        /// onInputAmount and the authorised amount that startTrans sends, so it must be set before
        /// any of them run.
        /// </summary>
        private int iTxnAmt;
        /// <summary>
        /// Copy of iCompleteTranResult[0], made by the three-argument setField55Data just before it
        /// logs the result.
        /// </summary>
        private int iScriptProceResult;
        /// <summary>
        /// When emvProc gives a nonzero code, the method returns early with every ref argument as
        /// the caller passed it and raises no exception. The caller receives card data, the TLV
        /// string and the PIN block only after the whole flow, PIN entry included, has succeeded.
        /// Exceptions from the kernel, the protocol or PedManager propagate to the caller.
        /// </summary>
        public void ProcessEMVCard(String txnType, int iTxnAmt1, ref String Exception, ref string sCardnumber, ref string sTrack2data, ref string sTrack1data, ref string scustomername, ref string Pindata, ref string sTLValue)
        {
            
            // Stored before emvPreProc because that method encodes this field into tag 9F02, and
            // the callbacks and startTrans read the same field later.
            iTxnAmt = iTxnAmt1;
            
            Log("after Pax connected:iTxnAmt:" + iTxnAmt.ToString());
            Log("before emvPreProc");
            // Must come before emvProc, so that the applications, parameters and callback handler
            // are in place when emvProc calls appSelect.
            emvPreProc(txnType);
            Log("bfr  emvProc");
            // Zero lets the flow continue. Any other value is either appSelect's result or the
            // first element returned by startTrans.
            int emvProcResult = emvProc(txnType);

            if (emvProcResult != 0)
            {
                Log("emv proc failed!" + emvProcResult);
                return;
            }
            Log("after emvProc success");

            try
            {
                Log("bfr emvGetTags_V1");
                // Besides returning the TLV string, this call fills sCardNumber, sTrack2Data,
                // sTrack1Data and sCustomerName, and through getPinBlock also sFinalData, so the
                // copies below must come after it.
                sTLV = emvGetTags_V1();
                Log("final TLV:" + sTLV);

                sCardnumber = sCardNumber;
                sTrack2data = sTrack2Data;
                scustomername = sCustomerName;
                sTrack1data = sTrack1Data;
                Pindata = sFinalData;
                sTLValue = sTLV;

                // NUL characters are stripped from both track strings after they are copied. In
                // track 1 they can arrive through the cardholder name bytes, which are decoded as
                // ASCII and only trimmed of spaces.
                sTrack1data = sTrack1data.Replace("\0", "");
                sTrack2data = sTrack2data.Replace("\0", "");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Passes the issuer's answer to the kernel and finishes the transaction. objVal goes into
        /// tag 91. A null objVal is sent as an empty value so tag 91 is always set.
        /// </summary>
        public void setField55Data(byte[] objVal, string sResponseCode)
        {
            try
            {
                // Tags 91 and 8A are both written before completeTrans is called, so the kernel
                // already holds the issuer data and response code when the transaction is
                // completed.
                Log("Inside setField55Data/setting 91");
                if (objVal != null)
                {
                    emv.setTLVData(0x91, objVal);
                }
                else
                {
                    emv.setTLVData(0x91, new byte[0]);
                }
                byte[] bResponseCode = null;
                // Tag 8A carries the code's two characters: "00" and "000" both become "00", and
                // "05" becomes {0x30,0x35}.
                if ((sResponseCode == "00") || (sResponseCode == "000"))
                {
                    bResponseCode = Encoding.ASCII.GetBytes("00");
                }
                else
                {
                    bResponseCode = Encoding.ASCII.GetBytes(sResponseCode);
                }
                try
                {
                    Log("Inside setField55Data/setting 8A");
                    emv.setTLVData(0x8a, bResponseCode);
                }
                catch (EmvException ex)
                {
                    throw ex;
                }
                catch (IOException ex)
                {
                    throw ex;
                }
                catch (ProtoException ex)
                {
                    throw ex;
                }
            }
            catch (EmvException ex)
            {
                throw ex;
            }
            catch (IOException ex)
            {
                throw ex;
            }
            catch (ProtoException ex)
            {
                throw ex;
            }
            try
            {
                Log("completeTrans before" + ONLINEAPPROVED);
                // "00" and "000" select ONLINEAPPROVED. Every other code completes with
                // ONLINEDECLINED (3). This overload has no issuer scripts to pass.
                if ((sResponseCode == "00") || (sResponseCode == "000"))
                {
                    iCompleteTranResult = emv.completeTrans(ONLINEAPPROVED, new byte[0]);

                }
                else
                {
                    iCompleteTranResult = emv.completeTrans(ONLINEDECLINED, new byte[0]);

                }
                // Only index 0 of the completion result is read here, for logging; the whole array
                // also stays in iCompleteTranResult.
                Log("completeTrans After " + iCompleteTranResult[0]);

                try
                {
                    byte[] result = emv.getScriptResult();
                    if (result == null)
                    {
                        result = new byte[0];
                    }
                }
                catch (IOException ex)
                {
                    throw ex;
                }
                catch (ProtoException ex)
                {
                    throw ex;
                }
                byte[] objVal71 = emv.getLogData();
            }
            catch (IOException ex)
            {
                throw ex;
            }
            catch (ProtoException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Works like the overload above, with two differences. The response code bytes are also
        /// written to tag 89. Script data comes from objVal71.
        /// </summary>
        public void setField55Data(byte[] objVal, byte[] objVal71, string sResponseCode)
        {
            try
            {
                // Tag 91 is written first, then 8A and 89, all before completeTrans. A failure on
                // any of these writes throws out of the method before the transaction is
                // completed.
                if (objVal != null)
                {
                    emv.setTLVData(0x91, objVal);
                }
                else
                {
                    emv.setTLVData(0x91, new byte[0]);
                }
                byte[] bResponseCode = null;
                if ((sResponseCode == "00") || (sResponseCode == "000"))
                {
                    // ISO-8859-1 maps each character to one byte, so a code made of ASCII
                    // characters gives the same bytes as the ASCII encoding in the other overload.
                    // A character above 127, such as 'é', becomes the single byte 0xE9 here, where
                    // ASCII would give '?'.
                    bResponseCode = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes("00");   //if  00 Approve else Decline
                }
                else
                {
                    bResponseCode = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(sResponseCode);
                }
                try
                {
                    emv.setTLVData(0x8a, bResponseCode);
                }
                catch (EmvException ex)
                {
                    throw ex;
                }
                catch (IOException ex)
                {
                    throw ex;
                }
                catch (ProtoException ex)
                {
                    throw ex;
                }
                try
                {
                    // The same bytes written to 8A also go into tag 89, so a code of "05" puts
                    // {0x30,0x35} into both tags.
                    emv.setTLVData(0x89, bResponseCode);
                }
                catch (EmvException ex)
                {
                    throw ex;
                }
                catch (IOException ex)
                {
                    throw ex;
                }
                catch (ProtoException ex)
                {
                    throw ex;
                }

            }
            catch (EmvException ex)
            {
                throw ex;
            }
            catch (IOException ex)
            {
                throw ex;
            }
            catch (ProtoException ex)
            {
                throw ex;
            }
            try
            {

                Log("completeTrans before" + ONLINEAPPROVED);
                // As in the other overload, "00" and "000" complete as approved.
                if ((sResponseCode == "00") || (sResponseCode == "000"))
                {
                    // objVal71 reaches the kernel unchanged as completeTrans's script argument, in
                    // both the approved and the declined branch.
                    iCompleteTranResult = emv.completeTrans(ONLINEAPPROVED, objVal71);

                }
                else
                {
                    iCompleteTranResult = emv.completeTrans(ONLINEDECLINED, objVal71);
                }
                // The script result is turned into uppercase hex, so {0x20,0x01} becomes "2001". A
                // null result is replaced by an empty array and so gives an empty sTag9F5B.
                byte[] result = emv.getScriptResult();
                if (result == null)
                {
                    result = new byte[0];
                }
                sTag9F5B = ByteArrayToHexString(result);
                Log("9F5B:" + sTag9F5B);
                try
                {
                    // Both result elements are read here. A result array with fewer than two
                    // elements makes this throw IndexOutOfRangeException, which reaches the caller
                    // after the transaction has already been completed.
                    iScriptProceResult = iCompleteTranResult[0];
                    emvGetAndPrintResult(iScriptProceResult, iCompleteTranResult[1]);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                emv.getLogData();
                Log("completeTrans After " + iCompleteTranResult[0]);
             
            }
            catch (IOException ex)
            {
                throw ex;
            }
            catch (ProtoException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Builds EMV_APPLIST entries and registers with the kernel the ones handed to emv.addApp.
        /// It then reads the kernel's EMV_PARAM, overwrites the merchant, terminal, type, country,
        /// currency, terminal type, capability and category fields, and writes it back with
        /// setParameter. It ends by writing the amount into tag 9F02 and registering this object as
        /// callback handler, all before emvProc starts application selection.
        /// </summary>
        public void emvPreProc(String txnType)
        {
           
            Log("Inside  emvPreProc");
            EMV_APPLIST app = new EMV_APPLIST();
            byte[] AppName;
            byte[] RID;
            byte[] version1 = { 0x00, 0x64 };

            byte[] version3 = { 0x00, 0x01 };
            byte[] version4 = { 0x00, 0x01 };
            // StringToByteArray("0096") gives {0x00,0x96}, because every two hex characters become
            // one byte.
            byte[] version5 = StringToByteArray("0096");

            AppName = Encoding.ASCII.GetBytes("flash");
            // Array.Copy writes only as many bytes as the source holds, so bytes past the name
            // keep whatever the new EMV_APPLIST started with. A source longer than the target
            // array makes Array.Copy throw ArgumentException.
            Array.Copy(AppName, 0, app.AppName, 0, AppName.Length);
            RID = new byte[] { 0xa0, 0x00, 0x00, 0x00, 0x03, 0x20, 0x10 };
            Array.Copy(RID, 0, app.AID, 0, RID.Length);
            Array.Copy(version1, 0, app.Version, 0, version1.Length);
            // AidLen is set to the number of AID bytes just copied. It is seven here, five for
            // entries whose AID array has five bytes, and eight for the eight-byte entry further
            // down.
            app.AidLen = 0x07;
            app.FloorLimit = 0;
            app.Threshold = 50000;
            byte[] TACDenial = { 0x00, 0x10, 0x00, 0x00, 0x00 };
            Array.Copy(TACDenial, 0, app.TACDenial, 0, TACDenial.Length);
            byte[] TACOnline = { 0xD8, 0x40, 0x04, 0xF8, 0x00 };
            Array.Copy(TACOnline, 0, app.TACOnline, 0, TACOnline.Length);
            byte[] TACDefault = { 0xD8, 0x40, 0x00, 0xA8, 0x00 };
            Array.Copy(TACDefault, 0, app.TACDefault, 0, TACDefault.Length);
            byte[] AcquierId = { 0x00, 0x00, 0x00, 0x12, 0x34, 0x56 };
            Array.Copy(AcquierId, 0, app.AcquierId, 0, AcquierId.Length);
            byte[] dDOL = { 0x03, 0x9F, 0x37, 0x04 };

            Array.Copy(dDOL, 0, app.dDOL, 0, dDOL.Length);
            byte[] tDOL = { 0x0f, 0x9f, 0x02, 0x06, 0x5f, 0x2a, 0x02, 0x9a, 0x03, 0x9c, 0x01, 0x95, 0x05, 0x9f, 0x37, 0x04 };
            Array.Copy(tDOL, 0, app.tDOL, 0, tDOL.Length);
          
            //mru
            EMV_APPLIST app_mru = new EMV_APPLIST();
            AppName = Encoding.ASCII.GetBytes("flash");
            Array.Copy(AppName, 0, app_mru.AppName, 0, AppName.Length);
            RID = new byte[] { 0xa0, 0x00, 0x00, 0x00, 0x03, 0x10, 0x10 };
            Array.Copy(RID, 0, app_mru.AID, 0, RID.Length);
            Array.Copy(version1, 0, app_mru.Version, 0, version1.Length);
            app_mru.AidLen = 0x07;


            app_mru.FloorLimit = 0x01;
            app_mru.Threshold = 50000;
            TACDenial = new byte[] { 0x00, 0x10, 0x00, 0x00, 0x00 };
            Array.Copy(TACDenial, 0, app_mru.TACDenial, 0, TACDenial.Length);
            TACOnline = new byte[] { 0xD8, 0x40, 0x04, 0xF8, 0x00 };
            Array.Copy(TACOnline, 0, app_mru.TACOnline, 0, TACOnline.Length);
            TACDefault = new byte[] { 0xD8, 0x40, 0x00, 0xA8, 0x00 };
            Array.Copy(TACDefault, 0, app_mru.TACDefault, 0, TACDefault.Length);
            AcquierId = new byte[] { 0x00, 0x00, 0x00, 0x21, 0x34, 0x56 };
            Array.Copy(AcquierId, 0, app_mru.AcquierId, 0, AcquierId.Length);
            dDOL = new byte[] { 0x03, 0x9F, 0x37, 0x04 };
            Array.Copy(dDOL, 0, app_mru.dDOL, 0, dDOL.Length);
            tDOL = new byte[] { 0x0f, 0x9f, 0x02, 0x06, 0x5f, 0x2a, 0x02, 0x9a, 0x03, 0x9c, 0x01, 0x95, 0x05, 0x9f, 0x37, 0x04 };
            Array.Copy(tDOL, 0, app_mru.tDOL, 0, tDOL.Length);

            EMV_APPLIST  app_mru1 = new EMV_APPLIST();
            AppName = Encoding.ASCII.GetBytes("flash");
            Array.Copy(AppName, 0, app_mru1.AppName, 0, AppName.Length);
            RID = new byte[] { 0xa0, 0x00, 0x00, 0x03, 0x33, 0x00, 0x00 };
            Array.Copy(RID, 0, app_mru1.AID, 0, RID.Length);
            Array.Copy(version1, 0, app_mru1.Version, 0, version1.Length);
            app_mru1.AidLen = 0x07;


            app_mru1.FloorLimit = 0x00;
            app_mru1.Threshold = 50000;
            TACDenial = new byte[] { 0x00, 0x10, 0x00, 0x00, 0x00 };
            Array.Copy(TACDenial, 0, app_mru1.TACDenial, 0, TACDenial.Length);
            TACOnline = new byte[] { 0xD8, 0x40, 0x04, 0xF8, 0x00 };
            Array.Copy(TACOnline, 0, app_mru1.TACOnline, 0, TACOnline.Length);
            TACDefault = new byte[] { 0xD8, 0x40, 0x00, 0xA8, 0x00 };
            Array.Copy(TACDefault, 0, app_mru1.TACDefault, 0, TACDefault.Length);
            AcquierId = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06 };
            Array.Copy(AcquierId, 0, app_mru1.AcquierId, 0, AcquierId.Length);
            dDOL = new byte[] { 0x03, 0x9F, 0x37, 0x04 };
            Array.Copy(dDOL, 0, app_mru1.dDOL, 0, dDOL.Length);
            tDOL = new byte[] { 0x0f, 0x9f, 0x02, 0x06, 0x5f, 0x2a, 0x02, 0x9a, 0x03, 0x9c, 0x01, 0x95, 0x05, 0x9f, 0x37, 0x04 };
            Array.Copy(tDOL, 0, app_mru1.tDOL, 0, tDOL.Length);
              

            //master
            EMV_APPLIST app1 = new EMV_APPLIST();
            AppName = Encoding.ASCII.GetBytes("flash");
            Array.Copy(AppName, 0, app1.AppName, 0, AppName.Length);
            byte[] RID1 = { 0xa0, 0x00, 0x00, 0x00, 0x04 };
            Array.Copy(RID1, 0, app1.AID, 0, RID1.Length);
            Array.Copy(version1, 0, app1.Version, 0, version1.Length);
            app1.AidLen = 0x05;
            app1.FloorLimit = 0;
            app1.Threshold = 50000;
            byte[] TACDenial1 = { 0x04, 0x00, 0x00, 0x00, 0x00 };
            Array.Copy(TACDenial1, 0, app1.TACDenial, 0, TACDenial1.Length);
            byte[] TACOnline1 = { 0xF8, 0x50, 0xAC, 0xF8, 0x00 };
            Array.Copy(TACOnline1, 0, app1.TACOnline, 0, TACOnline1.Length);
            byte[] TACDefault1 = { 0xFC, 0x50, 0xAC, 0xA0, 0x00 };
            Array.Copy(TACDefault1, 0, app1.TACDefault, 0, TACDefault1.Length);
            AcquierId = new byte[] { 0x00, 0x00, 0x00, 0x12, 0x34, 0x56 };
            Array.Copy(AcquierId, 0, app.AcquierId, 0, AcquierId.Length);
            Array.Copy(dDOL, 0, app.dDOL, 0, dDOL.Length);
            Array.Copy(tDOL, 0, app.tDOL, 0, tDOL.Length);

            //maestro
            EMV_APPLIST app1m = new EMV_APPLIST();
            AppName = Encoding.ASCII.GetBytes("flash");
            Array.Copy(AppName, 0, app1m.AppName, 0, AppName.Length);
            byte[] RID1_m = { 0xa0, 0x00, 0x00, 0x05, 0x24, 0x10, 0x10 };
            Array.Copy(RID1_m, 0, app1m.AID, 0, RID1_m.Length);
            Array.Copy(version1, 0, app1m.Version, 0, version1.Length);
            app1m.AidLen = 0x07;
            app1m.FloorLimit = 0x01;
            app1m.Threshold = 50000;
            app1m.FloorLimitCheck = 0x01;
            byte[] TACDenial1_m = { 0x04, 0x00, 0x00, 0x00, 0x00 };
            Array.Copy(TACDenial1_m, 0, app1m.TACDenial, 0, TACDenial1_m.Length);
            byte[] TACOnline1_m = { 0xF8, 0x50, 0xAC, 0xF8, 0x00 };
            Array.Copy(TACOnline1_m, 0, app1m.TACOnline, 0, TACOnline1_m.Length);
            byte[] TACDefault1_m = { 0xFC, 0x50, 0xAC, 0xA0, 0x00 };
            Array.Copy(TACDefault1_m, 0, app1m.TACDefault, 0, TACDefault1_m.Length);
            Array.Copy(AcquierId, 0, app1m.AcquierId, 0, AcquierId.Length);
            Array.Copy(dDOL, 0, app1m.dDOL, 0, dDOL.Length);
            Array.Copy(tDOL, 0, app1m.tDOL, 0, tDOL.Length);


            //visa
            EMV_APPLIST appVisa = new EMV_APPLIST();
            AppName = Encoding.ASCII.GetBytes("visa");
            Array.Copy(AppName, 0, appVisa.AppName, 0, AppName.Length);
            byte[] RIDVisa = { 0xa0, 0x00, 0x00, 0x00, 0x03 };
            Array.Copy(RIDVisa, 0, appVisa.AID, 0, RIDVisa.Length);
            Array.Copy(version1, 0, appVisa.Version, 0, version1.Length);
            appVisa.AidLen = 0x05;

            app1m.FloorLimit = 400000000;
            app1m.Threshold = 50000;
            app1m.FloorLimitCheck = 0x01;


            //visa india
            EMV_APPLIST appVisa_india = new EMV_APPLIST();
            // From here on, entries set only name, AID, version, AidLen, floor limit and
            // threshold. Their TAC, acquirer and DOL fields keep the values a new EMV_APPLIST
            // starts with.
            AppName = Encoding.ASCII.GetBytes("visa india");
            Array.Copy(AppName, 0, appVisa_india.AppName, 0, AppName.Length);
            byte[] RIDVisa_india = { 0xa0, 0x00, 0x00, 0x05, 0x24, 0x10, 0x10 };
            Array.Copy(RIDVisa_india, 0, appVisa_india.AID, 0, RIDVisa_india.Length);
            Array.Copy(version1, 0, appVisa_india.Version, 0, version1.Length);
            appVisa_india.AidLen = 0x07;

            appVisa_india.FloorLimit = 0x00;
            appVisa_india.Threshold = 50000;
            emv.addApp(appVisa_india);

            
            //visa india2
            EMV_APPLIST appVisa_india1 = new EMV_APPLIST();
            AppName = Encoding.ASCII.GetBytes("visa indiax");
            Array.Copy(AppName, 0, appVisa_india1.AppName, 0, AppName.Length);
            byte[] RIDVisa_india1 = { 0xa0, 0x00, 0x00, 0x05, 0x24, 0x10, 0x10, 0x01};
            Array.Copy(RIDVisa_india1, 0, appVisa_india1.AID, 0, RIDVisa_india1.Length);
            Array.Copy(version1, 0, appVisa_india1.Version, 0, version1.Length);
            appVisa_india1.AidLen = 0x08;

            appVisa_india1.FloorLimit = 0x00;
            appVisa_india1.Threshold = 50000;
            emv.addApp(appVisa_india1);            

            //RUPAY
            EMV_APPLIST app8 = new EMV_APPLIST();
            AppName = Encoding.ASCII.GetBytes("mrupay");
            Array.Copy(AppName, 0, app8.AppName, 0, AppName.Length);
            byte[] RID6 = { 0xa0, 0x00, 0x00, 0x01, 0x52, 0x30, 0x10 };
            Array.Copy(RID6, 0, app8.AID, 0, RID6.Length);
            Array.Copy(version4, 0, app8.Version, 0, version4.Length);
            app8.AidLen = 0x07;

            app8.FloorLimit = 0;
            app8.Threshold = 50000;
            emv.addApp(app8);
         
              EMV_APPLIST app5 = new EMV_APPLIST();
            AppName = Encoding.ASCII.GetBytes("mrupayint");
            Array.Copy(AppName, 0, app5.AppName, 0, AppName.Length);
            byte[] RID7 = { 0xa0, 0x00, 0x00, 0x00, 0x03, 0x10, 0x10 };
            Array.Copy(RID7, 0, app5.AID, 0, RID7.Length);
            Array.Copy(version5, 0, app5.Version, 0, version4.Length);
            app5.AidLen = 0x07;

            app5.FloorLimit = 0;
            app5.Threshold = 50000;
            emv.addApp(app5);

            EMV_APPLIST app6 = new EMV_APPLIST();
            AppName = Encoding.ASCII.GetBytes("mrupayintn");
            Array.Copy(AppName, 0, app6.AppName, 0, AppName.Length);
            byte[] RID8 = { 0xa0, 0x00, 0x00, 0x00, 0x04, 0x10, 0x10 };
            Array.Copy(RID8, 0, app6.AID, 0, RID8.Length);
            Array.Copy(version4, 0, app6.Version, 0, version4.Length);
            app6.AidLen = 0x07;

            app6.FloorLimit = 0;
            app6.Threshold = 50000;
            emv.addApp(app6);

            EMV_APPLIST app2 = new EMV_APPLIST();
            AppName = Encoding.ASCII.GetBytes("mc");
            Array.Copy(AppName, 0, app2.AppName, 0, AppName.Length);
            RID = new byte[] { 0xa0, 0x00, 0x00, 0x00, 0x04 };
            Array.Copy(RID, 0, app2.AID, 0, RID.Length);
            app2.AidLen = 0x05;
            app2.FloorLimit = 0x05F5E100; //100000000
            app2.Threshold = 50000;
            Array.Copy(version1, 0, app2.Version, 0, version1.Length);
            emv.addApp(app2);
            EMV_APPLIST app3 = new EMV_APPLIST();
            AppName = Encoding.ASCII.GetBytes("amex");
            Array.Copy(AppName, 0, app3.AppName, 0, AppName.Length);
            RID = new byte[] { 0xA0, 0x00, 0x00, 0x00, 0x25 };
            Array.Copy(RID, 0, app3.AID, 0, RID.Length);
            app3.AidLen = 0x05;
            app3.FloorLimit = 0x05F5E100;
            app3.Threshold = 50000;
            Array.Copy(version1, 0, app3.Version, 0, version1.Length);
            emv.addApp(app3);

            EMV_APPLIST app4 = new EMV_APPLIST();
            AppName = Encoding.ASCII.GetBytes("jcb");
            Array.Copy(AppName, 0, app4.AppName, 0, AppName.Length);
            RID = new byte[] { 0xA0, 0x00, 0x00, 0x00, 0x65 };
            Array.Copy(RID, 0, app4.AID, 0, RID.Length);
            app4.AidLen = 0x05;
            app4.FloorLimit = 0x05F5E100;
            app4.Threshold = 50000;
            Array.Copy(version1, 0, app4.Version, 0, version1.Length);
            emv.addApp(app4);

            EMV_APPLIST app11_1 = new EMV_APPLIST();
            AppName = Encoding.ASCII.GetBytes("unknown1");
            Array.Copy(AppName, 0, app11_1.AppName, 0, AppName.Length);
            RID = new byte[] { 0xA0, 0x00, 0x00, 0x01, 0x52 };
            Array.Copy(RID, 0, app11_1.AID, 0, RID.Length);
            app11_1.AidLen = 0x05;
            app11_1.FloorLimit = 0x05F5E100;
            app11_1.Threshold = 50000;
            Array.Copy(version3, 0, app11_1.Version, 0, version3.Length);
            emv.addApp(app11_1);

            EMV_APPLIST app12 = new EMV_APPLIST();
            AppName = Encoding.ASCII.GetBytes("unknown2");
            Array.Copy(AppName, 0, app12.AppName, 0, AppName.Length);
            RID = new byte[] { 0xA0, 0x00, 0x00, 0x04, 0x94 };
            Array.Copy(RID, 0, app12.AID, 0, RID.Length);
            app12.AidLen = 0x05;
            app12.FloorLimit = 0x05F5E100;
            app12.Threshold = 50000;
            Array.Copy(version1, 0, app12.Version, 0, version1.Length);
            emv.addApp(app12);

            EMV_APPLIST app13 = new EMV_APPLIST();
            AppName = Encoding.ASCII.GetBytes("unknown3");
            Array.Copy(AppName, 0, app13.AppName, 0, AppName.Length);
            RID = new byte[] { 0xA0, 0x00, 0x00, 0x05, 0x37 };
            Array.Copy(RID, 0, app13.AID, 0, RID.Length);
            app13.AidLen = 0x05;
            app13.FloorLimit = 0x05F5E100;
            app13.Threshold = 50000;
            Array.Copy(version1, 0, app13.Version, 0, version1.Length);
            emv.addApp(app13);

            EMV_APPLIST app14 = new EMV_APPLIST();
            AppName = Encoding.ASCII.GetBytes("discover");
            Array.Copy(AppName, 0, app14.AppName, 0, AppName.Length);
            RID = new byte[] { 0xA0, 0x00, 0x00, 0x03, 0x24 };
            Array.Copy(RID, 0, app14.AID, 0, RID.Length);
            app14.AidLen = 0x05;
            app14.FloorLimit = 0x05F5E100;
            app14.Threshold = 50000;
            Array.Copy(version1, 0, app14.Version, 0, version1.Length);
            emv.addApp(app14);

            EMV_APPLIST app15 = new EMV_APPLIST();
            AppName = Encoding.ASCII.GetBytes("diners");
            Array.Copy(AppName, 0, app15.AppName, 0, AppName.Length);
            // The registered entries "unknown1" and "diners" carry the same five AID bytes,
            // version, floor limit and threshold; they differ only in name.
            RID = new byte[] { 0xA0, 0x00, 0x00, 0x01, 0x52 };
            Array.Copy(RID, 0, app15.AID, 0, RID.Length);
            app15.AidLen = 0x05;
            app15.FloorLimit = 0x05F5E100;
            app15.Threshold = 50000;
            Array.Copy(version3, 0, app15.Version, 0, version3.Length);
            emv.addApp(app15);

            EMV_APPLIST app16 = new EMV_APPLIST();
            AppName = Encoding.ASCII.GetBytes("interac");
            Array.Copy(AppName, 0, app16.AppName, 0, AppName.Length);
            RID = new byte[] { 0xA0, 0x00, 0x00, 0x02, 0x77 };
            Array.Copy(RID, 0, app16.AID, 0, RID.Length);
            app16.AidLen = 0x05;
            app16.FloorLimit = 0x05F5E100;
            app16.Threshold = 50000;
            Array.Copy(version1, 0, app16.Version, 0, version1.Length);
            emv.addApp(app16);
            // getParameter makes this a read-modify-write, so every EMV_PARAM field not assigned
            // below keeps the value the kernel returned.
            EMV_PARAM param = emv.getParameter();
            // The copy lengths are fixed at 15 and 8 bytes. A replacement merchant or terminal
            // string shorter than that makes Array.Copy throw, and a longer one is cut to that
            // length.
            Array.Copy(Encoding.ASCII.GetBytes("111111111111111"), 0, param.MerchId, 0, 15);
            Array.Copy(Encoding.ASCII.GetBytes("12345678"), 0, param.TermId, 0, 8);
            byte[] countryCode = { 0x03, 0x56 };
            byte[] transCurrCode = { 0x03, 0x56 };
            // "NE" gives 0x31, "N1" gives 0x01 and "N2" gives 0x21. Any other txnType leaves
            // TransType at the value getParameter returned. The same "N1" string also turns on the
            // floor-limit and TVR changes in emvProc.
            if (txnType == "NE")
            {
                param.TransType = 0x31;
            }
            else if (txnType == "N1")
            {
                param.TransType = 0x01;
            }
            else if (txnType == "N2")
            {
                param.TransType = 0x21;
            }
            Array.Copy(countryCode, 0, param.CountryCode, 0, 2);
            Array.Copy(transCurrCode, 0, param.TransCurrCode, 0, 2);
            try
            {
                param.TerminalType = 0x11;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // emvProc writes these same three capability bytes into tag 9F33 after card
            // authentication, so both places must be changed together to stay equal.
            byte[] Capability = { 0x60, 0x40, 0x20 };
            Array.Copy(Capability, 0, param.Capability, 0, 3);
            try
            {
                byte[] MerchCateCode = { 0x60, 0x12 };
                Array.Copy(MerchCateCode, 0, param.MerchCateCode, 0, 2);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            Log("Inside  emvPreProc/bfr setParameter");
            emv.setParameter(param);
            Log("Inside  emvPreProc/after setParameter");           
            // The amount is left-padded to twelve digits before the BCD conversion, so 1500
            // becomes "000000001500". An int has at most ten digits, so the padding never cuts
            // digits, but a negative amount keeps its '-' inside the padded text, as in
            // "0000000000-5".
            byte[] Amount = EMV_Card.Utils.str2Bcd(Convert.ToString(iTxnAmt).PadLeft(12, '0'));
            emv.setTLVData(0x9F02, Amount);
            // Set last, once the stored amount the callbacks read is in place. From here on, the
            // kernel can call back into this instance while emvProc runs.
            emv.setCallbackHandler(this);
        }

        /// <summary>
        /// BitConverter gives text such as "0A-1B", and removing the dashes leaves uppercase
        /// "0A1B". An empty array gives "", and null throws ArgumentNullException.
        /// </summary>
        public string ByteArrayToHexString(byte[] byteArray)
        {
            string hex = BitConverter.ToString(byteArray);
            return hex.Replace("-", "");
        }
        /// <summary>
        /// Parses hex text two characters at a time, and odd-length text gets a leading '0', so
        /// "123" becomes {0x01,0x23}. Any failure, including a non-hex character or null input, is
        /// caught and turned into a null return, which the callers in this class do not test for.
        /// </summary>
        public byte[] StringToByteArray(String hex)
        {
            try
            {
                if ((hex.Length % 2) != 0)
                {
                    hex = '0' + hex;
                }
                return Enumerable.Range(0, hex.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray();
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// onWaitAppSel and onCandAppSel return 0 on every call, without looking at the try count
        /// or the offered list.
        /// </summary>
        public int onWaitAppSel(int tryCnt, int appNum, EMV_APPLIST[] apps)
        {
            return 0;
        }

        public int onCandAppSel(int tryCnt, int appNum, EMV_CANDLIST[] apps)
        {
            return 0;
        }

        /// <summary>
        /// Fills the first two slots, so 1500 gives "1500" and "0". The amts array therefore needs
        /// at least two elements, and the second slot is "0" on every call.
        /// </summary>
        public int onInputAmount(string[] amts)
        {
            amts[0] = iTxnAmt.ToString();
            amts[1] = "0";
            return 0;
        }

        /// <summary>
        /// pinFlag 0 (logged as no PIN) and 1 (logged as online PIN) both return 0 without
        /// collecting anything; the PIN block is taken later by getPinBlock. For pinFlag 2,
        /// pinStatus 1 returns -8, pinStatus 3 returns -7 and any other status returns 0. Any
        /// pinFlag outside 0 to 2 returns -7.
        /// </summary>
        public int onGetHolderPwd(int pinFlag, int tryFlag, int remainCnt, int pinStatus)
        {
            Log("inside onGetHolderPwd");
            if (pinFlag == 0)
            {
                Log("no pin required");
                return 0;
            }
            else if (pinFlag == 1)
            {
                Log("online pin");
                return 0;
            }
            else if (pinFlag == 2)
            {

                Log("offline pin");
                if (pinStatus == 1)
                {
                    return -8;
                }
                else if (pinStatus == 3)
                {
                    return -7;
                }
                else
                {
                    return 0;
                }

            }
            return -7;
        }

        /// <summary>
        /// Returns 1 on every call.
        /// </summary>
        public int onReferProc()
        {
            return 1;
        }

        /// <summary>
        /// Returns 3, the same number this class uses for ONLINEDECLINED, and leaves respCode,
        /// authCode, authData and script untouched. The host's answer reaches the kernel through
        /// setField55Data instead.
        /// </summary>
        public int onOnlineProc(byte[] respCode, byte[] authCode, byte[] authData, byte[] script)
        {
            return 3;
        }

        public void onAdviceProc()
        {
        }

        public void onVerifyPinOk()
        {
        }

        /// <summary>
        /// Returns -1 for every tag, whatever its length or value.
        /// </summary>
        public int onUnknownTLVData(short tag, int len, byte[] value)
        {
            return -1;
        }

        /// <summary>
        /// onCertVerify and onSetParam return 0 on every call.
        /// </summary>
        public int onCertVerify()
        {
            return 0;
        }

        public int onSetParam()
        {            
            return 0;
        }
        /// <summary>
        /// Static, so every instance of the class receives into this one 10 KiB buffer; startTrans
        /// reads only its first byte.
        /// </summary>
        private static byte[] respBuffer = new byte[10 * 1024];

        /// <summary>
        /// Packs authAmt and cashBackAmt into an eight-byte command at offsets 0 and 4, sends it as
        /// EMV_TRANSFLOW, and returns the response code followed by the first response byte.
        /// emvProc treats these two values as the transaction result and acType.
        /// </summary>
        public int[] startTrans(int authAmt, int cashBackAmt)
        {
            RespCode respCode = new RespCode();
            byte[] cmd = new byte[8];
            EMV_Card.Utils.int2ByteArray(authAmt, cmd, 0);
            EMV_Card.Utils.int2ByteArray(cashBackAmt, cmd, 4);

            // The receive timeout is saved here and put back in finally, so it is restored even
            // when sendRecv throws.
            int old = cfg.receiveTimeout;
            try
            {
                proto.sendRecv(Cmd.CmdType.EMV_TRANSFLOW, cmd, respCode, respBuffer);
            }
            finally
            {
                cfg.receiveTimeout = old;
            }
            return new int[] { respCode.code, respBuffer[0] };
        }

        /// <summary>
        /// Drops the first four characters and the last one, puts '0' in front of each remaining
        /// character, and left-pads the result to 32 characters. For example, "ABCD123F" gives
        /// "123", then "010203", then 26 zeros followed by "010203". Input shorter than five
        /// characters throws from Substring, and a digit string that already reaches 32 characters
        /// makes the method return "".
        /// </summary>
        private string ParseCardNumber(string sCardNumber)
        {
            string sParsed = "";
            string sDigit = "";
            try
            {
                string sWithoutPrefix = sCardNumber.Substring(4);
                string sTrimmed = sWithoutPrefix.Substring(0, sWithoutPrefix.Length - 1);
                StringBuilder sbDigits = new StringBuilder();
                char[] cDigits = sTrimmed.ToCharArray();
                foreach (char cDigit in cDigits)
                {
                    sDigit = "0" + cDigit;
                    sbDigits.Append(sDigit);
                }
                if (sbDigits.Length < 32)
                {
                    sParsed = sbDigits.ToString().PadLeft(32, '0');
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return sParsed;
        }

        /// <summary>
        /// Reads card data in three passes. Tag 57 gives track 2, the PAN and a masked PAN; tag
        /// 5F20 gives the cardholder name and a built track 1; each tag in the fixed list of 25
        /// then becomes a "TAG:value" entry, and the entries are joined with '|'. An EmvException
        /// while reading 57 or 5F20 is caught, and that pass skips the tag. The PIN block is
        /// collected last, so the PIN prompt appears during this call.
        /// </summary>
        public string emvGetTags_V1()
        {
            try
            {
                int[] tags = { 0x9F02, 0x9F03, 0x9F26, 0x9F06, 0x82, 0x9F36, 0x9F07, 0x9F27, 0x9F34, 0x84, 0x9F1E, 0x9F10, 0x9F33, 0x9F1A, 0x9F35, 0x95, 0x9A, 0x9C, 0x9F37, 0x9F2A, 0x5F26, 0x5F2A, 0x5F34, 0x9F08, 0x9F09 };
                string[] tagValues = new string[tags.Length];
                string[] tagEntries = new string[tags.Length];
                int[] trackTags = { 0x57 };
                List<int> missingTags = new List<int>();
                try
                {
                    for (int i = 0; i < trackTags.Length; i++)
                    {
                        try
                        {
                            DataWithEncryptionMode trackData = emv.getTLVData(trackTags[i], default(EncryptionMode), 0);
                            tagValues[i] = Encoding.ASCII.GetString(trackData.data);
                            tagEntries[i] = "Tag:" + tags[i] + "------Len:" + trackData.data.Length + "------Val:" + tagValues[i];
                            // Records whether the kernel reported the data in
                            // default(EncryptionMode), the mode that was requested; the name pass
                            // below overwrites this value.
                            isTrackClear = trackData.encMode == default(EncryptionMode);
                            // Tag 57 holds packed digits: D separates PAN and expiry, F pads the
                            // end. The track text takes '=' as its separator.
                            sTrack2Data = ByteArrayToHexString(trackData.data).Replace('D', '=').TrimEnd('F');
                            // Every 'D' nibble becomes '=', not only the separator, and only
                            // trailing 'F's are trimmed. For example, "12345678901234D9999F" gives
                            // track "12345678901234=9999" and PAN "12345678901234".
                            sCardNumber = extractPan(sTrack2Data);
                            if (sCardNumber != null && sCardNumber != "")
                            {
                                try
                                {
                                    // The mask always uses six X, so "12345678901234" becomes
                                    // "123456XXXXXX1234". A PAN shorter than six characters throws
                                    // from Substring, and one of six to nine characters makes the
                                    // shown digits overlap.
                                    string sFirstSix = sCardNumber.Substring(0, 6);
                                    string sLastFour = sCardNumber.Substring(sCardNumber.Length - 4);
                                    sDisplayCardNumber = sFirstSix + "XXXXXX" + sLastFour;
                                }
                                catch (Exception ex)
                                {
                                    throw ex;
                                }
                            }
                        }
                        catch (EmvException)
                        {
                            missingTags.Add(trackTags[i]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                int[] nameTags = { 0x5F20 };
                try
                {
                    for (int i = 0; i < nameTags.Length; i++)
                    {
                        try
                        {
                            DataWithEncryptionMode nameData = emv.getTLVData(nameTags[i], default(EncryptionMode), 0);
                            tagValues[i] = Encoding.ASCII.GetString(nameData.data);
                            tagEntries[i] = "Tag:" + tags[i] + "------Len:" + nameData.data.Length + "------Val:" + tagValues[i];
                            if (nameData != null)
                            {
                                isTrackClear = nameData.encMode == default(EncryptionMode);
                                sCustomerName = Encoding.ASCII.GetString(nameData.data);
                                // Slashes are removed rather than replaced, and outer spaces are
                                // trimmed, so "AB/CD " becomes "ABCD".
                                sCustomerName = sCustomerName.Replace("/", "").Trim();
                            }
                            // With PAN "12345678901234" and track 2 "12345678901234=9999",
                            // Substring(15) yields "9999", and track 1 becomes
                            // "B12345678901234^ABCD^9999" followed by eleven zeros. If tag 57 was
                            // not read, sTrack2Data is still "", so Substring(1) throws
                            // ArgumentOutOfRangeException; that escapes the EmvException catch and
                            // ends the method.
                            try
                            {
                                // Track 1 is built from the PAN, the name with '/' removed, and
                                // track 2 from behind its separator, padded with eleven zeros.
                                sTrack1Data = "B" + sCardNumber + "^" + sCustomerName + "^" + sTrack2Data.Substring(sCardNumber.Length + 1) + "00000000000";
                            }
                            catch (Exception ex)
                            {
                                throw ex;
                            }
                        }
                        catch (EmvException)
                        {
                            missingTags.Add(trackTags[i]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                // Third pass over the 25 listed tags. Any exception on a tag is caught, so an
                // unreadable tag never ends the method.
                for (int i = 0; i < tags.Length; i++)
                {
                    try
                    {
                        DataWithEncryptionMode tagData = emv.getTLVData(tags[i], default(EncryptionMode), 0);
                        if (tags[i] == 0x57 || tags[i] == 0x5F20)
                        {
                            tagValues[i] = Encoding.UTF8.GetString(tagData.data);
                            tagEntries[i] = string.Format("{0:X}", tags[i]) + ":" + tagValues[i];
                        }
                        else if (tags[i] == 0x9F02)
                        {
                            tagValues[i] = ByteArrayToString(tagData.data);
                            tagEntries[i] = string.Format("{0:X}", tags[i]) + ":" + tagValues[i];
                        }
                        else
                        {
                            tagValues[i] = ByteArrayToString(tagData.data);
                            // The tag number prints in uppercase hex without leading zeros and its
                            // value in lowercase hex, so tag 0x9F36 holding {0x00,0x1A} gives
                            // "9F36:001a".
                            tagEntries[i] = string.Format("{0:X}", tags[i]) + ":" + tagValues[i];
                        }
                    }
                    catch (Exception)
                    {
                        // Only 9F03, 9F2A and 5F26 get a fallback when unreadable: twelve zeros
                        // for 9F03 and an empty value for the other two. Any other unreadable tag
                        // leaves its slot null.
                        if (tags[i] == 0x9F03)
                        {
                            tagEntries[i] = string.Format("{0:X}", tags[i]) + ":000000000000";
                        }
                        else if (tags[i] == 0x9F2A)
                        {
                            tagEntries[i] = string.Format("{0:X}", tags[i]) + ":";
                        }
                        else if (tags[i] == 0x5F26)
                        {
                            tagEntries[i] = string.Format("{0:X}", tags[i]) + ":";
                        }
                    }
                }
                // string.Join writes a null slot as an empty string, so an unreadable tag without
                // a fallback shows up as two pipes in a row, as in "82:1c00||9F07:ff00".
                string sTLVString = string.Join("|", tagEntries);
                // getPinBlock runs before the string is returned, so sFinalData already holds the
                // PIN block when ProcessEMVCard copies it.
                getPinBlock();
                return sTLVString;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Beeps, shows the PIN prompt and asks PedManager for a PIN block built with the PAN bytes
        /// from sCardNumber. It stores the block's uppercase hex in sFinalData and clears the
        /// screen once a non-empty result arrives. sCardNumber must already be set by
        /// emvGetTags_V1; if tag 57 was unreadable it is still "" and the PAN bytes are empty.
        /// </summary>
        public void getPinBlock()
        {
            try
            {
                BaseSystemManager baseSystem = new BaseSystemManager();
                PedManager ped = new PedManager();
                baseSystem.beepF(6, 1000);
                // The PAN characters themselves become the bytes, not packed digits, so "1234"
                // gives {0x31,0x32,0x33,0x34}.
                byte[] panData = Encoding.UTF8.GetBytes(sCardNumber);
                byte[] verInfo = baseSystem.readVerInfo();
                verInfo[2].ToString();
                ui.scrShowText("Please enter PIN");
                encpindata = ped.pedGetPinBlock(1, "4", panData, 0, 100000);
                sFinalData = ByteArrayToHexString(encpindata);
                // An empty result leaves the PIN prompt on the screen.
                if (sFinalData != null && sFinalData != "")
                {
                    ui.scrCls();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the text before the first '='. Text with no '=' comes back whole and "" stays
        /// "", so the result is never null.
        /// </summary>
        private string extractPan(string track)
        {
            return track.Split('=')[0];
        }

        /// <summary>
        /// Runs the card side of the transaction in a fixed order: application selection, reading
        /// application data, adding a key chosen from the first five AID bytes and the tag 8F
        /// index, card authentication, setting the capability, version and date tags, the "N1"
        /// adjustments, and then the transaction flow through startTrans. A nonzero appSelect
        /// result is returned at once; otherwise the method returns startTrans's first result.
        /// </summary>
        public int emvProc(string stxnType)
        {
            Log("Inside  emvProc");
            new BaseSystemManager().beep();
            int selectResult;
            if ((selectResult = emv.appSelect(0, 0, 1)) != 0)
            {
                Log("Inside  emvProc/after if:" + selectResult.ToString());
                return selectResult;
            }
            ui.scrCls();
            try
            {
                Log("Inside  emvProc/bfr  readAppData");
                emv.readAppData();
                Log("Inside  emvProc/after  readAppData");
            }
            catch (EmvException ex)
            {
                throw ex;
            }
            catch (IOException ex)
            {
                throw ex;
            }
            catch (ProtoException ex)
            {
                throw ex;
            }
            DataWithEncryptionMode amountData = emv.getTLVData(0x9F02, default(EncryptionMode), 0);
            if (amountData != null)
            {
                ByteArrayToString(amountData.data);
            }
            // The first byte of tag 8F becomes the key index that AddCapk receives below.
            byte capkIndex = 0;
            try
            {
                DataWithEncryptionMode capkIndexData = emv.getTLVData(0x8F, default(EncryptionMode), 0);
                if (capkIndexData != null)
                {
                    ByteArrayToString(capkIndexData.data);
                    capkIndex = capkIndexData.data[0];
                }
            }
            catch (IOException ex)
            {
                throw ex;
            }
            catch (ProtoException ex)
            {
                throw ex;
            }
            catch (EmvException ex)
            {
                throw ex;
            }
            byte[] rid = new byte[5];
            try
            {
                DataWithEncryptionMode aidData = emv.getTLVData(0x9F06, default(EncryptionMode), 0);
                if (aidData != null)
                {
                    // sAID is lowercase hex from ByteArrayToString, which is why the comparisons
                    // below use lowercase literals; uppercase hex from ByteArrayToHexString would
                    // match none of them. An AID shorter than five bytes makes the Array.Copy into
                    // rid throw ArgumentException.
                    sAID = ByteArrayToString(aidData.data);
                    Array.Copy(aidData.data, 0, rid, 0, 5);
                }
            }
            catch (IOException ex)
            {
                Log("Inside  exception" + ex);
                throw ex;
            }
            catch (ProtoException ex)
            {
                Log("Inside  emvProc/after  readAppData" + ex);
                throw ex;
            }
            catch (EmvException ex)
            {
                Log("Inside  emvProc/after  readAppData" + ex);
                throw ex;
            }
            EmvTest emvTest = new EmvTest();
            // The key for this card's RID and index is added before cardAuth runs.
            int capkResult = emvTest.AddCapk(EmvTest.dataOperType.DATA_OPER_SPECIFIC, rid, capkIndex);
            capkResult = emv.cardAuth();
            byte[] terminalCapability = { 0x60, 0x40, 0x20 };
            // These are the same three bytes as param.Capability in emvPreProc, so both must be
            // changed together to stay equal.
            emv.setTLVData(0x9F33, terminalCapability);
            byte[] appVersion = null;
            // Only an exact match on the whole AID picks one of the listed versions. Any other
            // AID, including a longer one that starts with a listed value, gets "0064", that is
            // {0x00,0x64}, the same bytes as version1 in emvPreProc.
            if (sAID == "a0000000031010")
            {
                appVersion = StringToByteArray("0096");
            }
            else if (sAID == "a0000000041010")
            {
                appVersion = StringToByteArray("0002");
            }
            else if (sAID == "a0000001523010")
            {
                appVersion = StringToByteArray("0001");
            }
            else
            {
                appVersion = StringToByteArray("0064");
            }
            emv.setTLVData(0x9F09, appVersion);
            // The six digits of the local date are parsed as hex pairs, so each two-digit field
            // lands unchanged in one byte; the text "123456" would become {0x12,0x34,0x56}.
            byte[] txnDate = StringToByteArray(DateTime.Now.ToString("yyMMdd"));
            emv.setTLVData(0x9A, txnDate);
            if (stxnType == "N1")
            {
                // For "N1" the floor limit is set to four zero bytes and fixed bits are added to
                // the kernel's TVR, whose own results stay, before it runs the transaction flow.
                byte[] floorLimit = new byte[4];
                emv.setTLVData(0x9F1B, floorLimit);
                // The fixed bits are ORed in, so a kernel TVR of {0x00,0x00,0x00,0x08,0x00}
                // becomes {0x80,0x00,0x04,0x88,0x00}. A kernel TVR shorter than five bytes makes
                // the loop throw IndexOutOfRangeException.
                byte[] tvr = { 0x80, 0x00, 0x04, 0x80, 0x00 };
                byte[] kernelTvr = emv.getTLVData(0x95, default(EncryptionMode), 0).data;
                for (int i = 0; i < tvr.Length; i++)
                {
                    tvr[i] |= kernelTvr[i];
                }
                emv.setTLVData(0x95, tvr);
            }
            Log("Inside  emvProc/bfr  startTrans:" + iTxnAmt.ToString());
            // The cashback amount is always 0 here, and the authorised amount is the same iTxnAmt
            // that went into tag 9F02.
            int[] transResult = startTrans(iTxnAmt, 0);
            Log("Inside  emvProc/bfr  emvGetAndPrintResult");
            emvGetAndPrintResult(transResult[0], transResult[1]);
            Log("Inside  emvProc/after  emvGetAndPrintResult");
            // Returns transResult[0] when it is nonzero; otherwise it returns selectResult, which
            // is 0 after the appSelect check passed.
            if (transResult[0] != 0)
            {
                selectResult = transResult[0];
            }
            return selectResult;
        }

        /// <summary>
        /// Only logs TVR, TSI, CVM, version, cryptogram and unpredictable number. A missing tag
        /// ends the logging, not the transaction.
        /// </summary>
        private void emvGetAndPrintResult(int result, int acType)
        {
            Log("emvGetAndPrintResult transResult = " + result);
            Log("emvGetAndPrintResult AcType = " + acType);
            try
            {
                DataWithEncryptionMode tvrData = emv.getTLVData(0x95, default(EncryptionMode), 0);
                if (tvrData != null)
                {
                    Log("emvGetAndPrintResult tvr = " + ByteArrayToHexString(tvrData.data));
                }
                DataWithEncryptionMode tsiData = emv.getTLVData(0x9B, default(EncryptionMode), 0);
                if (tsiData != null)
                {
                    Log("emvGetAndPrintResult tsi = " + ByteArrayToHexString(tsiData.data));
                }
                DataWithEncryptionMode cvmData = emv.getTLVData(0x9F34, default(EncryptionMode), 0);
                if (cvmData != null)
                {
                    Log("emvGetAndPrintResult cvm = " + ByteArrayToHexString(cvmData.data));
                }
                DataWithEncryptionMode appVersionData = emv.getTLVData(0x9F09, default(EncryptionMode), 0);
                if (appVersionData != null)
                {
                    Log("emvGetAndPrintResult appversion = " + ByteArrayToHexString(appVersionData.data));
                }
                DataWithEncryptionMode cryptogramData = emv.getTLVData(0x9F26, default(EncryptionMode), 0);
                if (cryptogramData != null)
                {
                    Log("emvGetAndPrintResult 9f26 = " + ByteArrayToHexString(cryptogramData.data));
                }
                DataWithEncryptionMode unpredictableData = emv.getTLVData(0x9F37, default(EncryptionMode), 0);
                if (unpredictableData != null)
                {
                    Log("emvGetAndPrintResult 9f37 = " + ByteArrayToHexString(unpredictableData.data));
                }
                // The CVM kind is the low six bits of the first byte of tag 9F34: 0x42 & 0x3F =
                // 0x02 logs online PIN, and 0x5E & 0x3F = 0x1E logs signature. If the read
                // returned null, accessing cvmData.data throws, and the catch below logs the
                // message instead.
                switch (cvmData.data[0] & 0x3F)
                {
                    case 0x01:
                    case 0x04:
                        Log("emvGetAndPrintResult offlin pin ");
                        break;
                    case 0x02:
                        Log("emvGetAndPrintResult online pin ");
                        break;
                    case 0x1E:
                        Log("emvGetAndPrintResult signature ");
                        break;
                    case 0x03:
                    case 0x05:
                        Log("emvGetAndPrintResult online pin plus signature ");
                        break;
                    case 0x1F:
                        Log("emvGetAndPrintResult no cvm ");
                        break;
                    default:
                        Log("emvGetAndPrintResult unkown cvm ");
                        break;
                }
            }
            catch (Exception ex)
            {
                Log("emvGetAndPrintResult " + ex.Message);
            }
        }

        /// <summary>
        /// Writes two lowercase hex digits per byte, so {0x9F,0x02} gives "9f02". An empty array
        /// gives "", and null throws NullReferenceException when ba.Length is read.
        /// </summary>
        public string ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
            {
                hex.AppendFormat("{0:x2}", b);
            }
            return hex.ToString();
        }

        public void Log(string sMessage)
        {
        }

        /// <summary>
        /// The last TLV string built by emvGetTags_V1, which ProcessEMVCard hands to the caller as
        /// sTLValue.
        /// </summary>
        private string sTLV = "";
        private String sTag72 = "";
        private string sTag9F5B = "";
        private string sTag91 = "";
        private String sAID = "";
        /// <summary>
        /// Uppercase hex of the PIN block from getPinBlock; it stays empty until PIN entry
        /// completes.
        /// </summary>
        private String sFinalData = "";
        private string sTrack1Data = "";
        private string sTrack2Data = "";
        private String sNewPinBlockData = "";
        /// <summary>
        /// PAN taken from tag 57 in emvGetTags_V1. getPinBlock turns its characters into the PAN
        /// bytes for the PIN block, and the masked copy goes into sDisplayCardNumber.
        /// </summary>
        private String sCardNumber = "";
        private String sParsedCardNumber = "";
        private String sDisplayCardNumber = "";
        private string sCustomerName = "";
        /// <summary>
        /// startTrans sends its EMV_TRANSFLOW command through proto and saves and restores the
        /// receive timeout held in cfg.
        /// </summary>
        private com.pax.mposapi.comm.Proto proto = com.pax.mposapi.comm.Proto.getInstance();
        private ConfigManager cfg = ConfigManager.getInstance();
        /// <summary>
        /// Each instance creates its own EmvManager, and every kernel call in this class goes
        /// through this field.
        /// </summary>
        private EmvManager emv = new EmvManager();
        private bool isTrackClear = true;
        private UIManager ui = new UIManager();
        
        /// <summary>
        /// Public static fields that are not readonly, so code anywhere can change them for all
        /// instances. Both declined values are 3 and ONLINEAPPROVED is 0; setField55Data passes the
        /// two online values to completeTrans.
        /// </summary>
        public static int OFFLINEAPPROVED = 1;
        public static int OFFLINEDECLINED = 3;
        public static int ONLINEAPPROVED = 0;
        public static int ONLINEDECLINED = 3;
        public static int EMV_SCRIPT_PROC_NORMAL = 0;
    }
}
