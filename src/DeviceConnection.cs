using System;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// Basisklasse der Verbindung zu einem DALI Gerät
    /// </summary>
    public class DeviceConnection : IDisposable
    {
        /// <summary>
        /// Values are formatted as one byte in the IP requests, so they must stay at 255 or below.
        /// </summary>
        public enum PropertyType
        {
            PropertyTypeNone = 0,             // Dummy
            PropertyHawkFirmware = 25,        // Firmware of Hawkcontroller
            PropertyFirmware = 65,            // Firmware of DALI Driver

            PropertyTypeEVG_ETS = 201,        // Adress Table
            PropertyTypeEVG_Sync = 202,       // Scene table
            PropertyTypeEVG_Prop = 203,       // Logbuch table
            PropertyTypeEVG_Name = 204,       // Name table
            PropertyTypeEVG_Status = 205,     // Status of EVG
            PropertyTypeGRP_Name = 207,       // Group names
            PropertyTypeScene_Name = 211,     // Scene Names
            PropertyTypeScene_Assign = 212,   // Scene Gruppenzuordung
            PropertyTypeScene_DimmTime = 213, // Scene dimm Zeiten
            PropertyTypeScene_GroupValue = 214, // Scene Gruppenwerte
            PropertyTypeScene_EVGValue = 215, // Scene EVG-Gruppenwerte
            PropertyTypeEFX_Step = 216,       // Effekt Steps
            PropertyTypeEFX_Mode = 217,       // Effekt Modes
            PropertyTypeCommand = 218,        // Kommandogruppe
            PropertyTypeTestResult = 221,     // testergebnisse
            PropertyTypeDeviceIP = 222,       // IP adresse
            PropertyTypeDevicePort = 223,     // IP Port
            PropertyTypeDeviceSwap = 224,     // HEX Bytes drehen
            PropertyTypeColourC_Event = 225,  // Colour Event
            PropertyTypeColourC_Assign = 226, // Colour Assign
            PropertyTypeExtCommand = 227,     // Extended Kommandogruppe
        } ;

        /// <summary>
        /// Bytes in a whole table, as record size times record count. For example EVG_ETS is 8 × 64
        /// = 512 and EFX_Step is 4 × 500 = 2000.
        /// </summary>
        public static int ByteCount(PropertyType type)
        {
            switch (type)
            {
                case PropertyType.PropertyFirmware: return 3;           // Firmware
                case PropertyType.PropertyHawkFirmware: return 2;       // Firmware
                case PropertyType.PropertyTypeEVG_ETS: return 8 * 64;    // ETS
                case PropertyType.PropertyTypeEVG_Sync: return 2 * 64;    // SYNC
                case PropertyType.PropertyTypeEVG_Prop: return 8 * 64;    // PROP
                case PropertyType.PropertyTypeEVG_Name: return 10 * 64;   // Name
                case PropertyType.PropertyTypeGRP_Name: return 10 * 16;   // GRP-Name
                case PropertyType.PropertyTypeScene_Name: return 10 * 16; // EVG-Scene-Name
                case PropertyType.PropertyTypeScene_Assign: return 10 * 16; // Scene-Grp-Zuordn.
                case PropertyType.PropertyTypeScene_DimmTime: return 1 * 16; // Scene-DimmTimes
                case PropertyType.PropertyTypeScene_GroupValue: return 8 * 32; // Scene-Grp-Werte
                case PropertyType.PropertyTypeScene_EVGValue: return 8 * 32; // Scene-EVG-Grp-Werte
                case PropertyType.PropertyTypeEFX_Step: return 4 * 500;     // Efx4
                case PropertyType.PropertyTypeEFX_Mode: return 1 * 16; // Efx-Modus
                case PropertyType.PropertyTypeCommand: return 3; // Kommandogruppe
                case PropertyType.PropertyTypeTestResult: return 10 * 64; // Testergebnis
                case PropertyType.PropertyTypeEVG_Status: return 4 * 64; // Status
                case PropertyType.PropertyTypeDeviceSwap: return 2 * 64; // HEX Bytes drehen
                case PropertyType.PropertyTypeColourC_Event: return 10 * 300; // Colour Event
                case PropertyType.PropertyTypeColourC_Assign: return 10 * 16; // Colour Assign                

            }
            // Types without an entry, such as the IP, port and command types, report 0.
            return 0;
        }

        private bool _isConnected = false;

        /// <summary>
        /// Property wird auf true gesetzt, wenn eine Verbindung zum Gerät besteht.
        /// </summary>
        public bool IsConnected
        {
            // Set only by Connect, Disconnect and derived classes.
            get { return _isConnected; }
            protected set { _isConnected = value; }
        }

        /// <summary>
        /// Verbindungsaufbau!
        /// </summary>
        public virtual void Connect()
        {
            // Code in der abgeleiteten Klasse!
            _isConnected = true;
        }

        /// <summary>
        /// Verbindung wird abgebaut!
        /// </summary>
        public virtual void Disconnect()
        {
            _isConnected = false;
        }


        /// <summary>
        /// Properties vom PeripheralDevice lesen!
        /// </summary>
        /// <param name="type">DALI Property</param>
        /// <param name="count">Anzahl vom Elementen!</param>
        /// <param name="Is18">Bei Fehler wird ein Array mit 18 zurückgegeben.</param>
        /// <returns>byte-Array!</returns>
        public virtual byte[] ReadProperty(DeviceConnection.PropertyType type, ushort count, bool Is18)
        {
            // The base returns an empty array rather than null, so callers see length 0 when
            // nothing was read.
            return new byte[0];
        }

        /// <summary>
        /// Properties vom PeripheralDevice lesen!
        /// </summary>
        /// <param name="type">DALI Property</param>
        /// <param name="count">Anzahl vom Elementen!</param>
        /// <returns>byte-Array!</returns>
        public virtual byte[] ReadProperty(DeviceConnection.PropertyType type, ushort count)
        {
            return new byte[0];
        }

        /// <summary>
        /// Firmwarestand anfordern!
        /// </summary>
        /// <returns>Firmwarestand als byte-Array!</returns>
        public virtual byte[] ReadFirmwareProperty()
        {
            // Empty array on the base class; callers must check the length before indexing the
            // three firmware bytes.
            return new byte[0];
        }

        /// <summary>
        /// Property-Werte am EVG schreiben!
        /// </summary>
        /// <param name="type">Property</param>
        /// <param name="value">Inhalt als Byte-Array!</param>
        /// <param name="count">Anzahl von Satzen!</param>
        /// <returns>true, wenn erfolgreich!</returns>
        public virtual bool WriteProperty(DeviceConnection.PropertyType type, byte[] value, ushort count)
        {
            // The base class never writes and always reports failure.
            return false;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
