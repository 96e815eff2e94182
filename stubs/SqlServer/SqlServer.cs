// A SQL Server stand-in for running and testing this library here, where SQL Server can't run.
// It listens on 127.0.0.1, answers System.Data.SqlClient over TDS 7.4 with no TLS, and hands each
// statement to one in-memory SQLite database. It understands only what the library's calls send.
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Stubs
{
    /// <summary>
    /// Runs every script batch against one in-memory SQLite database, except procedure batches,
    /// which are kept as text; it then accepts loopback clients on a thread each, reads each
    /// message whole, builds the reply tokens in memory and sends them in packets of the size the
    /// login asked for. Unlike SQL Server, it never checks a login, and all clients share one
    /// SQLite connection, with queries serialized by a lock.
    /// </summary>
    public class SqlServer
    {
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        SqliteConnection db = new SqliteConnection("Data Source=:memory:");
        Dictionary<string, string> procedures = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        TcpListener listener;
        public int Port;

        /// <summary>
        /// SqlServer PORT SCRIPT...: loads the T-SQL scripts in order and serves until stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            SqlServer server = new SqlServer(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Loads the scripts and starts listening; port 0 takes a free port, read back from Port.
        /// </summary>
        public SqlServer(int port, params string[] scripts)
        {
            db.Open();
            foreach (string script in scripts)
            {
                foreach (string batch in Regex.Split(File.ReadAllText(script), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    // A procedure is kept by name and its select runs when it is called.
                    Match proc = Regex.Match(batch, @"^\s*create\s+proc(?:edure)?\s+(\w+).*?\bas\b(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    // The procedure's declared parameters are neither kept nor checked, as SQL
                    // Server would; the body runs with whatever named parameters the call sends.
                    if (proc.Success)
                        procedures[proc.Groups[1].Value] = proc.Groups[2].Value;
                    else if (batch.Trim().Length > 0)
                        Command(batch, null).ExecuteNonQuery();
                }
            }
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        void Accept()
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            int packetSize = 4096;
            try
            {
                using (client)
                {
                    Stream stream = client.GetStream();
                    while (true)
                    {
                        byte type;
                        BinaryReader request = new BinaryReader(new MemoryStream(ReadMessage(stream, out type)), Encoding.Unicode);
                        MemoryStream reply = new MemoryStream();
                        BinaryWriter w = new BinaryWriter(reply, Encoding.Unicode);
                        if (type == 0x12)
                        {
                            // PRELOGIN: version 16.0, encryption not supported, so no TLS at all.
                            w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2 });
                        }
                        else if (type == 0x10)
                        {
                            request.BaseStream.Position = 8;
                            packetSize = request.ReadInt32();
                            // The login's credentials are never read, so any login succeeds here,
                            // whereas SQL Server checks them and can refuse.
                            Login(w);
                        }
                        else if (type == 0x01)
                        {
                            request.BaseStream.Position = request.ReadInt32();
                            Execute(w, new string(request.ReadChars((int)(request.BaseStream.Length - request.BaseStream.Position) / 2)), null);
                        }
                        else if (type == 0x03)
                        {
                            Rpc(w, request);
                        }
                        else
                        {
                            continue;
                        }
                        Send(stream, reply.ToArray(), packetSize);
                    }
                }
            }
            catch (IOException)
            {
                // The client closed the connection.
            }
        }

        /// <summary>
        /// Reads packets until the one whose status has the end-of-message bit, and joins their data.
        /// </summary>
        static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            do
            {
                stream.ReadExactly(header, 0, 8);
                byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
                stream.ReadExactly(data, 0, data.Length);
                message.Write(data, 0, data.Length);
            } while ((header[1] & 0x01) == 0);
            type = header[0];
            return message.ToArray();
        }

        static void Send(Stream stream, byte[] data, int packetSize)
        {
            int at = 0;
            byte packetId = 1;
            do
            {
                int n = Math.Min(packetSize - 8, data.Length - at);
                byte status = (byte)(at + n == data.Length ? 0x01 : 0x00);
                stream.Write(new byte[] { 0x04, status, (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, packetId++, 0 }, 0, 8);
                stream.Write(data, at, n);
                at += n;
            } while (at < data.Length);
        }

        static void Login(BinaryWriter w)
        {
            // ENVCHANGE: the collation, which the client needs for string parameters.
            w.Write((byte)0xE3);
            w.Write((short)8);
            w.Write((byte)7);
            w.Write((byte)5);
            w.Write(Collation);
            w.Write((byte)0);
            // LOGINACK: SQL interface, TDS 7.4, program name and version.
            string program = "SQL Server stand-in";
            w.Write((byte)0xAD);
            w.Write((short)(10 + program.Length * 2));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarChar(w, program);
            w.Write(new byte[] { 16, 0, 0, 0 });
            Done(w, 0, 0);
        }

        /// <summary>
        /// An RPC: sp_executesql (sent by id, statement and declaration first) or a kept procedure by name.
        /// </summary>
        void Rpc(BinaryWriter w, BinaryReader r)
        {
            r.BaseStream.Position = r.ReadInt32();
            int nameLength = r.ReadUInt16();
            string procedure = null;
            if (nameLength == 0xFFFF)
                r.ReadUInt16();
            else
                procedure = new string(r.ReadChars(nameLength));
            r.ReadUInt16();
            List<KeyValuePair<string, object>> pars = new List<KeyValuePair<string, object>>();
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                string name = new string(r.ReadChars(r.ReadByte()));
                r.ReadByte();
                byte type = r.ReadByte();
                object value = null;
                if (type == 0x26)
                {
                    r.ReadByte();
                    if (r.ReadByte() == 4)
                        value = r.ReadInt32();
                }
                else if (type == 0x6F)
                {
                    r.ReadByte();
                    if (r.ReadByte() == 8)
                        value = new DateTime(1900, 1, 1).AddDays(r.ReadInt32()).AddTicks(r.ReadUInt32() * 100000L / 3);
                }
                else if (type == 0xE7 || type == 0x63)
                {
                    if (type == 0xE7)
                        r.ReadUInt16();
                    else
                        r.ReadInt32();
                    r.ReadBytes(5);
                    int length = type == 0xE7 ? r.ReadUInt16() : r.ReadInt32();
                    if (length != 0xFFFF)
                        value = Encoding.Unicode.GetString(r.ReadBytes(length));
                }
                else
                {
                    // Only integer, datetime and Unicode string parameters are read, and any other
                    // type throws, which ends the connection in Serve; SQL Server accepts every
                    // type it has.
                    throw new IOException("parameter type not supported: " + type);
                }
                pars.Add(new KeyValuePair<string, object>(name, value));
            }
            if (procedure == null)
                Execute(w, (string)pars[0].Value, pars.Skip(2).ToList());
            else if (procedures.ContainsKey(procedure))
                Execute(w, procedures[procedure], pars);
            else
                Failed(w, "Could not find stored procedure '" + procedure + "'.");
        }

        SqliteCommand Command(string sql, List<KeyValuePair<string, object>> pars)
        {
            SqliteCommand command = db.CreateCommand();
            // T-SQL's isnull is SQLite's ifnull.
            command.CommandText = Regex.Replace(sql, @"\bisnull\s*\(", "ifnull(", RegexOptions.IgnoreCase);
            if (pars != null)
            {
                foreach (KeyValuePair<string, object> par in pars)
                    command.Parameters.AddWithValue(par.Key, par.Value ?? DBNull.Value);
            }
            return command;
        }

        /// <summary>
        /// Runs the statement and writes its rows, or an ERROR token when it fails.
        /// </summary>
        void Execute(BinaryWriter w, string sql, List<KeyValuePair<string, object>> pars)
        {
            string[] names;
            List<object[]> rows = new List<object[]>();
            try
            {
                // SQLite takes an empty IN list; SQL Server rejects it.
                if (Regex.IsMatch(sql, @"\bin\s*\(\s*\)", RegexOptions.IgnoreCase))
                    throw new ArgumentException("Incorrect syntax near ')'.");
                lock (db)
                {
                    using (SqliteDataReader reader = Command(sql, pars).ExecuteReader())
                    {
                        names = new string[reader.FieldCount];
                        for (int i = 0; i < names.Length; i++)
                            names[i] = reader.GetName(i);
                        while (reader.Read())
                        {
                            object[] row = new object[names.Length];
                            reader.GetValues(row);
                            rows.Add(row);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Failed(w, e.Message);
                return;
            }
            // Column types come from the returned values, not the schema: integers go out as
            // 8-byte integers and other numbers as 8-byte floats, so an int or decimal column
            // reaches the client as another type than SQL Server would send.
            if (names.Length > 0)
            {
                // SQLite's columns have no fixed type: 1 integer, 2 real, else text, from the values.
                int[] kinds = new int[names.Length];
                foreach (object[] row in rows)
                {
                    for (int i = 0; i < names.Length; i++)
                    {
                        int kind = row[i] is DBNull ? 0 : row[i] is long ? 1 : row[i] is double ? 2 : 3;
                        kinds[i] = Math.Max(kinds[i], kind);
                    }
                }
                w.Write((byte)0x81);
                w.Write((short)names.Length);
                for (int i = 0; i < names.Length; i++)
                {
                    w.Write(0);
                    w.Write((short)0x0001);
                    if (kinds[i] == 1 || kinds[i] == 2)
                    {
                        w.Write((byte)(kinds[i] == 1 ? 0x26 : 0x6D));
                        w.Write((byte)8);
                    }
                    else
                    {
                        // Every text column is declared as one Unicode type with the same length
                        // and collation, whatever type the schema gives it.
                        w.Write((byte)0xE7);
                        w.Write((short)8000);
                        w.Write(Collation);
                    }
                    BVarChar(w, names[i]);
                }
                foreach (object[] row in rows)
                {
                    w.Write((byte)0xD1);
                    for (int i = 0; i < names.Length; i++)
                    {
                        if (kinds[i] == 1 || kinds[i] == 2)
                        {
                            w.Write((byte)(row[i] is DBNull ? 0 : 8));
                            if (row[i] is DBNull)
                                continue;
                            if (kinds[i] == 1)
                                w.Write((long)row[i]);
                            else
                                w.Write(Convert.ToDouble(row[i]));
                        }
                        else if (row[i] is DBNull)
                        {
                            w.Write((ushort)0xFFFF);
                        }
                        else
                        {
                            string text = Convert.ToString(row[i], CultureInfo.InvariantCulture);
                            w.Write((ushort)(text.Length * 2));
                            w.Write(text.ToCharArray());
                        }
                    }
                }
            }
            Done(w, 0x10, rows.Count);
        }

        /// <summary>
        /// ERROR (class 16, so the client throws a SqlException), then DONE with its error bit.
        /// </summary>
        static void Failed(BinaryWriter w, string message)
        {
            w.Write((byte)0xAA);
            w.Write((short)(14 + message.Length * 2));
            // Every failure carries this same error number and class, whereas SQL Server reports
            // the number and severity of the actual error.
            w.Write(50000);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write((short)message.Length);
            w.Write(message.ToCharArray());
            w.Write((byte)0);
            w.Write((byte)0);
            w.Write(0);
            Done(w, 0x02, 0);
        }

        static void Done(BinaryWriter w, short status, long rows)
        {
            w.Write((byte)0xFD);
            w.Write(status);
            w.Write((short)0);
            w.Write(rows);
        }

        static void BVarChar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(text.ToCharArray());
        }
    }
}
