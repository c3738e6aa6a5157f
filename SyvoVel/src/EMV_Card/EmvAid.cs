/*
 * Builds a fixed table of ten payment application entries when an EmvAid is constructed, then lets
 * callers read, replace or search that table by AID. The constructor calls InitEmvApp, which fills
 * each entry by copying byte arrays into the buffers of a fresh EMV_APPLIST and then appends it.
 * Most of those arrays come from hex strings decoded by StringToByteArray; the first entry uses
 * literal byte arrays instead. GetSpecificApp scans the same list instance that the getter returns
 * and the setter replaces, so every caller shares one list. ByteArrayToString turns bytes back
 * into lowercase hex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.pax.mposapi.model;

namespace EMV_Card
{
    /// <summary>
    /// Builds the preset list of payment applications handed to the card reader. The list is filled
    /// once, in the constructor.
    /// </summary>
    public class EmvAid
    {
        /// <summary>
        /// The field initializer runs before the constructor body, so the list already exists when
        /// InitEmvApp appends to it. Entry order is the order of the Add calls, and GetSpecificApp
        /// returns the first match, so an earlier entry hides a later one with the same AID.
        /// </summary>
        private List<EMV_APPLIST> alEmvApp = new List<EMV_APPLIST>();
        private static String TAG = "EMV";

        /// <summary>
        /// Returns the live list, not a copy. Adding, removing or editing entries through this
        /// reference changes what GetSpecificApp finds.
        /// </summary>
        public List<EMV_APPLIST> getAlEmvApp()
        {
            return alEmvApp;
        }

        /// <summary>
        /// This replaces the list reference without copying it. Later changes made by the caller
        /// are visible here.
        /// </summary>
        public void setAlEmvApp(List<EMV_APPLIST> alEmvApp)
        {
            // Passing null here makes a later GetSpecificApp call throw a NullReferenceException
            // when it reads alEmvApp.Count.
            this.alEmvApp = alEmvApp;
        }

        public EmvAid()
        {
            // Any exception raised while the table is built leaves this constructor, so the caller
            // gets no EmvAid object at all.
            InitEmvApp();
        }

        /// <summary>
        /// Returns null when no entry matches, so callers must handle a missing application.
        /// </summary>
        public EMV_APPLIST GetSpecificApp(byte[] abAid)
        {
            // This is a linear scan in list order, and it stops at the first entry whose AID
            // matches.
            for (int i = 0; i < alEmvApp.Count; i++)
            {
                // SequenceEqual compares the whole AID array, including its length, and AidLen
                // plays no part. If item.AID is a buffer longer than the decoded AID, abAid must
                // have that same full length and the same trailing bytes to match. A null abAid
                // throws ArgumentNullException rather than returning null.
                if (alEmvApp[i].AID.SequenceEqual(abAid))
                {
                    return alEmvApp[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Esta es la carga de los parámetros que se le transfieren al pinpad para todas las aplicaciones EMV que se puedan dar. Visa, Visa Electron, Maestro, Amex,...
        /// </summary>
        /// <returns></returns>
        private void InitEmvApp()
        {
            // Each block ends by adding item and then creates a new EMV_APPLIST. That keeps list
            // entries as separate objects; reusing one instance would make every entry share the
            // last values.
            EMV_APPLIST item = new EMV_APPLIST();
            // Array.Copy throws ArgumentNullException if the source is null, so a null from
            // StringToByteArray aborts the whole list build.
            byte[] bRtnHexVal = new byte[]{};
            // All ten entries are built inside one try block, so a failure in any block stops
            // every block after it.
            try
            {
                // ASCII encoding yields one byte per character, so AppName must hold at least as
                // many bytes as the longest name copied into it later. That is 13 bytes for
                // "MASTER--MCHIP".
                byte[] nameByte = System.Text.Encoding.ASCII.GetBytes("pboc");
                // Array.Copy writes into arrays the EMV_APPLIST already holds. A destination that
                // is null or shorter than the source throws, and bytes past the copied length keep
                // their earlier values.
                System.Array.Copy(nameByte, 0, item.AppName, 0, nameByte.Length);

                // This first entry writes literal byte arrays instead of decoding hex strings, so
                // StringToByteArray cannot return null for it.
                bRtnHexVal = new byte[] { 0xA0, 0x00, 0x00, 0x03, 0x33 };
                System.Array.Copy(bRtnHexVal, 0, item.AID, 0, bRtnHexVal.Length);
                // This length is set by hand to match the five bytes copied above. Change the two
                // together.
                item.AidLen = 5;
                item.FloorLimit = 0;
                item.Threshold = 1;
                item.MaxTargetPer = 0;
                item.TargetPer = 0;

                // FloorLimitCheck is set to 1 in every one of the ten blocks.
                item.FloorLimitCheck = 1;
                // Each TAC array is 5 bytes long, so each TAC buffer is filled from index 0
                // through 4.
                byte[] DefTACDenial = { 0x00, 0x10, 0x00, 0x00, 0x00 };
                byte[] DefTACOnline = { 0xD8, 0x40, 0x04, 0xF8, 0x00 };
                byte[] DefTACDefault = { 0xD8, 0x40, 0x00, 0xA8, 0x00 };

                System.Array.Copy(DefTACDenial, 0, item.TACDenial, 0, DefTACDenial.Length);
                System.Array.Copy(DefTACOnline, 0, item.TACOnline, 0, DefTACOnline.Length);
                System.Array.Copy(DefTACDefault, 0, item.TACDefault, 0, DefTACDefault.Length);

                // This entry writes six bytes into AcquierId. The later entries copy a single byte
                // from "00", so they set only index 0.
                byte[] bAcquierId = { 1, 2, 3, 4, 5, 6 };
                System.Array.Copy(bAcquierId, 0, item.AcquierId, 0, bAcquierId.Length);

                byte[] DDOL = { 0x03, 0x9F, 0x37, 0x04 };
                System.Array.Copy(DDOL, 0, item.dDOL, 0, DDOL.Length);

                // At 16 bytes, this is the longest array copied into tDOL anywhere in the method.
                byte[] TDOL = { 0x0F, 0x9F, 0x02, 0x06, 0x5F, 0x2A, 0x02, 0x9A, 0x03, 0x9C, 0x01, 0x95, 0x05, 0x9F, 0x37, 0x04 };
                System.Array.Copy(TDOL, 0, item.tDOL, 0, TDOL.Length);

                // The list stores the reference, so the next block has to switch to a new
                // EMV_APPLIST before writing again.
                alEmvApp.Add(item);

                item = new EMV_APPLIST();
                nameByte = System.Text.Encoding.ASCII.GetBytes("VSDC");
                System.Array.Copy(nameByte, 0, item.AppName, 0, nameByte.Length);
                bRtnHexVal = StringToByteArray("A0000000031010");
                System.Array.Copy(bRtnHexVal, 0, item.AID, 0, bRtnHexVal.Length);
                // The length is derived from the decoded bytes. For example, "A0000000031010" is
                // 14 hex characters, which gives 7 bytes, so AidLen is 7.
                item.AidLen = (byte)bRtnHexVal.Length;
                item.FloorLimit = 1;
                item.Threshold = 1;
                item.MaxTargetPer = 0;
                item.TargetPer = 0;
                // SelFlag is assigned from this entry onward. The first entry never sets it, so it
                // keeps whatever value EMV_APPLIST starts with.
                item.SelFlag = 0;
                item.FloorLimitCheck = 1;
                // Ten hex characters decode to 5 bytes. These are the same five bytes as
                // DefTACDenial in the first entry, while the TACOnline bytes below differ from
                // DefTACOnline in their third byte.
                bRtnHexVal = StringToByteArray("0010000000");
                System.Array.Copy(bRtnHexVal, 0, item.TACDenial, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("D84000F800");
                System.Array.Copy(bRtnHexVal, 0, item.TACOnline, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("D84000A800");
                System.Array.Copy(bRtnHexVal, 0, item.TACDefault, 0, bRtnHexVal.Length);
                // "00" decodes to the one-byte array {0x00}, so only AcquierId[0] is written and
                // the rest of the buffer keeps its earlier contents.
                bRtnHexVal = StringToByteArray("00");
                System.Array.Copy(bRtnHexVal, 0, item.AcquierId, 0, bRtnHexVal.Length);
                // This string has 22 hex characters, which decode to 11 bytes. The dDOL buffer
                // must therefore hold at least 11 bytes.
                bRtnHexVal = StringToByteArray("9F37049F47018F019F3201");
                System.Array.Copy(bRtnHexVal, 0, item.dDOL, 0, bRtnHexVal.Length);
                // "9F0802" decodes to 3 bytes, and every block from here to the end copies this
                // same tDOL.
                bRtnHexVal = StringToByteArray("9F0802");
                System.Array.Copy(bRtnHexVal, 0, item.tDOL, 0, bRtnHexVal.Length);
                alEmvApp.Add(item);

                item = new EMV_APPLIST();
                // This block differs from the previous one only in its name, its AID and a
                // Threshold of 500 instead of 1.
                nameByte = System.Text.Encoding.ASCII.GetBytes("ELECTRON");
                System.Array.Copy(nameByte, 0, item.AppName, 0, nameByte.Length);
                bRtnHexVal = StringToByteArray("A0000000032010");
                System.Array.Copy(bRtnHexVal, 0, item.AID, 0, bRtnHexVal.Length);
                item.AidLen = (byte)bRtnHexVal.Length;
                item.FloorLimit = 1;
                item.Threshold = 500;
                item.MaxTargetPer = 0;
                item.TargetPer = 0;
                item.SelFlag = 0;
                item.FloorLimitCheck = 1;
                bRtnHexVal = StringToByteArray("0010000000");
                System.Array.Copy(bRtnHexVal, 0, item.TACDenial, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("D84000F800");
                System.Array.Copy(bRtnHexVal, 0, item.TACOnline, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("D84000A800");
                System.Array.Copy(bRtnHexVal, 0, item.TACDefault, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("00");
                System.Array.Copy(bRtnHexVal, 0, item.AcquierId, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("9F37049F47018F019F3201");
                System.Array.Copy(bRtnHexVal, 0, item.dDOL, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("9F0802");
                System.Array.Copy(bRtnHexVal, 0, item.tDOL, 0, bRtnHexVal.Length);
                alEmvApp.Add(item);

                item = new EMV_APPLIST();
                nameByte = System.Text.Encoding.ASCII.GetBytes("MASTER--MCHIP");
                System.Array.Copy(nameByte, 0, item.AppName, 0, nameByte.Length);
                // Unlike the entries around it, this one uses a FloorLimit of 0, and it is the
                // only one that also fills Version.
                bRtnHexVal = StringToByteArray("A0000000041010");
                System.Array.Copy(bRtnHexVal, 0, item.AID, 0, bRtnHexVal.Length);
                item.AidLen = (byte)bRtnHexVal.Length;
                item.FloorLimit = 0;
                item.Threshold = 500;
                item.MaxTargetPer = 0;
                item.TargetPer = 0;
                item.SelFlag = 0;
                item.FloorLimitCheck = 1;
                bRtnHexVal = StringToByteArray("0000000000");
                // Version is set only for this entry and left untouched for the others.
                byte[] nVersion = StringToByteArray("0002");
                System.Array.Copy(nVersion, 0, item.Version, 0, nVersion.Length);
                System.Array.Copy(bRtnHexVal, 0, item.TACDenial, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("F850BCF800");
                System.Array.Copy(bRtnHexVal, 0, item.TACOnline, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("F850ACA000");
                System.Array.Copy(bRtnHexVal, 0, item.TACDefault, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("00");
                System.Array.Copy(bRtnHexVal, 0, item.AcquierId, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("9F37049F47018F019F3201");
                System.Array.Copy(bRtnHexVal, 0, item.dDOL, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("9F0802");
                System.Array.Copy(bRtnHexVal, 0, item.tDOL, 0, bRtnHexVal.Length);
                alEmvApp.Add(item);

                item = new EMV_APPLIST();
                // Apart from name and AID, this block matches the previous one except for
                // FloorLimit 1 and the absence of a Version copy.
                nameByte = System.Text.Encoding.ASCII.GetBytes("CIRRUS");
                System.Array.Copy(nameByte, 0, item.AppName, 0, nameByte.Length);
                bRtnHexVal = StringToByteArray("A0000000046000");
                System.Array.Copy(bRtnHexVal, 0, item.AID, 0, bRtnHexVal.Length);
                item.AidLen = (byte)bRtnHexVal.Length;
                item.FloorLimit = 1;
                item.Threshold = 500;
                item.MaxTargetPer = 0;
                item.TargetPer = 0;
                item.SelFlag = 0;
                item.FloorLimitCheck = 1;
                bRtnHexVal = StringToByteArray("0000000000");
                System.Array.Copy(bRtnHexVal, 0, item.TACDenial, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("F850BCF800");
                System.Array.Copy(bRtnHexVal, 0, item.TACOnline, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("F850ACA000");
                System.Array.Copy(bRtnHexVal, 0, item.TACDefault, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("00");
                System.Array.Copy(bRtnHexVal, 0, item.AcquierId, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("9F37049F47018F019F3201");
                System.Array.Copy(bRtnHexVal, 0, item.dDOL, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("9F0802");
                System.Array.Copy(bRtnHexVal, 0, item.tDOL, 0, bRtnHexVal.Length);
                alEmvApp.Add(item);

                item = new EMV_APPLIST();
                // An empty name copies zero bytes, so AppName keeps whatever it already held.
                nameByte = System.Text.Encoding.ASCII.GetBytes("");
                System.Array.Copy(nameByte, 0, item.AppName, 0, nameByte.Length);
                // This block and the next one share every parameter with the block above and
                // differ from each other only in the decoded AID.
                bRtnHexVal = StringToByteArray("A0000000046010");
                System.Array.Copy(bRtnHexVal, 0, item.AID, 0, bRtnHexVal.Length);
                item.AidLen = (byte)bRtnHexVal.Length;
                item.FloorLimit = 1;
                item.Threshold = 500;
                item.MaxTargetPer = 0;
                item.TargetPer = 0;
                item.SelFlag = 0;
                item.FloorLimitCheck = 1;
                bRtnHexVal = StringToByteArray("0000000000");
                System.Array.Copy(bRtnHexVal, 0, item.TACDenial, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("F850BCF800");
                System.Array.Copy(bRtnHexVal, 0, item.TACOnline, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("F850ACA000");
                System.Array.Copy(bRtnHexVal, 0, item.TACDefault, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("00");
                System.Array.Copy(bRtnHexVal, 0, item.AcquierId, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("9F37049F47018F019F3201");
                System.Array.Copy(bRtnHexVal, 0, item.dDOL, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("9F0802");
                System.Array.Copy(bRtnHexVal, 0, item.tDOL, 0, bRtnHexVal.Length);
                alEmvApp.Add(item);

                item = new EMV_APPLIST();
                // Like the block above, this entry writes no name bytes, so the two entries can be
                // told apart only by AID.
                nameByte = System.Text.Encoding.ASCII.GetBytes("");
                System.Array.Copy(nameByte, 0, item.AppName, 0, nameByte.Length);
                bRtnHexVal = StringToByteArray("A0000000042203");
                System.Array.Copy(bRtnHexVal, 0, item.AID, 0, bRtnHexVal.Length);
                item.AidLen = (byte)bRtnHexVal.Length;
                item.FloorLimit = 1;
                item.Threshold = 500;
                item.MaxTargetPer = 0;
                item.TargetPer = 0;
                item.SelFlag = 0;
                item.FloorLimitCheck = 1;
                bRtnHexVal = StringToByteArray("0000000000");
                System.Array.Copy(bRtnHexVal, 0, item.TACDenial, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("F850BCF800");
                System.Array.Copy(bRtnHexVal, 0, item.TACOnline, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("F850ACA000");
                System.Array.Copy(bRtnHexVal, 0, item.TACDefault, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("00");
                System.Array.Copy(bRtnHexVal, 0, item.AcquierId, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("9F37049F47018F019F3201");
                System.Array.Copy(bRtnHexVal, 0, item.dDOL, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("9F0802");
                System.Array.Copy(bRtnHexVal, 0, item.tDOL, 0, bRtnHexVal.Length);
                alEmvApp.Add(item);

                item = new EMV_APPLIST();
                nameByte = System.Text.Encoding.ASCII.GetBytes("AMEX");
                System.Array.Copy(nameByte, 0, item.AppName, 0, nameByte.Length);
                // This is 12 hex characters, which decodes to 6 bytes, so AidLen is 6 here rather
                // than 7.
                bRtnHexVal = StringToByteArray("A00000002501");
                System.Array.Copy(bRtnHexVal, 0, item.AID, 0, bRtnHexVal.Length);
                item.AidLen = (byte)bRtnHexVal.Length;
                item.FloorLimit = 1;
                item.Threshold = 500;
                item.MaxTargetPer = 0;
                item.TargetPer = 0;
                item.SelFlag = 0;
                item.FloorLimitCheck = 1;
                // All three TAC buffers get five zero bytes for this entry, unlike every earlier
                // entry.
                bRtnHexVal = StringToByteArray("0000000000");
                System.Array.Copy(bRtnHexVal, 0, item.TACDenial, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("0000000000");
                System.Array.Copy(bRtnHexVal, 0, item.TACOnline, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("0000000000");
                System.Array.Copy(bRtnHexVal, 0, item.TACDefault, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("00");
                System.Array.Copy(bRtnHexVal, 0, item.AcquierId, 0, bRtnHexVal.Length);
                // "9F3704" decodes to 3 bytes, so this dDOL is shorter than the 11-byte one used
                // by the four blocks before it.
                bRtnHexVal = StringToByteArray("9F3704");
                System.Array.Copy(bRtnHexVal, 0, item.dDOL, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("9F0802");
                System.Array.Copy(bRtnHexVal, 0, item.tDOL, 0, bRtnHexVal.Length);
                alEmvApp.Add(item);

                item = new EMV_APPLIST();
                nameByte = System.Text.Encoding.ASCII.GetBytes("Diners");
                System.Array.Copy(nameByte, 0, item.AppName, 0, nameByte.Length);
                // This block and the last one share every parameter value and differ only in their
                // name and AID.
                bRtnHexVal = StringToByteArray("A0000001523010");
                System.Array.Copy(bRtnHexVal, 0, item.AID, 0, bRtnHexVal.Length);
                item.AidLen = (byte)bRtnHexVal.Length;
                item.FloorLimit = 1;
                item.Threshold = 500;
                item.MaxTargetPer = 0;
                item.TargetPer = 0;
                item.SelFlag = 0;
                item.FloorLimitCheck = 1;
                bRtnHexVal = StringToByteArray("0010000000");
                System.Array.Copy(bRtnHexVal, 0, item.TACDenial, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("FCE09CF800");
                System.Array.Copy(bRtnHexVal, 0, item.TACOnline, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("DC00002000");
                System.Array.Copy(bRtnHexVal, 0, item.TACDefault, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("00");
                System.Array.Copy(bRtnHexVal, 0, item.AcquierId, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("9F3704");
                System.Array.Copy(bRtnHexVal, 0, item.dDOL, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("9F0802");
                System.Array.Copy(bRtnHexVal, 0, item.tDOL, 0, bRtnHexVal.Length);
                alEmvApp.Add(item);

                item = new EMV_APPLIST();
                nameByte = System.Text.Encoding.ASCII.GetBytes("Rupay");
                System.Array.Copy(nameByte, 0, item.AppName, 0, nameByte.Length);
                bRtnHexVal = StringToByteArray("A0000005241010");
                System.Array.Copy(bRtnHexVal, 0, item.AID, 0, bRtnHexVal.Length);
                item.AidLen = (byte)bRtnHexVal.Length;
                item.FloorLimit = 1;
                item.Threshold = 500;
                item.MaxTargetPer = 0;
                item.TargetPer = 0;
                item.SelFlag = 0;
                item.FloorLimitCheck = 1;
                bRtnHexVal = StringToByteArray("0010000000");
                System.Array.Copy(bRtnHexVal, 0, item.TACDenial, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("FCE09CF800");
                System.Array.Copy(bRtnHexVal, 0, item.TACOnline, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("DC00002000");
                System.Array.Copy(bRtnHexVal, 0, item.TACDefault, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("00");
                System.Array.Copy(bRtnHexVal, 0, item.AcquierId, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("9F3704");
                System.Array.Copy(bRtnHexVal, 0, item.dDOL, 0, bRtnHexVal.Length);
                bRtnHexVal = StringToByteArray("9F0802");
                System.Array.Copy(bRtnHexVal, 0, item.tDOL, 0, bRtnHexVal.Length);
                // This is the tenth and final Add, so a successfully built table holds exactly ten
                // entries.
                alEmvApp.Add(item);
            }
            catch (Exception ex)
            {
                // Rethrowing sends the failure out through the constructor. The entries already
                // added stay in a list that no caller can reach.
                throw ex;
            }

        }



        /// <summary>
        /// Decodes two hex characters per byte by taking every even index. For example, "9F0802"
        /// gives {0x9F, 0x08, 0x02}, and "" gives an empty array.
        /// </summary>
        public byte[] StringToByteArray(string hex)
        {
            // Convert.ToByte with base 16 accepts both upper and lower case digits, so "9f0802"
            // and "9F0802" decode to the same bytes.
            try
            {
                // Odd length, non-hex characters or a null input all end in an exception that is
                // caught below.
                return Enumerable.Range(0, hex.Length)
                                 .Where(x => x % 2 == 0)
                                 .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                                 .ToArray();
            }
            catch (Exception)
            {
                // Every parse failure collapses to null. Callers that pass the result straight to
                // Array.Copy get an ArgumentNullException instead of the parse error.
                return null;
            }

        }

        /// <summary>
        /// Writes lowercase hex, two characters per byte. For example, {0x9F, 0x08} gives "9f08". A
        /// null array throws.
        /// </summary>
        public string ByteArrayToString(byte[] ba)
        {
            // The capacity is exactly two characters per byte, so the builder never grows.
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            // An empty array runs no iterations and yields an empty string.
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);

            // The output is lowercase even when the bytes came from uppercase strings such as
            // those in InitEmvApp, so comparing it with those strings needs a case-insensitive
            // comparison.
            return hex.ToString();
        }
    }
}
