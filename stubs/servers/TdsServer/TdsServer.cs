// Stand-in for SQL Server's network side: the TDS 7.4 messages that System.Data.SqlClient sends for a login and
// a query batch (PRELOGIN without encryption, LOGIN7, SQL batch, attention), answered with ENVCHANGE, LOGINACK,
// COLMETADATA, ROW, ERROR and DONE tokens; each batch runs on the SqliteEngine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace TalraRo.Stubs.TdsServer
{
    public class TdsServer
    {
        private readonly TcpListener listener;
        private readonly SqliteEngine engine;
        private readonly Dictionary<string, string> logins;

        public TdsServer(string address, SqliteEngine engine, Dictionary<string, string> logins)
        {
            var i = address.LastIndexOf(':');
            listener = new TcpListener(IPAddress.Parse(address.Substring(0, i)), int.Parse(address.Substring(i + 1), CultureInfo.InvariantCulture));
            this.engine = engine;
            this.logins = logins;
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => new TdsSession(client, engine, logins).Run()) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }
    }

    internal class TdsSession
    {
        private const byte PreLogin = 0x12, Login7 = 0x10, SqlBatch = 0x01, Attention = 0x06, TabularResult = 0x04;
        private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;

        private readonly TcpClient client;
        private readonly Stream stream;
        private readonly SqliteEngine engine;
        private readonly Dictionary<string, string> logins;
        private int packetSize = 4096;
        private byte packetId;
        private SqliteConnection connection;

        public TdsSession(TcpClient client, SqliteEngine engine, Dictionary<string, string> logins)
        {
            this.client = client;
            stream = client.GetStream();
            this.engine = engine;
            this.logins = logins;
        }

        public void Run()
        {
            try
            {
                byte type;
                byte[] message;
                while ((message = ReadMessage(out type)) != null)
                {
                    var tokens = new TokenWriter();
                    if (type == PreLogin)
                    {
                        tokens.Write(PreLoginResponse());
                    }
                    else if (type == Login7 && !Login(message, tokens))
                    {
                        Send(tokens);
                        break;
                    }
                    else if (type == SqlBatch)
                    {
                        int headers = BitConverter.ToInt32(message, 0);
                        Execute(Encoding.Unicode.GetString(message, headers, message.Length - headers), tokens);
                    }
                    else if (type == Attention)
                    {
                        tokens.Done(DoneAttention, 0, 0);
                    }
                    else if (type != Login7)
                    {
                        tokens.Error(40000, 16, "Only SQL batches are supported by this server.");
                        tokens.Done(DoneError, 0, 0);
                    }
                    Send(tokens);
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                connection?.Dispose();
                client.Close();
            }
        }

        /// <summary>Reads the packets of one message (up to the one marked end of message); null when the client has gone.</summary>
        private byte[] ReadMessage(out byte type)
        {
            type = 0;
            var message = new MemoryStream();
            var header = new byte[8];
            do
            {
                if (!ReadFully(header))
                {
                    return null;
                }
                type = header[0];
                var body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(body))
                {
                    return null;
                }
                message.Write(body, 0, body.Length);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private bool ReadFully(byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        private void Send(TokenWriter tokens)
        {
            var payload = tokens.ToArray();
            int offset = 0;
            do
            {
                int length = Math.Min(packetSize - 8, payload.Length - offset);
                bool last = offset + length == payload.Length;
                var header = new byte[] { TabularResult, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0x33, ++packetId, 0 };
                stream.Write(header, 0, 8);
                stream.Write(payload, offset, length);
                offset += length;
            }
            while (offset < payload.Length);
        }

        /// <summary>Version 12.0, no encryption (ENCRYPT_NOT_SUP), instance accepted, no MARS.</summary>
        private static byte[] PreLoginResponse()
        {
            var options = new[] { new byte[] { 12, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            var head = new MemoryStream();
            var data = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                head.Write(new[] { (byte)i, (byte)((offset + data.Length) >> 8), (byte)(offset + data.Length), (byte)0, (byte)options[i].Length }, 0, 5);
                data.Write(options[i], 0, options[i].Length);
            }
            head.WriteByte(0xFF);
            data.WriteTo(head);
            return head.ToArray();
        }

        /// <summary>
        /// LOGIN7: a SQL login is checked against the server's logins (when it has any); the database must be one it holds.
        /// </summary>
        private bool Login(byte[] message, TokenWriter tokens)
        {
            Func<int, string> field = at => Encoding.Unicode.GetString(message, BitConverter.ToUInt16(message, at), BitConverter.ToUInt16(message, at + 2) * 2);
            packetSize = Math.Max(512, BitConverter.ToInt32(message, 8));
            bool integrated = (message[25] & 0x80) != 0;
            string user = field(40);
            var password = new byte[BitConverter.ToUInt16(message, 46) * 2];
            for (int i = 0; i < password.Length; i++)
            {
                int b = message[BitConverter.ToUInt16(message, 44) + i] ^ 0xA5;
                password[i] = (byte)((b << 4) | (b >> 4));
            }
            string database = field(68);
            database = database.Length == 0 ? SqliteEngine.Master : database;
            if (!integrated && logins.Count > 0 && (!logins.TryGetValue(user, out var expected) || expected != Encoding.Unicode.GetString(password)))
            {
                tokens.Error(18456, 14, string.Format("Login failed for user '{0}'.", user));
                tokens.Done(DoneError, 0, 0);
                return false;
            }
            if (!engine.Exists(database))
            {
                tokens.Error(4060, 11, string.Format("Cannot open database \"{0}\" requested by the login. The login failed.", database));
                tokens.Done(DoneError, 0, 0);
                return false;
            }
            connection = engine.Open(database);
            tokens.EnvChange(1, database, SqliteEngine.Master);
            tokens.Byte(0xE3).UShort(8).Byte(7).Byte(5).Bytes(Column.Collation).Byte(0);
            tokens.EnvChange(4, packetSize.ToString(CultureInfo.InvariantCulture), packetSize.ToString(CultureInfo.InvariantCulture));
            var name = Encoding.Unicode.GetBytes("TdsServer");
            tokens.Byte(0xAD).UShort(10 + name.Length).Byte(1).Bytes(new byte[] { 0x74, 0, 0, 4 }).Byte(name.Length / 2).Bytes(name).Bytes(new byte[] { 12, 0, 0, 0 });
            tokens.Done(0, 0, 0);
            return true;
        }

        /// <summary>Runs a batch: each result set as COLMETADATA and ROWs (none for a schema-only read), an error as an ERROR token.</summary>
        private void Execute(string sql, TokenWriter tokens)
        {
            try
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = SqliteEngine.Translate(sql, out bool schemaOnly);
                    using (var reader = command.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount == 0)
                            {
                                continue;
                            }
                            var columns = new Column[reader.FieldCount];
                            for (int i = 0; i < columns.Length; i++)
                            {
                                columns[i] = Column.For(reader, i);
                            }
                            tokens.ColumnMetadata(columns);
                            long count = 0;
                            while (!schemaOnly && reader.Read())
                            {
                                tokens.Byte(0xD1);
                                for (int i = 0; i < columns.Length; i++)
                                {
                                    columns[i].WriteValue(tokens, reader.IsDBNull(i) ? null : reader.GetValue(i));
                                }
                                count++;
                            }
                            tokens.Done(DoneMore | DoneCount, 0xC1, count);
                        }
                        while (reader.NextResult());
                        tokens.Done(reader.RecordsAffected >= 0 ? DoneCount : (ushort)0, 0, Math.Max(0, reader.RecordsAffected));
                    }
                }
            }
            catch (Exception e) when (e is SqliteException || e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                tokens.Error(e is SqliteException ? 208 : 245, 16, e.Message);
                tokens.Done(DoneError, 0, 0);
            }
        }
    }

    /// <summary>A result column's SQL Server type, taken from SQLite's declared type (or the value's type where none is declared).</summary>
    internal class Column
    {
        private const byte IntN = 0x26, BitN = 0x68, FloatN = 0x6D, DateTimeN = 0x6F, Guid = 0x24, NVarChar = 0xE7, VarBinary = 0xA5;
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // Latin1_General_CI_AS
        private static readonly DateTime BaseDate = new DateTime(1900, 1, 1);

        public string Name;
        public byte Type;
        public byte Size;

        public static Column For(SqliteDataReader reader, int ordinal)
        {
            string declared;
            try
            {
                declared = (reader.GetDataTypeName(ordinal) ?? string.Empty).ToUpperInvariant();
            }
            catch (InvalidOperationException)
            {
                declared = string.Empty;
            }
            var column = new Column { Name = reader.GetName(ordinal), Type = NVarChar };
            Func<string, bool> has = declared.Contains;
            if (has("BIGINT")) { column.Type = IntN; column.Size = 8; }
            else if (has("TINYINT")) { column.Type = IntN; column.Size = 1; }
            else if (has("SMALLINT")) { column.Type = IntN; column.Size = 2; }
            else if (has("INT")) { column.Type = IntN; column.Size = 4; }
            else if (has("BIT") || has("BOOL")) { column.Type = BitN; column.Size = 1; }
            else if (has("REAL") || has("FLOA") || has("DOUB") || has("DEC") || has("NUMERIC") || has("MONEY")) { column.Type = FloatN; column.Size = 8; }
            else if (has("DATE") || has("TIME")) { column.Type = DateTimeN; column.Size = 8; }
            else if (has("UNIQUEIDENTIFIER") || has("GUID")) { column.Type = Guid; column.Size = 16; }
            else if (has("BLOB") || has("BINARY") || has("IMAGE")) { column.Type = VarBinary; }
            return column;
        }

        /// <summary>TYPE_INFO: the fixed types as nullable of their size, text and binary as (max) with partial-length values.</summary>
        public void WriteTypeInfo(TokenWriter tokens)
        {
            tokens.Byte(Type);
            if (Type == NVarChar || Type == VarBinary)
            {
                tokens.UShort(0xFFFF);
                if (Type == NVarChar)
                {
                    tokens.Bytes(Collation);
                }
            }
            else
            {
                tokens.Byte(Size);
            }
        }

        public void WriteValue(TokenWriter tokens, object value)
        {
            var culture = CultureInfo.InvariantCulture;
            if (Type == NVarChar || Type == VarBinary)
            {
                if (value == null)
                {
                    tokens.ULong(ulong.MaxValue);
                    return;
                }
                var bytes = Type == NVarChar ? Encoding.Unicode.GetBytes(Convert.ToString(value, culture)) : value as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(value, culture));
                tokens.ULong((ulong)bytes.Length);
                if (bytes.Length > 0)
                {
                    tokens.UInt(bytes.Length).Bytes(bytes);
                }
                tokens.UInt(0);
                return;
            }
            if (value == null)
            {
                tokens.Byte(0);
                return;
            }
            tokens.Byte(Size);
            switch (Type)
            {
                case IntN:
                    var number = Convert.ToInt64(value, culture);
                    var all = BitConverter.GetBytes(Size == 8 ? number : Size == 4 ? checked((int)number) : Size == 2 ? checked((short)number) : checked((byte)number));
                    tokens.Bytes(all, Size);
                    break;
                case BitN:
                    tokens.Byte(Convert.ToBoolean(value is string ? (object)(string)value : Convert.ToInt64(value, culture), culture) ? 1 : 0);
                    break;
                case FloatN:
                    tokens.Bytes(BitConverter.GetBytes(Convert.ToDouble(value, culture)));
                    break;
                case DateTimeN:
                    var date = value is string ? DateTime.Parse((string)value, culture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal) : Convert.ToDateTime(value, culture);
                    tokens.UInt((int)(date.Date - BaseDate).TotalDays).UInt((int)Math.Min(25919999, Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3)));
                    break;
                case Guid:
                    tokens.Bytes(value is byte[] ? (byte[])value : System.Guid.Parse(Convert.ToString(value, culture)).ToByteArray());
                    break;
            }
        }
    }

    /// <summary>The tokens of one response, little-endian as TDS writes them (B_VARCHAR and US_VARCHAR in UTF-16).</summary>
    internal class TokenWriter
    {
        private readonly MemoryStream buffer = new MemoryStream();

        public byte[] ToArray() => buffer.ToArray();

        public TokenWriter Write(byte[] bytes) => Bytes(bytes);

        public TokenWriter Byte(int value)
        {
            buffer.WriteByte((byte)value);
            return this;
        }

        public TokenWriter Bytes(byte[] bytes, int count = -1)
        {
            buffer.Write(bytes, 0, count < 0 ? bytes.Length : count);
            return this;
        }

        public TokenWriter UShort(int value) => Bytes(BitConverter.GetBytes((ushort)value));

        public TokenWriter UInt(int value) => Bytes(BitConverter.GetBytes(value));

        public TokenWriter ULong(ulong value) => Bytes(BitConverter.GetBytes(value));

        public TokenWriter BVarChar(string value) => Byte(value.Length).Bytes(Encoding.Unicode.GetBytes(value));

        public TokenWriter EnvChange(int type, string newValue, string oldValue)
        {
            return Byte(0xE3).UShort(3 + 2 * (newValue.Length + oldValue.Length)).Byte(type).BVarChar(newValue).BVarChar(oldValue);
        }

        public TokenWriter Done(ushort status, ushort command, long count)
        {
            return Byte(0xFD).UShort(status).UShort(command).ULong((ulong)count);
        }

        /// <summary>An ERROR token: number, state 1, class (severity), message, server "TdsServer", no procedure, line 1.</summary>
        public TokenWriter Error(int number, int severity, string message)
        {
            const string server = "TdsServer";
            return Byte(0xAA).UShort(4 + 1 + 1 + 2 + 2 * message.Length + 1 + 2 * server.Length + 1 + 4)
                .UInt(number).Byte(1).Byte(severity).UShort(message.Length).Bytes(Encoding.Unicode.GetBytes(message)).BVarChar(server).Byte(0).UInt(1);
        }

        public TokenWriter ColumnMetadata(Column[] columns)
        {
            Byte(0x81).UShort(columns.Length);
            foreach (var column in columns)
            {
                UInt(0).UShort(0x0001);
                column.WriteTypeInfo(this);
                BVarChar(column.Name);
            }
            return this;
        }
    }
}
