// Host example: it plays the host's part and no more. It builds the device the host would hand
// over, keeps the project file, attaches the gateway stand-in and opens the plug-in as COM would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

using EIBA.Interop.EtecDOM;
using MELVARIA.DaliControl;

namespace HostExample
{
    public static class Program
    {
        private const string PlugInProgId = "BRATAZO.Dalie64PlugIn.DeviceParameterDialog";

        /// <summary>
        /// Arguments: [project file, default project.xml] [gateway state file, default gateway.txt].
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            string projectFile = Path.GetFullPath(args.Length > 0 ? args[0] : "project.xml");
            string stateFile = Path.GetFullPath(args.Length > 1 ? args[1] : "gateway.txt");

            Device device = CreateDevice();
            if (File.Exists(projectFile))
            {
                LoadProject(device, projectFile);
            }

            using (var gateway = new EtsStandIn.Gateway(stateFile))
            {
                gateway.Start(0);
                device.Gateway = gateway;
                Find(device, "CURRENT_IP").Value = "127.0.0.1";
                Find(device, "CURRENT_PORT").Value = gateway.Port;

                IDeviceParameterDialogCorrected dialog = CreatePlugIn();
                dialog.SetObjects(1, new object[] { device });
                dialog.ShowModal(IntPtr.Zero);
            }

            SaveProject(device, projectFile);
        }

