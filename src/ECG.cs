/*
 * Models one controller device item: its group membership, bus address, type codes, run-hour and
 * lifetime counters, and dimming and colour-temperature limits. The Group setter keeps Group and
 * GroupIndex in step, while ImageIndex, TypeString, IsColorLed and ColorTypes are computed from
 * the type fields. ToXml and InitWithXml extend the base ControllerItem serialization with one
 * attribute per field; the colour-temperature limits take part only when the extended type has
 * bits 8 and 32 set.
 */
using System;
using System.Xml;

using Bratazo;
using Bratazo.Diagnostics;

namespace BRATAZO.Dalie64PlugIn
{
	public class ECG : ControllerItem
	{
		#region PrivateMembers
		private Group _group;
		/// <summary>
		/// Starts at the unassigned marker until a group is set or loaded.
		/// </summary>
		private Int32 _groupIndex = BRATAZO.Dalie64PlugIn.Group.GROUP_UNASSIGNED;

		private Int64 _address;
		private Int32 _minValue;
		private Int32 _extendedType;
		private Int32 _type;
		private Int32 _converterType;
		private Int32 _currentRunHour;
		private Int32 _lampLifeTime;
		private Int32 _modeState;
		private Int32 _alarmState;
		private Int32 _daliValue;
		private Int32 _knxValue;
		private Int32 _maxBurnin;
		private Int32 _centralBattery;
		private Int32 _devGIndex;
		private Int32 _minTColor;
		private Int32 _maxTColor;
		private Trace _trace;
		#endregion
		#region Constructor

		public ECG(Int32 index)
			: base(index)
		{
		}

		#endregion

		#region Properties

		#region GroupReferences

		public virtual Group Group
		{
			get
			{
				return _group;
			}
			set
			{
				// Assigning a group copies its Index into GroupIndex, and assigning null resets
				// the index to the unassigned marker. In both cases listeners are told about the
				// three group-derived properties.
				_group = value;
				if (_group != null)
				{
					GroupIndex = _group.Index;
				}
				else
				{
					if (_groupIndex != Group.GROUP_UNASSIGNED)
					{
						GroupIndex = Group.GROUP_UNASSIGNED;
					}
				}

				OnNotifyPropertyChanged("Group");
				OnNotifyPropertyChanged("GroupName");
				OnNotifyPropertyChanged("GroupDescription");
			}
		}

		public String GroupName
		{
			get
			{
				if (_group != null)
				{
					return _group.Name;
				}
				return null;
			}
		}
		public String GroupDescription
		{
			get
			{
				if (_group != null)
				{
					return _group.Description;
				}
				return null;
			}
			set
			{
				if (_group != null)
				{
					_group.Description = value;
					OnNotifyPropertyChanged("GroupDescription");
				}
			}
		}
		/// <summary>
		/// One-based number for display: GroupIndex 0 gives 1.
		/// </summary>
		public Int32 GroupNumber
		{
			get
			{
				return GroupIndex + 1;
			}
		}

		public virtual Int32 GroupIndex
		{
			get
			{
				return _groupIndex;
			}
			set
			{
				// Setting the index directly neither changes the Group object nor raises a
				// notification; InitWithXml restores the index this way.
				_groupIndex = value;
			}
		}

		public Boolean HasGroup
		{
			get
			{
				// True only for indexes from 0 to MAX_GROUPCOUNT - 1.
				return (_groupIndex >= 0 && _groupIndex < Dalie64Controller.MAX_GROUPCOUNT);
			}
		}
		#endregion

		public Int64 Address
		{
			get
			{
				return _address;
			}
			set
			{
				_address = value;
			}
		}

		public Int32 AlarmState
		{
			get
			{
				return _alarmState;
			}
			set
			{
				_alarmState = value;
			}
		}


		public Int32 CurrentRunHour
		{
			get
			{
				return _currentRunHour;
			}
			set
			{
				_currentRunHour = value;
			}
		}

		public Int32 DalieValue
		{
			get
			{
				return _daliValue;
			}
			set
			{
				_daliValue = value;
			}
		}

		public Boolean IsEmergencyLamp
		{
			get
			{
				return Type == 1;
			}
			set
			{
				// Setting false writes 0, which replaces whatever type code was stored before.
				Type = value ? 1 : 0;
			}
		}

		public Boolean IsColorLed
		{
			get
			{
				// The low four bits of the extended type select the device kind, and 8 marks a
				// colour LED; for example, ExtendedType 0x28 has low nibble 8, so it qualifies.
				return (ExtendedType & 15) == 8;
			}
		}
		[Flags]
		public enum ColorTypeFlags
		{
			XY = 0x10,
			TC = 0x20,
			PC = 0x40,
			RGBW = 0x80
		}

