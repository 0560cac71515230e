using System;
using System.Xml;
using EIBA.Interop.EtecDOM;

namespace BRATAZO.Dalie64PlugIn
{
	/// <summary>
	/// The ECG as planned in the ETS project. Its group, type, converter type, central battery,
	/// name, description and selection are kept in its ETS parameters, or in the ECG's fields while
	/// none is attached. It is linked to the ECG found on the device, and to a target device ECG
	/// while a change waits for commissioning.
	/// </summary>
	public class ETSECG : ECG
	{
		public enum CommisioningFlag
		{
			Unassigned,
			Planned,
			Assigned
		}

		private static string XML_ATT_DEVICEECGINDEX = "deviceecgindex";

		private ETSParameter _etsParameter;
		private DeviceECG _deviceECG;
		private DeviceECG _targetDeviceECG;
		private int _deviceECGIndex = -1;
		private int _ecgSelect = 1;

		public ETSECG(int index)
			: base(index)
		{
		}

		#region Properties

		public ETSParameter ETSParameter
		{
			get { return _etsParameter; }
			set { _etsParameter = value; }
		}

		/// <summary>
		/// The device ECG this ECG is commissioned to; the device ECG points back to it.
		/// </summary>
		public DeviceECG DeviceECG
		{
			get { return _deviceECG; }
			set
			{
				if (_deviceECG != null && _deviceECG.ETSECG == this)
				{
					_deviceECG.ETSECG = null;
				}
				_deviceECG = value;
				if (_deviceECG != null)
				{
					_deviceECG.ETSECG = this;
				}
				_deviceECGIndex = (_deviceECG != null) ? _deviceECG.Index : -1;
				OnNotifyPropertyChanged("FlagName");
			}
		}

		/// <summary>
		/// The device ECG this ECG shall become at the next commissioning.
		/// </summary>
		public DeviceECG TargetDeviceECG
		{
			get { return _targetDeviceECG; }
			set
			{
				_targetDeviceECG = value;
				OnNotifyPropertyChanged("FlagName");
			}
		}

		/// <summary>
		/// Index of the linked device ECG, also as loaded from XML before the link is made; -1 for
		/// none.
		/// </summary>
		public int DeviceECGIndex
		{
			get { return _deviceECGIndex; }
		}

		public CommisioningFlag Flag
		{
			get
			{
				if (_targetDeviceECG != null)
				{
					return CommisioningFlag.Planned;
				}
				return (_deviceECG != null) ? CommisioningFlag.Assigned : CommisioningFlag.Unassigned;
			}
		}

		public string FlagName
		{
			get { return Bratazo.LocalizedText.Get("FLAG_" + Flag.ToString().ToUpper(), Flag.ToString()); }
		}

		/// <summary>
		/// Value of the select parameter: 0 leaves the ECG out of the project.
		/// </summary>
		public int ECGSelect
		{
			get
			{
				if (_etsParameter != null)
				{
					return Convert.ToInt32(_etsParameter.DeviceParameter.Value);
				}
				return _ecgSelect;
			}
			set
			{
				_ecgSelect = value;
				if (_etsParameter != null)
				{
					_etsParameter.DeviceParameter.Value = value;
				}
			}
		}

		public override string Name
		{
			get
			{
				if (_etsParameter != null)
				{
					if (!string.IsNullOrEmpty(_etsParameter.DeviceParameter.Parameter.Description))
						return _etsParameter.DeviceParameter.Parameter.Description;
					return _etsParameter.DeviceParameter.Name;
				}
				return base.Name;
			}
			set
			{
				base.Name = value;
			}
		}

		/// <summary>
		/// The value of the ECG's text page parameter.
		/// </summary>
		public override string Description
		{
			get
			{
				if (_etsParameter != null)
				{
					return _etsParameter.Description;
				}
				return base.Description;
			}
			set
			{
				if (_etsParameter != null)
				{
					_etsParameter.Description = value;
				}
				base.Description = value;
			}
		}

