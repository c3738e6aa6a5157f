// Stand-in for Microsoft SQL Server, for the System.Data.SqlClient that Mono ships. It listens on
// 127.0.0.1, speaks as much TDS 7.4 as SqlClient uses (pre-login without encryption, login, SQL
// batches, sp_executesql, transaction requests, attention) and runs every statement as it is
// given on SQLite (Mono.Data.Sqlite), in the database file named. See README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServer
{
    public class TdsServer
    {
        /// <summary>
        /// Usage: SqlServer.exe PORT DATABASE-FILE
        /// </summary>
        static void Main(string[] args)
        {
            start(int.Parse(args[0]), args[1]);
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + args[0] + " over " + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens on 127.0.0.1 and serves each connection on a background thread, with a SQLite
        /// connection of its own.
        /// </summary>
        public static TcpListener start(int iPort, string sDbFile)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, iPort);
            listener.Start();
            Thread thread = new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = listener.AcceptTcpClient();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    Thread session = new Thread(() => new TdsSession(client, sDbFile).run());
                    session.IsBackground = true;
                    session.Start();
                }
            });
            thread.IsBackground = true;
            thread.Start();
            return listener;
        }
    }

    /// <summary>
    /// One client connection: reads TDS messages and answers each with a token stream.
    /// </summary>
    class TdsSession
    {
        private const byte SQL_BATCH = 0x01, RPC = 0x03, REPLY = 0x04, ATTENTION = 0x06, TRANS_MGR = 0x0E, LOGIN7 = 0x10, PRELOGIN = 0x12;
        private const byte ENVCHANGE = 0xE3, LOGINACK = 0xAD, ERROR = 0xAA, DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;
        private const ushort DONE_MORE = 0x01, DONE_ERROR = 0x02, DONE_COUNT = 0x10, DONE_ATTN = 0x20;
        private const ushort CMD_SELECT = 0xC1, CMD_INSERT = 0xC3;
        private const ushort PROC_EXECUTESQL = 10;

        private readonly TcpClient client;
        private readonly string sDbFile;
        private NetworkStream stream;
        private SqliteConnection db;
        private int iPacketSize = 4096;
        private long lTranId;

        public TdsSession(TcpClient client, string sDbFile)
        {
            this.client = client;
            this.sDbFile = sDbFile;
        }

        public void run()
        {
            using (client)
            using (db = new SqliteConnection("Data Source=" + sDbFile))
            {
                db.Open();
                stream = client.GetStream();
                byte type;
                byte[] message;
                while ((message = readMessage(out type)) != null)
                {
                    BinaryWriter reply = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                    BinaryReader request = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
                    switch (type)
                    {
                        case PRELOGIN:
                            preLogin(reply);
                            break;
                        case LOGIN7:
                            login(message, reply);
                            break;
                        case SQL_BATCH:
                            skipAllHeaders(request);
                            execute(Encoding.Unicode.GetString(message, (int)request.BaseStream.Position, message.Length - (int)request.BaseStream.Position), new List<SqliteParameter>(), false, reply);
                            break;
                        case RPC:
                            skipAllHeaders(request);
                            rpc(request, reply);
                            break;
                        case TRANS_MGR:
                            skipAllHeaders(request);
                            transaction(request, reply);
                            break;
                        case ATTENTION:
                            // Requests run to completion before the next message is read, so an
                            // attention finds nothing to cancel and is answered at once with a
                            // DONE marked as its acknowledgement, where SQL Server would stop the
                            // request that is running.
                            done(reply, DONE, DONE_ATTN, 0, 0);
                            break;
                        default:
                            return;
                    }
                    send(((MemoryStream)reply.BaseStream).ToArray());
                }
            }
        }

        /// <summary>
        /// The payload of one message, which may span several packets; null at the end of the
        /// connection.
        /// </summary>
        private byte[] readMessage(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!readFully(header))
                {
                    return null;
                }
                type = header[0];
                byte[] payload = new byte[((header[2] << 8) | header[3]) - 8];
                if (!readFully(payload))
                {
                    return null;
                }
                message.Write(payload, 0, payload.Length);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private bool readFully(byte[] buffer)
        {
            int iRead = 0;
            while (iRead < buffer.Length)
            {
                int n;
                try
                {
                    n = stream.Read(buffer, iRead, buffer.Length - iRead);
                }
                catch (IOException)
                {
                    return false;
                }
                if (n == 0)
                {
                    return false;
                }
                iRead += n;
            }
            return true;
        }

        /// <summary>
        /// Sends a reply in packets of the negotiated size, the last one marked end of message.
        /// </summary>
        private void send(byte[] reply)
        {
            int iOffset = 0;
            byte bPacketId = 1;
            do
            {
                int iLength = Math.Min(iPacketSize - 8, reply.Length - iOffset);
                bool bLast = iOffset + iLength == reply.Length;
                byte[] packet = new byte[iLength + 8];
                packet[0] = REPLY;
                packet[1] = (byte)(bLast ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = bPacketId++;
                Array.Copy(reply, iOffset, packet, 8, iLength);
                stream.Write(packet, 0, packet.Length);
                iOffset += iLength;
            }
            while (iOffset < reply.Length);
        }

        private static void skipAllHeaders(BinaryReader request)
        {
            request.BaseStream.Position = request.ReadUInt32();
        }

        /// <summary>
        /// Version 12.0, encryption not supported, no instance error, no MARS.
        /// </summary>
        private static void preLogin(BinaryWriter reply)
        {
            byte[][] options = { new byte[] { 12, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0x00 }, new byte[0], new byte[] { 0x00 } };
            int iOffset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                reply.Write((byte)i);
                reply.Write(new byte[] { (byte)(iOffset >> 8), (byte)iOffset, 0, (byte)options[i].Length });
                iOffset += options[i].Length;
            }
            reply.Write((byte)0xFF);
            foreach (byte[] option in options)
            {
                reply.Write(option);
            }
        }

        /// <summary>
        /// Takes any login: the database and packet size asked for are confirmed.
        /// </summary>
        private void login(byte[] message, BinaryWriter reply)
        {
            iPacketSize = BitConverter.ToInt32(message, 8);
            // The database named at login is only echoed back in the environment change below;
            // every session opens the one SQLite file given to start, so asking for another
            // database name selects nothing else.
            string sDatabase = Encoding.Unicode.GetString(message, BitConverter.ToUInt16(message, 68), BitConverter.ToUInt16(message, 70) * 2);
            if (sDatabase == "")
            {
                sDatabase = "master";
            }
            envChange(reply, 1, Encoding.Unicode.GetBytes(sDatabase), Encoding.Unicode.GetBytes("master"), true);
            envChange(reply, 7, TdsTypes.collation, new byte[0], false);
            envChange(reply, 4, Encoding.Unicode.GetBytes(iPacketSize.ToString()), Encoding.Unicode.GetBytes("4096"), true);
            string sProgram = "SQLite stand-in";
            reply.Write(LOGINACK);
            reply.Write((ushort)(1 + 4 + 1 + sProgram.Length * 2 + 4));
            reply.Write(new byte[] { 0x01, 0x74, 0x00, 0x00, 0x04 });
            writeBVarChar(reply, sProgram);
            reply.Write(new byte[] { 12, 0, 0, 0 });
            done(reply, DONE, 0, 0, 0);
        }

        /// <summary>
        /// Only sp_executesql: @stmt, @params, then the values, bound by name to the statement.
        /// </summary>
        private void rpc(BinaryReader request, BinaryWriter reply)
        {
            ushort nameLength = request.ReadUInt16();
            string sProc = nameLength == 0xFFFF ? "" : new string(request.ReadChars(nameLength));
            if (!(nameLength == 0xFFFF ? request.ReadUInt16() == PROC_EXECUTESQL : sProc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)))
            {
                error(reply, 2812, "Could not find stored procedure '" + sProc + "'.");
                done(reply, DONEPROC, DONE_ERROR, 0, 0);
                return;
            }
            request.ReadUInt16();
            List<SqliteParameter> values = new List<SqliteParameter>();
            string sStatement = null;
            try
            {
                for (int i = 0; request.BaseStream.Position < request.BaseStream.Length; i++)
                {
                    string sName = new string(request.ReadChars(request.ReadByte()));
                    request.ReadByte();
                    object value = TdsTypes.readValue(request);
                    if (i == 0)
                    {
                        sStatement = (string)value;
                    }
                    else if (i > 1)
                    {
                        values.Add(new SqliteParameter(sName, value ?? DBNull.Value));
                    }
                }
            }
            catch (NotSupportedException ex)
            {
                error(reply, 8009, ex.Message);
                done(reply, DONEPROC, DONE_ERROR, 0, 0);
                return;
            }
            execute(sStatement, values, true, reply);
        }

        /// <summary>
        /// Runs a batch on SQLite: every result set with its rows, then the rows that INSERT,
        /// UPDATE and DELETE changed. A statement that SQLite refuses answers with an error.
        /// </summary>
        private void execute(string sSql, List<SqliteParameter> values, bool bRpc, BinaryWriter reply)
        {
            byte bInnerDone = bRpc ? DONEINPROC : DONE;
            try
            {
                long lChangesBefore = totalChanges();
                using (SqliteCommand cmd = new SqliteCommand(sSql, db))
                {
                    cmd.Parameters.AddRange(values.ToArray());
                    using (SqliteDataReader rdr = cmd.ExecuteReader())
                    {
                        do
                        {
                            if (rdr.FieldCount > 0)
                            {
                                int iRows = TdsTypes.writeResultSet(reply, rdr);
                                done(reply, bInnerDone, DONE_MORE | DONE_COUNT, CMD_SELECT, iRows);
                            }
                        }
                        while (rdr.NextResult());
                    }
                }
                // The count of changed rows is the rise in SQLite's total_changes over the whole
                // batch, sent in a single done token with the INSERT command code whatever the
                // statements were, and only when the text holds one of these words; SQL Server
                // reports a count for each statement, with that statement's own command.
                bool bChanges = System.Text.RegularExpressions.Regex.IsMatch(sSql, @"\b(INSERT|UPDATE|DELETE|REPLACE)\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                if (bRpc)
                {
                    if (bChanges)
                    {
                        done(reply, DONEINPROC, DONE_MORE | DONE_COUNT, CMD_INSERT, totalChanges() - lChangesBefore);
                    }
                    done(reply, DONEPROC, 0, 0, 0);
                }
                else
                {
                    done(reply, DONE, bChanges ? DONE_COUNT : (ushort)0, CMD_INSERT, totalChanges() - lChangesBefore);
                }
            }
            catch (Exception ex)
            {
                // Every failure from SQLite is reported as error 50000 with severity 16 and the
                // SQLite message, whatever its cause, whereas SQL Server gives each kind of error
                // its own number, which SqlClient passes on as SqlException.Number.
                error(reply, 50000, ex.Message);
                done(reply, bRpc ? DONEPROC : DONE, DONE_ERROR, 0, 0);
            }
        }

        private long totalChanges()
        {
            using (SqliteCommand cmd = new SqliteCommand("SELECT total_changes()", db))
            {
                return (long)cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Begin, commit and rollback of a local transaction, run on SQLite too.
        /// </summary>
        private void transaction(BinaryReader request, BinaryWriter reply)
        {
            // Only the request type is read: whatever the request carries after it, such as the
            // isolation level, a transaction name or the flag to begin a new transaction on
            // commit, is ignored, so plain BEGIN, COMMIT and ROLLBACK run on SQLite.
            ushort requestType = request.ReadUInt16();
            byte[] descriptor = BitConverter.GetBytes(lTranId);
            string[] statements = { "BEGIN", null, "COMMIT", "ROLLBACK" };
            string sStatement = requestType >= 5 && requestType <= 8 ? statements[requestType - 5] : null;
            try
            {
                if (sStatement == null)
                {
                    throw new NotSupportedException("Transaction request " + requestType + " is not supported.");
                }
                using (SqliteCommand cmd = new SqliteCommand(sStatement, db))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                error(reply, 50000, ex.Message);
                done(reply, DONE, DONE_ERROR, 0, 0);
                return;
            }
            if (requestType == 5)
            {
                descriptor = BitConverter.GetBytes(++lTranId);
                envChange(reply, 8, descriptor, new byte[0], false);
            }
            else
            {
                envChange(reply, (byte)(requestType == 7 ? 9 : 10), new byte[0], descriptor, false);
            }
            done(reply, DONE, 0, 0, 0);
        }

        private static void envChange(BinaryWriter reply, byte type, byte[] newValue, byte[] oldValue, bool bChars)
        {
            reply.Write(ENVCHANGE);
            reply.Write((ushort)(3 + newValue.Length + oldValue.Length));
            reply.Write(type);
            reply.Write((byte)(bChars ? newValue.Length / 2 : newValue.Length));
            reply.Write(newValue);
            reply.Write((byte)(bChars ? oldValue.Length / 2 : oldValue.Length));
            reply.Write(oldValue);
        }

        private static void error(BinaryWriter reply, int iNumber, string sMessage)
        {
            string sServer = "127.0.0.1";
            reply.Write(ERROR);
            reply.Write((ushort)(4 + 1 + 1 + 2 + sMessage.Length * 2 + 1 + sServer.Length * 2 + 1 + 4));
            reply.Write(iNumber);
            reply.Write((byte)1);
            reply.Write((byte)16);
            reply.Write((ushort)sMessage.Length);
            reply.Write(Encoding.Unicode.GetBytes(sMessage));
            writeBVarChar(reply, sServer);
            writeBVarChar(reply, "");
            reply.Write(1);
        }

        private static void done(BinaryWriter reply, byte token, ushort status, ushort curCmd, long lCount)
        {
            reply.Write(token);
            reply.Write(status);
            reply.Write(curCmd);
            reply.Write(lCount);
        }

        internal static void writeBVarChar(BinaryWriter reply, string sText)
        {
            reply.Write((byte)sText.Length);
            reply.Write(Encoding.Unicode.GetBytes(sText));
        }
    }
}