		public ColorTypeFlags ColorTypes
		{
			get
			{
				if (IsColorLed)
				{
					// Mask 240 (0xF0) keeps the upper four bits, which line up with the flag
					// values; for 0x28 this yields TC, and non-colour devices report no flags.
					return (ColorTypeFlags)(ExtendedType & 240);
				}
				return 0;
			}
		}

		public Int32 KNXValue
		{
			get
			{
				return _knxValue;
			}
			set
			{
				_knxValue = value;
			}
		}

		public Int32 LampLifeTime
		{
			get
			{
				return _lampLifeTime;
			}
			set
			{
				_lampLifeTime = value;
			}
		}

		public Int32 MinValue
		{
			get
			{
				return _minValue;
			}
			set
			{
				_minValue = value;
			}
		}

		public Int32 ModeState
		{
			get
			{
				return _modeState;
			}
			set
			{
				_modeState = value;
			}
		}

		public virtual Int32 Type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
			}
		}


		public Int32 ExtendedType
		{
			get
			{
				return _extendedType;
			}
			set
			{
				_extendedType = value;
			}
		}

		public Int32 MinColorT
		{
			get
			{
				return _minTColor;
			}
			set
			{
				_minTColor = value;
			}
		}

		public Int32 MaxColorT
		{
			get
			{
				return _maxTColor;
			}
			set
			{
				_maxTColor = value;
			}
		}

		public virtual Int32 ConverterType
		{
			get
			{
				return _converterType;
			}
			set
			{
				_converterType = value;
			}
		}

		public Int32 ImageIndex
		{
			get
			{
				Int32 imageIndex = 1;	//default

				// Traced: Type 0xFF first sets 6, then Type & 15 is 15 and reaches the default
				// branch, which keeps 6 unless CentralBattery is 1, giving 7. Type 1 gives 4 with
				// converter type 1 and 5 otherwise, low nibble 8 gives 8, and any other type gives
				// 1 or 7 depending on CentralBattery.
				if (Type == 0xff)
				{
					imageIndex = 6;
				}

				switch (Type & 15)
				{
					case 1:
						if (ConverterType == 1)
						{
							imageIndex = 4;
						}
						else
						{
							imageIndex = 5;
						}
						break;
					case 8:
						imageIndex = 8;
						break;
					case 0xff:
						break;
					default:
						if (CentralBattery == 1)	//Central Battery
						{
							imageIndex = 7;
						}
						break;
				}
				return imageIndex;
			}
		}

		public String TypeString
		{
			get
			{
				// Low four bits of the type, a dot, then the converter type: Type 0x11 with
				// ConverterType 2 gives "1.2".
				return (Type & 15).ToString() + "." + ConverterType.ToString();
			}
		}

		public Int32 MaxBurnin
		{
			get
			{
				return _maxBurnin;
			}
			set
			{
				_maxBurnin = value;
			}
		}

		public virtual Int32 CentralBattery
		{
			get
			{
				return _centralBattery;
			}
			set
			{
				_centralBattery = value;
			}
		}


		public Int32 DevGIndex
		{
			get
			{
				return _devGIndex;
			}
			set
			{
				_devGIndex = value;
			}
		}


		public Trace Trace
		{
			get
			{
				// Created on first use and reused afterwards.
				if (_trace == null)
				{
					_trace = new Trace("DALI", this.GetType().Name, true);
				}
				return _trace;
			}
		}
		#endregion
		#region Methods

		public override XmlElement ToXml(XmlDocument doc)
		{
			// Writes the base attributes first, then one attribute per field as decimal text.
			XmlElement el = base.ToXml(doc);

			XmlAttribute attr = doc.CreateAttribute("devgroupindex");
			attr.Value = DevGIndex.ToString();
			el.Attributes.Append(attr);

			attr = doc.CreateAttribute("groupindex");
			attr.Value = this.GroupIndex.ToString();
			el.Attributes.Append(attr);

			attr = doc.CreateAttribute("address");
			attr.Value = this.Address.ToString();
			el.Attributes.Append(attr);

			attr = doc.CreateAttribute("converterType");
			attr.Value = this.ConverterType.ToString();
			el.Attributes.Append(attr);

			attr = doc.CreateAttribute("currentRunHour");
			attr.Value = this.CurrentRunHour.ToString();
			el.Attributes.Append(attr);

			attr = doc.CreateAttribute("lampLifeTime");
			attr.Value = this.LampLifeTime.ToString();
			el.Attributes.Append(attr);

			attr = doc.CreateAttribute("maxBurnIn");
			attr.Value = this.MaxBurnin.ToString();
			el.Attributes.Append(attr);

			attr = doc.CreateAttribute("minValue");
			attr.Value = this.MinValue.ToString();
			el.Attributes.Append(attr);

			attr = doc.CreateAttribute("type");
			attr.Value = this.Type.ToString();
			el.Attributes.Append(attr);

			attr = doc.CreateAttribute("exttype");
			attr.Value = this.ExtendedType.ToString();
			el.Attributes.Append(attr);

			// Both bits 8 and 32 of the mask 40 must be set: ExtendedType 0x28 writes the limits,
			// while 0x08 alone does not.
			if ((this.ExtendedType & 40) == 40)
			{
				attr = doc.CreateAttribute("minColorTemp");
				attr.Value = this.MinColorT.ToString();
				el.Attributes.Append(attr);

				attr = doc.CreateAttribute("maxColorTemp");
				attr.Value = this.MaxColorT.ToString();
				el.Attributes.Append(attr);
			}

			return el;
		}

		public override void InitWithXml(XmlElement element)
		{
			// Each attribute is read only when it is present and non-empty; otherwise the current
			// value stays.
			base.InitWithXml(element);

			XmlAttribute attr = element.Attributes["groupindex"];
			if (attr != null && !string.IsNullOrEmpty(attr.Value))
			{
				Int32 x;
				// A failed parse leaves x at 0, so a malformed value still overwrites the field
				// with 0.
				Int32.TryParse(attr.Value, out x);
				this.GroupIndex = x;
			}

			attr = element.Attributes["devgroupindex"];
			if (attr != null && !string.IsNullOrEmpty(attr.Value))
			{
				Int32 x;
				Int32.TryParse(attr.Value, out x);
				this.DevGIndex = x;
			}

			attr = element.Attributes["address"];
			if (attr != null && !string.IsNullOrEmpty(attr.Value))
			{
				// Parsing straight into the field also sets it to 0 when parsing fails.
				Int64.TryParse(attr.Value, out _address);
			}

			attr = element.Attributes["converterType"];
			if (attr != null && !string.IsNullOrEmpty(attr.Value))
			{
				Int32 x;
				Int32.TryParse(attr.Value, out x);
				this.ConverterType = x;
			}

			attr = element.Attributes["currentRunHour"];
			if (attr != null && !string.IsNullOrEmpty(attr.Value))
			{
				Int32.TryParse(attr.Value, out _currentRunHour);
			}

			attr = element.Attributes["lampLifeTime"];
			if (attr != null && !string.IsNullOrEmpty(attr.Value))
			{
				Int32.TryParse(attr.Value, out _lampLifeTime);
			}

			attr = element.Attributes["maxBurnIn"];
			if (attr != null && !string.IsNullOrEmpty(attr.Value))
			{
				Int32.TryParse(attr.Value, out _maxBurnin);
			}

			attr = element.Attributes["minValue"];
			if (attr != null && !string.IsNullOrEmpty(attr.Value))
			{
				Int32.TryParse(attr.Value, out _minValue);
			}

			attr = element.Attributes["type"];
			if (attr != null && !string.IsNullOrEmpty(attr.Value))
			{
				Int32 x;
				Int32.TryParse(attr.Value, out x);
				// The type attribute sets both fields: Type keeps only the low four bits while
				// ExtendedType takes the whole value, so type 0x28 gives Type 8.
				this.Type = x & 15;	//TypeId is in Bit 4-1 
				this.ExtendedType = x;
			}

			// Read after "type", so a present exttype replaces the extended type taken from it.
			attr = element.Attributes["exttype"];
			if (attr != null && !string.IsNullOrEmpty(attr.Value))
			{
				Int32 x;
				Int32.TryParse(attr.Value, out x);
				this.ExtendedType = x;
			}

			// Checked only after the extended type is final, matching the condition ToXml used
			// when writing the limits.
			if ((this.ExtendedType & 40) == 40)
			{
				attr = element.Attributes["minColorTemp"];
				if (attr != null && !string.IsNullOrEmpty(attr.Value))
				{
					Int32.TryParse(attr.Value, out _minTColor);
				}

				attr = element.Attributes["maxColorTemp"];
				if (attr != null && !string.IsNullOrEmpty(attr.Value))
				{
					Int32.TryParse(attr.Value, out _maxTColor);
				}
			}
		}

		#endregion

		/// <summary>
		/// Example: "BRATAZO.Dalie64PlugIn.ECG [3 / 0]" for Index 3 in group index 0.
		/// </summary>
		public override string ToString()
		{
			return this.GetType().ToString() + " [" + this.Index + " / " + this.GroupIndex + "]";
		}



	}
}