		/// <summary>
		/// GroupAssign holds the group index or a GroupAssign value; anything but a group reads as
		/// Group.GROUP_UNASSIGNED, which is written as GroupAssign.unused.
		/// </summary>
		public override int GroupIndex
		{
			get
			{
				IDeviceParameter p = FindParameter("GroupAssign");
				if (p == null)
				{
					return base.GroupIndex;
				}
				int groupIndex = Convert.ToInt32(p.Value);
				return (groupIndex >= 0 && groupIndex < Dalie64Controller.MAX_GROUPCOUNT) ? groupIndex : Group.GROUP_UNASSIGNED;
			}
			set
			{
				base.GroupIndex = value;
				IDeviceParameter p = FindParameter("GroupAssign");
				if (p != null)
				{
					p.Value = (value < 0) ? (int)GroupAssign.unused : value;
				}
			}
		}

		public override int Type
		{
			get { return GetValue("ECG Type", base.Type); }
			set { base.Type = value; SetValue("ECG Type", value); }
		}

		/// <summary>
		/// 1 or 2 for a converter, 0 for any other type, which EMConvTyp does not hold.
		/// </summary>
		public override int ConverterType
		{
			get
			{
				if (_etsParameter != null)
				{
					return _etsParameter.ConverterType;
				}
				return base.ConverterType;
			}
			set
			{
				base.ConverterType = value;
				if (value != 0)
				{
					SetValue("EMConvTyp", value);
				}
			}
		}

		public override int CentralBattery
		{
			get { return GetValue("EMwithCBat", base.CentralBattery); }
			set { base.CentralBattery = value; SetValue("EMwithCBat", value); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Moves the ECG into the group its ETS parameters assign, or out of its group when they
		/// assign none.
		/// </summary>
		public void ValidateGroupAssignment()
		{
			if (_etsParameter == null)
			{
				return;
			}
			int imgIndex = 0;
			int groupIndex = Group.GROUP_UNASSIGNED;
			bool isVisible = true;
			bool isAssigned = false;
			_etsParameter.GetElementTypes(ref imgIndex, ref isVisible, ref isAssigned, ref groupIndex);
			if (isAssigned && groupIndex >= 0 && groupIndex < Dalie64Controller.MAX_GROUPCOUNT)
			{
				Dalie64Controller.Instance.Groups[groupIndex].AddECG(this);
			}
			else if (Group != null)
			{
				Group.RemoveECG(this);
			}
		}

		public override XmlElement ToXml(XmlDocument doc)
		{
			XmlElement el = base.ToXml(doc);
			XmlAttribute attr = doc.CreateAttribute(XML_ATT_DEVICEECGINDEX);
			attr.Value = DeviceECGIndex.ToString();
			el.Attributes.Append(attr);
			return el;
		}

		/// <summary>
		/// Only the index of the device link is read; Dalie64Controller.Initialize(XmlNode) links
		/// the device ECG once all lists are loaded.
		/// </summary>
		public override void InitWithXml(XmlElement element)
		{
			base.InitWithXml(element);
			if (element == null || element.Name != this.GetType().Name)
			{
				return;
			}
			XmlAttribute attr = element.Attributes[XML_ATT_DEVICEECGINDEX];
			if (attr != null && !string.IsNullOrEmpty(attr.Value))
			{
				Int32.TryParse(attr.Value, out _deviceECGIndex);
			}
		}

		/// <summary>
		/// The ECG's parameter with this name, a visible one first; null without ETS parameters.
		/// </summary>
		private IDeviceParameter FindParameter(string name)
		{
			if (_etsParameter == null)
			{
				return null;
			}
			IDeviceParameter found = null;
			foreach (IDeviceParameter p in _etsParameter.GetDeviceParameter())
			{
				if (p.Name == name)
				{
					if (p.Visible)
					{
						return p;
					}
					if (found == null)
					{
						found = p;
					}
				}
			}
			return found;
		}

		private int GetValue(string name, int fallback)
		{
			IDeviceParameter p = FindParameter(name);
			return (p != null) ? Convert.ToInt32(p.Value) : fallback;
		}

		private void SetValue(string name, int value)
		{
			IDeviceParameter p = FindParameter(name);
			if (p != null)
			{
				p.Value = value;
			}
		}

		#endregion
	}
}
