// Stand-in for the PAX mPOS pinpad SDK (com.pax.mposapi.comm): the link to the pinpad. There is
// no device here: a request runs on the simulated kernel in EmvManager. See README.md.
using System;

namespace com.pax.mposapi.comm
{
    public class Cmd
    {
        public enum CmdType
        {
            EMV_TRANSFLOW
        }
    }

    public class RespCode
    {
        public int code;
    }

    public class ProtoException : Exception
    {
        public ProtoException(string sMessage) : base(sMessage)
        {
        }
    }

    public class Proto
    {
        private static readonly Proto instance = new Proto();

        public static Proto getInstance()
        {
            return instance;
        }

        /// <summary>
        /// EMV_TRANSFLOW: cmd holds the authorised amount in bytes 0-3 and the cash back in bytes
        /// 4-7, most significant byte first. resp[0] gets the AC type that the card asks for.
        /// </summary>
        public void sendRecv(Cmd.CmdType cmdType, byte[] cmd, RespCode respCode, byte[] resp)
        {
            if (cmdType != Cmd.CmdType.EMV_TRANSFLOW)
            {
                throw new ProtoException("unsupported command " + cmdType);
            }
            resp[0] = (byte)EmvManager.transFlow(readInt(cmd, 0), readInt(cmd, 4));
            respCode.code = 0;
        }

        private static int readInt(byte[] buf, int offset)
        {
            return (buf[offset] << 24) | (buf[offset + 1] << 16) | (buf[offset + 2] << 8) | buf[offset + 3];
        }
    }
}
