/*
 * Reads and writes property tables of a DALI device through plain HTTP/1.0 GET requests, opening a
 * new TCP connection for each request, and hands every operation to a lazily created
 * HawkDeviceConnection when no IP address was given or when an IP request throws. ReadProperty and
 * WriteProperty map each property type to a record size and a record count, and split the larger
 * tables into several requests by start record. A read parses the hex digits of the response body
 * into one shared byte array at offset (index - 1) * record size. A write hex-encodes the same
 * slice of the caller's array into the request URL.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using EIBA.Interop.EtecDOM;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// Implementierung der Verbindung zu einem DALI Gerät über IP, ersatzweise über den HawkController
    /// </summary>
    public class IPDeviceConnection : DeviceConnection
    {
        /// <summary>
        /// A null address sends every read, write and firmware request to the Hawk connection;
        /// otherwise address and port form the endpoint of each new TCP connection.
        /// </summary>
        private IPAddress _address;
        private ushort _port;
        private HawkDeviceConnection _hawkDeviceConnection = null;

        /// <summary>
        /// Created on first use from the handle and device given to the constructor, so nothing is
        /// built while IP requests succeed; Dispose releases it only if it was created.
        /// </summary>
        private HawkDeviceConnection HawkDeviceConnection
        {
            get
            {
                if (_hawkDeviceConnection == null)
                {
                    _hawkDeviceConnection = new HawkDeviceConnection(this._handle, this._device);
                }
                return _hawkDeviceConnection;
            }
        }

        private Bratazo.Diagnostics.Trace _trace = new Bratazo.Diagnostics.Trace("DALI", "IPDeviceConnection", true);
        private IntPtr _handle = IntPtr.Zero;
        private IDevice _device = null;

        /// <summary>
        /// Constructor fuer eine IP-Verbindung zu DALI Geraet
        /// </summary>
        public IPDeviceConnection(IPAddress address, ushort port, IntPtr handle, IDevice device)
        {
            this._address = address;
            this._port = port;
            this._handle = handle;
            this._device = device;
        }

        /// <summary>
        /// Requests one 3-byte record at index 1 through the overload that takes an explicit object
        /// number (50002 here, not the 50001 default); any exception is traced and the Hawk
        /// connection answers instead.
        /// </summary>
        public override byte[] ReadFirmwareProperty()
        {
            if (_address == null)
            {
                return this.HawkDeviceConnection.ReadFirmwareProperty();
            }
            try
            {
                Byte[] TheFw = new Byte[3];
                FillPropertyTable(50002, PropertyType.PropertyFirmware, 1, 1, 3, ref TheFw);
                return TheFw;
            }
            catch (Exception ex)
            {
                _trace.WriteLine(ex);
                return this.HawkDeviceConnection.ReadFirmwareProperty();
            }
        }

        /// <summary>
        /// Fallback to the Hawk connection stays enabled, so a failed IP read never returns the
        /// fixed error array.
        /// </summary>
        public override byte[] ReadProperty(PropertyType type, ushort count)
        {
            return ReadProperty(type, count, false);
        }

        /// <summary>
        /// On the IP path count is ignored and the record layout comes from the switch below; count
        /// is only passed on to the Hawk connection.
        /// </summary>
        public override byte[] ReadProperty(PropertyType type, ushort count, bool Is18)
        {
            if (_address == null)
            {
                return this.HawkDeviceConnection.ReadProperty(type, count);
            }
            try
            {
                // size is bytes per record and anz is the record count; the result array has size
                // * anz bytes, e.g. EVG_Name gives 10 * 64 = 640.
                ushort size = 0, anz = 0;
                byte[] rd = null;
                switch (type)
                {
                    case PropertyType.PropertyFirmware:
                        size = 3;
                        anz = 1;
                        break;
                    case PropertyType.PropertyTypeCommand:
                        size = 3;
                        anz = 1;
                        break;
                    case PropertyType.PropertyTypeExtCommand:
                        size = 8;
                        anz = 1;
                        break;
                    case PropertyType.PropertyTypeEVG_Status: // Single properties
                        size = 4;
                        anz = 64;
                        break;
                    case PropertyType.PropertyTypeEVG_ETS:
                        size = 8;
                        anz = 64;
                        break;
                    case PropertyType.PropertyTypeEVG_Sync:
                        size = 2;
                        anz = 64;
                        break;
                    case PropertyType.PropertyTypeEVG_Prop:
                        size = 8;
                        anz = 64;
                        break;
                    case PropertyType.PropertyTypeEVG_Name:
                        size = 10;
                        anz = 64;
                        break;
                    case PropertyType.PropertyTypeGRP_Name:
                        size = 10;
                        anz = 16;
                        break;
                    case PropertyType.PropertyTypeScene_Name:
                        size = 10;
                        anz = 16;
                        break;
                    case PropertyType.PropertyTypeScene_Assign:
                        size = 10;
                        anz = 16;
                        break;
                    case PropertyType.PropertyTypeScene_DimmTime:
                        size = 1;
                        anz = 16;
                        break;
                    case PropertyType.PropertyTypeScene_GroupValue:
                        size = 8;
                        anz = 32;
                        break;
                    // Read as two requests of 64 records; the second starts at record 65, which
                    // FillPropertyTable stores at byte (65 - 1) * 8 = 512, so the 1024-byte array
                    // fills in order.
                    case PropertyType.PropertyTypeScene_EVGValue:  // Larger Property (two zones) packet size = 8
                        size = 8;
                        anz = 128;
                        rd = new byte[(size * anz)];
                        FillPropertyTable(type, 64, 1, size, ref rd);
                        FillPropertyTable(type, 64, 65, size, ref rd);
                        return rd;
                    // Four requests of 128 + 128 + 128 + 116 = 500 records; the one starting at
                    // record 385 lands at byte (385 - 1) * 4 = 1536 and fills up to byte 2000.
                    case PropertyType.PropertyTypeEFX_Step: // Vier Properties mit Size = 4
                        size = 4;
                        anz = 500;
                        rd = new byte[(size * anz)];
                        FillPropertyTable(type, 128, 1, size, ref rd);
                        FillPropertyTable(type, 128, 129, size, ref rd);
                        FillPropertyTable(type, 128, 257, size, ref rd);
                        FillPropertyTable(type, 116, 385, size, ref rd);
                        return rd;
                    case PropertyType.PropertyTypeEFX_Mode:
                        size = 1;
                        anz = 16;
                        break;
                    // Five requests of 4 * 64 + 44 = 300 records of 10 bytes, 3000 bytes in all,
                    // each starting 64 records after the previous one.
                    case PropertyType.PropertyTypeColourC_Event: // Fünf Properties mit Size = 10
                        size = 10;
                        anz = 300;
                        rd = new byte[(size * anz)];
                        FillPropertyTable(type, 64, 1, size, ref rd);
                        FillPropertyTable(type, 64, 65, size, ref rd);
                        FillPropertyTable(type, 64, 129, size, ref rd);
                        FillPropertyTable(type, 64, 193, size, ref rd);
                        FillPropertyTable(type, 44, 257, size, ref rd);
                        return rd;
                    case PropertyType.PropertyTypeColourC_Assign:
                        size = 10;
                        anz = 16;
                        break;
                    case PropertyType.PropertyTypeTestResult:
                        size = 10;
                        anz = 64;
                        break;
                    // Types without a case here, such as DeviceSwap or HawkFirmware, return null
                    // on the IP path without trying the Hawk connection.
                    default:
                        return null;  // unknown property!
                }
                rd = new byte[(size * anz)];
                // Every remaining type fits one request covering all records from record 1.
                FillPropertyTable(type, anz, 1, size, ref rd);  // zwischenspeichert!
                return rd;
            }
            catch (Exception ex)
            {
                // A failure in any chunk ends the whole read; the partly filled array is dropped.
                _trace.WriteLine(ex);
                // With Is18 false the Hawk connection repeats the read; with Is18 true a fixed
                // three-byte array starting with 0x12 is returned so the caller sees the failure
                // without any fallback.
                if (!Is18)
                {
                    return this.HawkDeviceConnection.ReadProperty(type, count);
                }
                return new byte[] { 0x12, 0x00, 0x00 };
            }
        }

        /// <summary>
        /// Returns true once every request was sent, because each failed send throws; the exception
        /// then sends the write to the Hawk connection.
        /// </summary>
        public override bool WriteProperty(PropertyType type, byte[] value, ushort count)
        {
            if (_address == null)
            {
                return this.HawkDeviceConnection.WriteProperty(type, value, count);
            }
            try
            {
                ushort size = 0, anz = 0;
                switch (type)
                {
                    case PropertyType.PropertyTypeDeviceSwap:
                        size = 2;
                        anz = 64;
                        break;
                    case PropertyType.PropertyTypeCommand:
                        size = 3;
                        anz = 1;
                        break;
                    case PropertyType.PropertyTypeExtCommand:
                        size = 8;
                        anz = 1;
                        break;
                    case PropertyType.PropertyTypeEVG_ETS:
                        size = 8;
                        anz = 64;
                        break;
                    case PropertyType.PropertyTypeEVG_Sync:
                        size = 2;
                        anz = 64;
                        break;
                    case PropertyType.PropertyTypeEVG_Prop:
                        size = 8;
                        anz = 64;
                        break;
                    case PropertyType.PropertyTypeEVG_Name:
                        size = 10;
                        anz = 64;
                        break;
                    case PropertyType.PropertyTypeGRP_Name:
                        size = 10;
                        anz = 16;
                        break;
                    case PropertyType.PropertyTypeScene_Name:
                        size = 10;
                        anz = 16;
                        break;
                    case PropertyType.PropertyTypeScene_Assign:
                        size = 10;
                        anz = 16;
                        break;
                    case PropertyType.PropertyTypeScene_DimmTime:
                        size = 1;
                        anz = 16;
                        break;
                    case PropertyType.PropertyTypeScene_GroupValue:
                        size = 8;
                        anz = 32;
                        break;
                    case PropertyType.PropertyTypeScene_EVGValue: // Larger Property (two zones)
                        size = 8;
                        anz = 128;
                        // 128 Records passen nicht in ein einzelnes UDP-Packet von 512 Byte(64x8 = 512Byts)
                        // also muessen wir zwei Packets senden!
                        WritePropertyTable(type, 64, 1, size, ref value);
                        WritePropertyTable(type, 64, 65, size, ref value);
                        return true; // no break, da gleich zurueck!
                    case PropertyType.PropertyTypeEFX_Step: // Vier Properties mit Size = 4
                        size = 4;
                        anz = 500;
                        // Same four-chunk split as the read, taking the bytes from the matching
                        // offsets of value.
                        WritePropertyTable(type, 128, 1, size, ref value);
                        WritePropertyTable(type, 128, 129, size, ref value);
                        WritePropertyTable(type, 128, 257, size, ref value);
                        WritePropertyTable(type, 116, 385, size, ref value);
                        return true; // no break, da gleich zurueck!
                    case PropertyType.PropertyTypeEFX_Mode:
                        size = 1;
                        anz = 16;
                        break;
                    case PropertyType.PropertyTypeColourC_Event: // Gesamtsendung so aufteilen dass jede Teilsendung ⩽ 512 Byte
                        {
                            // The only case that uses count: it is capped at 300 and sent in
                            // chunks of at most 64 records; e.g. count 150 sends 64 from record 1,
                            // 64 from record 65 and 22 from record 129, then index 151 ends the
                            // loop.
                            ushort anzTotal = Math.Min((ushort)300, count); // ens sorgen, dass nicht "out of range" antwortet
                            ushort anzSent;
                            ushort index = 1;
                            while (index <= anzTotal)
                            {
                                anzSent = (ushort)Math.Min(64, (anzTotal - index + 1));
                                WritePropertyTable(type, anzSent, index, 10, ref value);
                                index += anzSent;
                            }
                        }
                        return true; // no break, da gleich zurueck!
                    case PropertyType.PropertyTypeColourC_Assign:
                        size = 10;
                        anz = 16;
                        break;
                    case PropertyType.PropertyTypeTestResult:
                        size = 10;
                        anz = 64;
                        break;
                    default:
                        // Unknown types return false directly, without the Hawk fallback.
                        return false;  // unknown property!
                }
                WritePropertyTable(type, anz, 1, size, ref value);
                return true;
            }
            catch (Exception ex)
            {
                // This also catches the IOException from the connection probe in
                // WritePropertyTable, so such command writes go to the Hawk connection.
                _trace.WriteLine(ex);
                return this.HawkDeviceConnection.WriteProperty(type, value, count);
            }
        }

        /// <summary>
        /// Every ReadProperty request goes through here with object number 50001.
        /// </summary>
        public void FillPropertyTable(PropertyType type, ushort TheCount, ushort TheIndex,
                                      ushort TheRecordSize, ref Byte[] TheTable)
        {
            FillPropertyTable(50001, type, TheCount, TheIndex, TheRecordSize, ref TheTable);
        }

        /// <summary>
        /// Stores at most TheCount * TheRecordSize bytes from byte (TheIndex - 1) * TheRecordSize
        /// on; if the peer closes earlier the rest of the array keeps its old content and no error
        /// is raised.
        /// </summary>
        public void FillPropertyTable(ushort PropObj, PropertyType type, ushort TheCount, ushort TheIndex,
                                      ushort TheRecordSize, ref Byte[] TheTable)
        {
            TcpClient TheClient = null;
            Stream TheTransport = null;
            IPEndPoint ThePoint = null;
            Exception exception = null;
            Byte[] TheRespond = new Byte[1476];
            // index is the byte offset of the first record, e.g. TheIndex 129 with size 4 gives
            // 512; bcount counts the bytes still expected.
            int len = 0, index = (TheIndex - 1) * TheRecordSize;
            bool leftover = false, Header = false;
            byte pendingDigit = 0;
            int bcount = TheRecordSize * TheCount;
            try
            {
                // Fields appear in URL order as object number (4 hex digits), the fixed 01, type
                // (2), count (4) and start index (4); e.g. EVG_Name (204) with 64 records from 1
                // ends in 01CC00400001.
                String request = String.Format(
                    "GET /?f=FC{3:X4}01{0:X2}{1:X4}{2:X4} HTTP/1.0\n\n", (Byte)type, TheCount, TheIndex, PropObj);
                ThePoint = new IPEndPoint(_address, _port);
                TheClient = new TcpClient();
                // A read stalled for 5 seconds throws, which is caught below and rethrown to the
                // caller after the connection is closed.
                TheClient.ReceiveTimeout = 5000;
                TheClient.Connect(ThePoint);
                TheTransport = TheClient.GetStream();
                TheTransport.Write(Encoding.ASCII.GetBytes(request), 0, request.Length);
                // Reading stops once all expected bytes are stored or the peer closes the stream.
                while (bcount > 0 && (len = TheTransport.Read(TheRespond, 0, TheRespond.Length)) > 0)
                {
                    int i = 0;
                    if (!Header)
                    {
                        // Searches for the blank line ending the HTTP headers: a line feed, an
                        // optional carriage return, then another line feed; if a chunk ends first,
                        // Header stays false and the next chunk is searched from its start.
                        while (true)
                        {
                            while (i < len && TheRespond[i++] != 0x0A) ;
                            if (i >= len)
                                break;
                            if (TheRespond[i] == 0x0D) // Header!
                                i++;
                            if (i < len && TheRespond[i] == 0x0A)
                            {
                                i++;
                                Header = true;
                                break;
                            }
                        }
                    }
                    // The body is read as pairs of hex characters; bytes up to 32 (spaces, CR, LF)
                    // between them are skipped.
                    if (Header)
                        for (int j = i; j < len; )
                        {
                            byte b1 = 0, b2 = 0;
                            while (j < len && TheRespond[j] <= 32) j++;
                            if (j >= len) break;
                            // A pair split across two reads keeps its first digit in pendingDigit
                            // and pairs it with the next non-blank character of the following
                            // chunk.
                            if (leftover)
                            {
                                leftover = false;
                                b1 = pendingDigit;
                            }
                            else
                            {
                                // Only uppercase hex is mapped: characters from 'A' on give 10
                                // plus their offset from 'A', digits give their value, so "3F"
                                // becomes 0x3F = 63.
                                b1 = TheRespond[j] >= 'A' ? (Byte)(10 + (TheRespond[j] - 'A')) : (Byte)(TheRespond[j] - '0');
                                if (++j >= len)
                                {
                                    leftover = true; pendingDigit = b1;
                                    continue;
                                }
                            }
                            b2 = TheRespond[j] >= 'A' ? (Byte)(10 + (TheRespond[j] - 'A')) : (Byte)(TheRespond[j] - '0');
                            j++;
                            // When the array is full the method returns at once and ignores
                            // further data; finally still closes the connection.
                            if (index < TheTable.Length)
                            {
                                TheTable[index++] = (Byte)((b1 << 4) | b2);
                                bcount--;
                            }
                            else
                                return;
                        }
                }
            }
            catch (Exception e)
            {
                // The exception is kept so the socket is closed first and then rethrown, letting
                // the caller switch to the Hawk connection.
                exception = e;
            }
            finally
            {
                if (TheTransport != null)
                    TheTransport.Close();
                if (TheClient != null)
                    TheClient.Close();
                TheTransport = null;
                TheClient = null;
            }
            if (exception != null)
                throw exception;
        }

        /// <summary>
        /// Sends a fixed request on a new connection and drains the reply without looking at it;
        /// true if connect, send and read finish within the 2-second receive timeout, false on any
        /// exception.
        /// </summary>
        private bool hasConnection()
        {
            bool rv = false;
            TcpClient TheClient = null;
            Stream TheTransport = null;
            IPEndPoint ThePoint = null;
            try
            {
                ThePoint = new IPEndPoint(_address, _port);
                TheClient = new TcpClient();
                TheClient.ReceiveTimeout = 2000;
                TheClient.Connect(ThePoint);
                TheTransport = TheClient.GetStream();
                String request = "GET /?x=FCC352014100010001 HTTP/1.0\n\n";
                TheTransport.Write(Encoding.ASCII.GetBytes(request), 0, request.Length);
                Byte[] TheRespond = new Byte[80];
                while (TheTransport.Read(TheRespond, 0, TheRespond.Length) > 0)
                    if (TheClient.Available <= 0)
                        break;
                rv = true;
            }
            catch
            {
            }
            finally
            {
                if (TheTransport != null)
                    TheTransport.Close();
                if (TheClient != null)
                    TheClient.Close();
                TheTransport = null;
                TheClient = null;
            }
            return rv;
        }

        /// <summary>
        /// Sends TheCount records starting at record TheIndex taken from TheTable; any network
        /// failure is rethrown after the connection is closed.
        /// </summary>
        private void WritePropertyTable(PropertyType type, ushort TheCount, ushort TheIndex,
                                      ushort TheRecordSize, ref Byte[] TheTable)
        {
            TcpClient TheClient = null;
            Stream TheTransport = null;
            IPEndPoint ThePoint = null;
            Exception exception = null;
            try
            {
                String TheOut = "";
                int i, remaining;
                // Hex-encodes bytes from (TheIndex - 1) * TheRecordSize on, two uppercase digits
                // per byte; if TheTable ends sooner, only the bytes present are encoded.
                for (i = (TheIndex - 1) * TheRecordSize, remaining = TheCount * TheRecordSize;
                    remaining > 0 && i < TheTable.Length; i++, remaining--)
                {
                    TheOut += String.Format("{0:X2}", TheTable[i]);
                }

                // For these four command payloads the device is probed first, and an unreachable
                // device throws so WriteProperty falls back to the Hawk connection.
                if (type == PropertyType.PropertyTypeCommand) // Schutz gegen Absurd-Daten bei UDP-Timeout!
                {
                    if (TheOut == "180000" ||
                        TheOut == "010000" ||
                        TheOut == "020000" ||
                        TheOut == "190000")
                    {
                        if (!hasConnection())
                            throw new
                            System.IO.IOException("IP communication error");
                    }
                }

                // Same header layout as a read, followed by the data hex; e.g. Command (218) with
                // one 3-byte record at index 1 gives DA00010001 plus six hex characters.
                String request = String.Format(
                    "GET /?f=F6C35101{0:X2}{1:X4}{2:X4}{3} HTTP/1.0\n\n",
                    (Byte)type, TheCount, TheIndex, TheOut);
                ThePoint = new IPEndPoint(_address, _port);
                TheClient = new TcpClient();
                // A 30-second receive timeout, longer than that of a read.
                TheClient.ReceiveTimeout = 30000;
                TheClient.Connect(ThePoint);
                TheTransport = TheClient.GetStream();
                TheTransport.Write(Encoding.ASCII.GetBytes(request), 0, request.Length);
                // The reply to the four probed command payloads is not read and the connection
                // closes right after sending; every other write drains the reply in 80-byte pieces
                // until nothing is available or the peer closes, without checking its content.
                if (type != PropertyType.PropertyTypeCommand || (TheOut != "180000" &&
                    TheOut != "010000" &&
                    TheOut != "020000" &&
                    TheOut != "190000"))
                {
                    Byte[] TheRespond = new Byte[80];
                    while (TheTransport.Read(TheRespond, 0, TheRespond.Length) > 0)
                        if (TheClient.Available <= 0)
                            break;
                }
            }
            catch (Exception e)
            {
                exception = e;
            }
            finally
            {
                if (TheTransport != null)
                    TheTransport.Close();
                if (TheClient != null)
                    TheClient.Close();
                TheTransport = null;
                TheClient = null;
            }
            if (exception != null)
                throw exception;
        }

        /// <summary>
        /// Only the Hawk connection is held open between calls; each IP request opens and closes
        /// its own socket.
        /// </summary>
        public override void Dispose()
        {
            // Verbindung zu Hawk trennen!
            if (_hawkDeviceConnection != null)
            {
                _hawkDeviceConnection.Dispose();
                _hawkDeviceConnection = null;
            }
            base.Dispose();
        }
    }
}
