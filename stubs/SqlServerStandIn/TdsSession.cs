// STAND-IN for SQL Server: one client connection speaking TDS 7.4 without encryption.
// It answers pre-login and login, SQL batches, and RPC calls (stored procedures by name
// and sp_executesql), with result sets, row counts and errors as SQL Server sends them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    public class TdsSession
    {
        /// <summary>
        /// Packets are always cut at this size, and login reports it as both the new and the old
        /// size, whatever the client asks for; SQL Server uses the packet size the client requests.
        /// </summary>
        private const int PacketSize = 4096;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly SqliteDatabase database;
        private byte[] data;
        private int pos;

        public TdsSession(TcpClient client, SqliteDatabase database)
        {
            this.client = client;
            this.stream = client.GetStream();
            this.database = database;
        }

        public void Run()
        {
            try
            {
                byte type;
                while ((data = ReadMessage(out type)) != null)
                {
                    pos = 0;
                    switch (type)
                    {
                        case 0x12: Send(PreLoginResponse()); break;
                        case 0x10: Send(LoginResponse()); break;
                        case 0x01: Send(Batch()); break;
                        case 0x03: Send(Rpc()); break;
                        default: Send(Done(0xFD, 0, 0)); break;
                    }
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                client.Close();
            }
        }

        private byte[] ReadMessage(out byte type)
        {
            MemoryStream message = new MemoryStream();
            type = 0;
            while (true)
            {
                byte[] header = ReadExact(8);
                if (header == null)
                {
                    return null;
                }

                type = header[0];
                message.Write(ReadExact(((header[2] << 8) | header[3]) - 8), 0, ((header[2] << 8) | header[3]) - 8);
                if ((header[1] & 0x01) != 0)
                {
                    return message.ToArray();
                }
            }
        }

        private byte[] ReadExact(int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    return null;
                }
            }

            return buffer;
        }

        private void Send(byte[] payload)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(PacketSize - 8, payload.Length - offset);
                bool last = offset + length >= payload.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[6] = packetId++;
                Buffer.BlockCopy(payload, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            }
            while (offset < payload.Length);
        }

        private static byte[] PreLoginResponse()
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, MARS, then the terminator.
            byte[] header = { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF };
            byte[] values = { 11, 0, 0x0C, 0x38, 0, 0, 0x02, 0x00, 0x00 };
            byte[] response = new byte[header.Length + values.Length];
            header.CopyTo(response, 0);
            values.CopyTo(response, header.Length);
            return response;
        }

        /// <summary>
        /// Login succeeds without reading the login message, so no user name or password is checked
        /// and the database reported is always OnlineChat, unlike SQL Server, which authenticates
        /// the login and uses the database it names.
        /// </summary>
        private static byte[] LoginResponse()
        {
            MemoryStream output = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(output);
            EnvChange(writer, 1, "OnlineChat", "master");
            writer.Write((byte)0xE3);
            writer.Write((ushort)(3 + Collation.Length));
            writer.Write((byte)7);
            writer.Write((byte)Collation.Length);
            writer.Write(Collation);
            writer.Write((byte)0);
            writer.Write((byte)0xAD);
            string program = "Microsoft SQL Server";
            writer.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
            writer.Write((byte)1);
            writer.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            WriteBVarChar(writer, program);
            writer.Write(new byte[] { 11, 0, 0x0C, 0x38 });
            EnvChange(writer, 4, PacketSize.ToString(), PacketSize.ToString());
            writer.Write(Done(0xFD, 0, 0));
            return output.ToArray();
        }

        private static void EnvChange(BinaryWriter writer, byte type, string newValue, string oldValue)
        {
            writer.Write((byte)0xE3);
            writer.Write((ushort)(3 + (newValue.Length + oldValue.Length) * 2));
            writer.Write(type);
            WriteBVarChar(writer, newValue);
            WriteBVarChar(writer, oldValue);
        }

        private static void WriteBVarChar(BinaryWriter writer, string value)
        {
            writer.Write((byte)value.Length);
            writer.Write(Encoding.Unicode.GetBytes(value));
        }

        private static byte[] Done(byte token, ushort status, long count, ushort command = 0)
        {
            MemoryStream output = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(output);
            writer.Write(token);
            writer.Write(status);
            writer.Write(command);
            writer.Write(count);
            return output.ToArray();
        }

        private void SkipAllHeaders()
        {
            pos += BitConverter.ToInt32(data, pos);
        }

        private byte[] Batch()
        {
            SkipAllHeaders();
            string sql = Encoding.Unicode.GetString(data, pos, data.Length - pos);
            MemoryStream output = new MemoryStream();
            try
            {
                int affected;
                List<ResultSet> results = database.ExecuteBatch(sql, null, out affected);
                WriteResults(output, results, 0xFD);
                output.Write(Done(0xFD, 0x10, Math.Max(affected, 0)), 0, 13);
            }
            catch (Exception ex)
            {
                WriteError(output, ex.Message);
                output.Write(Done(0xFD, 0x02, 0), 0, 13);
            }

            return output.ToArray();
        }

        private byte[] Rpc()
        {
            SkipAllHeaders();
            int nameLength = ReadUInt16();
            string name;
            if (nameLength == 0xFFFF)
            {
                int procId = ReadUInt16();
                // Any procedure id other than the one mapped to sp_executesql becomes a name such
                // as #12, which ExecuteProcedure cannot find, so such a call ends in an error here
                // while SQL Server runs it.
                name = procId == 10 ? "sp_executesql" : "#" + procId;
            }
            else
            {
                name = Encoding.Unicode.GetString(data, pos, nameLength * 2);
                pos += nameLength * 2;
            }

            pos += 2;
            List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
            while (pos < data.Length && data[pos] != 0x80 && data[pos] != 0xFF)
            {
                int length = data[pos++];
                string parameterName = Encoding.Unicode.GetString(data, pos, length * 2);
                pos += length * 2 + 1;
                parameters.Add(new KeyValuePair<string, object>(parameterName, ReadValue()));
            }

            MemoryStream output = new MemoryStream();
            try
            {
                int affected;
                Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                List<ResultSet> results;
                if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    // The second parameter of sp_executesql, the parameter declaration, is never
                    // read, and values are bound by name alone, whereas SQL Server parses that
                    // declaration and converts each value to its declared type.
                    for (int i = 2; i < parameters.Count; i++)
                    {
                        values[parameters[i].Key] = parameters[i].Value;
                    }

                    results = database.ExecuteBatch((string)parameters[0].Value, values, out affected);
                }
                else
                {
                    foreach (KeyValuePair<string, object> parameter in parameters)
                    {
                        values[parameter.Key] = parameter.Value;
                    }

                    results = database.ExecuteProcedure(name, values, out affected);
                }

                WriteResults(output, results, 0xFF);
                output.Write(Done(0xFF, 0x11, Math.Max(affected, 0)), 0, 13);
                output.WriteByte(0x79);
                output.Write(new byte[4], 0, 4);
                output.Write(Done(0xFE, 0, 0), 0, 13);
            }
            catch (Exception ex)
            {
                WriteError(output, ex.Message);
                output.Write(Done(0xFE, 0x02, 0), 0, 13);
            }

            return output.ToArray();
        }

        private int ReadUInt16()
        {
            pos += 2;
            return BitConverter.ToUInt16(data, pos - 2);
        }

        /// <summary>Reads a parameter's TYPE_INFO and value.</summary>
        private object ReadValue()
        {
            byte type = data[pos++];
            switch (type)
            {
                case 0x30: pos += 1; return (long)data[pos - 1];
                case 0x32: pos += 1; return data[pos - 1] != 0;
                case 0x34: pos += 2; return (long)BitConverter.ToInt16(data, pos - 2);
                case 0x38: pos += 4; return (long)BitConverter.ToInt32(data, pos - 4);
                case 0x7F: pos += 8; return BitConverter.ToInt64(data, pos - 8);
                case 0x3E: pos += 8; return BitConverter.ToDouble(data, pos - 8);
                case 0x3D: pos += 8; return ToDateTime(pos - 8);
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24:
                    {
                        pos++;
                        int length = data[pos++];
                        pos += length;
                        return length == 0 ? null : FixedValue(type, pos - length, length);
                    }

                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    {
                        int maxLength = ReadUInt16();
                        bool binary = type == 0xA5 || type == 0xAD;
                        pos += binary ? 0 : 5;
                        byte[] bytes = maxLength == 0xFFFF ? ReadPlp() : ReadShortBytes();
                        if (bytes == null || binary)
                        {
                            return bytes;
                        }

                        // Non-Unicode strings are decoded with Encoding.Default rather than with
                        // the code page of the collation skipped above, which SQL Server would
                        // use.
                        return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.Default.GetString(bytes);
                    }

                default:
                    // Any parameter type not listed here is refused with an exception, whereas SQL
                    // Server accepts such parameters.
                    throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
            }
        }

        private object FixedValue(byte type, int offset, int length)
        {
            switch (type)
            {
                case 0x68: return data[offset] != 0;
                case 0x6D: return length == 4 ? BitConverter.ToSingle(data, offset) : BitConverter.ToDouble(data, offset);
                case 0x6F: return length == 4 ? BaseDate.AddDays(BitConverter.ToUInt16(data, offset)).AddMinutes(BitConverter.ToUInt16(data, offset + 2)) : ToDateTime(offset);
                case 0x24: byte[] guid = new byte[16]; Buffer.BlockCopy(data, offset, guid, 0, 16); return new Guid(guid).ToString();
                default: return length == 1 ? data[offset] : length == 2 ? BitConverter.ToInt16(data, offset) : length == 4 ? BitConverter.ToInt32(data, offset) : BitConverter.ToInt64(data, offset);
            }
        }

        private DateTime ToDateTime(int offset)
        {
            return BaseDate.AddDays(BitConverter.ToInt32(data, offset)).AddMilliseconds(BitConverter.ToUInt32(data, offset + 4) * 10 / 3.0);
        }

        private byte[] ReadShortBytes()
        {
            int length = ReadUInt16();
            if (length == 0xFFFF)
            {
                return null;
            }

            byte[] bytes = new byte[length];
            Buffer.BlockCopy(data, pos, bytes, 0, length);
            pos += length;
            return bytes;
        }

        private byte[] ReadPlp()
        {
            ulong total = BitConverter.ToUInt64(data, pos);
            pos += 8;
            if (total == ulong.MaxValue)
            {
                return null;
            }

            MemoryStream bytes = new MemoryStream();
            for (int chunk = BitConverter.ToInt32(data, pos); chunk != 0; chunk = BitConverter.ToInt32(data, pos))
            {
                bytes.Write(data, pos + 4, chunk);
                pos += 4 + chunk;
            }

            pos += 4;
            return bytes.ToArray();
        }

        private static void WriteResults(MemoryStream output, List<ResultSet> results, byte doneToken)
        {
            BinaryWriter writer = new BinaryWriter(output);
            foreach (ResultSet result in results)
            {
                writer.Write((byte)0x81);
                writer.Write((ushort)result.Names.Count);
                for (int i = 0; i < result.Names.Count; i++)
                {
                    writer.Write(0u);
                    writer.Write((ushort)0x0009);
                    WriteTypeInfo(writer, result.Types[i]);
                    WriteBVarChar(writer, result.Names[i]);
                }

                foreach (object[] row in result.Rows)
                {
                    writer.Write((byte)0xD1);
                    for (int i = 0; i < row.Length; i++)
                    {
                        WriteValue(writer, result.Types[i], row[i]);
                    }
                }

                writer.Write(Done(doneToken, 0x11, result.Rows.Count, 0xC1));
            }
        }

        /// <summary>
        /// Every column gets one of seven fixed type descriptions chosen by ColumnType alone, so
        /// declared lengths and precisions never reach the client, unlike SQL Server, which
        /// describes each column by its declared type.
        /// </summary>
        private static void WriteTypeInfo(BinaryWriter writer, ColumnType type)
        {
            switch (type)
            {
                case ColumnType.Int: writer.Write(new byte[] { 0x26, 4 }); break;
                case ColumnType.BigInt: writer.Write(new byte[] { 0x26, 8 }); break;
                case ColumnType.Bit: writer.Write(new byte[] { 0x68, 1 }); break;
                case ColumnType.DateTime: writer.Write(new byte[] { 0x6F, 8 }); break;
                case ColumnType.Float: writer.Write(new byte[] { 0x6D, 8 }); break;
                case ColumnType.VarBinary: writer.Write(new byte[] { 0xA5, 0xFF, 0xFF }); break;
                default: writer.Write(new byte[] { 0xE7, 0xFF, 0xFF }); writer.Write(Collation); break;
            }
        }

        private static void WriteValue(BinaryWriter writer, ColumnType type, object value)
        {
            if (type == ColumnType.NVarChar || type == ColumnType.VarBinary)
            {
                if (value == null)
                {
                    writer.Write(ulong.MaxValue);
                    return;
                }

                byte[] bytes = type == ColumnType.VarBinary ? (byte[])value : Encoding.Unicode.GetBytes(Convert.ToString(value));
                writer.Write((ulong)bytes.Length);
                if (bytes.Length > 0)
                {
                    writer.Write(bytes.Length);
                    writer.Write(bytes);
                }

                writer.Write(0);
                return;
            }

            if (value == null)
            {
                writer.Write((byte)0);
                return;
            }

            switch (type)
            {
                case ColumnType.Int: writer.Write((byte)4); writer.Write(Convert.ToInt32(value)); break;
                case ColumnType.BigInt: writer.Write((byte)8); writer.Write(Convert.ToInt64(value)); break;
                case ColumnType.Bit: writer.Write((byte)1); writer.Write((byte)(Convert.ToBoolean(value) ? 1 : 0)); break;
                case ColumnType.Float: writer.Write((byte)8); writer.Write(Convert.ToDouble(value)); break;
                default:
                    DateTime date = value is DateTime ? (DateTime)value : DateTime.Parse(Convert.ToString(value));
                    writer.Write((byte)8);
                    writer.Write((date.Date - BaseDate).Days);
                    writer.Write((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 3 / 10));
                    break;
            }
        }

        /// <summary>
        /// Every error goes out with the same fixed number and codes and the exception's text,
        /// whatever failed; SQL Server sends a number specific to each error.
        /// </summary>
        private static void WriteError(MemoryStream output, string message)
        {
            MemoryStream token = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(token);
            writer.Write(50000);
            writer.Write((byte)1);
            writer.Write((byte)16);
            writer.Write((ushort)message.Length);
            writer.Write(Encoding.Unicode.GetBytes(message));
            WriteBVarChar(writer, "localhost");
            WriteBVarChar(writer, string.Empty);
            writer.Write(1);
            output.WriteByte(0xAA);
            output.Write(BitConverter.GetBytes((ushort)token.Length), 0, 2);
            token.WriteTo(output);
        }
    }
}
