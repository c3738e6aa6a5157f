/*
 * Keeps an EMV application list and a CA public key list, filled at construction from EmvAid and
 * EMVCAPK, and loads them into one EmvManager. AddApp and AddCapk push either every entry or a
 * single chosen one. GetSpecificApp looks an application up by AID without loading it. The setters
 * can swap either list before loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.pax.mposapi;
using com.pax.mposapi.model;

namespace EMV_Card
{
    public class EmvTest
    {

        private static string TAG = "EMV";
        EmvManager emvManager = new EmvManager();
        private List<EMV_APPLIST> alEmvApp = new List<EMV_APPLIST>();
        private List<EMV_CAPK> alEmvCapk = new List<EMV_CAPK>();

        public List<EMV_APPLIST> getAlEmvApp()
        {
            return alEmvApp;
        }

        public void setAlEmvApp(List<EMV_APPLIST> alEmvApp)
        {
            this.alEmvApp = alEmvApp;
        }

        public List<EMV_CAPK> getAlEmvCapk()
        {
            return alEmvCapk;
        }

        public void setAlEmvCapk(List<EMV_CAPK> alEmvCapk)
        {
            this.alEmvCapk = alEmvCapk;
        }


        public EmvTest()
        {
            EmvAid emvAid = new EmvAid();
            alEmvApp = emvAid.getAlEmvApp();
            EMVCAPK emvCapk = new EMVCAPK();
            alEmvCapk = emvCapk.getAlEmvCapk();
        }

        public enum dataOperType
        {
            DATA_OPER_ALL,
            DATA_OPER_SPECIFIC
        };

        /// <summary>
        /// In specific mode only the first list entry is used. Its AID is overwritten with abAid,
        /// the change stays in the list, and that entry alone is added. An empty list adds nothing.
        /// Otherwise each entry is added in list order.
        /// </summary>
        public void AddApp(dataOperType iFlag, byte[] abAid)
        {
            for (int i = 0; i < alEmvApp.Count; i++)
            {
                if (iFlag == dataOperType.DATA_OPER_SPECIFIC)
                {
                    alEmvApp[i].AID = abAid;
                    emvManager.addApp(alEmvApp[i]);
                    return;
                }
                emvManager.addApp(alEmvApp[i]);
            }

        }
        public void AddApp()
        {
            try
            {
                for (int i = 0; i < alEmvApp.Count; i++)
                {
                    // An exception from addApp ends the loop, leaving the entries before it
                    // already added.
                    emvManager.addApp(alEmvApp[i]);
                }
            }
            catch (Exception)
            {

                throw;
            }

        }

        public EMV_APPLIST GetSpecificApp(byte[] abAid)
        {
            for (int i = 0; i < alEmvApp.Count; i++)
            {
                if (BytesEqual(alEmvApp[i].AID, abAid))
                {
                    return alEmvApp[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Specific mode adds the first entry whose RID bytes and KeyID both match and returns 0,
        /// or returns -1 if none does. All mode adds every entry and still returns -1.
        /// </summary>
        public int AddCapk(dataOperType iFlag, byte[] abRid, byte bKeyId)
        {
            for (int i = 0; i < alEmvCapk.Count; i++)
            {
                if (iFlag == dataOperType.DATA_OPER_SPECIFIC)
                {
                    if (BytesEqual(alEmvCapk[i].RID, abRid) && alEmvCapk[i].KeyID == bKeyId)
                    {
                        emvManager.addCAPK(alEmvCapk[i]);
                        return 0;
                    }
                }
                else
                {
                    emvManager.addCAPK(alEmvCapk[i]);
                }
            }
            return -1;
        }

        /// <summary>
        /// Two nulls count as equal and one null as unequal. Otherwise lengths and every byte must
        /// match, so {0xA0, 0x00} differs from {0xA0}.
        /// </summary>
        private static bool BytesEqual(byte[] left, byte[] right)
        {
            if (left == null || right == null)
            {
                return left == right;
            }
            return left.SequenceEqual(right);
        }

    }
}
