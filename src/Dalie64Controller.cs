/*
 * Keeps one shared model of a controller with 64 ECG slots (ETS-side and device-side), 16 groups,
 * 16 scenes and 16 effects, and converts it between XML, the ETS parameter tree and raw byte
 * properties on a DeviceConnection. Lists are built lazily by their properties and dropped by
 * Clear or ClearForReload, so every method works on whatever the single Instance holds at that
 * moment. Device methods pack or unpack fixed-size records per item, pause 500 ms between property
 * transfers and poll the command property while long commands run. DeviceECG, TargetDeviceECG and
 * UpdateGroupAssignment tie the ETS and device views of each slot together.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Net;
using System.Windows.Forms;
using EIBA.Hawk.Utils;


namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// Holds the controller model as a singleton and tells listeners about changes to its
    /// connection settings through INotifyPropertyChanged.
    /// </summary>
    public class Dalie64Controller : INotifyPropertyChanged
	{
		#region public Members - Constants
		/// <summary>
		/// Fixed slot counts. Every list property creates exactly this many items, and the
		/// byte-array layouts below are sized from them, so changing a value also changes the
		/// record layout sent to the device.
		/// </summary>
		public static ushort MAX_GROUPCOUNT = 16;
		public static ushort MAX_ECGCOUNT = 64;
		public static ushort MAX_SCENECOUNT = 16;
		public static ushort MAX_EFXCOUNT = 16;
		/// <summary>
		/// Number of 4-byte step records in the one step property that all effects share: 500
		/// records make a 2000-byte buffer.
		/// </summary>
		public static ushort MAX_EFXSTEPCOUNT = 500;

		public static ushort MAX_TEMPLATES = 16;
		public static ushort MAX_TPLCOMMANDS = 300;
		#endregion

		/// <summary>
		/// Element names for the XML written by Serialize and read by Initialize(XmlNode). Both
		/// must agree, because Initialize ignores a node whose name is not XML_ROOTNAME.
		/// </summary>
		private static string XML_ROOTNAME = "Dalie64Controller";
		private static string XML_NODE_ETSECGS = "ETSECGs";
		private static string XML_NODE_DEVICEECGS = "DeviceECGs";
		private static string XML_NODE_GROUPS = "Groups";
		private static string XML_NODE_EFFECTS = "Effects";
		private static string XML_NODE_SCENES = "Scenes";

        public static string XML_NODE_TEMPLATES = "Templates";

        #region Private Members
        /// <summary>
        /// The single shared instance, created on first access to Instance. The constructor is
        /// private, so no other copy can be made.
        /// </summary>
        static private Dalie64Controller instance;

		/// <summary>
		/// Backing lists, null until the matching property is first read. Clear and ClearForReload
		/// set them back to null so they are rebuilt on next access.
		/// </summary>
		private List<ETSECG> _ecgs;
		private List<DeviceECG> _deviceECGs;
		private List<Group> _groups;
		private List<Scene> _scenes;
		private List<Effect> _efx;

		private Bratazo.Diagnostics.Trace _trace;

		#region ETS Parameters
		/// <summary>
		/// Root ETS parameter given to Initialize(ETSParameter); IP, Port and Serialize read or
		/// write through it. The settings parameter is the child whose device name equals
		/// ETS_SETTINGS_NAME.
		/// </summary>
		private ETSParameter _etsParameter;
		private ETSParameter _etsSettingsParameter;
		#endregion
		#endregion		

		#region Properties
		/// <summary>
        /// Singleton
		/// </summary>
        public static Dalie64Controller Instance
		{ 
			get
			{
                // Lazy creation without locking: whichever caller gets here first builds the
                // instance.
                if (instance == null)
				{
                    instance = new Dalie64Controller();
				}
                return instance;
			}
		}

        /// <summary>
        /// Raised by the IP, Port and IPEnabled setters through OnNotifyPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

		public ETSParameter ETSParameter
		{
			get { return _etsParameter; }
		}

		public ETSParameter ETSSettingsParameter
		{
			get { return _etsSettingsParameter; }
		}
		#region All internal list of EVGs, device and group assignment
		/// <summary>
		/// Builds 64 ETSECG objects, indexed 0 to 63, on first access. Each call returns a new
		/// array over the same objects, so changing an element's properties changes the model, but
		/// assigning into the returned array does not.
		/// </summary>
		public ETSECG[] ECGs 
		{
			get 
			{
				if (_ecgs == null)
				{
					_ecgs = new List<ETSECG>();
					for (int i = 0; i < Dalie64Controller.MAX_ECGCOUNT; i++)
					{
						_ecgs.Add(new ETSECG(i));
					}
				}
				return _ecgs.ToArray();
			}
		}

		/// <summary>
		/// Device-side counterparts of the ECG slots, built the same way. Synchronize and ReadAll
		/// overwrite their fields from the EVG sync bytes.
		/// </summary>
		public DeviceECG[] DeviceECGs
		{
			get
			{
				if (_deviceECGs == null)
				{
					_deviceECGs = new List<DeviceECG>();
					for (int i = 0; i < Dalie64Controller.MAX_ECGCOUNT; i++)
					{
						_deviceECGs.Add(new DeviceECG(i));
					}
				}
				return _deviceECGs.ToArray();
			}
		}

		/// <summary>
		/// Sixteen groups indexed 0 to 15. UpdateGroupAssignment adds ECGs to and removes them from
		/// these shared objects.
		/// </summary>
		public Group[] Groups 
		{
			get 
			{
				if (_groups == null)
				{
					_groups = new List<Group>();
					for (int i = 0; i < Dalie64Controller.MAX_GROUPCOUNT; i++)
					{
						_groups.Add(new Group(i));
					}
				}
				return _groups.ToArray();
			}
		}
		#endregion

		/// <summary>
		/// Sixteen scenes. Their Items are filled from XML, or cleared and rebuilt by ReadAll from
		/// the scene assign and value bytes.
		/// </summary>
		public Scene[] Scenes
		{
			get
			{
				if (_scenes == null)
				{
					_scenes = new List<Scene>();
					for (int i = 0; i < Dalie64Controller.MAX_SCENECOUNT; i++)
					{
						_scenes.Add(new Scene(i));
					}
				}
				return _scenes.ToArray();
			}
		}

		/// <summary>
		/// Sixteen effects. WriteEffects packs the steps of all of them into one shared step
		/// property, and ReadAll splits them again by each step's leading effect index.
		/// </summary>
		public Effect[] Efx
		{
			get
			{
				if (_efx == null)
				{
					_efx = new List<Effect>();
					for (int i = 0; i < Dalie64Controller.MAX_EFXCOUNT; i++)
					{
						_efx.Add(new Effect(i));
					}
				}
				return _efx.ToArray();
			}
		}

		public IPAddress IP
		{
			get
			{
				// Read lazily from the ETS parameter under ETS_CURRENTIP_KEY. Only a non-empty
				// string value is parsed. If parsing fails, TryParse leaves the out value null, so
				// _ip stays null and the next read tries again.
				if (_ip == null && this.ETSParameter != null)
				{
					ETSParameter p = this.ETSParameter.GetWithID(BRATAZO.Dalie64PlugIn.ETSParameter.ETS_CURRENTIP_KEY);
					if (p != null && p.DeviceParameter.Value != null && p.DeviceParameter.Value is string && p.DeviceParameter.Value.ToString() != "")
					{
						string v = Convert.ToString(p.DeviceParameter.Value);
						if (!string.IsNullOrEmpty(v))
						{
							IPAddress ip;
							IPAddress.TryParse(p.DeviceParameter.Value as string, out ip);
							_ip = ip;
						}
					}
				}
				return _ip;
			}
			set 
			{ 
				_ip = value;
				// Stores the address, then copies its text into the ETS parameter when that
				// parameter exists (an empty string for null), and then notifies listeners.
				ETSParameter p = this.ETSParameter == null ? null : this.ETSParameter.GetWithID(BRATAZO.Dalie64PlugIn.ETSParameter.ETS_CURRENTIP_KEY);
				if (p != null && p.DeviceParameter != null)
				{
					string v = value != null ? value.ToString() : "";
					p.DeviceParameter.Value = v;
				}
				OnNotifyPropertyChanged("IP");
			}
		}

		public ushort Port
		{
			get
			{
				// Zero means "not loaded": while _port is 0, every read goes back to the ETS
				// parameter, so a stored port of 0 is never cached.
				if (_port == 0 && this.ETSParameter != null)
				{
					ETSParameter p = this.ETSParameter.GetWithID(BRATAZO.Dalie64PlugIn.ETSParameter.ETS_CURRENTPORT_KEY);
					if (p != null && p.DeviceParameter.Value != null && p.DeviceParameter.Value.ToString() != "")
					{
						// Convert.ToUInt16 throws for text that is not a number from 0 to 65535.
						_port = Convert.ToUInt16(p.DeviceParameter.Value);
					}
				}
				return _port;
			}
			set 
			{ 
				_port = value;
				ETSParameter p = this.ETSParameter == null ? null : this.ETSParameter.GetWithID(BRATAZO.Dalie64PlugIn.ETSParameter.ETS_CURRENTPORT_KEY);
				if (p != null && p.DeviceParameter != null)
				{
					// Unlike IP, the raw ushort is stored in the parameter, not its text.
					p.DeviceParameter.Value = value;
				}
				OnNotifyPropertyChanged("Port");
			}
		}

		/// <summary>
		/// Held only in memory and not copied into ETS parameters; Clear resets it to false.
		/// </summary>
		public bool IPEnabled
		{
			get { return _ipEnabled; }
			set { _ipEnabled = value; OnNotifyPropertyChanged("IPEnabled"); }
		}

		private Bratazo.Diagnostics.Trace Trace
		{
			get
			{
				// Created on demand, so nulling _trace in Clear or ClearForReload just means a new
				// one is made on next use.
				if (_trace == null)
				{
                    _trace = new Bratazo.Diagnostics.Trace("DALI", "Dalie64Controller", true);
				}
				return _trace;
			}
		}
		#endregion

		/// <summary>
		/// Cached connection settings. Clear resets them so the next read goes back to the ETS
		/// parameters.
		/// </summary>
		private IPAddress _ip;
		private ushort _port;
		private bool _ipEnabled;
		/// <summary>
		/// Firmware information that GetFirmware caches until Reset is called in Clear or
		/// ClearForReload.
		/// </summary>
		private Firmware _firmware;

        private Dalie64Controller()
        {
        }
		#region methods
		public Firmware GetFirmware(DeviceConnection TheConnection)
		{
			// Reads the firmware property over the given connection only while the cached firmware
			// is not valid; later calls return the cache with no device traffic. Write calls this
			// to fill the cache, and HasNoTemplates depends on that cache.
			if (!_firmware.IsValid)
			{
				_firmware.BuildFromArray(TheConnection.ReadFirmwareProperty());
			}
			return _firmware;
		}
		public bool HasNoTemplates()
		{
			// Returns false while no firmware has been read, so an unknown state is not reported
			// as "no templates".
			return (_firmware.IsValid && (!_firmware.HasTemplates));
		}


		protected void OnNotifyPropertyChanged(string name)
		{
			// Checks for subscribers before raising. The name passed must match the property name
			// for bound views to refresh.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}		

		/// <summary>
		/// Clear DaliController (for ETSProductItem Clear())
		/// </summary>
		public void Clear()
		{
			// Drops every list, parameter and cached setting, so the next property access rebuilds
			// default items. Objects handed out before this call are no longer part of the model.
			_etsParameter = null;
			_etsSettingsParameter = null;
			_ecgs = null;
			_deviceECGs = null;
			_groups = null;
			_scenes = null;
			_efx = null;
			_trace = null;
			_ip = null;
			_port = 0;
			_ipEnabled = false;
			// Invalidates the firmware cache so that GetFirmware reads it again on the next
			// connection.
			_firmware.Reset();
		}

		/// <summary>
		/// Initialize from XmlNode
		/// </summary>
		/// <param name="xmlNode"></param>
		public void Initialize(XmlNode xmlNode)
		{
			// Ignores null, or a node with another name, without error and leaves the current
			// model untouched.
			if (xmlNode == null || xmlNode.Name != XML_ROOTNAME)
			{
				return;
			}

			Trace.Enter("Initialize", xmlNode.InnerXml);
			// Each section is optional. Every child element must carry the index attribute; a
			// child with a missing, non-numeric or out-of-range index is skipped rather than
			// failing the load.
			XmlElement e = xmlNode[XML_NODE_ETSECGS];
			if (e != null)
			{
				int i;
				foreach (XmlElement n in e.ChildNodes)
				{
					XmlAttribute att = n.Attributes[ControllerItem.XML_ATT_INDEX];
					if (att != null
						&& !string.IsNullOrEmpty(att.Value)
						&& int.TryParse(att.Value, out i)
						&& i >= 0
						&& i < ECGs.Length)
					{
						ECGs[i].InitWithXml(n);
						// Group membership is refreshed for each ECG as it loads, from the
						// GroupIndex just read.
						UpdateGroupAssignment(ECGs[i]);
					}
				}
			}
			e = xmlNode[XML_NODE_DEVICEECGS];
			if (e != null)
			{
				int i;
				foreach (XmlElement n in e.ChildNodes)
				{
					XmlAttribute att = n.Attributes[ControllerItem.XML_ATT_INDEX];
					if (att != null
						&& !string.IsNullOrEmpty(att.Value)
						&& int.TryParse(att.Value, out i)
						&& i >= 0
						&& i < DeviceECGs.Length)
					{
						DeviceECGs[i].InitWithXml(n);
					}
				}
			}
			// Links each ETS ECG to the device ECG whose index was saved in the XML. This has to
			// run after both ECG sections are loaded. A negative index means no link.
			foreach(ETSECG e1 in ECGs)
			{
				if (e1.DeviceECGIndex >= 0)
				{
					e1.DeviceECG = DeviceECGs[e1.DeviceECGIndex];
				}
			}
			e = xmlNode[XML_NODE_GROUPS];
			if (e != null)
			{
				int i;
				foreach (XmlElement n in e.ChildNodes)
				{
					XmlAttribute att = n.Attributes[ControllerItem.XML_ATT_INDEX];
					if (att != null
						&& !string.IsNullOrEmpty(att.Value)
						&& int.TryParse(att.Value, out i)
						&& i >= 0
						&& i < Groups.Length)
					{
						Groups[i].InitWithXml(n);
					}
				}
			}
			e = xmlNode[XML_NODE_EFFECTS];
			if (e != null)
			{
				int i;
				foreach (XmlElement n in e.ChildNodes)
				{
					XmlAttribute att = n.Attributes[ControllerItem.XML_ATT_INDEX];
					if (att != null
						&& !string.IsNullOrEmpty(att.Value)
						&& int.TryParse(att.Value, out i)
						&& i >= 0
						&& i < Efx.Length)
					{
						Efx[i].InitWithXml(n);
					}
				}
			}
			// Effect steps that were saved by type and index become live objects only here, after
			// groups and ECGs exist. A step that already holds an item, or whose index is past the
			// end of the list, is left as it is. A delay step gets a new EffectDelay.
			foreach (Effect ef in Efx)
			{
				foreach (EffectStep st in ef.Steps)
				{
					if (st.Item == null && st.ItemType != null && st.ItemIndex >= 0)
					{
						int i = st.ItemIndex;
						if (st.ItemType == typeof(Group) && i < Groups.Length)
						{
							st.Item = Groups[i];
						}
						else if (st.ItemType == typeof(ETSECG) && i < ECGs.Length)
						{
							st.Item = ECGs[i];
						}
						else if (st.ItemType == typeof(EffectDelay))
						{
							st.Item = new EffectDelay();
						}
					}
				}
			}
			// Scenes load last. Their items are resolved the same way as effect steps, but only to
			// groups or ETS ECGs.
			e = xmlNode[XML_NODE_SCENES];
			if (e != null)
			{
				int i;
				foreach (XmlElement n in e.ChildNodes)
				{
					XmlAttribute att = n.Attributes[ControllerItem.XML_ATT_INDEX];
					if (att != null
						&& !string.IsNullOrEmpty(att.Value)
						&& int.TryParse(att.Value, out i)
						&& i >= 0
						&& i < Scenes.Length)
					{
						Scenes[i].InitWithXml(n);
					}
				}
			}
			foreach (Scene sc in Scenes)
			{
				foreach (SceneItem si in sc.Items)
				{
					if (si.Item == null && si.ItemType != null && si.ItemIndex >= 0)
					{
						int i = si.ItemIndex;
						if (si.ItemType == typeof(Group) && i < Groups.Length)
						{
							si.Item = Groups[i];
						}
						else if (si.ItemType == typeof(ETSECG) && i < ECGs.Length)
						{
							si.Item = ECGs[i];
						}
					}
				}
			}
			Trace.Leave("Initialize");
		}

		/// <summary>
		/// Initialize with ETSParameter
		/// </summary>
		/// <param name="etsParameter"></param>
		public void Initialize(ETSParameter etsParameter)
		{
			// Null is ignored, and the previous parameter stays in place.
			if (etsParameter == null)
			{
				return;
			}
			Trace.Enter("Initialize");
			_etsParameter = etsParameter;
			// Running slot counters: the nth child whose device name starts with the ECG prefix
			// becomes ECGs[n], and groups work the same way. The slot mapping therefore follows
			// child order, not the number in the name.
			int nextEcg = 0;
			int nextGroup = 0;
			

			// find all children and set them accordingly
			foreach (ETSParameter p in etsParameter.Children)
			{
				Trace.WriteLine("Initialize", p.Name);
				if (p.DeviceParameter.Name.StartsWith(BRATAZO.Dalie64PlugIn.ETSParameter.ETS_ECG_PREFIX))
				{
					// asume that the children are in order of their name so SL1 to SL64
					ECGs[nextEcg++].ETSParameter = p;
				}
				else if (p.DeviceParameter.Name.StartsWith(BRATAZO.Dalie64PlugIn.ETSParameter.ETS_GROUP_PREFIX))
				{
					Groups[nextGroup++].ETSParameter = p;
				}
				else if (p.DeviceParameter.Name == BRATAZO.Dalie64PlugIn.ETSParameter.ETS_SETTINGS_NAME)
				{
					// The settings child is kept apart from the ECGs and groups; any other child
					// is not stored.
					_etsSettingsParameter = p;
				}					
			}
			// Group membership is rebuilt for every ECG once all ETS children are attached.
			foreach(ETSECG ecg in _ecgs)
			{
				UpdateGroupAssignment(ecg);
			}
			Trace.Leave("Initialize");
		}
		/// <summary>
		/// Synchronize with Device
		/// Only connect and info from commissioning reading
		/// </summary>
		/// <param name="connection"></param>
		public void Synchronize(DeviceConnection connection, IProgressIndicator progressIndicator)
		{
			// Returns with no work for a null connection; progressIndicator must not be null. The
			// method does not open the connection itself, but it disconnects when the reply has
			// the wrong length.
			if (connection == null)
			{
				return;
			}
			Trace.Enter("Synchronize");
			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
			Application.DoEvents();
			progressIndicator.SetProgressValue(10);

			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READDEVICE", "Reading from device"));
			Application.DoEvents();
			progressIndicator.SetProgressValue(30);

			// The sync property holds two bytes per ECG in slot order: a type byte and then a
			// group byte.
			byte[] bytes = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Sync, MAX_ECGCOUNT);
			// Any length other than the expected byte count stops the method before the model is
			// touched.
			if (bytes.Length != DeviceConnection.ByteCount(DeviceConnection.PropertyType.PropertyTypeEVG_Sync))
			{
				connection.Disconnect();
				return;
			}

			// Hex dump used only for tracing, in the form "01 05 81 ff ".
			StringBuilder sb = new StringBuilder();
			foreach (byte b in bytes)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("Synchronize", sb);

			// i steps over byte pairs, so slot i/2 reads its type at i and its group at i+1. With
			// 64 ECGs that covers bytes 0 to 127.
			for (int i = 0; i < MAX_ECGCOUNT * 2; i += 2)
			{
				DeviceECG ecgReal = DeviceECGs[i / 2];
				ecgReal.GroupIndex = bytes[i + 1];
				// The low nibble is the ECG type. For type 1, bit 7 of the same byte picks
				// converter type 2 (set) or 1 (clear). Example: 0x81 gives Type 1 and
				// ConverterType 2; 0x01 gives Type 1 and ConverterType 1.
				ecgReal.Type = bytes[i] & 0x0f;
				if (ecgReal.Type == 1) // converter
				{
					if ((bytes[i] & 0x80) == 0x80)
					{
						ecgReal.ConverterType = 2;
						ecgReal.Type = 1;
					}
					else
					{
						ecgReal.ConverterType = 1;
						ecgReal.Type = 1;
					}
					if (bytes[i] == 0x20)
					{
						ecgReal.GroupIndex = Group.GROUP_UNASSIGNED;
					}
				}

				// The link is cleared first, so a slot whose group byte is out of range ends up
				// unlinked.
				ECGs[ecgReal.Index].DeviceECG = null;
				// internal list of real ECGs
				ETSECG ecg = ECGs[ecgReal.Index];
				// The raw type byte is kept on the ETS ECG so that Write can send it back
				// unchanged.
				ecg.ExtendedType = bytes[i];
				// Group bytes from 0 to 16 are accepted. Larger values such as 0x20 or 0xff leave
				// the ETS ECG with no device link and no new target.
				if (ecgReal.GroupIndex <= Dalie64Controller.MAX_GROUPCOUNT)
				{
					ecg = ECGs[ecgReal.Index];
					// When the ETS side and the device disagree on whether the slot is a
					// converter, a copy of the device ECG becomes the target with group 32, which
					// Commissioning sends as 0x20.
					if (ecg.Type == 1 && ecgReal.Type != 1)
					{
						// change from converter to bank
						ecg.TargetDeviceECG = new DeviceECG(ecgReal);
						ecg.TargetDeviceECG.GroupIndex = 32;
					}
					else if (ecg.Type != 1 && ecgReal.Type == 1)
					{
						// change from bank to converter
						ecg.TargetDeviceECG = new DeviceECG(ecgReal);
						ecg.TargetDeviceECG.GroupIndex = 32;
					}
					else
					{
						// Types agree: the device ECG is linked, and a target copy is requested
						// only when the group differs. Slots that match end with no pending
						// change.
						ecg.DeviceECG = ecgReal;
						if (ecg.GroupIndex != ecgReal.GroupIndex)
						{
							// I want to have this index
							// CONVERTER is detected with converter type
							ecg.TargetDeviceECG = new DeviceECG(ecgReal);
						}
						else
						{
							ecg.TargetDeviceECG = null;
						}
					}
				}
			}
			Trace.Leave("Synchronize");
		}

		/// <summary>
		/// Pulls device state into the ETS-side ECGs rather than the device-side list. It shows a
		/// Yes/No MessageBox for each slot whose type differs, and changes that ECG's type only if
		/// the user answers Yes.
		/// </summary>
		public void SynchronizeETS(IPDeviceConnection connection, IProgressIndicator progressIndicator)
		{
			if (connection == null)
			{
				return;
			}
			Trace.Enter("SynchronizeETS");
			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
			Application.DoEvents();
			progressIndicator.SetProgressValue(10);

			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READDEVICE", "Reading from device"));
			Application.DoEvents();
			progressIndicator.SetProgressValue(30);

			// Same two-byte-per-ECG sync property and the same length check as Synchronize.
			byte[] bytes = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Sync, MAX_ECGCOUNT);
			progressIndicator.SetProgressValue(90);
			if (bytes.Length != DeviceConnection.ByteCount(DeviceConnection.PropertyType.PropertyTypeEVG_Sync))
			{
				connection.Disconnect();
				return;
			}

			StringBuilder sb = new StringBuilder();
			foreach (byte b in bytes)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("SynchronizeETS", sb);

			for (int i = 0; i < MAX_ECGCOUNT * 2; i += 2)
			{
				ETSECG ecg = ECGs[i / 2];
				ecg.GroupIndex = bytes[i + 1];
				// GroupIndex is taken straight from the group byte. ECGSelect is 0 only for group
				// bytes above 32, so 0x20 still counts as selected.
				if (bytes[i + 1] > 32)
				{
					ecg.ECGSelect = 0;
				}
				else
				{
					ecg.ECGSelect = 1;
				}
				// The user is asked only when the byte matches neither the full encoded type nor
				// the type nibble, and is not 0xff. Example: Type 1 with ConverterType 2 expects
				// 0x81. A device byte 0x01 shares nibble 1 and passes without a question, while
				// 0x02 triggers one.
				if ((bytes[i] != (ecg.Type | ((ecg.ConverterType - 1) << 7))) && (bytes[i] != 0xff) && ((bytes[i] & 0x0f) != ecg.Type))
				{
					string sMessage = string.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNC_EVGTYPE", "Would you change the EVG type of '{0}'"), ecg.Name);
					if (System.Windows.Forms.MessageBox.Show(sMessage, Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNC", "Synchronization"), System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
					{
						// On Yes, the raw byte, its type nibble and its bit-7 converter type are
						// all taken from the device.
						ecg.ExtendedType = bytes[i];
						ecg.Type = bytes[i] & 0x0f;
						if ((bytes[i] & 0x80) == 0x80)
						{
							ecg.ConverterType = 2;
						}
						else
						{
							ecg.ConverterType = 1;
						}
					}
				}
			}
			// Membership is refreshed after all group bytes are written. An out-of-range group
			// byte removes the ECG from its group.
			foreach(ETSECG e in _ecgs)
			{
				UpdateGroupAssignment(e);
			}

			Trace.Leave("SynchronizeETS");
		}

        public void WriteDescription(DeviceConnection connection, IProgressIndicator progressIndicator)
        {
			// Sends the Description of every ECG and group as fixed 10-byte name records. It
			// neither connects nor disconnects; the caller manages the connection.
			if (connection == null)
			{
				return;
			}
            // Zero-filled buffers: names shorter than 10 characters end in zero bytes, and longer
            // ones are cut at 10. ECG n uses bytes n*10 to n*10+9, so ECG 3 uses bytes 30 to 39.
            byte[] namesEcg = new byte[MAX_ECGCOUNT * 10];
            byte[] namesGrp = new byte[MAX_GROUPCOUNT * 10];
			Trace.Enter("Description");
			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
			Application.DoEvents();
			progressIndicator.SetProgressValue(10);

            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITEDEVICE", "Writing to device"));
			Application.DoEvents();
            progressIndicator.SetProgressValue(30);
            // read and make copy
            for (int n = 0; n < Dalie64Controller.MAX_ECGCOUNT; n++)
            {
                ETSECG ecg = ECGs[n];
                if (ecg.Description != null)
                {
                    for (int i = 0, m = Math.Min(10, ecg.Description.Length); i < m; i++)
                    {
                        // Each char is cast straight to a byte, so only the low 8 bits of each
                        // UTF-16 unit are sent.
                        namesEcg[n * 10 + i] = (byte)ecg.Description[i];
                    }
                }
            }
            for (int n = 0; n < Dalie64Controller.MAX_GROUPCOUNT; n++)
            {
                Group grp = Groups[n];
                if (grp.Description != null)
                {
                    for (int i = 0, m = Math.Min(10, grp.Description.Length); i < m; i++)
                    {
                        namesGrp[n * 10 + i] = (byte)grp.Description[i];
                    }
                }
            }            
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Name, namesEcg, Dalie64Controller.MAX_ECGCOUNT);
            progressIndicator.SetProgressValue(60);
			// A half-second pause separates consecutive property writes here and in the other
			// transfer methods.
			System.Threading.Thread.Sleep(500);
			connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeGRP_Name, namesGrp, Dalie64Controller.MAX_GROUPCOUNT);
			Trace.Leave("WriteDescription");
        }

        public void Commissioning(DeviceConnection connection, IProgressIndicator progressIndicator)
        {
			// Sends the pending target assignment of every slot, starts the device's commissioning
			// command and waits for it, then writes the names. It throws ArgumentException with
			// the message "Com18Failed" when the command does not end with status 0x00. On success
			// every TargetDeviceECG is cleared.
			if (connection == null)
			{
				return;
			}
			Trace.Enter("Commissioning");
			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
			Application.DoEvents();
			progressIndicator.SetProgressValue(10);

			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITEDEVICE", "Writing to device"));
			Application.DoEvents();
			progressIndicator.SetProgressValue(30);
            // Two bytes per ECG slot: the target device index and the target group byte. A slot
            // with no target is sent as 0xff 0xff.
            byte[] swaps = new byte[2 * MAX_ECGCOUNT];
            // fill the array;
            for(int n = 0; n < Dalie64Controller.MAX_ECGCOUNT; n++)
            {
                ETSECG ecg = ECGs[n];
                if (ecg.TargetDeviceECG != null)
                {
                    swaps[2 * n] = (byte)ecg.TargetDeviceECG.Index;
                    // Group 32, set by Synchronize when converter status differs, is sent as 0x20.
                    // Otherwise the ETS ECG's own GroupIndex is sent, or 0x10 when it is negative.
                    // Example: slot 3 targeting device ECG 7 in group 5 gives swaps[6] = 7 and
                    // swaps[7] = 5.
                    if (ecg.TargetDeviceECG.GroupIndex == 32)
                    {
                        swaps[2 * n + 1] = 0x20;
                    }
                    else
                    {
                        swaps[2 * n + 1] = (ecg.GroupIndex >= 0 ? (byte)ecg.GroupIndex : (byte)0x10);
                    }
                    // A target of Type 255 also sets bit 7 of the group byte, so group 5 becomes
                    // 0x85.
                    if (ecg.TargetDeviceECG.Type == 255)
                    {
                        swaps[2 * n + 1] |= 0x80;
                    }
                }
                else
                {
                    swaps[2 * n] = 0xff;
                    swaps[2 * n + 1] = 0xff;
                }
                Trace.WriteLine("Commissioning", string.Format("{0} {1} {2}", n,swaps[2 * n] , swaps[2*n + 1]));
            }
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeDeviceSwap, swaps, Dalie64Controller.MAX_ECGCOUNT);
			progressIndicator.SetProgressValue(40);
            System.Threading.Thread.Sleep(500);
			// Command 0x18 starts commissioning. Its status is then polled on the same command
			// property.
			byte[] cmdCom18 = { 0x18, 0x00, 0x00 };
			connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeCommand, cmdCom18, 1);
			progressIndicator.SetProgressValue(50);
			Application.DoEvents();
            // command done
			byte[] result = { 0x18, 0x00, 0x00 };
			DateTime timeStart = DateTime.Now;
			TimeSpan timeout = new TimeSpan(0, 0, 240);
			int progressValue = 0;
			// Polls every 5 seconds, for at most 240 seconds, until the first status byte is 0x00
			// or 0xff. The starting value 0x18 makes the loop run at least once.
			while (result[0] != 0xff && result[0] != 0x00 && DateTime.Now.Subtract(timeStart) < timeout)
			{
                System.Threading.Thread.Sleep(5000);
                Application.DoEvents();
                try
                {
                    // if failed connection (password for connect was wrong)
                    // we need to get error 0xff over PLC connection and not over IP
				    result = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeCommand, 1, true);
                }
                catch
                {
                    // A failed read keeps the previous status and waits again; the timeout still
                    // ends the loop.
                    continue;
                }
                Application.DoEvents();
				// The second status byte is shown in the "Commissioned EVGs" text, and progress
				// rises by 5 per poll starting from 50.
				progressIndicator.SetProgressText(string.Format(Bratazo.LocalizedText.Get("PROGRESS_COMMISSIONECG", "Commissioned EVGs...{0}"), result[1].ToString()) );
				progressIndicator.SetProgressValue(50 + progressValue++ * 5);
				Application.DoEvents();
			}
            // Any status other than 0x00, whether 0xff, a timeout or a code still in progress,
            // leads to one more read with the last argument false before the result is decided.
            if (result[0] != 0x00)
            {
                // need to read from PLC property 
                result = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeCommand, 1, false);
            }
			if (result[0] == 0x00)
			{
				// remove target ECGs, because they are now commissioned
				foreach (ETSECG ecg in ECGs)
				{
					ecg.TargetDeviceECG = null;
				}
			}
			else
			{
				progressIndicator.SetProgressValue(0);
				progressIndicator.SetProgressText("");
				// Progress is reset before throwing, and no names are written in this case.
				throw new ArgumentException("Com18Failed");
			}

			// After success the Description names are written in the same way as in
			// WriteDescription.
			byte[] namesEcg = new byte[MAX_ECGCOUNT * 10];
			byte[] namesGrp = new byte[MAX_GROUPCOUNT * 10];
			
			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITEDEVICE", "Writing to device"));
			Application.DoEvents();
			progressIndicator.SetProgressValue(30);
			// read and make copy
			for (int n = 0; n < Dalie64Controller.MAX_ECGCOUNT; n++)
			{
				ETSECG ecg = ECGs[n];
				if (ecg.Description != null)
				{
					for (int i = 0, m = Math.Min(10, ecg.Description.Length); i < m; i++)
					{
						namesEcg[n * 10 + i] = (byte)ecg.Description[i];
					}
				}
			}
			for (int n = 0; n < Dalie64Controller.MAX_GROUPCOUNT; n++)
			{
				Group grp = Groups[n];
				if (grp.Description != null)
				{
					for (int i = 0, m = Math.Min(10, grp.Description.Length); i < m; i++)
					{
						namesGrp[n * 10 + i] = (byte)grp.Description[i];
					}
				}
			}
			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITENAMES", "Write Description"));
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Name, namesEcg, Dalie64Controller.MAX_ECGCOUNT);
			progressIndicator.SetProgressValue(60);
			System.Threading.Thread.Sleep(500);
			connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeGRP_Name, namesGrp, Dalie64Controller.MAX_GROUPCOUNT);
			Trace.Leave("Commissioning");
        }

        public void ReadDescription(DeviceConnection connection, IProgressIndicator progressIndicator)
        {
			// Opens the connection itself, reads the ECG and group name records, and disconnects
			// at the end. The decoded text replaces each item's Description.
			if (connection == null)
			{
				return;
			}
			Trace.Enter("ReadDescription");
			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
			progressIndicator.SetProgressValue(5);

			Application.DoEvents();
			connection.Connect();
			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READECG", "Reading ECG Names"));
			progressIndicator.SetProgressValue(25);
			Application.DoEvents();
			byte[] byteNames = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Name, MAX_ECGCOUNT);
			progressIndicator.SetProgressValue(70);
			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READGRP", "Reading Group Names"));
			Application.DoEvents();
			byte[] byteNamesGrp = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeGRP_Name, MAX_GROUPCOUNT);
			progressIndicator.SetProgressValue(90);
			Application.DoEvents();
			
			System.Text.Encoding enc = System.Text.Encoding.UTF8;
			for (int n = 0; n < Dalie64Controller.MAX_ECGCOUNT; n++)
			{
				ECG ecg = ECGs[n];
				if (ecg != null)
				{
					// Stops at the first slot whose 10-byte record lies beyond the returned data;
					// the remaining names are left unchanged.
					if ((n * 10) + 10 > byteNames.Length)
					{
						break;
					}

					List<byte> l = new List<byte>();
					for (int i = (n * 10); i < (n * 10 + 10); i++)
					{
						byte b = byteNames[i];
						// Bytes below 32, such as zero padding and control codes, are dropped
						// wherever they occur, and the rest is decoded as UTF-8. Example: "Hall"
						// followed by six zero bytes becomes "Hall".
						if (b >= 32)
						{
							l.Add(b);
						}
					}
					string s = enc.GetString(l.ToArray());
					ecg.Description = s;
					Trace.WriteLine("ReadDescription", "{0}", s);
				}
			}
			for (int n = 0; n < Dalie64Controller.MAX_GROUPCOUNT; n++)
			{
				if ((n * 10) + 10 > byteNamesGrp.Length)
				{
					break;
				}

				List<byte> l = new List<byte>();
				for (int i = (n * 10); i < (n * 10 + 10); i++)
				{
					byte b = byteNamesGrp[i];
					if (b >= 32)
					{
						l.Add(b);
					}
				}
				string s = enc.GetString(l.ToArray());
				Group grp = Groups[n];
				grp.Description = s;
			}

			connection.Disconnect();
			Trace.Leave("ReadDescription");
        }

		public void ReadAll(DeviceConnection connection, IProgressIndicator progressIndicator)
		{
			// Replaces the whole model with the device's contents. It resets the lists, reads
			// twelve properties over one connection, and then decodes ECG settings, names, scenes
			// and effects. Device names go to DevDescription, not Description.
			if (connection == null)
			{
				return;
			}
			Trace.Enter("ReadAll");
			// Rebuilds every list from the stored ETS parameter first, so the items below start as
			// fresh objects. If the ETS length check fails later, this reset state is what
			// remains.
			ClearForReload();

			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
			progressIndicator.SetProgressValue(1);
			Application.DoEvents();
			connection.Connect();
			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READDEVICE", "Reading from device"));
			progressIndicator.SetProgressValue(5);
			Application.DoEvents();
			// All reads happen before any decoding, with half-second gaps, and the connection is
			// closed before parsing starts.
			byte[] bytesEVG_SYNC = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Sync, MAX_ECGCOUNT);
            System.Threading.Thread.Sleep(500);
			byte[] bytesEVG_ETS = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeEVG_ETS, MAX_ECGCOUNT);
            System.Threading.Thread.Sleep(500);
			progressIndicator.SetProgressValue(10);
			byte[] bytesEVG_Prop = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Prop, MAX_ECGCOUNT);
			progressIndicator.SetProgressValue(20);
			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READECG", "Reading ECG Names"));
			Application.DoEvents();
            System.Threading.Thread.Sleep(500);
			byte[] bytesEVG_Name = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Name, MAX_ECGCOUNT);
			progressIndicator.SetProgressValue(35);
			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READGRP", "Reading Group Names"));
			Application.DoEvents();
            System.Threading.Thread.Sleep(500);
			byte[] bytesGRP_Name = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeGRP_Name, MAX_GROUPCOUNT);
			progressIndicator.SetProgressValue(40);
			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READSCENES", "Reading Scenes"));
			Application.DoEvents();
            System.Threading.Thread.Sleep(500);
			byte[] bytesScene_Name = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeScene_Name, MAX_SCENECOUNT);
			progressIndicator.SetProgressValue(50);
            System.Threading.Thread.Sleep(500);
			byte[] bytesScene_Assign = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeScene_Assign, MAX_SCENECOUNT);
            System.Threading.Thread.Sleep(500);
			byte[] bytesScene_DimmTime = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeScene_DimmTime, MAX_SCENECOUNT);
			progressIndicator.SetProgressValue(60);
            System.Threading.Thread.Sleep(500);
			byte[] bytesScene_GroupValue = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeScene_GroupValue, (ushort)(MAX_SCENECOUNT * 2));
			progressIndicator.SetProgressValue(70);
            System.Threading.Thread.Sleep(500);
			byte[] bytesScene_EVGValue = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeScene_EVGValue, (ushort)(MAX_SCENECOUNT * 8));
			progressIndicator.SetProgressValue(75);
			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READEFFECTS", "Reading Effects"));
			Application.DoEvents();
            System.Threading.Thread.Sleep(500);
			byte[] bytesEFX_Step = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeEFX_Step, MAX_EFXSTEPCOUNT);
			progressIndicator.SetProgressValue(85);
            System.Threading.Thread.Sleep(500);
			byte[] bytesEFX_Mode = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeEFX_Mode, MAX_EFXCOUNT);
			progressIndicator.SetProgressValue(90);
            System.Threading.Thread.Sleep(500);
			connection.Disconnect();

			// Only the ECG ETS block has its length checked: it must be 64 records of 8 bytes, 512
			// bytes in total. The other arrays are indexed as if they had their full sizes.
			if (bytesEVG_ETS == null || bytesEVG_ETS.Length != MAX_ECGCOUNT * 8)
			{
				return;
			}
			StringBuilder sb = new StringBuilder();
			foreach (byte b in bytesEVG_SYNC)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("ReadAll", "bytesEVG_SYNC: " + sb);

			sb = new StringBuilder();
			foreach (byte b in bytesEVG_ETS)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("ReadAll", "bytesEVG_ETS: " + sb);

			sb = new StringBuilder();
			foreach (byte b in bytesEVG_Prop)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("ReadAll", "bytesEVG_Prop: " + sb);

			sb = new StringBuilder();
			foreach (byte b in bytesEVG_Name)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("ReadAll", "bytesEVG_Name: " + sb);

			sb = new StringBuilder();
			foreach (byte b in bytesGRP_Name)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("ReadAll", "bytesGRP_Name: " + sb);

			sb = new StringBuilder();
			foreach (byte b in bytesScene_Name)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("ReadAll", "bytesScene_Name: " + sb);

			sb = new StringBuilder();
			foreach (byte b in bytesScene_Assign)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("ReadAll", "bytesScene_Assign: " + sb);

			sb = new StringBuilder();
			foreach (byte b in bytesScene_DimmTime)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("ReadAll", "bytesScene_DimmTime: " + sb);

			sb = new StringBuilder();
			foreach (byte b in bytesScene_GroupValue)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("ReadAll", "bytesScene_GroupValue: " + sb);

			sb = new StringBuilder();
			foreach (byte b in bytesScene_EVGValue)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("ReadAll", "bytesScene_EVGValue: " + sb);

			sb = new StringBuilder();
			foreach (byte b in bytesEFX_Step)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("ReadAll", "bytesEFX_Step: " + sb);

			sb = new StringBuilder();
			foreach (byte b in bytesEFX_Mode)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("ReadAll", "bytesEFX_Mode: " + sb);

			progressIndicator.SetProgressValue(100);

			// Names are decoded as UTF-8 after bytes below 32 are dropped, as in ReadDescription.
			System.Text.Encoding enc = System.Text.Encoding.UTF8;

			// EVGs
			for (int i = 0; i < MAX_ECGCOUNT * 2; i += 2)
			{
				// Same pair layout as Synchronize. Here the group byte is copied into the ETS
				// ECG's DevGIndex for every slot, and into its GroupIndex only for accepted
				// groups. No target is set.
				DeviceECG ecgReal = DeviceECGs[i / 2];
				ecgReal.GroupIndex = bytesEVG_SYNC[i + 1];
				ETSECG ecg = ECGs[ecgReal.Index];
				ecg.DevGIndex = bytesEVG_SYNC[i + 1];
				ecg.ExtendedType = bytesEVG_SYNC[i];
				ecgReal.Type = ecg.ExtendedType & 0x0f;
				// The type byte goes to ExtendedType. Its low nibble gives the device type, and
				// bit 7 gives the converter type as in Synchronize.
				if ((ecgReal.Type & 0x7f) == 1) // converter
				{
					if ((bytesEVG_SYNC[i] & 0x80) == 0x80)
					{
						ecgReal.ConverterType = 2;
						ecgReal.Type = 1;
					}
					else
					{
						ecgReal.ConverterType = 1;
						ecgReal.Type = 1;
					}
					if (bytesEVG_SYNC[i] == 0x20)
					{
						ecgReal.GroupIndex = Group.GROUP_UNASSIGNED;
					}
				}

				ECGs[ecgReal.Index].DeviceECG = null;
				// Group bytes up to 16 link the device ECG and copy its group. Any other value
				// leaves the ETS ECG unlinked and its GroupIndex unchanged.
				if (ecgReal.GroupIndex <= Dalie64Controller.MAX_GROUPCOUNT)
				{
					ecg = ECGs[ecgReal.Index];
					ecg.DeviceECG = ecgReal;
					ecg.GroupIndex = ecgReal.GroupIndex;
				}
			}

			for (int i = 0; i < MAX_ECGCOUNT; i++)
			{
				ETSECG ecg = ECGs[i];
				int n = i * 8;
				// ETS record, 8 bytes per ECG: bytes 3 to 6 hold a big-endian 32-bit lamp lifetime
				// and byte 7 the maximum burn-in; bytes 0 to 2 are not read back. Example: 00 00
				// 01 2c in bytes 3 to 6 gives 300.
				ecg.LampLifeTime = (bytesEVG_ETS[n + 3] << 24) + (bytesEVG_ETS[n + 4] << 16) + (bytesEVG_ETS[n + 5] << 8) + bytesEVG_ETS[n + 6];
				ecg.MaxBurnin = bytesEVG_ETS[n + 7];
				// Property record, 8 bytes per ECG: a big-endian 24-bit address in bytes 0 to 2
				// (01 02 03 gives 0x010203 = 66051), the minimum value in byte 3, and a 32-bit
				// run-hour count in bytes 4 to 7.
				ecg.Address = (bytesEVG_Prop[n + 0] << 16) + (bytesEVG_Prop[n + 1] << 8) + bytesEVG_Prop[n + 2];
				ecg.MinValue = bytesEVG_Prop[n + 3];
				ecg.CurrentRunHour = (bytesEVG_Prop[n + 4] << 24) + (bytesEVG_Prop[n + 5] << 16) + (bytesEVG_Prop[n + 6] << 8) + bytesEVG_Prop[n + 7];

				List<byte> l = new List<byte>();
				for (int j = (i * 10); j < (i * 10 + 10); j++)
				{
					byte b = bytesEVG_Name[j];
					if (b >= 32)
					{
						l.Add(b);
					}
				}
				try
				{
					string s = enc.GetString(l.ToArray());
					ecg.DevDescription = s;
					Trace.WriteLine("ReadAll", "evg.Desciption = {0}", s);
				}
				catch
				{
					// do nothing
				}
			}

			// Group names use the same 10-byte records, and decoding stops early if the array is
			// shorter.
			for (int n = 0; n < MAX_GROUPCOUNT; n++)
			{
				if ((n * 10) + 10 > bytesGRP_Name.Length)
				{
					break;
				}

				List<byte> l = new List<byte>();
				for (int i = (n * 10); i < (n * 10 + 10); i++)
				{
					byte b = bytesGRP_Name[i];
					if (b >= 32)
					{
						l.Add(b);
					}
				}
				string s = enc.GetString(l.ToArray());
				Group grp = Groups[n];
				grp.DevDescription = s;
			}

			for (int n = 0; n < Dalie64Controller.MAX_SCENECOUNT; n++)
			{
				// Each scene's items are cleared and rebuilt from the device. Its dim-time byte is
				// cast directly to TimeSpanEnum.
				Scene scene = this.Scenes[n];
				scene.Items.Clear();
				scene.DimmTimeSpan = (TimeSpanEnum)bytesScene_DimmTime[n];

				List<byte> l = new List<byte>();
				for (int i = (n * 10); i < (n * 10 + 10); i++)
				{
					byte b = bytesScene_Name[i];
					if (b >= 32)
					{
						l.Add(b);
					}
				}
				string s = enc.GetString(l.ToArray());
				scene.Description = s;
				Trace.WriteLine("ReadAll", "scene.Desciption = {0}", s);
				// Groups
				for (int i = 0; i < MAX_GROUPCOUNT; i++)
				{
					// Scene assign record, 10 bytes per scene: byte 0 flags groups 0 to 7, byte 1
					// flags groups 8 to 15, and bytes 2 to 9 flag ECGs 0 to 63. A flagged group
					// takes its level from the 16 group values stored per scene. An item is added
					// only when its level ends up 0 or more.
					int level = Group.GROUP_UNASSIGNED;
					if (i < 8 && (bytesScene_Assign[n * 10] & (1 << i)) != 0)
					{
						level = bytesScene_GroupValue[n * 16 + i];
					}
					else if (i >= 8 && (bytesScene_Assign[n * 10 + 1] & (1 << (i - 8))) != 0)
					{
						level = bytesScene_GroupValue[n * 16 + i];
					}
					if (level >= 0)
					{
						SceneItem sitem = new SceneItem();
						sitem.Item = this.Groups[i];
						sitem.Value = (byte)level;
						scene.Items.Add(sitem);
					}
				}
				// ECGs
				for (int i = 0; i < MAX_ECGCOUNT; i++)
				{
					int level = -1;
					// Example: ECG 10 in scene 2 is flagged by bit 10 % 8 = 2 of byte 2*10 + 10/8
					// + 2 = 23, and its level is value 2*64 + 10 = 138.
					int assignByte = n * 10 + (i / 8) + 2;
					int bit = i % 8;
					if ((bytesScene_Assign[assignByte] & (1 << bit)) != 0)
					{
						level = bytesScene_EVGValue[n * 64 + i ];
					}
					if (level >= 0)
					{
						SceneItem sitem = new SceneItem();
						sitem.Item = this.ECGs[i];
						sitem.Value = (byte)level;
						scene.Items.Add(sitem);
					}
				}
			}

			// EFX
			for (int n = 0; n < MAX_EFXCOUNT; n++)
			{
				Effect efx = Efx[n];
				// One mode byte per effect, in effect order.
				efx.Mode = bytesEFX_Mode[n];
			}
			// Steps are 4-byte records: effect index, item byte, value, time. A record whose first
			// byte is 16 or more, such as the 0xff that WriteEffects uses for empty records, is
			// skipped. Every other record is appended to that effect's Steps.
			for (int n = 0; n < MAX_EFXSTEPCOUNT; n++)
			{
				int i = bytesEFX_Step[n * 4];
				if (i < MAX_EFXCOUNT)
				{
					Effect efx = Efx[i];
					EffectStep step = new EffectStep();
					byte itemVal = bytesEFX_Step[n * 4 + 1];
					// Item byte: bit 7 marks a delay. Otherwise bit 6 set means an ETS ECG and bit
					// 6 clear means a group, with the index in the low 6 bits. Example: 0x45 is
					// ECG 5, 0x05 is group 5 and 0x80 is a delay.
					if ((itemVal & 0x80) != 0)
					{
						step.Item = new EffectDelay();
					}
					else if ((itemVal & 0x40) != 0)
					{
						step.Item = ECGs[itemVal & 0x3f];
					}
					else
					{
						step.Item = Groups[itemVal & 0x3f];
					}
					// The 0 to 255 value is scaled to 0 to 100 and rounded: 128 gives 12800 / 255
					// = 50.2, stored as 50. The time byte is multiplied by 10 before the enum
					// cast, so 25 becomes 250.
					step.ItemValueValue = (byte)Math.Round(bytesEFX_Step[n * 4 + 2] * 100/255f);
					step.TimeSpan = (TimeSpanEnum)(bytesEFX_Step[n * 4 + 3] * 10);
					efx.Steps.Add(step);
				}
			}

			// Group membership is rebuilt once every GroupIndex has its final value.
			foreach (ETSECG e in _ecgs)
			{
				UpdateGroupAssignment(e);
			}
			Trace.Leave("ReadAll");
		}

		public void Write(DeviceConnection connection, IProgressIndicator progressIndicator)
		{
			// Sends the whole model back: ECG sync, ETS and property records, then ECG and group
			// names, then scenes and effects through their own methods, and finally command 0x1a.
			// It opens the connection itself and resets the progress indicator at the end.
			if (connection == null)
			{
				return;
			}

			Trace.Enter("Write");

			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
			progressIndicator.SetProgressValue(1);
			Application.DoEvents();
			connection.Connect();

			// Buffer sizes match what ReadAll decodes: 2 bytes per ECG for sync, 8 for ETS and for
			// properties, and 10 for each name.
			byte[] bytesEVG_SYNC = new byte[MAX_ECGCOUNT * 2];
			byte[] bytesEVG_ETS = new byte[MAX_ECGCOUNT * 8];
			byte[] bytesEVG_Prop = new byte[MAX_ECGCOUNT * 8];
			byte[] bytesEVG_Name = new byte[MAX_ECGCOUNT * 10];
			byte[] bytesGRP_Name = new byte[MAX_GROUPCOUNT * 10];

            // The returned firmware is not used here. The call only fills the firmware cache when
            // it is not yet valid.
            GetFirmware(connection);

			System.Text.UTF8Encoding enc = new System.Text.UTF8Encoding();
			// EVGs
			for (int n = 0; n < Dalie64Controller.MAX_ECGCOUNT; n++)
			{
				int i = n * 8;
				int k = n * 2;
				ETSECG ecg = ECGs[n];
				// Sync pair: the raw ExtendedType and DevGIndex, so a slot read by ReadAll is
				// written back with the same two bytes.
				bytesEVG_SYNC[k + 0] = (byte)ecg.ExtendedType;
				bytesEVG_SYNC[k + 1] = (byte)ecg.DevGIndex;
				bytesEVG_ETS[i + 0] = (byte)ecg.ExtendedType;
                // ETS record bytes 0 to 2 hold ExtendedType, the emergency flag (1 or 0) and
                // DevGIndex; ReadAll skips these three bytes when reading.
                bytesEVG_ETS[i + 1] = (byte)(ecg.IsEmergencyLamp ? 1 : 0);
				bytesEVG_ETS[i + 2] = (byte)ecg.DevGIndex;
				// Lamp lifetime is split big-endian into bytes 3 to 6, the reverse of ReadAll: 300
				// gives 00 00 01 2c.
				bytesEVG_ETS[i + 3] = (byte)((ecg.LampLifeTime & 0xff000000) >> 24);	// 32 Bit
				bytesEVG_ETS[i + 4] = (byte)((ecg.LampLifeTime & 0x00ff0000) >> 16);
				bytesEVG_ETS[i + 5] = (byte)((ecg.LampLifeTime & 0x0000ff00) >> 8);
				bytesEVG_ETS[i + 6] = (byte)(ecg.LampLifeTime & 0x000000ff);
				bytesEVG_ETS[i + 7] = (byte)ecg.MaxBurnin;

				// Only the low 24 bits of the address are kept, in big-endian order.
				bytesEVG_Prop[i + 0] = (byte)((ecg.Address & 0xff0000) >> 16);
				bytesEVG_Prop[i + 1] = (byte)((ecg.Address & 0x00ff00) >> 8);
				bytesEVG_Prop[i + 2] = (byte)((ecg.Address & 0x0000ff));
				bytesEVG_Prop[i + 3] = (byte)(ecg.MinValue);
				bytesEVG_Prop[i + 4] = (byte)((ecg.CurrentRunHour & 0xff000000) >> 24);
				bytesEVG_Prop[i + 5] = (byte)((ecg.CurrentRunHour & 0x00ff0000) >> 16);
				bytesEVG_Prop[i + 6] = (byte)((ecg.CurrentRunHour & 0x0000ff00) >> 8);
				bytesEVG_Prop[i + 7] = (byte)((ecg.CurrentRunHour & 0x000000ff));
				if (ecg.DevDescription != null)
				{
					// Names are UTF-8 encoded and cut at 10 bytes; unused bytes stay zero.
					byte[] buff = enc.GetBytes(ecg.DevDescription);
					Array.Copy(buff, 0, bytesEVG_Name, n * 10, Math.Min(10, buff.Length));
				}
			}
			
			for (int n = 0; n < Dalie64Controller.MAX_GROUPCOUNT; n++)
			{
				Group grp = Groups[n];
				if (grp.DevDescription != null)
				{
					byte[] buff = enc.GetBytes(grp.DevDescription);
					Array.Copy(buff, 0, bytesGRP_Name, n * 10, Math.Min(10, buff.Length));
				}
			}

			StringBuilder sb = new StringBuilder();
			foreach (byte b in bytesEVG_ETS)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("Write", "bytesEVG_ETS: " + sb);

			sb = new StringBuilder();
			foreach (byte b in bytesEVG_Prop)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("Write", "bytesEVG_Prop: " + sb);

			sb = new StringBuilder();
			foreach (byte b in bytesEVG_Name)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("Write", "bytesEVG_Name: " + sb);

			sb = new StringBuilder();
			foreach (byte b in bytesGRP_Name)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("Write", "bytesGRP_Name: " + sb);
			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITEDEVICE", "Write to device"));
			progressIndicator.SetProgressValue(10);
			Application.DoEvents();
			connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Sync, bytesEVG_SYNC, MAX_ECGCOUNT);
            System.Threading.Thread.Sleep(500);
			connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeEVG_ETS, bytesEVG_ETS, MAX_ECGCOUNT);
            progressIndicator.SetProgressValue(10);
            System.Threading.Thread.Sleep(500);
			connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Prop, bytesEVG_Prop, MAX_ECGCOUNT);
			progressIndicator.SetProgressValue(20);
			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITENAMES", "Write Description"));
			progressIndicator.SetProgressValue(30);
			Application.DoEvents();
			System.Threading.Thread.Sleep(500);
			connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Name, bytesEVG_Name, Dalie64Controller.MAX_ECGCOUNT);
			progressIndicator.SetProgressValue(35);
			System.Threading.Thread.Sleep(500);
			connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeGRP_Name, bytesGRP_Name, Dalie64Controller.MAX_GROUPCOUNT);

			// WriteScenes and WriteEffects each connect, disconnect and reset the progress
			// indicator themselves.
			WriteScenes(connection, progressIndicator);
			WriteEffects(connection, progressIndicator);

			// Command 0x1a is sent last, after all data properties.
			byte[] cmdSave = { 0x1a, 0x00, 0x00 };
			connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeCommand, cmdSave, 1);
			connection.Disconnect();
			progressIndicator.ResetProgressIndicator();
			Trace.Leave("Write");
		}

		public void WriteScenes(DeviceConnection connection, IProgressIndicator progressIndicator)
		{
			// Encodes the 16 scenes into name, assign, dim-time, group-value and ECG-value arrays
			// and writes them. It then sends store command 0x19 and polls until it finishes or 5
			// minutes pass. Unlike Commissioning, an unfinished or failed status is not reported
			// to the caller.
			if (connection == null)
			{
				return;
			}

			Trace.Enter("WriteScenes");
			// Layout matches ReadAll: 10 name bytes and 10 assign bytes per scene, one dim-time
			// byte, 16 group values and 64 ECG values per scene.
			byte[] bytesScene_Name = new byte[MAX_SCENECOUNT * 10];
			byte[] bytesScene_Assign = new byte[MAX_SCENECOUNT * 10];
			byte[] bytesScene_DimmTime = new byte[MAX_SCENECOUNT];
			byte[] bytesScene_GroupValue = new byte[MAX_SCENECOUNT * 2 * 8];
			byte[] bytesScene_EVGValue = new byte[MAX_SCENECOUNT * 8 * 8];

			for (int n = 0; n < Dalie64Controller.MAX_SCENECOUNT; n++)
			{
				Scene scene = this.Scenes[n];
				bytesScene_DimmTime[n] = (byte)scene.DimmTimeSpan;

				if (!string.IsNullOrEmpty(scene.Description))
				{
					byte[] buff = System.Text.Encoding.UTF8.GetBytes(scene.Description);
					Array.Copy(buff, 0, bytesScene_Name, n * 10, Math.Min(10, buff.Length));
				}
				foreach (SceneItem si in scene.Items)
				{
					if (si.ItemType == typeof(ETSECG))
					{
						// ECG item: its value goes to n*64 + index, and its flag to bit index%8 of
						// assign byte index/8 + 2. Example: ECG 10 in scene 2 sets bit 2 of byte
						// 23 and value 138.
						bytesScene_EVGValue[n * 64 + si.ItemIndex] = si.Value;

						int byteOffset = si.ItemIndex / 8 + 2;
						int bit = si.ItemIndex % 8;
						bytesScene_Assign[n * 10 + byteOffset] |= (byte)(1 << bit);
						
					}
					else if (si.ItemType == typeof(Group))
					{
						// Group item: its value goes to n*16 + index. Groups 0 to 7 are flagged in
						// byte 0 of the record and groups 8 to 15 in byte 1. Example: group 9 in
						// scene 1 sets bit 1 of byte 11 and value 25.
						bytesScene_GroupValue[n * 16 + si.ItemIndex] = si.Value;

						if (si.ItemIndex < 8)
						{
							bytesScene_Assign[n * 10] |= (byte)(1 << si.ItemIndex);
						}
						else
						{
							bytesScene_Assign[n * 10 + 1] |= (byte)(1 << (si.ItemIndex - 8));
						}
					}
				}
			}

			StringBuilder sb = new StringBuilder();
			foreach (byte b in bytesScene_Name)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("WriteScenes", "bytesScene_Name: " + sb);

			sb = new StringBuilder();
			foreach (byte b in bytesScene_Assign)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("WriteScenes", "bytesScene_Assign: " + sb);

			sb = new StringBuilder();
			foreach (byte b in bytesScene_DimmTime)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("WriteScenes", "bytesScene_DimmTime: " + sb);

			sb = new StringBuilder();
			foreach (byte b in bytesScene_GroupValue)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("WriteScenes", "bytesScene_GroupValue: " + sb);

			sb = new StringBuilder();
			foreach (byte b in bytesScene_EVGValue)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("WriteScenes", "bytesScene_EVGValue: " + sb);

			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
			progressIndicator.SetProgressValue(10);
			connection.Connect();
			progressIndicator.SetProgressValue(20);
			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITESCENES", "Write Scenes"));
			Application.DoEvents();
			System.Threading.Thread.Sleep(500);
			// Data is written in the order name, assign, dim time, group values, ECG values, with
			// a 500 ms pause before each write.
			connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeScene_Name, bytesScene_Name, Dalie64Controller.MAX_SCENECOUNT);
			progressIndicator.SetProgressValue(30);
			System.Threading.Thread.Sleep(500);
			connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeScene_Assign, bytesScene_Assign, Dalie64Controller.MAX_SCENECOUNT);
			progressIndicator.SetProgressValue(40);
			System.Threading.Thread.Sleep(500);
			connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeScene_DimmTime, bytesScene_DimmTime, Dalie64Controller.MAX_SCENECOUNT);
			progressIndicator.SetProgressValue(50);
			Application.DoEvents();
			System.Threading.Thread.Sleep(500);
			connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeScene_GroupValue, bytesScene_GroupValue, (ushort)(MAX_SCENECOUNT * 2));
			progressIndicator.SetProgressValue(60);
			System.Threading.Thread.Sleep(500);
			connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeScene_EVGValue, bytesScene_EVGValue, (ushort)(MAX_SCENECOUNT * 8));
			// The wait cursor covers only the store command and its polling.
			using (WaitCursor wc = new WaitCursor())
			{
				byte[] bytesSceneCmd;
			    byte[] cmdStoreScenes = { 0x19, 0x00, 0x00 };
				connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeCommand, cmdStoreScenes, 1);
				Application.DoEvents();
				bytesSceneCmd = cmdStoreScenes;
				System.DateTime timeStart = System.DateTime.Now;
				System.TimeSpan timeout = new TimeSpan(0, 5, 0);  // 5 min tiemout for storing 16 scenes
				int progressValue = 60;
				// Status is polled every 5 seconds. The loop starts from the sent command, whose
				// first byte 0x19 keeps it running until the device reports 0x00 or 0xff or the 5
				// minutes pass.
				while (bytesSceneCmd[0] != 0xff && bytesSceneCmd[0] != 0x00 && System.DateTime.Now.Subtract(timeStart) < timeout)
				{
					progressIndicator.SetProgressValue(progressValue);
					progressValue += 5;
					System.Threading.Thread.Sleep(5000);
					Application.DoEvents();
					bytesSceneCmd = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeCommand, 1);
					Application.DoEvents();
					progressIndicator.SetProgressText(string.Format(Bratazo.LocalizedText.Get("PROGRESS_PROGSCENE", "Scenes...{0}"), bytesSceneCmd[1].ToString()) );
					Application.DoEvents();
				}
			}
			connection.Disconnect();
			progressIndicator.ResetProgressIndicator();
			Trace.Leave("WriteScenes");
		}

		public void WriteEffects(DeviceConnection connection, IProgressIndicator progressIndicator)
		{
			// Packs the steps of all effects into one array of 500 step records, writes it
			// together with the 16 mode bytes, and then sends command 0x12.
			if (connection == null)
			{
				return;
			}
			Trace.Enter("WriteEffects");

			byte[] bytesEFX_Step = new byte[MAX_EFXSTEPCOUNT * 4];
			byte[] bytesEFX_Mode = new byte[MAX_EFXCOUNT];
			// k is a byte offset that advances by 4 for each stored step. Steps of later effects
			// follow directly after those of earlier ones.
			int k = 0;	// index of step array
			for (int n = 0; n < Dalie64Controller.MAX_EFXCOUNT; n++)
			{
				Effect efx = Efx[n];
				bytesEFX_Mode[n] = efx.Mode;
				foreach (EffectStep s in efx.Steps)
				{
					// Once 500 steps are packed, any further steps are dropped.
					if (k >= MAX_EFXSTEPCOUNT * 4)
					{
						break;
					}
					// A step without an item gets no record.
					if (s.Item != null)
					{
						if (n < MAX_EFXCOUNT)
						{
							bytesEFX_Step[k] = (byte)n;	// target effect (all 8 bits)
						}
						else
						{
							bytesEFX_Step[k] = 0xff;
						}
						if (s.Item is EffectDelay)
						{
							bytesEFX_Step[k + 1] = 0x80;
						}
						else
						{
							// Item byte as ReadAll decodes it: 0x80 for a delay, otherwise the low
							// 6 bits of the index, plus 0x40 for any item that is not a Group.
							// Example: ECG 5 gives 0x45.
							bytesEFX_Step[k + 1] = (byte)(s.Item.Index & 0x3f | ((s.Item is Group) ? 0x00 : 0x40));
						}
						// The step's Value is written as it is, with no rescaling.
						bytesEFX_Step[k + 2] = s.Value;
						// Time is divided by 10 and truncated to a byte: 250 gives 25.
						bytesEFX_Step[k + 3] = (byte)((int)s.TimeSpan / 10.0f);
						k += 4;
					}
				}
			}
			// Every unused record gets 0xff as its effect index so that ReadAll skips it; its
			// other bytes stay zero.
			for (int i = k; i < (MAX_EFXSTEPCOUNT) * 4; i += 4)
			{
				bytesEFX_Step[i + 0] = 0xff;
			}

			StringBuilder sb = new StringBuilder();
			foreach (byte b in bytesEFX_Step)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("WriteEffects", "bytesEFX_Step: " + sb);

			sb = new StringBuilder();
			foreach (byte b in bytesEFX_Mode)
			{
				sb.AppendFormat("{0:x2} ", b);
			}
			Trace.WriteLine("WriteEffects", "bytesEFX_Mode: " + sb);

			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
			progressIndicator.SetProgressValue(10);
			connection.Connect();
			progressIndicator.SetProgressValue(70);
			progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITEEFFECTS", "Write Effects"));
			System.Threading.Thread.Sleep(500);
			connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeEFX_Step, bytesEFX_Step, Dalie64Controller.MAX_EFXSTEPCOUNT);
			progressIndicator.SetProgressValue(90);
			System.Threading.Thread.Sleep(500);
			connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeEFX_Mode, bytesEFX_Mode, Dalie64Controller.MAX_EFXCOUNT);
			System.Threading.Thread.Sleep(500);
			// Command 0x12 follows the two data writes.
			byte[] cmdSaveEffects = { 0x12, 0x00, 0x00 };
			connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeCommand, cmdSaveEffects, 1);
			Application.DoEvents();
			connection.Disconnect();
			progressIndicator.ResetProgressIndicator();
			Trace.Leave("WriteEffects");
		}

		public void UpdateGroupAssignment(ETSECG ecg)
		{
			// Keeps group membership in line with the ECG's GroupIndex. An index from 0 to 15 adds
			// a plain ETSECG to that group through AddECG, while a subclass only has its Group
			// reference set. Any other index removes the ECG from its current group, if it has
			// one.
			if (ecg == null)
			{
				return;
			}
			int gIndex = ecg.GroupIndex;
			if (gIndex >= 0 && gIndex < Dalie64Controller.MAX_GROUPCOUNT)
			{
				if (ecg.GetType() == typeof(ETSECG))
				{
					Groups[gIndex].AddECG(ecg);
				}
				else
				{
					ecg.Group = Groups[gIndex];
				}
			}
			else
			{
				if (ecg.Group != null)
				{
					ecg.Group.RemoveECG(ecg);
				}
			}
		}

		/// <summary>
		/// Serialize whole Controller into a XML
		/// </summary>
		/// <returns></returns>
		public XmlDocument Serialize()
		{
			Trace.Enter("Serialize");
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement(XML_ROOTNAME);
			doc.AppendChild(root);
			// Sections are written in the same order in which Initialize(XmlNode) reads them.
			XmlElement eEcgs = doc.CreateElement(XML_NODE_ETSECGS);
			root.AppendChild(eEcgs);
			foreach (ETSECG e in ECGs)
			{
				eEcgs.AppendChild(e.ToXml(doc));
			}
			XmlElement eDeviceEcgs = doc.CreateElement(XML_NODE_DEVICEECGS);
			root.AppendChild(eDeviceEcgs);
			foreach (DeviceECG d in DeviceECGs)
			{
				eDeviceEcgs.AppendChild(d.ToXml(doc));
			}
			XmlElement eGroups = doc.CreateElement(XML_NODE_GROUPS);
			root.AppendChild(eGroups);
			foreach (Group g in Groups)
			{
				eGroups.AppendChild(g.ToXml(doc));
			}
			XmlElement eEffects = doc.CreateElement(XML_NODE_EFFECTS);
			root.AppendChild(eEffects);
			foreach (Effect e in Efx)
			{
				eEffects.AppendChild(e.ToXml(doc));
			}
			XmlElement eScenes = doc.CreateElement(XML_NODE_SCENES);
			root.AppendChild(eScenes);
			foreach (Scene s in Scenes)
			{
				eScenes.AppendChild(s.ToXml(doc));
			}
			// The XML text is also stored in the ETS parameter as UTF-16 bytes, so ETSParameter
			// must be set before Serialize is called.
			ETSParameter.Data = System.Text.Encoding.Unicode.GetBytes(doc.InnerXml);
			Trace.Leave("Serialize");
			return doc;
		}

		public void ClearTargetECGs()
		{
			// Drops pending commissioning targets. It reads the backing list directly, so ECGs
			// must have been built before the call.
			foreach (ETSECG e in _ecgs)
			{
				e.TargetDeviceECG = null;
			}
		}

		public void ClearDummies()
		{
			// Resets only the first device ECG of Type 255 it finds, setting its group to 255 and
			// its Type to -1.
			foreach (DeviceECG e in this.DeviceECGs)
			{
				if (e.Type == 255)
				{
					// group index "free or disabled" doesnt allow commissioning
					// only if Type is DUMMY!
					e.GroupIndex = 255;
					e.Type = -1;
					break;
				}
			}
		}

		/// <summary>
		/// Clear all lists but keep etsparameter and target ecgs
		/// </summary>
		public void ClearForReload()
		{
			// Drops every item list and the firmware cache, but keeps the ETS parameters and the
			// IP, port and IPEnabled settings. Objects obtained before the call are no longer part
			// of the model.
			_ecgs = null;
			_deviceECGs = null;
			_groups = null;
			_scenes = null;
			_efx = null;
			_trace = null;
			_firmware.Reset();
			// Reattaches the ETS children to the freshly built ECGs and groups and rebuilds group
			// membership.
			Initialize(_etsParameter);
		}
        #endregion
    }
}
