/*
 * Holds the plug-in settings in one shared, lazily created instance. Initialize reads them from an
 * XML file next to the plug-in assembly, the properties read and change them in memory, and
 * Serialize writes every setting back to the same file. The fields start with built-in defaults,
 * so a setting that is missing or unparsable in the file keeps its default.
 */
using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Drawing;

namespace BRATAZO.Dalie64PlugIn
{
	#region config

	public class Configuration
	{
		#region Fields
		private static Configuration _instance;

		/// <summary>
		/// For an assembly named X, the file is X.config.xml in the folder the assembly was loaded
		/// from.
		/// </summary>
		private string _xmlConfigFileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Assembly.GetExecutingAssembly().GetName().Name + ".config.xml");

		string _dataPath = null;
		bool _extendedMode = false;
		/// <summary>
		/// This window size is used until the file supplies a "windowsize" value.
		/// </summary>
		Size _windowSize = new Size(876, 630);
		bool _useDummy = false;
		bool _hideECG = false;
		#endregion

		private Configuration() { }

		public static Configuration Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new Configuration();
				}

				return _instance;
			}
		}

		public void Initialize()
		{
			// A missing file is not an error; all defaults simply stay in effect.
			if (string.IsNullOrEmpty(_xmlConfigFileName) || !File.Exists(_xmlConfigFileName))
			{
				return;
			}

			XmlDocument xmlConfigurationFile = new XmlDocument();
			// With no resolver, external resources referenced by the file are not fetched while
			// loading.
			xmlConfigurationFile.XmlResolver = null;
			xmlConfigurationFile.Load(_xmlConfigFileName);
			if (xmlConfigurationFile.DocumentElement == null)
			{
				return;
			}

			// Only direct element children of the root are read; unknown element names fall
			// through the switch and are ignored.
			foreach (XmlNode node in xmlConfigurationFile.DocumentElement.ChildNodes)
			{
				if (node is XmlElement)
				{
					bool parseResult = false;
					XmlElement el = (XmlElement)node;
					switch (el.Name)
					{
						case "dataPath":
							_dataPath = el.GetAttribute("path");
							break;
						case "extendedMode":
							parseResult = false;
							// A value other than "true" or "false" (case-insensitive) leaves the
							// current setting unchanged.
							if (bool.TryParse(el.GetAttribute("value"), out parseResult))
							{
								_extendedMode = parseResult;
							}
							break;
						case "useDummy":
							parseResult = false;
							if (bool.TryParse(el.GetAttribute("value"), out parseResult))
							{
								_useDummy = parseResult;
							}
							break;
						case "hideECG":
							parseResult = false;
							if (bool.TryParse(el.GetAttribute("value"), out parseResult))
							{
								_hideECG = parseResult;
							}
							break;
						case "windowsize":
							string text = el.GetAttribute("value");
							if (!String.IsNullOrEmpty(text))
							{
								// Any of four separators is accepted, so "876x630", "876;630" and
								// a "876, 630" form from SizeConverter all give width 876 and
								// height 630; Convert.ToInt32 accepts the space before 630.
								string[] parts = text.Split(new char[] { ',', ';', ':', 'x' });
								_windowSize.Width = Convert.ToInt32(parts[0]);
								_windowSize.Height = Convert.ToInt32(parts[1]);
							}
							break;
					}
				}
			}
		}

		public void Serialize()
		{
			if ((string.IsNullOrEmpty(_xmlConfigFileName) == true))
				return;

			XmlDocument xmlConfigurationFile = new XmlDocument();
			XmlElement configuration = xmlConfigurationFile.CreateElement("configuration");
			XmlElement item = null;

			xmlConfigurationFile.AppendChild(configuration);


			if ((string.IsNullOrEmpty(_dataPath) == false))
			{
				item = xmlConfigurationFile.CreateElement("dataPath");
				item.SetAttribute("path", _dataPath);
				configuration.AppendChild(item);
			}

			item = xmlConfigurationFile.CreateElement("extendedMode");
			item.SetAttribute("value", this._extendedMode.ToString());
			configuration.AppendChild(item);

			item = xmlConfigurationFile.CreateElement("useDummy");
			item.SetAttribute("value", this._useDummy.ToString());
			configuration.AppendChild(item);

			item = xmlConfigurationFile.CreateElement("hideECG");
			item.SetAttribute("value", this._hideECG.ToString());
			configuration.AppendChild(item);

			item = xmlConfigurationFile.CreateElement("windowsize");
			item.SetAttribute("value", new SizeConverter().ConvertToString(this._windowSize));
			configuration.AppendChild(item);

			xmlConfigurationFile.Save(_xmlConfigFileName);
		}

		#region Properties
		public string DataPath
		{
			get
			{
				// The first read with no path set stores a fixed templates folder under the common
				// program files folder in the field. A later Serialize then writes that default to
				// the file.
				if (string.IsNullOrEmpty(_dataPath))
				{
					_dataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
					_dataPath += @"\EIBA sc\baggage\131\DALIControl\templates";
				}
				return _dataPath;
			}
			set
			{
				_dataPath = value;
			}
		}

		public bool ExtendedMode
		{
			get { return _extendedMode; }
			set { _extendedMode = value; }
		}

		public Size WindowSize
		{
			get
			{
				return _windowSize;
			}
			set
			{
				_windowSize = value;
			}
		}


		public bool UseDummy
		{
			get { return _useDummy; }
			set { _useDummy = value; }
		}
		public bool HideECG
		{
			get { return _hideECG; }
			set { _hideECG = value; }
		}
		#endregion
	}
	#endregion config
}
