/*
 * Wraps a DeviceManagement object for one device handle and reads or writes device properties
 * through it. The object is created in the constructor but only connected by Connect, which read
 * and write calls invoke themselves when IsConnected is false. If connecting fails, the object is
 * disposed and set to null, and the next Connect builds a new one. DataType chooses the wire data
 * type that goes with each property id on every read and write. Dispose disconnects first, then
 * releases the object.
 */
using EIBA.Interop.EtecDOM;
using EIBA.Hawk.Utils;
using System;

namespace BRATAZO.Dalie64PlugIn
{
    public class HawkDeviceConnection : DeviceConnection
    {
        /// <summary>
        /// Null after a failed Connect or after Dispose; Connect recreates it on demand.
        /// </summary>
        DeviceManagement _deviceManagement;
        readonly IntPtr handle;
        readonly IDevice device;

        public HawkDeviceConnection(IntPtr handle, IDevice device)
        {
            this.handle = handle;
            this.device = device;
            // Only creates the management object; no connection is made until Connect or the first
            // read or write.
            _deviceManagement = new DeviceManagement(handle, device, false, true, uint.MaxValue);
        }

        /// <summary>
        /// On success IsConnected becomes true. On any exception the object is released and
        /// IsConnected becomes false. The new exception carries no inner exception, so callers see
        /// only this message.
        /// </summary>
        public override void Connect()
        {
            try
            {
                // check if _deviceManagement is still alive
                if (_deviceManagement == null)
                {
                    // device management could not be created because of an invalid hardware address, try again...
                    _deviceManagement = new DeviceManagement(handle, device, false, true, uint.MaxValue);
                }
                _deviceManagement.Connect();
                IsConnected = true;
            }
            catch (Exception)
            {
                if (_deviceManagement != null) _deviceManagement.Dispose();
                _deviceManagement = null;
                IsConnected = false;
                throw new Exception("Device Management: Connection failed.");
            }
        }

        public override void Disconnect()
        {
            // Expects a live management object, as left by a successful Connect.
            _deviceManagement.Disconnect();
            IsConnected = false;
        }

        /// <summary>
        /// Several property types share one data type. Any type not listed maps to the value -1
        /// cast to the enum, and that value is passed on to the device call unchanged.
        /// </summary>
        private static EIBA.Hawk.Types.EibPropertyDataTypes DataType(PropertyType type)
        {
            switch (type)
            {
                case PropertyType.PropertyHawkFirmware: return EIBA.Hawk.Types.EibPropertyDataTypes.PdtUnsignedChar;        // 18
                case PropertyType.PropertyFirmware: return EIBA.Hawk.Types.EibPropertyDataTypes.PdtInt8;                    // 19
                case PropertyType.PropertyTypeEVG_ETS:
                case PropertyType.PropertyTypeEVG_Prop: return EIBA.Hawk.Types.EibPropertyDataTypes.PdtUnsignedLong;        // 24
                case PropertyType.PropertyTypeEVG_Sync:
                case PropertyType.PropertyTypeDevicePort:
                case PropertyType.PropertyTypeDeviceSwap: return EIBA.Hawk.Types.EibPropertyDataTypes.PdtUnsignedChar;      // 18
                case PropertyType.PropertyTypeEVG_Status: return EIBA.Hawk.Types.EibPropertyDataTypes.PdtInt32;            // 20
                case PropertyType.PropertyTypeEVG_Name:
                case PropertyType.PropertyTypeGRP_Name:
                case PropertyType.PropertyTypeScene_Assign:
                case PropertyType.PropertyTypeColourC_Assign:
                case PropertyType.PropertyTypeColourC_Event:
                case PropertyType.PropertyTypeScene_Name:
                case PropertyType.PropertyTypeTestResult: return EIBA.Hawk.Types.EibPropertyDataTypes.PdtControl;           // 26
                case PropertyType.PropertyTypeScene_DimmTime: return EIBA.Hawk.Types.EibPropertyDataTypes.PdtInt16;         // 17
                case PropertyType.PropertyTypeScene_GroupValue:
                case PropertyType.PropertyTypeScene_EVGValue:
                case PropertyType.PropertyTypeExtCommand: return EIBA.Hawk.Types.EibPropertyDataTypes.PdtUnsignedLong;    // 24
                case PropertyType.PropertyTypeEFX_Step: return EIBA.Hawk.Types.EibPropertyDataTypes.PdtInt32;              // 20
                case PropertyType.PropertyTypeEFX_Mode: return EIBA.Hawk.Types.EibPropertyDataTypes.PdtInt16;              // 17
                case PropertyType.PropertyTypeDeviceIP: return EIBA.Hawk.Types.EibPropertyDataTypes.PdtInt32;              // 20
                case PropertyType.PropertyTypeCommand: return EIBA.Hawk.Types.EibPropertyDataTypes.PdtInt8;                // 19
                default: return (EIBA.Hawk.Types.EibPropertyDataTypes)(-1);
            }
        }

        #region -- read / write properties --

        public override byte[] ReadFirmwareProperty()
        {
            // Firmware is read from the system object index rather than the Objects index that the
            // other public overloads use.
            return ReadProperty((byte)PropertyObjects.SystemObjectSystemIndex, PropertyType.PropertyHawkFirmware, 1);
        }

        public override byte[] ReadProperty(PropertyType type, UInt16 count)
        {
            return ReadProperty((byte)PropertyObjects.Objects, type, count);
        }

        /// <summary>
        /// Connects lazily. If Connect fails, its exception propagates, so no read is attempted on
        /// a disconnected device.
        /// </summary>
        public byte[] ReadProperty(byte ObjIndex, PropertyType type, UInt16 count)
        {
            if (!IsConnected)
            {
                Connect();
                if (_deviceManagement == null || !IsConnected)
                {
                    throw new Exception("Read Property: Device Management: Connection failed.");
                }
            }

            // The PropertyType value is narrowed to a byte and sent as the property id, paired
            // with the data type that DataType gives for it.
            return _deviceManagement.ReadProperty(ObjIndex,
                (byte)type, DataType(type), 1, count);
        }

        public override bool WriteProperty(PropertyType type, byte[] bytes, UInt16 count)
        {
            return WriteProperty((byte)PropertyObjects.Objects, type, bytes, count);
        }

        public bool WriteProperty(byte ObjIndex, PropertyType type, byte[] bytes, UInt16 count)
        {
            if (!IsConnected)
            {
                Connect();
                if (_deviceManagement == null || !IsConnected)
                {
                    throw new Exception("Write Property: Device Management: Connection failed.");
                }
            }
            // Writes with the property-synchronize option, and any result of the call is not read.
            _deviceManagement.WriteProperty(ObjIndex,
                (byte)type,  DataType(type), 1, count, bytes, null, EIBA.Interop.EtecHawk.WRITE_OPTIONS.WRITE_OPTION_PROPSYNCHRONIZE);

            // The method returns true whenever no exception was thrown, so failures reach callers
            // only as exceptions.
            return true;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Order matters: disconnect while the object still exists, then dispose and null it so a
        /// later Connect would rebuild it, then dispose the base.
        /// </summary>
        public override void Dispose()
        {
            if (IsConnected) Disconnect();
            if (_deviceManagement != null) _deviceManagement.Dispose();
            _deviceManagement = null;
            base.Dispose();
        }

        #endregion

    }
}
