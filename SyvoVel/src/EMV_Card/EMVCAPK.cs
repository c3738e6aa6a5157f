/*
 * Builds an in-memory table of EMV_CAPK entries from literal values and looks entries up by RID
 * and KeyID. The constructor runs InitEmvCapk, which fills one fresh EMV_CAPK per block and
 * appends it to the list held in alEmvCapk. Most blocks parse hex strings with StringToByteArray
 * and copy the bytes into the entry's array fields; two blocks write byte arrays directly.
 * GetSpecificApp walks that same list from the front and stops at the first match, so the order of
 * appends decides which entry answers when an RID and KeyID pair repeats. getAlEmvCapk and
 * setAlEmvCapk hand out or replace the list itself, and a lookup uses whichever list is stored
 * when it runs.
 */
using com.pax.mposapi.model;

using System;
using System.Collections.Generic;
using System.Linq;

namespace EMV_Card
{
    /// <summary>
    /// Holds an in-memory table of certificate-authority public keys, filled once per instance by
    /// the constructor. Each key is found by its RID bytes together with its one-byte KeyID.
    /// </summary>
    class EMVCAPK
    {
        private static string TAG = "EMV";
        /// <summary>
        /// Returns the live list, not a copy, so callers that add, remove or reorder entries change
        /// what GetSpecificApp sees.
        /// </summary>
        public List<EMV_CAPK> getAlEmvCapk()
        {
            // A caller that keeps this reference sees every later change made through it. It does
            // not see a replacement passed to setAlEmvCapk, because that call points the field at
            // a different list object and leaves the old one alone.
            return alEmvCapk;
        }
        /// <summary>
        /// Replaces the whole table. GetSpecificApp reads whichever list was stored last, including
        /// null, which would make its Count access throw.
        /// </summary>
        public void setAlEmvCapk(List<EMV_CAPK> alEmvCapk)
        {
            // No copy is taken, so the caller and this instance share the list from now on. The
            // entries the constructor built are dropped from this instance unless the passed list
            // already contains them.
            this.alEmvCapk = alEmvCapk;
        }
        /// <summary>
        /// The field initializer runs before the constructor body, so the list already exists when
        /// InitEmvCapk starts appending. Without it, the first Add in InitEmvCapk would throw
        /// NullReferenceException.
        /// </summary>
        private List<EMV_CAPK> alEmvCapk = new List<EMV_CAPK>();
        /// <summary>
        /// Every new instance rebuilds the full table from the literals below, so creating
        /// instances repeatedly repeats all of the parsing.
        /// </summary>
        public EMVCAPK()
        {
            // Nothing here catches exceptions from InitEmvCapk, so a failing copy leaves the
            // constructor and no instance is produced. Blocks after the failing one are never
            // built either, because the method stops at the throw.
            InitEmvCapk();
        }
        /// <summary>
        /// Entries are appended in source order, and GetSpecificApp returns the first match. When
        /// the same RID and KeyID appear more than once, the earliest block wins, so moving a block
        /// changes which key a lookup returns.
        /// </summary>
        private void InitEmvCapk()
        {
            // The local is declared once and reassigned for every block. Each block ends with its
            // own Add, so the list holds one reference per block even though the variable name
            // repeats throughout the method.
            EMV_CAPK pstEmvCapk = new EMV_CAPK();

            // StringToByteArray returns null for malformed hex. Array.Copy would then throw
            // ArgumentNullException and the constructor would fail, so every literal here must
            // have an even length and contain only hex digits.
            byte[] b = StringToByteArray("A000000003");
            // Copies into the fixed-size RID field. A source longer than the destination makes
            // Array.Copy throw ArgumentException.
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // GetSpecificApp compares this value with a byte parameter, so only KeyIDs from 0 to
            // 255 can ever be found. Within one RID, the first block that uses a KeyID is the one
            // a lookup returns.
            pstEmvCapk.KeyID = 144;
            // ArithInd and HashInd are stored exactly as given in every block. Nothing in this
            // class reads them, and GetSpecificApp ignores both when it matches entries.
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            // This value is provisional. It is overwritten from the parsed exponent length further
            // down.
            pstEmvCapk.ExpLen = 1;
            // Traced through StringToByteArray, "03" gives Range 0..1. Only index 0 passes the
            // even filter, and Substring(0, 2) converts to the single byte 0x03, so bExp has
            // length 1.
            byte[] bExp = StringToByteArray("03");
            // Only bExp.Length bytes are written, starting at offset 0. Any remaining bytes of the
            // Exp field keep their earlier contents, which is why ExpLen rather than the field
            // size gives the exponent's length.
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            // A 40-character checksum string parses to 20 bytes, because each pair of hex digits
            // becomes one byte.
            byte[] bCheckSum = StringToByteArray("B3AE2BC3CAFC05EEEFAA46A2A47ED51DE679F823");
            // The checksum is copied as given and never recomputed here, so editing the modulus or
            // exponent without updating it leaves the entry inconsistent.
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            // "161231" parses to the three bytes 0x16, 0x12, 0x31. They are copied as they are;
            // this class never interprets or compares them.
            byte[] bExpDate = StringToByteArray("161231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            // Modul strings differ in length from block to block. That is why ModulLen below is
            // recomputed from each parsed array instead of being carried over from the previous
            // block.
            byte[] bModul = StringToByteArray("C26B3CB3833E42D8270DC10C8999B2DA18106838650DA0DBF154EFD51100AD144741B2A87D6881F8630E3348DEA3F78038E9B21A697EB2A6716D32CBF26086F1");
            // The modulus field must be at least as long as the parsed modulus, or Array.Copy
            // throws.
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            // The length is derived from the parsed bytes rather than typed by hand. For example,
            // a 256-character hex string gives 128 bytes, so ModulLen is 128. The byte cast would
            // wrap a length above 255, so a modulus must stay at 255 bytes or fewer.
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            // This overrides the earlier ExpLen assignment, so the stored length always matches
            // the bytes actually copied. For example, "03" gives 1 and "010001" gives 3.
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            // Add appends, so this first block becomes index 0. Later blocks take the following
            // indexes in source order, which is the order GetSpecificApp walks them.
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            // The same local variables are reused for each entry. Every field is reassigned before
            // Add, and each entry starts from a fresh EMV_CAPK, so nothing carries over between
            // blocks.
            b = StringToByteArray("A000000003");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // This RID and KeyID pair is added again near the end of the method. Because this
            // block is appended first, at index 1, it is the entry GetSpecificApp returns for the
            // pair.
            pstEmvCapk.KeyID = 146;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("429C954A3859CEF91295F663C963E582ED6EB253");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            // The same modulus text is used again in the later KeyID 146 block. Both entries end
            // up in the list, but only this earlier one is reachable through GetSpecificApp.
            bModul = StringToByteArray("996AF56F569187D09293C14810450ED8EE3357397B18A2458EFAA92DA3B6DF6514EC060195318FD43BE9B8F0CC669E3F844057CBDDF8BDA191BB64473BC8DC9A730DB8F6B4EDE3924186FFD9B8C7735789C23A36BA0B8AF65372EB57EA5D89E7D14E9C7B6B557460F10885DA16AC923F15AF3758F0F03EBD3C5C2C949CBA306DB44E6A2C076C5F67E281D7EF56785DC4D75945E491F01918800A9E2DC66F60080566CE0DAF8D17EAD46AD8E30A247C9F");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000003");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // A later block repeats KeyID 148 under this RID with the same checksum text. Lookups
            // stop at this earlier entry, so the later one is only seen by code that walks
            // getAlEmvCapk.
            pstEmvCapk.KeyID = 148;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("C4A3C43CCF87327D136B804160E47D43B60E6E0F");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("ACD2B12302EE644F3F835ABD1FC7A6F62CCE48FFEC622AA8EF062BEF6FB8BA8BC68BBF6AB5870EED579BC3973E121303D34841A796D6DCBC41DBF9E52C4609795C0CCF7EE86FA1D5CB041071ED2C51D2202F63F1156C58A92D38BC60BDF424E1776E2BC9648078A03B36FB554375FC53D57C73F5160EA59F3AFC5398EC7B67758D65C9BFF7828B6B82D4BE124A416AB7301914311EA462C19F771F31B3B57336000DFF732D3B83DE07052D730354D297BEC72871DCCF0E193F171ABA27EE464C6A97690943D59BDABB2A27EB71CEEBDAFA1176046478FD62FEC452D5CA393296530AA3F41927ADFE434A2DF2AE3054F8840657A26E0FC617");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            // After this Add the list holds three entries, at indexes 0 to 2. All three carry the
            // same five RID bytes and are told apart only by KeyID.
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000003");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 149 is repeated further down with the same checksum and ExpDate strings. A
            // lookup for the pair returns this entry because it sits earlier in the list.
            pstEmvCapk.KeyID = 149;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("EE1511CEC71020A9B90443B37B1D5F6E703030F6");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("BE9E1FA5E9A803852999C4AB432DB28600DCD9DAB76DFAAA47355A0FE37B1508AC6BF38860D3C6C2E5B12A3CAAF2A7005A7241EBAA7771112C74CF9A0634652FBCA0E5980C54A64761EA101A114E0F0B5572ADD57D010B7C9C887E104CA4EE1272DA66D997B9A90B5A6D624AB6C57E73C8F919000EB5F684898EF8C3DBEFB330C62660BED88EA78E909AFF05F6DA627B");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000003");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // A later block reuses KeyID 150 under this RID with a different checksum string.
            // GetSpecificApp returns this earlier entry, so the other checksum never reaches a
            // lookup caller.
            pstEmvCapk.KeyID = 150;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("7616E9AC8BE014AF88CA11A8FB17967B7394030E");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("B74586D19A207BE6627C5B0AAFBC44A2ECF5A2942D3A26CE19C4FFAEEE920521868922E893E7838225A3947A2614796FB2C0628CE8C11E3825A56D3B1BBAEF783A5C6A81F36F8625395126FA983C5216D3166D48ACDE8A431212FF763A7F79D9EDB7FED76B485DE45BEB829A3D4730848A366D3324C3027032FF8D16A1E44D8D");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000003");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 151 appears only once under this RID, so the result of a lookup for it does
            // not depend on block order.
            pstEmvCapk.KeyID = 151;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("8001CA76C1203955E2C62841CD6F201087E564BF");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            // This Modul string is 192 hex characters. It parses to 96 bytes, so ModulLen for this
            // entry becomes 96.
            bModul = StringToByteArray("AF0754EAED977043AB6F41D6312AB1E22A6809175BEB28E70D5F99B2DF18CAE73519341BBBD327D0B8BE9D4D0E15F07D36EA3E3A05C892F5B19A3E9D3413B0D97E7AD10A5F5DE8E38860C0AD004B1E06F4040C295ACB457A788551B6127C0B29");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            // For this block the cast gives 96. That is well inside the byte range, so no wrapping
            // occurs.
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000003");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 152 is used once under this RID, so moving this block would not change what a
            // lookup returns for it.
            pstEmvCapk.KeyID = 152;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("E7AC9AA8EED1B5FF1BD532CF1489A3E5557572C1");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("CA026E52A695E72BD30AF928196EEDC9FAF4A619F2492E3FB31169789C276FFBB7D43116647BA9E0D106A3542E3965292CF77823DD34CA8EEC7DE367E08070895077C7EFAD939924CB187067DBF92CB1E785917BD38BACE0C194CA12DF0CE5B7A50275AC61BE7C3B436887CA98C9FD39");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            // Every block up to this point uses the same RID string. The list now has seven
            // entries under it, with KeyIDs 144 and 146 and 148 through 152.
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000003");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 153 is the last of the first run of blocks for this RID. More blocks for the
            // same RID appear much further down.
            pstEmvCapk.KeyID = 153;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("4ABFFD6B1C51212D05552E431C5B17007D2F5E6D");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("AB79FCC9520896967E776E64444E5DCDD6E13611874F3985722520425295EEA4BD0C2781DE7F31CD3D041F565F747306EED62954B17EDABA3A6C5B85A1DE1BEB9A34141AF38FCF8279C9DEA0D5A6710D08DB4124F041945587E20359BAB47B7575AD94262D4B25F264AF33DEDCF28E09615E937DE32EDC03C54445FE7E382777");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            // The RID changes here. GetSpecificApp keeps these entries apart from the earlier ones
            // by comparing all RID bytes, so a KeyID may repeat under a different RID without
            // clashing.
            b = StringToByteArray("A000000004");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // A later hand-built block stores the same RID bytes and KeyID 239. This string-parsed
            // entry is appended first, so a lookup returns it.
            pstEmvCapk.KeyID = 239;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("21766EBB0EE122AFB65D7845B73DB46BAB65427A");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("A191CB87473F29349B5D60A88B3EAEE0973AA6F1A082F358D849FDDFF9C091F899EDA9792CAF09EF28F5D22404B88A2293EEBBC1949C43BEA4D60CFD879A1539544E09E0F09F60F065B2BF2A13ECC705F3D468B9D33AE77AD9D3F19CA40F23DCF5EB7C04DC8F69EBA565B1EBCB4686CD274785530FF6F6E9EE43AA43FDB02CE00DAEC15C7B8FD6A9B394BABA419D3F6DC85E16569BE8E76989688EFEA2DF22FF7D35C043338DEAA982A02B866DE5328519EBBCD6F03CDD686673847F84DB651AB86C28CF1462562C577B853564A290C8556D818531268D25CC98A4CC6A0BDFFFDA2DCCA3A94C998559E307FDDF915006D9A987B07DDAEB3B");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000004");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 240 is used only once under this RID.
            pstEmvCapk.KeyID = 240;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("B8EA49169B54F3B7FF0DF3A8B6388C82A1DBE730");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("999EA2D430D60614E100706C7DA213E1C77AD18C11BD70BC42CEBD80A3C94EC5E736D345EA7ADE2B9E0BC8816E567D39412EB728C2B2CCE73DEBC9FA25D4919BF5420C986083FBC0750895AFBA6B9DAA62B1B7D8439CF29E720D085D5D0962A9443B1F738E6560EF0EED7572815EA87A1B07570F119867DD6CC5D4DE06AA5373847D17A610ECF932FA2C94234E68AF84A9E0DAA18116B326016B70136F493482FEAE98E4AE682BF96C59279752248DEC915ED6F9BB73F9206155D961B50865E1CA6D47322FCE22DCF1957182B6E99CBB");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000004");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 241 is added three times under this RID, here and in two later blocks. This
            // first one is the entry GetSpecificApp returns.
            pstEmvCapk.KeyID = 241;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("D8E68DA167AB5A85D8C3D55ECB9B0517A1A5B4BB");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("A0DCF4BDE19C3546B4B6F0414D174DDE294AABBB828C5A834D73AAE27C99B0B053A90278007239B6459FF0BBCD7B4B9C6C50AC02CE91368DA1BD21AAEADBC65347337D89B68F5C99A09D05BE02DD1F8C5BA20E2F13FB2A27C41D3F85CAD5CF6668E75851EC66EDBF98851FD4E42C44C1D59F5984703B27D5B9F21B8FA0D93279FBBF69E090642909C9EA27F898959541AA6757F5F624104F6E1D3A9532F2A6E51515AEAD1B43B3D7835088A2FAFA7BE7");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000004");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            pstEmvCapk.KeyID = 242;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            // Unlike most blocks, the provisional ExpLen already matches the three-byte exponent
            // parsed on the next line. The reassignment from bExp.Length at the end of the block
            // leaves it at 3.
            pstEmvCapk.ExpLen = 3;
            // "010001" parses to 0x01, 0x00, 0x01, which is three bytes. The Exp field must
            // therefore hold at least three bytes, or the copy below throws.
            bExp = StringToByteArray("010001");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("0F3BA8CB5777DC4AA96C30BFB1FC267A382A4847");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("A2B9FF84F87FA108FF9A8B2E93FD5A37CBFDA184F189CEB3763090319CABBDD822EC4011EDA36989E5D0680666C225FC3E83FF0996D23E0F94F9F65D0FC21C3929B08E2FCFB6F5826020CF965050B0381D9B47BD930B9346A7E192B6FFB71BF458585E844FE504741A04C3DEFB1DC84CDDDE3F6686D622AEE3216E45FB77E7E4E48F5F3D8F9D9582685FD099CBD62873");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            // Here bExp.Length is 3, the same value as the earlier assignment, so this line
            // changes nothing for this block. It only matters in blocks where the provisional
            // value differs.
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000004");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 243 appears again later under this RID with the same checksum text. The lookup
            // returns this earlier entry.
            pstEmvCapk.KeyID = 243;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("A69AC7603DAF566E972DEDC2CB433E07E8B01A9A");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("98F0C770F23864C2E766DF02D1E833DFF4FFE92D696E1642F0A88C5694C6479D16DB1537BFE29E4FDC6E6E8AFD1B0EB7EA0124723C333179BF19E93F10658B2F776E829E87DAEDA9C94A8B3382199A350C077977C97AFF08FD11310AC950A72C3CA5002EF513FCCC286E646E3C5387535D509514B3B326E1234F9CB48C36DDD44B416D23654034A66F403BA511C5EFA3");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000004");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // A later block reuses KeyID 244 under this RID with different checksum and Modul
            // strings. GetSpecificApp stops at this earlier entry, so the later values are only
            // visible through the list itself.
            pstEmvCapk.KeyID = 244;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("98CEB9E0E8ED52ABDD8549FD50ACECA3BF51A786");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("9CFAD54B40297C1CDE23FCB3EF68D318341A4727AE1DAA2BEBE35872EF3DC90746297B066ED1CE3C07C1F234FF5490425E8B14674CC57E4397A51584FF5EBA6B5D54D99D2C9FC99D5E4CACB3487ABA790F28E304987AFA7F5F92E22D89FF510C1B581941166C7CCB11EFB08DE607460D");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000004");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 248 is used again later under this same RID, and also by a block under a
            // different RID just below. Only the later same-RID block is shadowed by this one.
            pstEmvCapk.KeyID = 248;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("F06ECC6D2AAEBF259B7E755A38D9A9B24E2FF3DD");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("A1F5E1C9BD8650BD43AB6EE56B891EF7459C0A24FA84F9127D1A6C79D4930F6DB1852E2510F18B61CD354DB83A356BD190B88AB8DF04284D02A4204A7B6CB7C5551977A9B36379CA3DE1A08E69F301C95CC1C20506959275F41723DD5D2925290579E5A95B0DF6323FC8E9273D6F849198C4996209166D9BFC973C361CC826E1");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000004");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 250 is added three times under this RID. This first block is the one a lookup
            // returns, whatever the later blocks hold.
            pstEmvCapk.KeyID = 250;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("5BED4068D96EA16D2D77E03D6036FC7A160EA99C");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("A90FCD55AA2D5D9963E35ED0F440177699832F49C6BAB15CDAE5794BE93F934D4462D5D12762E48C38BA83D8445DEAA74195A301A102B2F114EADA0D180EE5E7A5C73E0C4E11F67A43DDAB5D55683B1474CC0627F44B8D3088A492FFAADAD4F42422D0E7013536C3C49AD3D0FAE96459B0F6B1B6056538A3D6D44640F94467B108867DEC40FAAECD740C00E2B7A8852D");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            // A new RID string begins here. Its five parsed bytes differ from the earlier RIDs in
            // the last byte, which is enough for SequenceEqual to tell them apart.
            b = StringToByteArray("A000000010");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // The KeyID 248 above belongs to another RID, so this entry is not shadowed by it.
            // GetSpecificApp needs both the RID and the KeyID to match.
            pstEmvCapk.KeyID = 248;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("0F4488568CF8AFB0C12EC653CF7A04D2D46DCD34");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            // The Modul text here is the same as in the KeyID 248 block for the other RID, while
            // the checksum string differs. The two entries are still separate list items with
            // their own arrays.
            bModul = StringToByteArray("A1F5E1C9BD8650BD43AB6EE56B891EF7459C0A24FA84F9127D1A6C79D4930F6DB1852E2510F18B61CD354DB83A356BD190B88AB8DF04284D02A4204A7B6CB7C5551977A9B36379CA3DE1A08E69F301C95CC1C20506959275F41723DD5D2925290579E5A95B0DF6323FC8E9273D6F849198C4996209166D9BFC973C361CC826E1");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000004");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 254 is added twice under this RID, here and near the end, and once under the
            // RID used in the next block.
            pstEmvCapk.KeyID = 254;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("9A295B05FB390EF7923F57618A9FDA2941FC34E0");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("A653EAC1C0F786C8724F737F172997D63D1C3251C44402049B865BAE877D0F398CBFBE8A6035E24AFA086BEFDE9351E54B95708EE672F0968BCD50DCE40F783322B2ABA04EF137EF18ABF03C7DBC5813AEAEF3AA7797BA15DF7D5BA1CBAF7FD520B5A482D8D3FEE105077871113E23A49AF3926554A70FE10ED728CF793B62A1");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000010");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // This entry shares KeyID 254 and the same Modul text with the block above, but it has
            // a different RID and checksum string. It is therefore reachable by its own lookup.
            pstEmvCapk.KeyID = 254;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("2CFBB82409ED86A31973B0E0CEEA381BC43C8097");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("A653EAC1C0F786C8724F737F172997D63D1C3251C44402049B865BAE877D0F398CBFBE8A6035E24AFA086BEFDE9351E54B95708EE672F0968BCD50DCE40F783322B2ABA04EF137EF18ABF03C7DBC5813AEAEF3AA7797BA15DF7D5BA1CBAF7FD520B5A482D8D3FEE105077871113E23A49AF3926554A70FE10ED728CF793B62A1");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            // Blocks for this RID are spread out. One appears here, then three blocks with another
            // RID come between, then the rest follow. GetSpecificApp scans the whole list, so this
            // grouping does not affect matching.
            b = StringToByteArray("A000000065");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // Small KeyIDs are stored the same way as large ones; GetSpecificApp only tests
            // numeric equality with keyId.
            pstEmvCapk.KeyID = 8;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("DD36D5896228C8C4900742F107E2F91FE50BC7EE");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("B74670DAD1DC8983652000E5A7F2F8B35DFD083EE593E5BA895C95729F2BADE9C8ABF3DD9CE240C451C6CEFFC768D83CBAC76ABB8FEA58F013C647007CFF7617BAC2AE3981816F25CC7E5238EF34C4F02D0B01C24F80C2C65E7E7743A4FA8E23206A23ECE290C26EA56DB085C5C5EAE26292451FC8292F9957BE8FF20FAD53E5");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            // "F123456789" parses to the five bytes 0xF1, 0x23, 0x45, 0x67, 0x89. That is the same
            // length as the other RID strings, so the same length rule for SequenceEqual applies.
            b = StringToByteArray("F123456789");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // The three blocks with this RID use KeyIDs 1, 2 and 3, so each pair here is unique in
            // the list.
            pstEmvCapk.KeyID = 1;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("CCC18B937C859F429C33A3DBEB45E31E175B8FD1");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("ED0B06EEF12439B9E6F52ABCCA3B640085365849F9D61E67EBBE780E1D7FA8BE19B20C451D55A868C8013AA25C8931821F1BA2EB005CD55131E5B0F06220D519BC0E38E37B38FA58AA968F114671B4D6160D31EB9F3863ED3CB7B66E357909BED8C85CDE768D7974764C8A150AA5BA13C6A923BB38489158EEF15A74272E5083");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            // After this Add the list holds 21 entries, so a lookup for a pair that is absent
            // compares against every one of them before returning null.
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("F123456789");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            pstEmvCapk.KeyID = 2;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("5A52A2869A938F82BE41A180A398095546D4F6AA");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("BB7F51983FD8707FD6227C23DEF5D5377A5A737CEF3C5252E578EFE136DF87B50473F9341F1640C8D258034E14C16993FCE6C6B8C3CEEB65FC8FBCD8EB77B3B05AC7C4D09E0FA1BA2EFE87D3184DB6718AE41A7CAD89B8DCE0FE80CEB523D5D647F9DB58A31D2E71AC677E67FA6E75820736C9893761EE4ACD11F31DBDC349EF");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("F123456789");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // This is the last of the three blocks for this RID; none of its pairs occurs
            // elsewhere.
            pstEmvCapk.KeyID = 3;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("E96C1B32B4BAEEDA0299915142236372FFC68A64");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("DEDCBB39C4EB1912B53815D3841CBEE08575D6863682915B8E196523A52FB3DB3FB717DEDCB4AA3D621D1F00863B221FF780697B4ED82254EC76A9CD16AEA740533B1123E4015844A01AFDE01ED34E1B37DD72FEC284D99B51522D54D89BCE73535567BDFB2C8AF20031B20442738230B767D5D0B4D54727411D2829995EFB7546BD813FAB9651FBECFD987178BCE57D");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            // This RID returns after the three-block interruption. Later blocks for it append
            // after everything added so far, which only matters if a pair were repeated.
            b = StringToByteArray("A000000065");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 218 is used once under this RID.
            pstEmvCapk.KeyID = 218;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("5C037E1815E38B79D4D5C15FF90CE4E3F2070863");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("DC7449EC24944EA4C09EF37656F5390594DE4F1686AFC4B1C21C893F5F3AEFC5A8109E06A52389C0414E7DFBC44293B04D5F4E85528FA85F1A9706BAAAA034E8B44111C043B1CC95309C6946225971D4B158909F4438726812777FAC4D06879A7AA41089F0DD2C27B3EAA23A8D02E2A9A9B8EDAD0CA32AE91B383740CF50E5E5");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000065");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyIDs 234, 235 and 236 follow in consecutive blocks under this RID, and each is
            // used once.
            pstEmvCapk.KeyID = 234;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("88F6D04BED35D6B43E697D765AE3293F649A961F");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("A9796C29E39C2D44FDDAE7EE1341DA5461DCE4DCB31438D583B2BC0845B64AA37D055B190D7F5152E5057A5FB9CD27634EAC4003A2803C804E22D492738A164369A17F265F8016C622DA0631494F03B2DA4D5E7D13F7082F9BD8A7393B119AC70A39E861B645B1FBF29BA9CC1B8A5A97B5A8444DB0FCA5BC511E68E7B01D7ADCB8E46D9648A995E256F7715251B431B3");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000065");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            pstEmvCapk.KeyID = 235;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("A19CAF700603E37BC7C2E5C420A11A56D1A8BAC3");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("A9A696A7E3C6AC1421E4DE8936EFB6D66CE960EAFA6EA5E03D066F296284A61DA2890A6D0D869BA8C9A9E01E4EFF3BBE331ECE2CE1429C066DD885781E2ADABC86CFFD76854FB9F1BCDAEDCE6B54727D9C2C01C9642E9CD1BFC4CF24A6A2E49C1541B02EBC0534744481CC8922073A21F8E0D72BC8998BD529C698567A87F16450DFB969961A4186AB4CC648A4D41B149E3DD21393A993833D5EEEEBFCBCE0C777B52447ED3B816E3A2984930C07C021");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000065");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            pstEmvCapk.KeyID = 236;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("A15945946935956845ADB8ABE73E5B0BEEF76ECB");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("A9EDFDC58029A7EC003D13F22F6AED5622786D45F7C36516A3DBFE4D75BFCE00F4CF656670CD07A66A99A7CD35D2F5228CB2D794B95C4930FDDAD17F8C9293164AFEC876D5644DD31ABFE86B7AA512C58D5C71310FB36E8D7CCFF4C958669C0042DFF048F52E412B530C3BB77555B6F9B35E2C0F1B17A6180D03D94914B4970A42309F259DB37EC77FF6BA04BACF6B17FF7B10C1A04272D08C043A1C8E8951681DE41BE30F4E42D3ED3FE3328BD4C6327B19D110A2E85D9DC4C34225A2F0CA7684FF5C05C1F01135FC51D7331E3A413AED0942C8BBDB975104E171B08EE7C2B388EC4EA493BE5FCB0C416DF2A9DBBCDFA5D12344EC30576B");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000065");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 15 is also used under a different RID near the end of the method. The two are
            // separate entries because their RID bytes differ.
            pstEmvCapk.KeyID = 15;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("2A1B82DE00F5F0C401760ADF528228D3EDE0F403");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("9EFBADDE4071D4EF98C969EB32AF854864602E515D6501FDE576B310964A4F7C2CE842ABEFAFC5DC9E26A619BCF2614FE07375B9249BEFA09CFEE70232E75FFD647571280C76FFCA87511AD255B98A6B577591AF01D003BD6BF7E1FCE4DFD20D0D0297ED5ECA25DE261F37EFE9E175FB5F12D2503D8CFB060A63138511FE0E125CF3A643AFD7D66DCF9682BD246DDEA1");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000065");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 9 is appended after KeyID 15. Its position has no effect on lookups, because
            // the list is never sorted or indexed by KeyID.
            pstEmvCapk.KeyID = 9;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("4410C6D51C2F83ADFD92528FA6E38A32DF048D0A");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("B72A8FEF5B27F2B550398FDCC256F714BAD497FF56094B7408328CB626AA6F0E6A9DF8388EB9887BC930170BCC1213E90FC070D52C8DCD0FF9E10FAD36801FE93FC998A721705091F18BC7C98241CADC15A2B9DA7FB963142C0AB640D5D0135E77EBAE95AF1B4FEFADCF9C012366BDDA0455C1564A68810D7127676D493890BD");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000065");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 16 also appears later under another RID; the RID comparison keeps the two
            // apart.
            pstEmvCapk.KeyID = 16;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("C75E5210CBE6E8F0594A0F1911B07418CADB5BAB");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("99B63464EE0B4957E4FD23BF923D12B61469B8FFF8814346B2ED6A780F8988EA9CF0433BC1E655F05EFA66D0C98098F25B659D7A25B8478A36E489760D071F54CDF7416948ED733D816349DA2AADDA227EE45936203CBF628CD033AABA5E5A6E4AE37FBACB4611B4113ED427529C636F6C3304F8ABDD6D9AD660516AE87F7F2DDF1D2FA44C164727E56BBC9BA23C0285");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000065");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 18 is used once in the whole list.
            pstEmvCapk.KeyID = 18;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("874B379B7F607DC1CAF87A19E400B6A9E25163E8");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("ADF05CD4C5B490B087C3467B0F3043750438848461288BFEFD6198DD576DC3AD7A7CFA07DBA128C247A8EAB30DC3A30B02FCD7F1C8167965463626FEFF8AB1AA61A4B9AEF09EE12B009842A1ABA01ADB4A2B170668781EC92B60F605FD12B2B2A6F1FE734BE510F60DC5D189E401451B62B4E06851EC20EBFF4522AACC2E9CDC89BC5D8CDE5D633CFD77220FF6BBD4A9B441473CC3C6FEFC8D13E57C3DE97E1269FA19F655215B23563ED1D1860D8681");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000065");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 20 closes this RID's blocks. After this Add the list holds 33 entries.
            pstEmvCapk.KeyID = 20;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("C0D15F6CD957E491DB56DCDD1CA87A03EBE06B7B");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("AEED55B9EE00E1ECEB045F61D2DA9A66AB637B43FB5CDBDB22A2FBB25BE061E937E38244EE5132F530144A3F268907D8FD648863F5A96FED7E42089E93457ADC0E1BC89C58A0DB72675FBC47FEE9FF33C16ADE6D341936B06B6A6F5EF6F66A4EDD981DF75DA8399C3053F430ECA342437C23AF423A211AC9F58EAF09B0F837DE9D86C7109DB1646561AA5AF0289AF5514AC64BC2D9D36A179BB8A7971E2BFA03A9E4B847FD3D63524D43A0E8003547B94A8A75E519DF3177D0A60BC0B4BAB1EA59A2CBB4D2D62354E926E9C7D3BE4181E81BA60F8285A896D17DA8C3242481B6C405769A39D547C74ED9FF95A70A796046B5EFF36682DC29");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            // Another RID string starts here. Its KeyIDs 98 through 104 and 4 appear only under
            // this RID, though 101 is added twice.
            b = StringToByteArray("A000000025");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            pstEmvCapk.KeyID = 98;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("CCC7303FF295A9F35BA61BD31E27EABD59658265");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            // This Modul string is 192 hex characters, so it parses to 96 bytes and ModulLen
            // becomes 96.
            bModul = StringToByteArray("BA29DE83090D8D5F4DFFCEB98918995A768F41D0183E1ACA3EF8D5ED9062853E4080E0D289A5CEDD4DD96B1FEA2C53428436CE15A2A1BFE69D46197D3F5A79BCF8F4858BFFA04EDB07FC5BE8560D9CE38F5C3CA3C742EDFDBAE3B5E6DDA45557");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000025");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            pstEmvCapk.KeyID = 100;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("792B121D86D0F3A99582DB06974481F3B2E18454");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("B0DD551047DAFCD10D9A5E33CF47A9333E3B24EC57E8F066A72DED60E881A8AD42777C67ADDF0708042AB943601EE60248540B67E0637018EEB3911AE9C873DAD66CB40BC8F4DC77EB2595252B61C21518F79B706AAC29E7D3FD4D259DB72B6E6D446DD60386DB40F5FDB076D80374C993B4BB2D1DB977C3870897F9DFA454F5");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000025");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 101 is added again later with the same checksum and Modul text but a different
            // ExpDate string. This earlier entry is the one a lookup returns.
            pstEmvCapk.KeyID = 101;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("894C5D08D4EA28BB79DC46CEAD998B877322F416");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("E53EB41F839DDFB474F272CD0CBE373D5468EB3F50F39C95BDF4D39FA82B98DABC9476B6EA350C0DCE1CD92075D8C44D1E57283190F96B3537D9E632C461815EBD2BAF36891DF6BFB1D30FA0B752C43DCA0257D35DFF4CCFC98F84198D5152EC61D7B5F74BD09383BD0E2AA42298FFB02F0D79ADB70D72243EE537F75536A8A8DF962582E9E6812F3A0BE02A4365400D");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000025");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 102 is used once under this RID.
            pstEmvCapk.KeyID = 102;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("F367CB70F9C9B67B580F533819E302BAC0330090");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("BD1478877B9333612D257D9E3C9C23503E28336B723C71F47C25836670395360F53C106FD74DEEEA291259C001AFBE7B4A83654F6E2D9E8148E2CB1D9223AC5903DA18B433F8E3529227505DE84748F241F7BFCD2146E5E9A8C5D2A06D19097087A069F9AE3D610C7C8E1214481A4F27025A1A2EDB8A9CDAFA445690511DB805");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000025");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 4 is used once. Its Modul string is 192 hex characters, so ModulLen here is
            // also 96.
            pstEmvCapk.KeyID = 4;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("FDD7139EC7E0C33167FD61AD3CADBD68D66E91C5");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("D0F543F03F2517133EF2BA4A1104486758630DCFE3A883C77B4E4844E39A9BD6360D23E6644E1E071F196DDF2E4A68B4A3D93D14268D7240F6A14F0D714C17827D279D192E88931AF7300727AE9DA80A3F0E366AEBA61778171737989E1EE309");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            // The RID bytes return to an earlier value, so this block joins the entries already
            // listed under that RID rather than starting a new group.
            b = StringToByteArray("A000000004");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // This is the second KeyID 250 block for this RID. Its checksum and Modul text match
            // the first one and its ExpDate string differs; lookups still return the first.
            pstEmvCapk.KeyID = 250;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("5BED4068D96EA16D2D77E03D6036FC7A160EA99C");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("161231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("A90FCD55AA2D5D9963E35ED0F440177699832F49C6BAB15CDAE5794BE93F934D4462D5D12762E48C38BA83D8445DEAA74195A301A102B2F114EADA0D180EE5E7A5C73E0C4E11F67A43DDAB5D55683B1474CC0627F44B8D3088A492FFAADAD4F42422D0E7013536C3C49AD3D0FAE96459B0F6B1B6056538A3D6D44640F94467B108867DEC40FAAECD740C00E2B7A8852D");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            // The first RID of the method returns here with KeyIDs 80, 81 and 82, none of which
            // was used for it before.
            b = StringToByteArray("A000000003");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 80 is used once, so its three-byte exponent is the one any lookup for this
            // pair sees.
            pstEmvCapk.KeyID = 80;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            // The three-byte exponent makes the ExpLen = 1 set just above stale. It becomes 3 at
            // the reassignment from bExp.Length.
            bExp = StringToByteArray("010001");
            // The three-byte exponent is copied while ExpLen still reads 1. The copy uses
            // bExp.Length, not ExpLen, so the stale value does not shorten what is written.
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("54CD6907060D0DC2BDD4C43CDE170D07D006E321");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("D11197590057B84196C2F4D11A8F3C05408F422A35D702F90106EA5B019BB28AE607AA9CDEBCD0D81A38D48C7EBB0062D287369EC0C42124246AC30D80CD602B7238D51084DED4698162C59D25EAC1E66255B4DB2352526EF0982C3B8AD3D1CCE85B01DB5788E75E09F44BE7361366DEF9D1E1317B05E5D0FF5290F88A0DB4");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            // For this block bExp.Length is 3, so this assignment raises ExpLen from the
            // provisional 1 to 3.
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000003");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 81 is used once under this RID.
            pstEmvCapk.KeyID = 81;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("0DCA9CE0E4C8BBE982F3110D324550C21727FBEB");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("DB5FA29D1FDA8C1634B04DCCFF148ABEE63C772035C79851D3512107586E02A917F7C7E885E7C4A7D529710A145334CE67DC412CB1597B77AA2543B98D19CF2B80C522BDBEA0F1B113FA2C86216C8C610A2D58F29CF3355CEB1BD3EF410D1EDD1F7AE0F16897979DE28C6EF293E0A19282BD1D793F1331523FC71A22880046C01A3653D14C6B4851A5C029478E757F");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000003");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 82 is used once under this RID. Its block is the last new pair before a run of
            // repeated ones.
            pstEmvCapk.KeyID = 82;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("4FC210D7089BB05002DA357FAFBF1E6FC64C1A8E");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("AFF740F8DBE763F333A1013A43722055C8E22F41779E219B0E1C409D60AFD45C8789C57EECD71EA4A269A675916CC1C5E1A05A35BD745A79F94555CE29612AC338769665B87C3CA8E1AC4957F9F61FA7BFFE4E17631E937837CABF43DD6183D6360A228A3EBC73A1D1CDC72BF09953C81203AB7E492148E4CB774CDDFAAC354D0DD4F8C8A0E9C70B877EA79F2C22E4CE52C69F3EF376F61B0F43A540FE96C63F586310C3B6E39C78C4D647CADB5933");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            // An entry with this RID and KeyID was already added earlier, so GetSpecificApp
            // returns that earlier one, not this one.
            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000003");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            pstEmvCapk.KeyID = 146;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("429C954A3859CEF91295F663C963E582ED6EB253");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            // Compared with the earlier KeyID 146 block, the checksum and Modul strings are the
            // same and only the ExpDate string differs. Lookups return the earlier entry, so its
            // ExpDate bytes are the ones a caller receives.
            bExpDate = StringToByteArray("181231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("996AF56F569187D09293C14810450ED8EE3357397B18A2458EFAA92DA3B6DF6514EC060195318FD43BE9B8F0CC669E3F844057CBDDF8BDA191BB64473BC8DC9A730DB8F6B4EDE3924186FFD9B8C7735789C23A36BA0B8AF65372EB57EA5D89E7D14E9C7B6B557460F10885DA16AC923F15AF3758F0F03EBD3C5C2C949CBA306DB44E6A2C076C5F67E281D7EF56785DC4D75945E491F01918800A9E2DC66F60080566CE0DAF8D17EAD46AD8E30A247C9F");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000003");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // As with KeyID 146, this KeyID 148 block repeats an earlier pair. The two differ in
            // their ExpDate strings, and GetSpecificApp returns the earlier block.
            pstEmvCapk.KeyID = 148;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("C4A3C43CCF87327D136B804160E47D43B60E6E0F");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("181231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("ACD2B12302EE644F3F835ABD1FC7A6F62CCE48FFEC622AA8EF062BEF6FB8BA8BC68BBF6AB5870EED579BC3973E121303D34841A796D6DCBC41DBF9E52C4609795C0CCF7EE86FA1D5CB041071ED2C51D2202F63F1156C58A92D38BC60BDF424E1776E2BC9648078A03B36FB554375FC53D57C73F5160EA59F3AFC5398EC7B67758D65C9BFF7828B6B82D4BE124A416AB7301914311EA462C19F771F31B3B57336000DFF732D3B83DE07052D730354D297BEC72871DCCF0E193F171ABA27EE464C6A97690943D59BDABB2A27EB71CEEBDAFA1176046478FD62FEC452D5CA393296530AA3F41927ADFE434A2DF2AE3054F8840657A26E0FC617");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000003");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // The checksum and ExpDate strings here are the same as in the earlier KeyID 149
            // block. A lookup for the pair returns that earlier entry.
            pstEmvCapk.KeyID = 149;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("EE1511CEC71020A9B90443B37B1D5F6E703030F6");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("BE9E1FA5E9A803852999C4AB432DB28600DCD9DAB76DFAAA47355A0FE37B1508AC6BF38860D3C6C2E5B12A3CAAF2A7005A7241EBAA7771112C74CF9A0634652FBCA0E5980C54A64761EA101A114E0F0B5572ADD57D010B7C9C887E104CA4EE1272DA66D997B9A90B5A6D624AB6C57E73C8F919000EB5F684898EF8C3DBEFB330C62660BED88EA78E909AFF05F6DA627B");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000003");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // This KeyID 150 block has a different checksum string from the earlier KeyID 150
            // block. GetSpecificApp returns the earlier one, so these values only surface through
            // getAlEmvCapk.
            pstEmvCapk.KeyID = 150;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("DE62F3F942C92F959948AF3A3B246BE8F78902DA");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("B74586D19A207BE6627C5B0AAFBC44A2ECF5A2942D3A26CE19C4FFAEEE920521868922E893E7838225A3947A2614796FB2C0628CE8C11E3825A56D3B1BBAEF73A5C6A81F36F8625395126FA983C5216D3166D48ACDE8A431212FF763A7F79D9EDB7FED76B485DE45BEB829A3D4730848A366D3324C3027032FF8D16A1E44D8");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            // new byte[5] is zero-filled, so only the first and last bytes need setting. The
            // result equals the parsed five-byte form of "A000000004".
            byte[] RID = new byte[5];
            {
                RID[0] = 0xA0;
                RID[4] = 0x04;
            }
            // Copies exactly 5 bytes, so the RID field must hold at least 5.
            Array.Copy(RID, 0, pstEmvCapk.RID, 0, 5);
            // The RID bytes and KeyID 239 repeat the string-parsed block further up. Its checksum
            // bytes also match that block's hex checksum, and the lookup returns that earlier
            // entry.
            pstEmvCapk.KeyID = 239;
            // HashInd and ArithInd are set in the opposite order from the other blocks. They are
            // independent fields, so the order has no effect.
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ArithInd = 1;
            // This is set by hand rather than from the array length, so it must stay equal to the
            // element count of Modul below (248) and to the Array.Copy count.
            pstEmvCapk.ModulLen = 248;
            // The Modul bytes are written out directly instead of parsed. StringToByteArray's null
            // return therefore cannot happen in this block, but nothing derives the length from
            // the data either.
            byte[] Modul = new byte[]
            {
                0xA1, 0x91, 0xCB, 0x87, 0x47, 0x3F, 0x29, 0x34,
                0x9B, 0x5D, 0x60, 0xA8, 0x8B, 0x3E, 0xAE, 0xE0,
                0x97, 0x3A, 0xA6, 0xF1, 0xA0, 0x82, 0xF3, 0x58,
                0xD8, 0x49, 0xFD, 0xDF, 0xF9, 0xC0, 0x91, 0xF8,
                0x99, 0xED, 0xA9, 0x79, 0x2C, 0xAF, 0x09, 0xEF,
                0x28, 0xF5, 0xD2, 0x24, 0x04, 0xB8, 0x8A, 0x22,
                0x93, 0xEE, 0xBB, 0xC1, 0x94, 0x9C, 0x43, 0xBE,
                0xA4, 0xD6, 0x0C, 0xFD, 0x87, 0x9A, 0x15, 0x39,
                0x54, 0x4E, 0x09, 0xE0, 0xF0, 0x9F, 0x60, 0xF0,
                0x65, 0xB2, 0xBF, 0x2A, 0x13, 0xEC, 0xC7, 0x05,
                0xF3, 0xD4, 0x68, 0xB9, 0xD3, 0x3A, 0xE7, 0x7A,
                0xD9, 0xD3, 0xF1, 0x9C, 0xA4, 0x0F, 0x23, 0xDC,
                0xF5, 0xEB, 0x7C, 0x04, 0xDC, 0x8F, 0x69, 0xEB,
                0xA5, 0x65, 0xB1, 0xEB, 0xCB, 0x46, 0x86, 0xCD,
                0x27, 0x47, 0x85, 0x53, 0x0F, 0xF6, 0xF6, 0xE9,
                0xEE, 0x43, 0xAA, 0x43, 0xFD, 0xB0, 0x2C, 0xE0,
                0x0D, 0xAE, 0xC1, 0x5C, 0x7B, 0x8F, 0xD6, 0xA9,
                0xB3, 0x94, 0xBA, 0xBA, 0x41, 0x9D, 0x3F, 0x6D,
                0xC8, 0x5E, 0x16, 0x56, 0x9B, 0xE8, 0xE7, 0x69,
                0x89, 0x68, 0x8E, 0xFE, 0xA2, 0xDF, 0x22, 0xFF,
                0x7D, 0x35, 0xC0, 0x43, 0x33, 0x8D, 0xEA, 0xA9,
                0x82, 0xA0, 0x2B, 0x86, 0x6D, 0xE5, 0x32, 0x85,
                0x19, 0xEB, 0xBC, 0xD6, 0xF0, 0x3C, 0xDD, 0x68,
                0x66, 0x73, 0x84, 0x7F, 0x84, 0xDB, 0x65, 0x1A,
                0xB8, 0x6C, 0x28, 0xCF, 0x14, 0x62, 0x56, 0x2C,
                0x57, 0x7B, 0x85, 0x35, 0x64, 0xA2, 0x90, 0xC8,
                0x55, 0x6D, 0x81, 0x85, 0x31, 0x26, 0x8D, 0x25,
                0xCC, 0x98, 0xA4, 0xCC, 0x6A, 0x0B, 0xDF, 0xFF,
                0xDA, 0x2D, 0xCC, 0xA3, 0xA9, 0x4C, 0x99, 0x85,
                0x59, 0xE3, 0x07, 0xFD, 0xDF, 0x91, 0x50, 0x06,
                0xD9, 0xA9, 0x87, 0xB0, 0x7D, 0xDA, 0xEB, 0x3B
        };
            // The copy length is fixed at 248. If the array literal is shorter, Array.Copy throws.
            // If it is longer, the extra bytes are silently dropped.
            Array.Copy(Modul, 0, pstEmvCapk.Modul, 0, 248);
            // ExpLen is set by hand and never recomputed in this block. It must match both the
            // one-element Exp array and the fixed count of 1 in the next copy.
            pstEmvCapk.ExpLen = 1;
            byte[] Exp = new byte[] { 0x03 };
            // The copy count is fixed at 1. A longer Exp array would be truncated, and an empty
            // one would make Array.Copy throw.
            Array.Copy(Exp, 0, pstEmvCapk.Exp, 0, 1);
            // Each date byte is written directly, in the same byte form that StringToByteArray
            // produces from a six-digit hex string.
            byte[] ExpDate = new byte[] { 0x15, 0x12, 0x31 };
            // The count 3 is fixed, so the ExpDate array must keep at least three elements. Only
            // the first three are copied.
            Array.Copy(ExpDate, 0, pstEmvCapk.ExpDate, 0, 3);
            // The checksum is 20 bytes, the same length as the 40-character hex checksums in the
            // other entries.
            byte[] CheckSum = new byte[] {
            0x21, 0x76, 0x6E, 0xBB, 0x0E, 0xE1, 0x22, 0xAF,
            0xB6, 0x5D, 0x78, 0x45, 0xB7, 0x3D, 0xB4, 0x6B,
            0xAB, 0x65, 0x42, 0x7A
        };
            // This copy uses CheckSum.Length rather than a fixed number. The checksum array can
            // change length without editing this line, as long as the CheckSum field can hold it.
            Array.Copy(CheckSum, 0, pstEmvCapk.CheckSum, 0, CheckSum.Length);
            // This is a second entry for the KeyID 239 pair under this RID. It sits after the
            // string-parsed one, so GetSpecificApp returns the earlier entry.
            alEmvCapk.Add(pstEmvCapk);

            // ExpLen is not set before the exponent copy here. It is only assigned from bExp.Length
            // at the end of the block.
            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000004");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // This is the second KeyID 241 block for this RID, and another follows near the end.
            // Both are behind the first KeyID 241 entry in lookup order.
            pstEmvCapk.KeyID = 241;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ArithInd = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("D8E68DA167AB5A85D8C3D55ECB9B0517A1A5B4BB");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("161231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("A0DCF4BDE19C3546B4B6F0414D174DDE294AABBB828C5A834D73AAE27C99B0B053A90278007239B6459FF0BBCD7B4B9C6C50AC02CE91368DA1BD21AAEADBC65347337D89B68F5C99A09D05BE02DD1F8C5BA20E2F13FB2A27C41D3F85CAD5CF6668E75851EC66EDBF98851FD4E42C44C1D59F5984703B27D5B9F21B8FA0D93279FBBF69E090642909C9EA27F898959541AA6757F5F624104F6E1D3A9532F2A6E51515AEAD1B43B3D7835088A2FAFA7BE7");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            // This is the only ExpLen assignment in the block. For "03" it yields 1, the same
            // value the other blocks reach.
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000004");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // This is the second KeyID 243 block for this RID, with the same checksum text as the
            // first. The earlier entry answers lookups.
            pstEmvCapk.KeyID = 243;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("A69AC7603DAF566E972DEDC2CB433E07E8B01A9A");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("151231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("98F0C770F23864C2E766DF02D1E833DFF4FFE92D696E1642F0A88C5694C6479D16DB1537BFE29E4FDC6E6E8AFD1B0EB7EA0124723C333179BF19E93F10658B2F776E829E87DAEDA9C94A8B3382199A350C077977C97AFF08FD11310AC950A72C3CA5002EF513FCCC286E646E3C5387535D509514B3B326E1234F9CB48C36DDD44B416D23654034A66F403BA511C5EFA3");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000004");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 244 was used earlier under this RID with different checksum and Modul strings.
            // GetSpecificApp returns that earlier entry, not this one.
            pstEmvCapk.KeyID = 244;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("BF6B5B9C47134E494571732A4903C935874682B9");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            // "200207" parses to 0x20, 0x02, 0x07 and is copied unchanged like every other ExpDate
            // string.
            bExpDate = StringToByteArray("200207");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("9E2F74BF4AB521019735BFC7E4CBC56B6F64AFF1ED7B79998EE5B3DFFE23DFC8E2DD0025575AF94DE814264528AF6F8005A538B3D6AE881B350F89595588E51F7423E711109DEC169FDD560602D80EF46E582C8C546C8930394BD534412A88CC9FF4DFC08AE716A595EF1AF7C32EDFCF996433EB3C36BCE093E44E0BDE228E0299A0E358BF28308DB4739815DD09F1E89654CC7CC193E2AC17C4DA335D904B8EC06ACFBDE083F76933C969672E9AFEA3");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000004");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 245 occurs only here. Unlike the neighbouring repeated pairs, this entry is
            // the one a lookup for the pair returns.
            pstEmvCapk.KeyID = 245;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            // This block again uses a three-byte exponent with a provisional ExpLen of 1, as in
            // the KeyID 80 block. It is corrected from bExp.Length at the end of the block.
            bExp = StringToByteArray("010001");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("C2239804C8098170BE52D6D5D4159E81CE8466BF");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("200207");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("A6E6FB72179506F860CCCA8C27F99CECD94C7D4F3191D303BBEE37481C7AA15F233BA755E9E4376345A9A67E7994BDC1C680BB3522D8C93EB0CCC91AD31AD450DA30D337662D19AC03E2B4EF5F6EC18282D491E19767D7B24542DFDEFF6F62185503532069BBB369E3BB9FB19AC6F1C30B97D249EEE764E0BAC97F25C873D973953E5153A42064BBFABFD06A4BB486860BF6637406C9FC36813A4A75F75C31CCA9F69F8DE59ADECEF6BDE7E07800FCBE035D3176AF8473E23E9AA3DFEE221196D1148302677C720CFE2544A03DB553E7F1B8427BA1CC72B0F29B12DFEF4C081D076D353E71880AADFF386352AF0AB7B28ED49E1E672D11F9");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            // Here bExp.Length is 3, so ExpLen changes from 1 to 3 for this entry.
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000004");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // This is the second KeyID 248 block under this RID; the first is returned by lookups.
            // The KeyID 248 entry under the other RID is unaffected.
            pstEmvCapk.KeyID = 248;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("F06ECC6D2AAEBF259B7E755A38D9A9B24E2FF3DD");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("200207");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("A1F5E1C9BD8650BD43AB6EE56B891EF7459C0A24FA84F9127D1A6C79D4930F6DB1852E2510F18B61CD354DB83A356BD190B88AB8DF04284D02A4204A7B6CB7C5551977A9B36379CA3DE1A08E69F301C95CC1C20506959275F41723DD5D2925290579E5A95B0DF6323FC8E9273D6F849198C4996209166D9BFC973C361CC826E1");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000004");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // This is the third KeyID 250 block for this RID. Only the first is reachable through
            // GetSpecificApp.
            pstEmvCapk.KeyID = 250;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("5BED4068D96EA16D2D77E03D6036FC7A160EA99C");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("161231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("A90FCD55AA2D5D9963E35ED0F440177699832F49C6BAB15CDAE5794BE93F934D4462D5D12762E48C38BA83D8445DEAA74195A301A102B2F114EADA0D180EE5E7A5C73E0C4E11F67A43DDAB5D55683B1474CC0627F44B8D3088A492FFAADAD4F42422D0E7013536C3C49AD3D0FAE96459B0F6B1B6056538A3D6D44640F94467B108867DEC40FAAECD740C00E2B7A8852D");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000004");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // This is the second KeyID 254 block for this RID, with the same checksum text as the
            // first. The earlier entry answers lookups.
            pstEmvCapk.KeyID = 254;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("9A295B05FB390EF7923F57618A9FDA2941FC34E0");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("161231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("A653EAC1C0F786C8724F737F172997D63D1C3251C44402049B865BAE877D0F398CBFBE8A6035E24AFA086BEFDE9351E54B95708EE672F0968BCD50DCE40F783322B2ABA04EF137EF18ABF03C7DBC5813AEAEF3AA7797BA15DF7D5BA1CBAF7FD520B5A482D8D3FEE105077871113E23A49AF3926554A70FE10ED728CF793B62A1");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            // The RID string used for KeyIDs 98 through 104 returns here. New KeyIDs 14, 15, 16,
            // 103 and 104 join that group, along with a repeat of 101.
            b = StringToByteArray("A000000025");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 14 is used once in the whole list.
            pstEmvCapk.KeyID = 14;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("A7266ABAE64B42A3668851191D49856E17F8FBCD");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("161231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("AA94A8C6DAD24F9BA56A27C09B01020819568B81A026BE9FD0A3416CA9A71166ED5084ED91CED47DD457DB7E6CBCD53E560BC5DF48ABC380993B6D549F5196CFA77DFB20A0296188E969A2772E8C4141665F8BB2516BA2C7B5FC91F8DA04E8D512EB0F6411516FB86FC021CE7E969DA94D33937909A53A57F907C40C22009DA7532CB3BE509AE173B39AD6A01BA5BB85");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000025");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 15 also exists under a different RID. That entry does not shadow this one,
            // because the RID bytes differ.
            pstEmvCapk.KeyID = 15;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("A73472B3AB557493A9BC2179CC8014053B12BAB4");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("171231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("C8D5AC27A5E1FB89978C7C6479AF993AB3800EB243996FBB2AE26B67B23AC482C4B746005A51AFA7D2D83E894F591A2357B30F85B85627FF15DA12290F70F05766552BA11AD34B7109FA49DE29DCB0109670875A17EA95549E92347B948AA1F045756DE56B707E3863E59A6CBE99C1272EF65FB66CBB4CFF070F36029DD76218B21242645B51CA752AF37E70BE1A84FF31079DC0048E928883EC4FADD497A719385C2BBBEBC5A66AA5E5655D18034EC5");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000025");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 16 likewise exists under another RID, and the two entries stay separately
            // reachable.
            pstEmvCapk.KeyID = 16;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("C729CF2FD262394ABC4CC173506502446AA9B9FD");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("171231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("CF98DFEDB3D3727965EE7797723355E0751C81D2D3DF4D18EBAB9FB9D49F38C8C4A826B99DC9DEA3F01043D4BF22AC3550E2962A59639B1332156422F788B9C16D40135EFD1BA94147750575E636B6EBC618734C91C1D1BF3EDC2A46A43901668E0FFC136774080E888044F6A1E65DC9AAA8928DACBEB0DB55EA3514686C6A732CEF55EE27CF877F110652694A0E3484C855D882AE191674E25C296205BBB599455176FDD7BBC549F27BA5FE35336F7E29E68D783973199436633C67EE5A680F05160ED12D1665EC83D1997F10FD05BBDBF9433E8F797AEE3E9F02A34228ACE927ABE62B8B9281AD08D3DF5C7379685045D7BA5FCDE58637");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000025");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // This second KeyID 101 block under this RID repeats the earlier checksum and Modul
            // text with a different ExpDate string. The earlier entry is returned.
            pstEmvCapk.KeyID = 101;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("894C5D08D4EA28BB79DC46CEAD998B877322F416");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("161231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("E53EB41F839DDFB474F272CD0CBE373D5468EB3F50F39C95BDF4D39FA82B98DABC9476B6EA350C0DCE1CD92075D8C44D1E57283190F96B3537D9E632C461815EBD2BAF36891DF6BFB1D30FA0B752C43DCA0257D35DFF4CCFC98F84198D5152EC61D7B5F74BD09383BD0E2AA42298FFB02F0D79ADB70D72243EE537F75536A8A8DF962582E9E6812F3A0BE02A4365400D");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000025");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 103 is used once under this RID.
            pstEmvCapk.KeyID = 103;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("52A2907300C8445BF54B970C894691FEADF2D28E");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("141231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("C687ADCCF3D57D3360B174E471EDA693AA555DFDC6C8CD394C74BA25CCDF8EABFD1F1CEADFBE2280C9E81F7A058998DC22B7F22576FE84713D0BDD3D34CFCD12FCD0D26901BA74103D075C664DABCCAF57BF789494051C5EC303A2E1D784306D3DB3EB665CD360A558F40B7C05C919B2F0282FE1ED9BF6261AA814648FBC263B14214491DE426D242D65CD1FFF0FBE4D4DAFF5CFACB2ADC7131C9B147EE791956551076270696B75FD97373F1FD7804F");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000025");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 104 is used once under this RID.
            pstEmvCapk.KeyID = 104;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("415E5FE9EC966C835FBB3E6F766A9B1A4B8674C3");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("161231");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("F4D198F2F0CF140E4D2D81B765EB4E24CED4C0834822769854D0E97E8066CBE465029B3F410E350F6296381A253BE71A4BBABBD516625DAE67D073D00113AAB9EA4DCECA29F3BB7A5D46C0D8B983E2482C2AD759735A5AB9AAAEFB31D3E718B8CA66C019ECA0A8BE312E243EB47A62300620BD51CF169A9194C17A42E51B34D83775A98E80B2D66F4F98084A448FE0507EA27C905AEE72B62A8A29438B6A4480FFF72F93280432A55FDD648AD93D82B9ECF01275C0914BAD8EB3AAF46B129F8749FEA425A2DCDD7E813A08FC0CA7841EDD49985CD8BC6D5D56F17AB9C67CEC50BA422440563ECCE21699E435C8682B6266393672C693D8B7");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            // A last new RID string starts here, used by two blocks with KeyIDs 90 and 91.
            b = StringToByteArray("A000000152");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            pstEmvCapk.KeyID = 90;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("CC9585E8E637191C10FCECB32B5AE1B9D410B52D");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            // "200315" parses to 0x20, 0x03, 0x15 and is stored unchanged.
            bExpDate = StringToByteArray("200315");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("EDD8252468A705614B4D07DE3211B30031AEDB6D33A4315F2CFF7C97DB918993C2DC02E79E2FF8A2683D5BBD0F614BC9AB360A448283EF8B9CF6731D71D6BE939B7C5D0B0452D660CF24C21C47CAC8E26948C8EED8E3D00C016828D642816E658DC2CFC61E7E7D7740633BEFE34107C1FB55DEA7FAAEA2B25E85BED948893D07");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            b = StringToByteArray("A000000152");
            Array.Copy(b, 0, pstEmvCapk.RID, 0, b.Length);
            // KeyID 91 is used once, so this is the entry a lookup for the pair returns.
            pstEmvCapk.KeyID = 91;
            pstEmvCapk.ArithInd = 1;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ExpLen = 1;
            bExp = StringToByteArray("03");
            Array.Copy(bExp, 0, pstEmvCapk.Exp, 0, bExp.Length);
            bCheckSum = StringToByteArray("4DC5C6CAB6AE96974D9DC8B2435E21F526BC7A60");
            Array.Copy(bCheckSum, 0, pstEmvCapk.CheckSum, 0, bCheckSum.Length);
            bExpDate = StringToByteArray("200315");
            Array.Copy(bExpDate, 0, pstEmvCapk.ExpDate, 0, bExpDate.Length);
            bModul = StringToByteArray("D3F45D065D4D900F68B2129AFA38F549AB9AE4619E5545814E468F382049A0B9776620DA60D62537F0705A2C926DBEAD4CA7CB43F0F0DD809584E9F7EFBDA3778747BC9E25C5606526FAB5E491646D4DD28278691C25956C8FED5E452F2442E25EDC6B0C1AA4B2E9EC4AD9B25A1B836295B823EDDC5EB6E1E0A3F41B28DB8C3B7E3E9B5979CD7E079EF024095A1D19DD");
            Array.Copy(bModul, 0, pstEmvCapk.Modul, 0, bModul.Length);
            pstEmvCapk.ModulLen = (byte)bModul.Length;
            pstEmvCapk.ExpLen = (byte)bExp.Length;
            alEmvCapk.Add(pstEmvCapk);

            pstEmvCapk = new EMV_CAPK();
            {
                // A new array is allocated instead of reusing the earlier RID array. The earlier
                // entry's bytes were already copied into its own field, so this does not affect
                // it.
                RID = new byte[5];
                RID[0] = 0xA0;
                RID[4] = 0x04;
            }
            // The RID array built just above equals the parsed form of "A000000004", so this entry
            // joins that RID's group.
            Array.Copy(RID, 0, pstEmvCapk.RID, 0, 5);
            // This is the third KeyID 241 entry under this RID. Two earlier ones come first in the
            // list, so GetSpecificApp never returns this one.
            pstEmvCapk.KeyID = 241;
            pstEmvCapk.HashInd = 1;
            pstEmvCapk.ArithInd = 1;
            // This must stay equal to the 176 elements in Modul below and to the Array.Copy count.
            pstEmvCapk.ModulLen = 176;
            // The Modul local declared in the earlier hand-built block is reused and pointed at a
            // new array. The earlier entry is unaffected, because its bytes were already copied
            // into its own field.
            Modul = new byte[]
            {
                0xA0, 0xDC, 0xF4, 0xBD, 0xE1, 0x9C, 0x35, 0x46,
                0xB4, 0xB6, 0xF0, 0x41, 0x4D, 0x17, 0x4D, 0xDE,
                0x29, 0x4A, 0xAB, 0xBB, 0x82, 0x8C, 0x5A, 0x83,
                0x4D, 0x73, 0xAA, 0xE2, 0x7C, 0x99, 0xB0, 0xB0,
                0x53, 0xA9, 0x02, 0x78, 0x00, 0x72, 0x39, 0xB6,
                0x45, 0x9F, 0xF0, 0xBB, 0xCD, 0x7B, 0x4B, 0x9C,
                0x6C, 0x50, 0xAC, 0x02, 0xCE, 0x91, 0x36, 0x8D,
                0xA1, 0xBD, 0x21, 0xAA, 0xEA, 0xDB, 0xC6, 0x53,
                0x47, 0x33, 0x7D, 0x89, 0xB6, 0x8F, 0x5C, 0x99,
                0xA0, 0x9D, 0x05, 0xBE, 0x02, 0xDD, 0x1F, 0x8C,
                0x5B, 0xA2, 0x0E, 0x2F, 0x13, 0xFB, 0x2A, 0x27,
                0xC4, 0x1D, 0x3F, 0x85, 0xCA, 0xD5, 0xCF, 0x66,
                0x68, 0xE7, 0x58, 0x51, 0xEC, 0x66, 0xED, 0xBF,
                0x98, 0x85, 0x1F, 0xD4, 0xE4, 0x2C, 0x44, 0xC1,
                0xD5, 0x9F, 0x59, 0x84, 0x70, 0x3B, 0x27, 0xD5,
                0xB9, 0xF2, 0x1B, 0x8F, 0xA0, 0xD9, 0x32, 0x79,
                0xFB, 0xBF, 0x69, 0xE0, 0x90, 0x64, 0x29, 0x09,
                0xC9, 0xEA, 0x27, 0xF8, 0x98, 0x95, 0x95, 0x41,
                0xAA, 0x67, 0x57, 0xF5, 0xF6, 0x24, 0x10, 0x4F,
                0x6E, 0x1D, 0x3A, 0x95, 0x32, 0xF2, 0xA6, 0xE5,
                0x15, 0x15, 0xAE, 0xAD, 0x1B, 0x43, 0xB3, 0xD7,
                0x83, 0x50, 0x88, 0xA2, 0xFA, 0xFA, 0x7B, 0xE7
        };
            // A fixed count of 176 elements. A shorter literal throws, and a longer one is
            // truncated.
            Array.Copy(Modul, 0, pstEmvCapk.Modul, 0, 176);
            // ExpLen is set by hand again and must agree with the one-element Exp array and the
            // copy count of 1 below.
            pstEmvCapk.ExpLen = 1;
            Exp = new byte[] { 0x03 };
            Array.Copy(Exp, 0, pstEmvCapk.Exp, 0, 1);
            // These are the same three bytes StringToByteArray produces from "161231". That
            // matches the ExpDate string of the earlier KeyID 241 block that uses string literals.
            ExpDate = new byte[] { 0x16, 0x12, 0x31 };
            Array.Copy(ExpDate, 0, pstEmvCapk.ExpDate, 0, 3);
            // These 20 checksum bytes match the hex checksum string of the earlier KeyID 241
            // blocks.
            CheckSum = new byte[] {
            0xD8, 0xE6, 0x8D, 0xA1, 0x67, 0xAB, 0x5A, 0x85,
            0xD8, 0xC3, 0xD5, 0x5E, 0xCB, 0x9B, 0x05, 0x17,
            0xA1, 0xA5, 0xB4, 0xBB
        };
            Array.Copy(CheckSum, 0, pstEmvCapk.CheckSum, 0, CheckSum.Length);
            // This is the 62nd Add, so a freshly built instance holds 62 entries. Several of them
            // share an RID and KeyID pair with an earlier entry.
            alEmvCapk.Add(pstEmvCapk);
        }

        /// <summary>
        /// Returns the first entry whose stored RID matches rid element by element and whose KeyID
        /// equals keyId. It returns null when rid is null or when nothing matches. SequenceEqual
        /// compares against the whole stored RID array, so rid must have the same length as that
        /// array for a match.
        /// </summary>
        public EMV_CAPK GetSpecificApp(byte[] rid, byte keyId)
        {
            // Count is read on every pass, so the bound follows the current list. A miss compares
            // against every entry, all 62 for a freshly built instance.
            for (int i = 0; i < alEmvCapk.Count; i++)
            {
                // The null checks keep SequenceEqual from throwing on a missing RID. An entry with
                // a null RID is skipped rather than matched.
                if (rid != null && alEmvCapk[i].RID != null && alEmvCapk[i].RID.SequenceEqual(rid) && alEmvCapk[i].KeyID == keyId)
                {
                    // Returning on the first hit is what makes block order matter. For example,
                    // the five RID bytes of "A000000003" with keyId 146 stop at index 1 and never
                    // reach the later KeyID 146 entry.
                    return alEmvCapk[i];
                }
            }
            // Callers must handle null, because no entry is returned for an unknown RID and KeyID
            // pair.
            return null;
        }

        /// <summary>
        /// Converts a hex string to bytes two characters at a time. For example, "A000000003"
        /// becomes { 0xA0, 0x00, 0x00, 0x00, 0x03 }. Upper- and lower-case digits are both
        /// accepted, and an empty string gives an empty array.
        /// </summary>
        public byte[] StringToByteArray(string hex)
        {
            // ToArray runs inside the try and forces the deferred query to execute here. Substring
            // and Convert exceptions are therefore caught by this catch instead of escaping to
            // whatever enumerates the result later. For example, "A000000003" has 10 characters,
            // so indexes 0, 2, 4, 6 and 8 pass the filter and five bytes come back.
            try
            {
                // Only even offsets start a pair. With an odd length, the last Substring call runs
                // past the end and throws, so the result is null rather than a truncated array.
                return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
            }
            catch (Exception)
            {                
                // Null input, an odd length and non-hex characters all end here. Failures surface
                // as a null return instead of an exception, so callers must check for null.
                return null;
            }            
        }
    }
}
