// Stand-in for the ETS host's framework and bus-access interop types (EIBA.Interop.EtecFwk,
// EIBA.Interop.EtecHawk, EIBA.Hawk.Types, EIBA.Hawk.Utils): the host program can't be had here.
// The host's language and group-address style are settings of this stand-in; DeviceManagement
// reaches the gateway stand-in attached to the device instead of the bus.
using System;
using EIBA.Interop.EtecDOM;

namespace EIBA.Interop.EtecFwk
{
    public interface ILocalise
    {
        void GetDefaultLCID(out uint lcid);
    }

    public class LocaliseClass : ILocalise
    {
        /// <summary>
        /// The host's language id (setting).
        /// </summary>
        public static uint DefaultLCID = 0x0409;

        public void GetDefaultLCID(out uint lcid)
        {
            lcid = DefaultLCID;
        }
    }

    public class FormatterParserClass
    {
        /// <summary>
        /// The host's group-address style (setting): main/sub, or main/middle/sub.
        /// </summary>
        public static bool TwoLevelGroupAddresses = false;

        /// <summary>
        /// Formats a group address number as "main/sub" (5/11 bits) or "main/middle/sub" (5/3/8).
        /// </summary>
        public string Format(int value, string kind, int flags)
        {
            if (TwoLevelGroupAddresses)
            {
                return string.Format("{0}/{1}", (value >> 11) & 0x1f, value & 0x7ff);
            }
            return string.Format("{0}/{1}/{2}", (value >> 11) & 0x1f, (value >> 8) & 0x07, value & 0xff);
        }
    }
}

namespace EIBA.Interop.EtecHawk
{
    public enum WRITE_OPTIONS
    {
        WRITE_OPTION_PROPSYNCHRONIZE = 1,
    }
}

namespace EIBA.Hawk.Types
{
    public enum EibPropertyDataTypes
    {
        PdtInt16 = 17,
        PdtUnsignedChar = 18,
        PdtInt8 = 19,
        PdtInt32 = 20,
        PdtUnsignedLong = 24,
        PdtControl = 26,
    }
}

namespace EIBA.Hawk.Utils
{
    public enum PropertyObjects
    {
        SystemObjectSystemIndex = 0,
        Objects = 4,
    }

    /// <summary>
    /// Device management over the bus: here it reads and writes the property tables of the
    /// gateway stand-in attached to the device.
    /// </summary>
    public class DeviceManagement : IDisposable
    {
        private readonly Device _device;
        private EtsStandIn.Gateway _gateway;

        public DeviceManagement(IntPtr handle, IDevice device, bool localConnection, bool connectionless, uint accessKey)
        {
            _device = device as Device;
        }

        public void Connect()
        {
            if (_device == null || _device.Gateway == null)
            {
                throw new InvalidOperationException("no bus connection to the device");
            }
            _gateway = _device.Gateway;
        }

        public void Disconnect()
        {
            _gateway = null;
        }

        public void Dispose()
        {
            Disconnect();
        }

        public byte[] ReadProperty(byte objectIndex, byte propertyId, EIBA.Hawk.Types.EibPropertyDataTypes type, ushort start, ushort count)
        {
            return Gateway.Read(propertyId, start, count);
        }

        public void WriteProperty(byte objectIndex, byte propertyId, EIBA.Hawk.Types.EibPropertyDataTypes type, ushort start, ushort count,
                                  byte[] data, object reserved, EIBA.Interop.EtecHawk.WRITE_OPTIONS options)
        {
            Gateway.Write(propertyId, start, count, data);
        }

        private EtsStandIn.Gateway Gateway
        {
            get
            {
                if (_gateway == null) throw new InvalidOperationException("not connected");
                return _gateway;
            }
        }
    }
}
