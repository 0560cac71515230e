// Stand-in for the DALI gateway (the real device can't be had here): it keeps the property
// tables in memory (optionally in a state file), carries out the few commands the plug-in waits
// for (an installation search takes InstallationTime), and serves the gateway's small HTTP-like IP protocol on the loopback address.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace EtsStandIn
{
    /// <summary>
    /// Property tables of one DALI gateway, reachable in-process and over TCP.
    /// </summary>
    public class Gateway : IDisposable
    {
        private const byte Sync = 202, Swap = 224, Command = 218;

        /// <summary>Record size and record count per property id.</summary>
        private static readonly Dictionary<byte, int[]> Sizes = new Dictionary<byte, int[]>
        {
            { 65, new[] { 3, 1 } }, { 25, new[] { 2, 1 } }, { 201, new[] { 8, 64 } },
            { 202, new[] { 2, 64 } }, { 203, new[] { 8, 64 } }, { 204, new[] { 10, 64 } },
            { 205, new[] { 4, 64 } }, { 207, new[] { 10, 16 } }, { 211, new[] { 10, 16 } },
            { 212, new[] { 10, 16 } }, { 213, new[] { 1, 16 } }, { 214, new[] { 8, 32 } },
            { 215, new[] { 8, 128 } }, { 216, new[] { 4, 500 } }, { 217, new[] { 1, 16 } },
            { 218, new[] { 3, 1 } }, { 224, new[] { 2, 64 } },
        };

        private readonly SortedDictionary<byte, byte[]> _tables = new SortedDictionary<byte, byte[]>();
        private readonly object _lock = new object();
        private readonly string _stateFile;
        private TcpListener _listener;
        private Thread _thread;
        private volatile bool _stopping;
        private DateTime? _installationEnd;

        /// <summary>How long a new or post installation searches the bus.</summary>
        private static readonly TimeSpan InstallationTime = TimeSpan.FromSeconds(7.5);

        /// <summary>
        /// Creates fresh tables, then loads the state file if it exists (null = no file).
        /// </summary>
        public Gateway(string stateFile)
        {
            _stateFile = stateFile;
            foreach (KeyValuePair<byte, int[]> size in Sizes)
            {
                _tables[size.Key] = new byte[size.Value[0] * size.Value[1]];
            }
            Fill(_tables[Sync], 0xff);
            _tables[65] = new byte[] { 0x01, 0x03, 0x03 };
            _tables[25] = new byte[] { 0x08, 0xC3 };
            if (stateFile != null && File.Exists(stateFile))
            {
                Load(stateFile);
            }
        }

        /// <summary>The bound TCP port (0 before Start).</summary>
        public int Port { get; private set; }

        /// <summary>
        /// Returns count records from firstRecord (1-based), clipped to the table.
        /// </summary>
        public byte[] Read(byte propertyId, int firstRecord, int count)
        {
            lock (_lock)
            {
                if (propertyId == Command && _installationEnd <= DateTime.Now)
                {
                    _tables[Command][0] = 0xff;
                    _installationEnd = null;
                }
                byte[] table = TableOf(propertyId);
                int start = Offset(propertyId, firstRecord, table);
                int length = Math.Max(0, Math.Min(count * Sizes[propertyId][0], table.Length - start));
                byte[] result = new byte[length];
                Array.Copy(table, start, result, 0, length);
                return result;
            }
        }

        /// <summary>
        /// Writes count records from the start of data at firstRecord, runs a command written to
        /// 218, then saves the state file.
        /// </summary>
        public void Write(byte propertyId, int firstRecord, int count, byte[] data)
        {
            lock (_lock)
            {
                byte[] table = TableOf(propertyId);
                int start = Offset(propertyId, firstRecord, table);
                int length = Math.Min(count * Sizes[propertyId][0], Math.Min(table.Length - start, data.Length));
                if (length > 0)
                {
                    Array.Copy(data, 0, table, start, length);
                }
                if (propertyId == Command)
                {
                    RunCommand();
                }
                Save();
            }
        }

        /// <summary>A copy of the whole table.</summary>
        public byte[] Table(byte propertyId)
        {
            lock (_lock)
            {
                return (byte[])TableOf(propertyId).Clone();
            }
        }

        /// <summary>
        /// Serves the IP protocol on the loopback address (port 0 = any free port).
        /// </summary>
        public void Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _thread = new Thread(Listen) { IsBackground = true, Name = "Gateway" };
            _thread.Start();
        }

        /// <summary>Stops the listener.</summary>
        public void Dispose()
        {
            _stopping = true;
            if (_listener != null)
            {
                _listener.Stop();
                _thread.Join(2000);
            }
        }

        private byte[] TableOf(byte propertyId)
        {
            byte[] table;
            if (!_tables.TryGetValue(propertyId, out table))
            {
                throw new ArgumentException("Unknown property " + propertyId + ".", "propertyId");
            }
            return table;
        }

        private static int Offset(byte propertyId, int firstRecord, byte[] table)
        {
            if (firstRecord < 1)
            {
                throw new ArgumentOutOfRangeException("firstRecord");
            }
            return (int)Math.Min((long)(firstRecord - 1) * Sizes[propertyId][0], table.Length);
        }

        /// <summary>
        /// Carries out the command just stored in table 218. Commissioning fails (0xff) when a
        /// source address holds no ECG and the entry is no dummy (0x80 in the group byte); an
        /// installation reads 0xff with the ECGs found once it has ended.
        /// </summary>
        private void RunCommand()
        {
            byte[] cmd = _tables[Command];
            switch (cmd[0])
            {
                case 0x18:
                    bool ok = ApplySwap();
                    Fill(cmd, 0x00);
                    cmd[0] = ok ? (byte)0x00 : (byte)0xff;
                    break;
                case 0x01:
                case 0x02:
                    byte[] sync = _tables[Sync];
                    int present = 0;
                    for (int n = 0; n < sync.Length; n += 2)
                    {
                        present += sync[n] != 0xff ? 1 : 0;
                    }
                    cmd[1] = cmd[2] = (byte)present;
                    _installationEnd = DateTime.Now + InstallationTime;
                    break;
                case 0x19:
                case 0x1a:
                case 0x12:
                    Fill(cmd, 0x00);
                    break;
            }
        }

        /// <summary>Applies the swap table (224) to the sync table (202).</summary>
        private bool ApplySwap()
        {
            byte[] swap = _tables[Swap], old = _tables[Sync];
            byte[] sync = (byte[])old.Clone();
            int ecgs = swap.Length / 2;
            for (int n = 0; n < ecgs; n++)
            {
                int src = swap[2 * n];
                bool used = !(src == 0xff && swap[2 * n + 1] == 0xff);
                if (used && (src >= ecgs || (old[2 * src] == 0xff && (swap[2 * n + 1] & 0x80) == 0)))
                {
                    return false;
                }
                bool srcIsTarget = src < ecgs && !(swap[2 * src] == 0xff && swap[2 * src + 1] == 0xff);
                if (used && src != n && src < ecgs && !srcIsTarget)
                {
                    sync[2 * src] = sync[2 * src + 1] = 0xff;
                }
            }
            for (int n = 0; n < ecgs; n++)
            {
                int src = swap[2 * n];
                if (!(src == 0xff && swap[2 * n + 1] == 0xff) && src < ecgs)
                {
                    sync[2 * n] = old[2 * src];
                    sync[2 * n + 1] = swap[2 * n + 1];
                }
            }
            _tables[Sync] = sync;
            return true;
        }

        private void Load(string path)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                byte id;
                byte[] table;
                if (parts.Length < 1 || !byte.TryParse(parts[0], NumberStyles.AllowHexSpecifier, null, out id)
                    || !_tables.TryGetValue(id, out table))
                {
                    continue;
                }
                byte[] data = parts.Length > 1 ? FromHex(parts[1]) : new byte[0];
                Array.Copy(data, table, Math.Min(data.Length, table.Length));
            }
        }

        private void Save()
        {
            if (_stateFile == null)
            {
                return;
            }
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<byte, byte[]> table in _tables)
            {
                text.Append(table.Key.ToString("X2")).Append(' ').Append(ToHex(table.Value)).Append('\n');
            }
            File.WriteAllText(_stateFile, text.ToString());
        }

        private void Listen()
        {
            while (!_stopping)
            {
                try
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(state => Serve((TcpClient)state), client);
                }
                catch (Exception)
                {
                    // Stop() ends the wait with an exception; otherwise keep listening.
                }
            }
        }

        /// <summary>One request per connection; errors end only this connection.</summary>
        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    client.ReceiveTimeout = 5000;
                    client.SendTimeout = 5000;
                    NetworkStream stream = client.GetStream();
                    StringBuilder request = new StringBuilder();
                    byte[] buffer = new byte[4096];
                    int len;
                    try
                    {
                        while (request.ToString().IndexOf("\n\n", StringComparison.Ordinal) < 0
                            && request.Length < 65536 && (len = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            request.Append(Encoding.ASCII.GetString(buffer, 0, len));
                        }
                    }
                    catch (IOException)
                    {
                        // The client stopped sending; answer what arrived.
                    }
                    byte[] answer = Encoding.ASCII.GetBytes(Answer(request.ToString()));
                    try
                    {
                        stream.Write(answer, 0, answer.Length);
                    }
                    catch (IOException)
                    {
                        // Command writes close without reading the answer.
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Carries out one request and returns the whole answer.</summary>
        private string Answer(string request)
        {
            const string ok = "HTTP/1.0 200 OK\r\n\r\n";
            try
            {
                string[] parts = request.Split(new[] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                string target = parts.Length > 1 && parts[0] == "GET" ? parts[1].ToUpperInvariant() : "";
                if (target.StartsWith("/?X=", StringComparison.Ordinal))
                {
                    return ok + "OK";
                }
                if (target.StartsWith("/?F=FC", StringComparison.Ordinal) && target.Length == 22
                    && target.Substring(10, 2) == "01")
                {
                    byte[] data = Read(FromHex(target.Substring(12, 2))[0],
                        Number(target.Substring(18, 4)), Number(target.Substring(14, 4)));
                    return ok + ToHex(data);
                }
                if (target.StartsWith("/?F=F6C35101", StringComparison.Ordinal) && target.Length >= 22)
                {
                    Write(FromHex(target.Substring(12, 2))[0], Number(target.Substring(18, 4)),
                        Number(target.Substring(14, 4)), FromHex(target.Substring(22)));
                    return ok;
                }
            }
            catch (Exception)
            {
                // Bad hex or unknown property: not found.
            }
            return "HTTP/1.0 404 Not Found\r\n\r\n";
        }

        private static int Number(string hex)
        {
            return int.Parse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
        }

        private static byte[] FromHex(string hex)
        {
            byte[] result = new byte[hex.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
            }
            return result;
        }

        private static string ToHex(byte[] data)
        {
            StringBuilder text = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
            {
                text.Append(b.ToString("X2"));
            }
            return text.ToString();
        }

        private static void Fill(byte[] array, byte value)
        {
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = value;
            }
        }
    }
}
