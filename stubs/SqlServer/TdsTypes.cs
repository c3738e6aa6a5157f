// Stand-in for Microsoft SQL Server (see TdsServer.cs): the TDS data types of RPC parameters read
// and of result sets written, mapped to and from the values that SQLite holds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlServer
{
    static class TdsTypes
    {
        // LCID 1033 with SQL_Latin1_General_CP1_CI_AS (sort id 52): code page 1252.
        internal static readonly byte[] collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly Encoding codePage = Encoding.GetEncoding(1252);
        private static readonly DateTime baseDate = new DateTime(1900, 1, 1);

        private enum Kind { Bit, Int, BigInt, Float, Decimal, DateTime, Binary, Text }

        /// <summary>
        /// One RPC parameter value, from its TYPE_INFO on; null for a NULL.
        /// </summary>
        internal static object readValue(BinaryReader request)
        {
            byte type = request.ReadByte();
            switch (type)
            {
                case 0x26: // INTN
                case 0x68: // BITN
                case 0x6D: // FLTN
                case 0x6E: // MONEYN
                case 0x6F: // DATETIMN
                case 0x24: // GUID
                    request.ReadByte();
                    return readFixed(type, request.ReadByte(), request);
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                    request.ReadBytes(2);
                    byte scale = request.ReadByte();
                    byte length = request.ReadByte();
                    if (length == 0)
                    {
                        return null;
                    }
                    bool bPositive = request.ReadByte() == 1;
                    byte[] magnitude = request.ReadBytes(length - 1).Concat(new byte[16]).ToArray();
                    return new decimal(BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4), BitConverter.ToInt32(magnitude, 8), !bPositive, scale);
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                case 0xA7: // VARCHAR
                case 0xAF: // CHAR
                case 0xA5: // VARBINARY
                case 0xAD: // BINARY
                    bool bPlp = request.ReadUInt16() == 0xFFFF;
                    if (type != 0xA5 && type != 0xAD)
                    {
                        // The five collation bytes are skipped: decode always reads VARCHAR and
                        // CHAR values as code page 1252 and the others as UTF-16, where SQL Server
                        // uses the collation sent with the value.
                        request.ReadBytes(5);
                    }
                    return decode(type, readBytes(request, bPlp));
                case 0x63: // NTEXT
                case 0x23: // TEXT
                case 0x22: // IMAGE
                    request.ReadInt32();
                    if (type != 0x22)
                    {
                        request.ReadBytes(5);
                    }
                    int iLength = request.ReadInt32();
                    return decode(type, iLength < 0 ? null : request.ReadBytes(iLength));
                default:
                    // Types not listed above, such as date, time, datetime2, datetimeoffset,
                    // sql_variant, xml and table-valued parameters, end here, and rpc turns the
                    // exception into error 8009, where SQL Server would take them.
                    throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
            }
        }

        private static object readFixed(byte type, byte length, BinaryReader request)
        {
            if (length == 0)
            {
                return null;
            }
            switch (type)
            {
                case 0x26:
                    return length == 1 ? request.ReadByte() : length == 2 ? request.ReadInt16() : length == 4 ? request.ReadInt32() : (object)request.ReadInt64();
                case 0x68:
                    return request.ReadByte() != 0;
                case 0x6D:
                    return length == 4 ? request.ReadSingle() : request.ReadDouble();
                case 0x6E:
                    return (length == 4 ? request.ReadInt32() : ((long)request.ReadInt32() << 32) | request.ReadUInt32()) / 10000m;
                case 0x6F:
                    if (length == 4)
                    {
                        return baseDate.AddDays(request.ReadUInt16()).AddMinutes(request.ReadUInt16());
                    }
                    return baseDate.AddDays(request.ReadInt32()).AddMilliseconds(Math.Round(request.ReadUInt32() * 10 / 3.0));
                default:
                    return new Guid(request.ReadBytes(16));
            }
        }

        private static byte[] readBytes(BinaryReader request, bool bPlp)
        {
            if (!bPlp)
            {
                ushort length = request.ReadUInt16();
                return length == 0xFFFF ? null : request.ReadBytes(length);
            }
            if (request.ReadUInt64() == ulong.MaxValue)
            {
                return null;
            }
            MemoryStream value = new MemoryStream();
            for (uint chunk = request.ReadUInt32(); chunk != 0; chunk = request.ReadUInt32())
            {
                value.Write(request.ReadBytes((int)chunk), 0, (int)chunk);
            }
            return value.ToArray();
        }

        private static object decode(byte type, byte[] value)
        {
            if (value == null || type == 0xA5 || type == 0xAD || type == 0x22)
            {
                return value;
            }
            return (type == 0xA7 || type == 0xAF || type == 0x23 ? codePage : Encoding.Unicode).GetString(value);
        }

        /// <summary>
        /// COLMETADATA and a ROW for each row of the reader's current result set. Each column is
        /// typed from its declared SQLite type, else from its first value that is not NULL.
        /// </summary>
        internal static int writeResultSet(BinaryWriter reply, SqliteDataReader rdr)
        {
            int n = rdr.FieldCount;
            Type[] types = new Type[n];
            for (int i = 0; i < n; i++)
            {
                types[i] = rdr.GetDataTypeName(i) != "" ? rdr.GetFieldType(i) : null;
            }
            List<object[]> rows = new List<object[]>();
            while (rdr.Read())
            {
                object[] row = new object[n];
                rdr.GetValues(row);
                rows.Add(row);
            }
            reply.Write((byte)0x81);
            reply.Write((ushort)n);
            Kind[] kinds = new Kind[n];
            byte[] scales = new byte[n];
            for (int i = 0; i < n; i++)
            {
                List<object> values = rows.Select(r => r[i]).Where(v => v != DBNull.Value).ToList();
                kinds[i] = kindOf(types[i] ?? (values.Count > 0 ? values[0].GetType() : typeof(string)));
                scales[i] = kinds[i] == Kind.Decimal && values.Count > 0 ? values.Max(v => (byte)(decimal.GetBits(Convert.ToDecimal(v))[3] >> 16)) : (byte)0;
                reply.Write(0);
                // Every column is sent with user type 0 and only the nullable flag, whatever its
                // SQLite declaration, where SQL Server sends each column's own flags, such as
                // identity or updatable.
                reply.Write((ushort)0x0001);
                writeTypeInfo(reply, kinds[i], scales[i]);
                TdsSession.writeBVarChar(reply, rdr.GetName(i));
            }
            foreach (object[] row in rows)
            {
                reply.Write((byte)0xD1);
                for (int i = 0; i < n; i++)
                {
                    writeValue(reply, kinds[i], scales[i], row[i]);
                }
            }
            return rows.Count;
        }

        private static Kind kindOf(Type type)
        {
            if (type == typeof(bool))
            {
                return Kind.Bit;
            }
            if (type == typeof(byte) || type == typeof(short) || type == typeof(int))
            {
                return Kind.Int;
            }
            if (type == typeof(long))
            {
                return Kind.BigInt;
            }
            if (type == typeof(float) || type == typeof(double))
            {
                return Kind.Float;
            }
            if (type == typeof(decimal))
            {
                return Kind.Decimal;
            }
            if (type == typeof(DateTime))
            {
                return Kind.DateTime;
            }
            return type == typeof(byte[]) ? Kind.Binary : Kind.Text;
        }

        private static void writeTypeInfo(BinaryWriter reply, Kind kind, byte scale)
        {
            switch (kind)
            {
                case Kind.Bit:
                    reply.Write(new byte[] { 0x68, 1 });
                    break;
                case Kind.Int:
                    // Byte, short and int columns all go out as a four-byte int, so SqlClient sees
                    // int where SQL Server would send tinyint or smallint. Every float goes out as
                    // eight bytes, and every decimal with precision 38.
                    reply.Write(new byte[] { 0x26, 4 });
                    break;
                case Kind.BigInt:
                    reply.Write(new byte[] { 0x26, 8 });
                    break;
                case Kind.Float:
                    reply.Write(new byte[] { 0x6D, 8 });
                    break;
                case Kind.Decimal:
                    reply.Write(new byte[] { 0x6A, 17, 38, scale });
                    break;
                case Kind.DateTime:
                    reply.Write(new byte[] { 0x6F, 8 });
                    break;
                case Kind.Binary:
                    reply.Write(new byte[] { 0xA5, 0xFF, 0xFF });
                    break;
                default:
                    // Text always goes out as nvarchar(max) and binary as varbinary(max), both as
                    // chunked streams with no declared length, whatever length the SQLite column
                    // declares.
                    reply.Write(new byte[] { 0xE7, 0xFF, 0xFF });
                    reply.Write(collation);
                    break;
            }
        }

        private static void writeValue(BinaryWriter reply, Kind kind, byte scale, object value)
        {
            bool bPlp = kind == Kind.Binary || kind == Kind.Text;
            if (value == DBNull.Value)
            {
                if (bPlp)
                {
                    reply.Write(ulong.MaxValue);
                }
                else
                {
                    reply.Write((byte)0);
                }
                return;
            }
            switch (kind)
            {
                case Kind.Bit:
                    reply.Write((byte)1);
                    reply.Write(Convert.ToBoolean(value));
                    break;
                case Kind.Int:
                    reply.Write((byte)4);
                    reply.Write(Convert.ToInt32(value));
                    break;
                case Kind.BigInt:
                    reply.Write((byte)8);
                    reply.Write(Convert.ToInt64(value));
                    break;
                case Kind.Float:
                    reply.Write((byte)8);
                    reply.Write(Convert.ToDouble(value));
                    break;
                case Kind.Decimal:
                    decimal dValue = Convert.ToDecimal(value);
                    decimal dUnscaled = Math.Abs(dValue);
                    for (int i = 0; i < scale; i++)
                    {
                        dUnscaled *= 10;
                    }
                    int[] bits = decimal.GetBits(decimal.Truncate(dUnscaled));
                    reply.Write((byte)17);
                    reply.Write((byte)(dValue < 0 ? 0 : 1));
                    reply.Write(bits[0]);
                    reply.Write(bits[1]);
                    reply.Write(bits[2]);
                    reply.Write(0);
                    break;
                case Kind.DateTime:
                    DateTime dtValue = Convert.ToDateTime(value);
                    reply.Write((byte)8);
                    reply.Write((dtValue.Date - baseDate).Days);
                    reply.Write((uint)Math.Round(dtValue.TimeOfDay.TotalMilliseconds * 0.3));
                    break;
                default:
                    byte[] data = value as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                    reply.Write((ulong)data.Length);
                    if (data.Length > 0)
                    {
                        reply.Write(data.Length);
                        reply.Write(data);
                    }
                    reply.Write(0);
                    break;
            }
        }
    }
}