        /// <summary>
        /// Finds the plug-in class by its ProgId in the plug-in assembly and creates it.
        /// </summary>
        private static IDeviceParameterDialogCorrected CreatePlugIn()
        {
            // Unlike COM activation, which looks the ProgId up in the registry, this scans the
            // types of the plug-in assembly for a matching ProgIdAttribute and creates the class
            // directly, so the plug-in needs no registration; First throws if no type carries that
            // ProgId.
            Type type = typeof(IDeviceParameterDialogCorrected).Assembly.GetTypes().First(t =>
            {
                var progId = (ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute));
                return progId != null && progId.Value == PlugInProgId;
            });
            return (IDeviceParameterDialogCorrected)Activator.CreateInstance(type);
        }

        /// <summary>
        /// The device as the host hands it over (public: tests build the same one).
        /// </summary>
        public static Device CreateDevice()
        {
            var device = new Device
            {
                IndividualAddressText = "1.1.1",
                ProgramName = "DALI Gateway e64",
                LastDownload = new DateTime(2024, 1, 15, 10, 0, 0),
                LastModified = new DateTime(2024, 1, 16, 9, 30, 0),
            };

            var select = new ParameterType(EtecBaseType.COMBOBOX, 8, null, null,
                new ParameterEnumValue(0, "not used"), new ParameterEnumValue(1, "used"));
            var text = new ParameterType(EtecBaseType.EDITBOX, 112, null, null);
            var ecgType = new ParameterType(EtecBaseType.COMBOBOX, 8, null, null,
                new ParameterEnumValue(0, "ECG"), new ParameterEnumValue(1, "Converter"), new ParameterEnumValue(8, "Colour LED"));
            var yesNo = new ParameterType(EtecBaseType.COMBOBOX, 8, null, null,
                new ParameterEnumValue(0, "no"), new ParameterEnumValue(1, "yes"));
            var convType = new ParameterType(EtecBaseType.COMBOBOX, 8, null, null,
                new ParameterEnumValue(1, "Type 1"), new ParameterEnumValue(2, "Type 2"));
            var groups = Enumerable.Range(0, 16).Select(g => new ParameterEnumValue(g, "Group " + (g + 1))).ToList();
            groups.Add(new ParameterEnumValue(16, "unused"));
            groups.Add(new ParameterEnumValue(32, "buffer"));
            groups.Add(new ParameterEnumValue(255, "invisible"));
            var groupAssign = new ParameterType(EtecBaseType.COMBOBOX, 8, null, null, groups.ToArray());

            for (int k = 1; k <= 64; k++)
            {
                int n = 1000 + 10 * k;
                var ecgSelect = new UIParameter(n, "ECG" + k + "Select", "ECG " + k, select, k);
                device.Add(ecgSelect, k <= 4 ? 1 : 0);
                device.Add(new UIParameter(n + 1, "ECG" + k, "ECG " + k, text, 0, true, ecgSelect, 1), "");
                var type = new UIParameter(n + 2, "ECG Type", "ECG type", ecgType, 1, false, ecgSelect, 1);
                device.Add(type, 0);
                device.Add(new UIParameter(n + 3, "EMwithCBat", "Emergency with central battery", yesNo, 2, false, type, 0), 0);
                device.Add(new UIParameter(n + 4, "EMConvTyp", "Converter type", convType, 3, false, type, 1), 1);
                device.Add(new UIParameter(n + 5, "GroupAssign", "Group", groupAssign, 4, false, ecgSelect, 1), 16);
            }

            var groupSelects = new UIParameter[17];
            for (int g = 1; g <= 16; g++)
            {
                int n = 3000 + 10 * g;
                groupSelects[g] = new UIParameter(n, "GRP" + g + "Select", "Group " + g, select, 100 + g);
                device.Add(groupSelects[g], 1);
                device.Add(new UIParameter(n + 1, "GRP" + g, "Group " + g, text, 0, true, groupSelects[g], 1), "");
            }

            var settings = new UIParameter(5000, "GeneralSetting", "Settings", select, 200);
            device.Add(settings, 1);
            device.Add(new UIParameter(5001, "General", "General", text, 0, true, settings, 1), "");
            device.Add(new UIParameter(5472, "CURRENT_IP", "IP address", new ParameterType(EtecBaseType.EDITBOX, 128, null, null), 1, false, settings, 1), "");
            device.Add(new UIParameter(5473, "CURRENT_MODE", "Connection", new ParameterType(EtecBaseType.COMBOBOX, 8, null, null,
                new ParameterEnumValue(0, "Bus"), new ParameterEnumValue(1, "IP")), 2, false, settings, 1), 0);
            device.Add(new UIParameter(5474, "CURRENT_PORT", "Port", new ParameterType(EtecBaseType.NUMERIC_UPDOWN, 16, 1, 65535), 3, false, settings, 1), 1);

            // Objects 23 + 9 * (g - 1) .. + 8 belong to group g, the others to the settings.
            for (int number = 1; number <= 23 + 9 * 16; number++)
            {
                int g = (number - 23) / 9 + 1;
                var parent = (number >= 23 && g <= 16) ? groupSelects[g] : settings;
                device.CommunicationObjects.Add(new DeviceCommunicationObject(device, number, new CommunicationObject(parent, 1))
                {
                    Description = "",
                });
            }
            return device;
        }

        private static DeviceParameter Find(Device device, string name)
        {
            return device.Parameters.First(p => p.Name == name);
        }

        /// <summary>
        /// Project file: parameter values by unique number and ext data as base64.
        /// </summary>
        private static void LoadProject(Device device, string fileName)
        {
            var doc = new XmlDocument();
            doc.Load(fileName);
            Dictionary<int, DeviceParameter> parameters = device.Parameters.ToDictionary(p => p.Parameter.UniqueNumber);
            foreach (XmlElement e in doc.SelectNodes("/Project/Parameters/Parameter"))
            {
                DeviceParameter parameter;
                if (parameters.TryGetValue(int.Parse(e.GetAttribute("id"), CultureInfo.InvariantCulture), out parameter))
                {
                    parameter.Value = e.GetAttribute("value");
                }
            }
            foreach (XmlElement e in doc.SelectNodes("/Project/ExtData/Data"))
            {
                device.ExtData[e.GetAttribute("name")] = Convert.FromBase64String(e.InnerText);
            }
        }

        private static void SaveProject(Device device, string fileName)
        {
            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Project");
            doc.AppendChild(root);
            XmlElement parameters = doc.CreateElement("Parameters");
            root.AppendChild(parameters);
            foreach (DeviceParameter parameter in device.Parameters.Where(p => p.Value != null))
            {
                XmlElement e = doc.CreateElement("Parameter");
                e.SetAttribute("id", parameter.Parameter.UniqueNumber.ToString(CultureInfo.InvariantCulture));
                e.SetAttribute("value", Convert.ToString(parameter.Value, CultureInfo.InvariantCulture));
                parameters.AppendChild(e);
            }
            XmlElement extData = doc.CreateElement("ExtData");
            root.AppendChild(extData);
            foreach (KeyValuePair<string, byte[]> data in device.ExtData)
            {
                XmlElement e = doc.CreateElement("Data");
                e.SetAttribute("name", data.Key);
                e.InnerText = Convert.ToBase64String(data.Value);
                extData.AppendChild(e);
            }
            doc.Save(fileName);
        }
    }
}
