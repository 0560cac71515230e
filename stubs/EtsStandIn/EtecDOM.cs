// Stand-in for the ETS host's interop types (EIBA.Interop.EtecDOM): the host program can't be had
// here. Only the members the plug-in calls, doing the host's work for them: parameters keep their
// values, visibility follows the parent parameter's value, a device holds its parameters,
// communication objects and ext data. The classes are what the host example builds a device from.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EIBA.Interop.EtecDOM
{
    /// <summary>
    /// One value per kind, under the value-kind name and the control name, so the kind that picks
    /// the control also picks how the value is stored and exported.
    /// </summary>
    public enum EtecBaseType
    {
        eBase_BYTE = 1, COMBOBOX = eBase_BYTE,
        eBase_SHORT = 2, RADIOBUTTONS = eBase_SHORT,
        eBase_REAL = 3, NUMERIC_UPDOWN = eBase_REAL,
        eBase_DOUBLE = 4, NUMERIC_BOX = eBase_DOUBLE,
        eBase_STRING = 5, EDITBOX = eBase_STRING, etbtText = eBase_STRING,
    }

    public interface IParameterEnumValue
    {
        string DisplayedValue { get; }
        int RealValue { get; }
    }

    public interface IParameterEnumValues : IEnumerable
    {
    }

    public interface IParameterType
    {
        EtecBaseType BaseType { get; }
        object ParameterEnumValues { get; }
        object MinimumValue { get; }
        object MaximumValue { get; }
        int SizeInBits { get; }
    }

    public interface IUIParameter
    {
        string Name { get; }
        int UniqueNumber { get; }
        string Description { get; }
        string StdText { get; }
        int DisplayOrder { get; }
        bool IsPageParameter { get; }
        IUIParameter ParentParameter { get; }
        object ParentParameterValue { get; }
        IParameterType ParameterType { get; }
    }

    public interface IDeviceParameter
    {
        string Name { get; }
        object Value { get; set; }
        IUIParameter Parameter { get; }
        bool Visible { get; }
        string Description { get; }
        IEnumerable ParentCollection { get; }
        string get_Path(object separator);
    }

    public interface ICommunicationObject
    {
        IUIParameter ParentParameter { get; }
        object ParentParameterValue { get; }
    }

    public interface IAssociations
    {
        int Count { get; }
    }

    public interface IDeviceCommunicationObject
    {
        ICommunicationObject CommunicationObject { get; }
        int CommunicationObjectNumber { get; }
        string Description { get; set; }
        bool Visible { get; }
        object Associations { get; }
        object Parent { get; }
    }

    public interface IDevice
    {
        IEnumerable DeviceParameters { get; }
        IEnumerable DeviceCommunicationObjects { get; }
        string IndividualAddressText { get; }
        DateTime LastDownload { get; }
        DateTime LastModified { get; }
        string ProgramName { get; }
    }

    public interface IDeviceExtData
    {
        object ReadExtData(string name);
        void WriteExtData(string name, object data);
    }

    public class ParameterEnumValue : IParameterEnumValue
    {
        public ParameterEnumValue(int realValue, string displayedValue)
        {
            RealValue = realValue;
            DisplayedValue = displayedValue;
        }

        public string DisplayedValue { get; }
        public int RealValue { get; }
    }

    public class ParameterEnumValues : List<ParameterEnumValue>, IParameterEnumValues
    {
    }

    public class ParameterType : IParameterType
    {
        /// <summary>
        /// Enum kinds take their values, numeric kinds their range, text its size in bits.
        /// </summary>
        public ParameterType(EtecBaseType baseType, int sizeInBits, object minimum, object maximum, params ParameterEnumValue[] enumValues)
        {
            BaseType = baseType;
            SizeInBits = sizeInBits;
            MinimumValue = minimum;
            MaximumValue = maximum;
            var values = new ParameterEnumValues();
            values.AddRange(enumValues);
            ParameterEnumValues = values;
        }

        public EtecBaseType BaseType { get; }
        public object ParameterEnumValues { get; }
        public object MinimumValue { get; }
        public object MaximumValue { get; }
        public int SizeInBits { get; }

        /// <summary>
        /// Stores a value in the kind's own type, as the host does: enums as int, numbers as
        /// decimal, text as string.
        /// </summary>
        public object Coerce(object value)
        {
            if (value == null) return null;
            switch (BaseType)
            {
                case EtecBaseType.eBase_BYTE:
                case EtecBaseType.eBase_SHORT:
                    return Convert.ToInt32(value);
                case EtecBaseType.eBase_REAL:
                case EtecBaseType.eBase_DOUBLE:
                    return Convert.ToDecimal(value);
                default:
                    return Convert.ToString(value);
            }
        }
    }

    public class UIParameter : IUIParameter
    {
        public UIParameter(int uniqueNumber, string name, string description, ParameterType type, int displayOrder,
                           bool isPageParameter = false, UIParameter parent = null, object parentValue = null)
        {
            UniqueNumber = uniqueNumber;
            Name = name;
            Description = description;
            ParameterType = type;
            DisplayOrder = displayOrder;
            IsPageParameter = isPageParameter;
            ParentParameter = parent;
            ParentParameterValue = parentValue;
        }

        public string Name { get; }
        public int UniqueNumber { get; }
        public string Description { get; }
        public string StdText { get { return Name; } }
        public int DisplayOrder { get; }
        public bool IsPageParameter { get; }
        public IUIParameter ParentParameter { get; }
        public object ParentParameterValue { get; }
        public IParameterType ParameterType { get; }
    }

    public class DeviceParameter : IDeviceParameter
    {
        private object _value;

        public DeviceParameter(Device device, UIParameter parameter, object value)
        {
            Device = device;
            Parameter = parameter;
            Value = value;
        }

        public Device Device { get; }
        public IUIParameter Parameter { get; }
        public string Name { get { return Parameter.Name; } }
        public string Description { get { return Parameter.Description; } }

        public object Value
        {
            get { return _value; }
            set { _value = ((ParameterType)Parameter.ParameterType).Coerce(value); }
        }

        /// <summary>
        /// Visible while the parent parameter is visible and holds the value this one waits for.
        /// </summary>
        public bool Visible
        {
            get { return Device.IsShown(Parameter.ParentParameter, Parameter.ParentParameterValue); }
        }

        public IEnumerable ParentCollection
        {
            get { return Device.Parameters; }
        }

        public string get_Path(object separator)
        {
            string s = separator as string ?? "/";
            return Parameter.ParentParameter == null ? Name : Device.Find(Parameter.ParentParameter).get_Path(s) + s + Name;
        }
    }

    public class CommunicationObject : ICommunicationObject
    {
        public CommunicationObject(IUIParameter parentParameter, object parentParameterValue)
        {
            ParentParameter = parentParameter;
            ParentParameterValue = parentParameterValue;
        }

        public IUIParameter ParentParameter { get; }
        public object ParentParameterValue { get; }
    }

    public class Associations : List<string>, IAssociations
    {
    }

    public class DeviceCommunicationObject : IDeviceCommunicationObject
    {
        public DeviceCommunicationObject(Device parent, int number, CommunicationObject communicationObject)
        {
            Parent = parent;
            CommunicationObjectNumber = number;
            CommunicationObject = communicationObject;
            Associations = new Associations();
        }

        public ICommunicationObject CommunicationObject { get; }
        public int CommunicationObjectNumber { get; }
        public string Description { get; set; }
        public object Associations { get; }
        public object Parent { get; }

        public bool Visible
        {
            get { return ((Device)Parent).IsShown(CommunicationObject.ParentParameter, CommunicationObject.ParentParameterValue); }
        }
    }

    /// <summary>
    /// The device the host hands to the plug-in. Gateway is the gateway stand-in its bus access
    /// reaches (null: the bus gives no connection).
    /// </summary>
    public class Device : IDevice, IDeviceExtData
    {
        public List<DeviceParameter> Parameters { get; } = new List<DeviceParameter>();
        public List<DeviceCommunicationObject> CommunicationObjects { get; } = new List<DeviceCommunicationObject>();
        public Dictionary<string, byte[]> ExtData { get; } = new Dictionary<string, byte[]>();
        public string IndividualAddressText { get; set; }
        public DateTime LastDownload { get; set; }
        public DateTime LastModified { get; set; }
        public string ProgramName { get; set; }
        public EtsStandIn.Gateway Gateway { get; set; }

        public IEnumerable DeviceParameters
        {
            get { return Parameters; }
        }

        public IEnumerable DeviceCommunicationObjects
        {
            get { return CommunicationObjects; }
        }

        public DeviceParameter Add(UIParameter parameter, object value)
        {
            var deviceParameter = new DeviceParameter(this, parameter, value);
            Parameters.Add(deviceParameter);
            return deviceParameter;
        }

        public DeviceParameter Find(IUIParameter parameter)
        {
            return Parameters.FirstOrDefault(p => p.Parameter == parameter);
        }

        /// <summary>
        /// True for no parent, else when the parent is visible and holds the awaited value.
        /// </summary>
        public bool IsShown(IUIParameter parent, object parentValue)
        {
            if (parent == null) return true;
            DeviceParameter p = Find(parent);
            return p != null && p.Visible && Convert.ToString(p.Value) == Convert.ToString(parentValue);
        }

        public object ReadExtData(string name)
        {
            byte[] data;
            return ExtData.TryGetValue(name, out data) ? data : null;
        }

        public void WriteExtData(string name, object data)
        {
            ExtData[name] = (byte[])data;
        }
    }
}
