/*
 * Builds a tree of ETSParameter nodes over a flat list of device parameters, linking each node to
 * the node of its parent parameter, and uses the tree to read and write parameter values. While
 * Create places nodes it fills a static id-to-node index, _all, which GetWithID, AddChild and
 * ReadFromXml consult, so these depend on Create having run. ToXml writes the tree as nested
 * DeviceParameter elements. ReadFromXml restores values by exact id, while ImportFromXml, between
 * BeginImport and EndImport, matches ids by name suffix and parent text so values can be applied
 * where the numbers differ. Other members derive element details, such as icon and group
 * assignment, from the values of all descendants.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Collections;
using System.Windows.Forms;
using EIBA.Interop.EtecDOM;
using Bratazo;
using Bratazo.Diagnostics;

namespace BRATAZO.Dalie64PlugIn
{
    public class ETSParameter : IComparable
    {
        /// <summary>
        /// Empty for the root, which has no device parameter; otherwise the number-name key built
        /// by GetID.
        /// </summary>
        public string ID
        {
            get
            {
                if (_deviceParameter == null)
                {
                    return "";
                }
                return GetID(_deviceParameter.Parameter);
            }
        }

        public string Name
        {
            get
            {
                if (DeviceParameter != null)
                {
                    return DeviceParameter.Name;
                }
                return null;
            }
        }

        private string _description = null;
        public string Description
        {
            get
            {
                // Computed on first read and cached: the first child in sort order that is a page
                // parameter supplies it if it is string-typed; a null result is looked up again on
                // the next read.
                if (_description == null)
                {
                    foreach (ETSParameter parameter in Children)
                    {
                        if (parameter.DeviceParameter.Parameter.IsPageParameter)
                        {
                            if (parameter.DeviceParameter.Parameter.ParameterType.BaseType == EtecBaseType.eBase_STRING)
                            {
                                _description = Convert.ToString(parameter.DeviceParameter.Value);
                            }
                            // Only the first page parameter is examined; a page parameter that is
                            // not string-typed ends the search with no description.
                            break;
                        }
                    }
                }
                return _description;
            }
            set
            {
                // The cache is set even when no string page parameter exists to take the value.
                _description = value;
                foreach (ETSParameter parameter in Children)
                {
                    if (parameter.DeviceParameter.Parameter.IsPageParameter &&
                        parameter.DeviceParameter.Parameter.ParameterType.BaseType == EtecBaseType.eBase_STRING)
                    {
                        // Written through to the device parameter, so a later read from the device
                        // parameter gives the new text.
                        parameter.DeviceParameter.Value = value;
                        break;
                    }
                }
            }
        }

        private IDeviceParameter _deviceParameter = null;
        public IDeviceParameter DeviceParameter
        {
            get { return _deviceParameter; }
        }

        private ETSParameter _parent = null;
        public ETSParameter Parent
        {
            get { return _parent; }
        }

        public ETSParameter Root
        {
            get
            {
                // Follows parent links up to the node that has no parent.
                if (_parent != null) return _parent.Root; return this;
            }
        }

        private Dictionary<string, ETSParameter> _children = new Dictionary<string, ETSParameter>();
        public ETSParameter[] Children
        {
            get
            {
                // A new sorted array on each read, ordered by CompareTo; changing the array does
                // not change the tree.
                var children = new ArrayList();
                foreach (var parameter in _children.Values)
                {
                    children.Add(parameter);
                }
                children.Sort();
                return (ETSParameter[])children.ToArray(typeof(ETSParameter));
            }
        }

        public ETSParameter[] AllChildren
        {
            get
            {
                // Depth-first and unsorted: each child is followed directly by all its
                // descendants, in dictionary order.
                var children = new ArrayList();
                foreach (var parameter in _children.Values)
                {
                    children.Add(parameter);
                    children.AddRange(parameter.AllChildren);
                }
                return (ETSParameter[])children.ToArray(typeof(ETSParameter));
            }
        }

        /// <summary>
        /// These keys use the GetID format of number, dash, name.
        /// </summary>
        public static string ETS_CURRENTIP_KEY = "5472-CURRENT_IP";
        public static string ETS_CURRENTPORT_KEY = "5474-CURRENT_PORT";
        public static string ETS_CURRENTMODE_KEY = "5473-CURRENT_MODE";
        public static string ETS_GROUP_PREFIX = "GRP";
        public static string ETS_ECG_PREFIX = "ECG";
        public static string ETS_SETTINGS_NAME = "GeneralSetting";
        private static string ETS_EXTERNDATA_NAME = "AName";

        /// <summary>
        /// Shared by all instances; Data reads and writes nothing while it is null.
        /// </summary>
        private static IDeviceExtData _extData = null;
        public static IDeviceExtData DeviceExtData
        {
            get { return _extData; }
            set { _extData = value; }
        }

        public static byte[] Data
        {
            get
            {
                if (_extData != null)
                {
                    // The stored value is cast to a byte array, so extension data under this name
                    // has to have been written as bytes.
                    return (byte[])_extData.ReadExtData(ETS_EXTERNDATA_NAME);
                }
                return null;
            }
            set
            {
                if (_extData != null)
                {
                    _extData.WriteExtData(ETS_EXTERNDATA_NAME, value);
                }
            }
        }
        private static List<IDeviceCommunicationObject> _deviceCommunicationObjects = null;
        public static List<IDeviceCommunicationObject> DeviceCommunicationObjects
        {
            get { return _deviceCommunicationObjects; }
            set
            {
                // The old list is cleared before it is replaced, which also empties it for any
                // other code still holding a reference to it.
                if (_deviceCommunicationObjects != null)
                {
                    _deviceCommunicationObjects.Clear();
                    _deviceCommunicationObjects = null;
                }
                _deviceCommunicationObjects = value;
            }
        }

        public void AddChild(ETSParameter etsParameter)
        {
            if (etsParameter == null) return;
            // The parameter passed in has to carry a device parameter, since its id comes from it.
            var id = GetID(etsParameter.DeviceParameter.Parameter);
            // A child whose id is already in the index built by Create is skipped; a new id is
            // added only to this node's children, not to the index, and adding the same new id
            // twice here throws from Dictionary.Add.
            if (_all.ContainsKey(id)) return;
            _children.Add(id, etsParameter);
            etsParameter._parent = this;
        }

        /// <summary>
        /// Scans every descendant parameter and writes each name to the trace; returns EMConvTyp
        /// for a converter (ECG Type 1), else 0.
        /// </summary>
        public int ConverterType
        {
            get
            {
                int ecgType = 0;
                int converterType = 0;
                IDeviceParameter[] parameterList = GetDeviceParameter();
                foreach (IDeviceParameter pl in parameterList)
                {
                    _trace.WriteLine(pl.Name);
                    // The ECG type has to come before EMConvTyp in GetDeviceParameter order; a
                    // converter type seen earlier is ignored.
                    if (pl.Name == "ECG Type")
                    {
                        if (Convert.ToInt32(pl.Value) == 1)
                        {
                            ecgType = 1;
                        }
                    }
                    if (pl.Name.EndsWith("EMwithCBat"))
                    {
                        if (Convert.ToInt32(pl.Value) == 1)
                        {
                        }
                    }
                    if (pl.Name.EndsWith("EMConvTyp"))
                    {
                        if (ecgType == 1)
                        {
                            converterType = Convert.ToInt32(pl.Value);
                        }
                    }
                    if (pl.Name == "GroupAssign")
                    {
                        // The cast unboxes, so this value has to be a boxed int; any other value
                        // type throws InvalidCastException.
                        int groupAssign = (int)pl.Value;
                        if (groupAssign != (int)GroupAssign.unused)
                        {
                        }
                    }
                }
                return converterType;
            }
        }

        /// <summary>
        /// Sets the ref arguments from the values of every descendant parameter, in
        /// GetDeviceParameter order: imgIndex starts at 1, and isVisible, isAssigned and
        /// groupNumber keep the caller's values unless a GroupAssign parameter changes them.
        /// </summary>
        public void GetElementTypes(ref int imgIndex, ref bool isVisible, ref bool isAssigned, ref int groupNumber)
        {
            int ecgType = 0;
            int converterType = 0;
            imgIndex = 1; // Kanal
            IDeviceParameter[] parameterList = GetDeviceParameter();
            foreach (IDeviceParameter pl in parameterList)
            {
                _trace.WriteLine(pl.Name + " --- " + pl.Value + " --- " + pl.Parameter.ParentParameterValue);
                if (pl.Name == "ECG Type")
                {
                    // Records the ECG type for the EMwithCBat check below and marks type 1 as a
                    // converter.
                    if ((ecgType = Convert.ToInt32(pl.Value)) == 1)
                    {
                        converterType = 1;
                    }
                }
                // The battery icon applies only to a non-converter whose EMwithCBat parameter
                // belongs to the ECG type read so far, that is, its parent value equals ecgType.
                if (pl.Name.EndsWith("EMwithCBat") && Convert.ToInt32(pl.Value) == 1 && converterType == 0 &&
                    Convert.ToInt32(pl.Parameter.ParentParameterValue) == ecgType)
                {
                    imgIndex = 7; //EM mit Con-Bat
                }
                if (pl.Name.EndsWith("EMConvTyp") && converterType == 1)
                {
                    // Example: converter type 2 gives icon index 6; when several parameters match,
                    // the last one wins.
                    imgIndex = Convert.ToInt32(pl.Value) + 4;
                }
                if (pl.Name == "GroupAssign")
                {
                    // The values unused and buffer mark the element unassigned, invisible hides it
                    // without touching isAssigned, and any other value becomes the group number.
                    switch ((int)pl.Value)
                    {
                        case (int)GroupAssign.unused:
                        case (int)GroupAssign.buffer:
                            {
                                isAssigned = false;
                                break;
                            }
                        case (int)GroupAssign.invisible:
                            {
                                isVisible = false;
                                break;
                            }
                        default:
                            {
                                isAssigned = true;
                                groupNumber = (int)pl.Value;
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Static, so during an import all nodes share one list of parameters that were already
        /// filled; BeginImport and EndImport empty it.
        /// </summary>
        private static List<IDeviceParameter> _importedParameter = null;

        private List<IDeviceParameter> ImportedParameter
        {
            get
            {
                if (_importedParameter == null)
                {
                    _importedParameter = new List<IDeviceParameter>();
                }
                return _importedParameter;
            }
        }

        public ETSParameter GetWithID(string ID)
        {
            // Looks up the index built by Create; an unknown id throws KeyNotFoundException.
            return _all[ID];
        }

        public IDeviceParameter[] GetDeviceParameter()
        {
            // Pre-order over sorted children: each child's device parameter, then its descendants;
            // this node's own parameter is not included.
            List<IDeviceParameter> parameterList = new List<IDeviceParameter>();
            foreach (ETSParameter parameter in Children)
            {
                parameterList.Add(parameter.DeviceParameter);
                var list = parameter.GetDeviceParameter();
                if (list != null && list.Length > 0)
                {
                    parameterList.AddRange(list);
                }
            }
            return parameterList.ToArray();
        }

        public override string ToString()
        {
            StringBuilder strb = new StringBuilder();
            strb.AppendLine("ParameterList");
            // For the root, ID is empty and no value follows, so this line is blank.
            strb.Append(ID);
            if (_deviceParameter != null && _deviceParameter.Value != null)
            {
                strb.AppendFormat(" = {0}", _deviceParameter.Value);
            }
            strb.AppendLine("");
            foreach (ETSParameter parameter in Children)
            {
                strb.Append(parameter.ToString(4));
            }
            return strb.ToString();
        }

        public XmlDocument ToXml()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("DeviceParameters");
            doc.AppendChild(root);
            // The root itself becomes a DeviceParameter element with an empty id and no value, so
            // every real parameter sits at least one level below it.
            ToXml(doc.DocumentElement);
            return doc;
        }

        public void ToXml(XmlElement parent)
        {
            XmlElement node = parent.OwnerDocument.CreateElement("DeviceParameter");
            XmlAttribute attrId = parent.OwnerDocument.CreateAttribute("id");
            attrId.Value = ID;
            node.Attributes.Append(attrId);
            // Byte, short, double, real and string values get content; any other base type gets an
            // empty value attribute, which ReadFromXml and ImportFromXml skip.
            if (DeviceParameter != null && DeviceParameter.Value != null)
            {
                XmlAttribute attrValue = parent.OwnerDocument.CreateAttribute("value");
                IParameterType paramType = DeviceParameter.Parameter.ParameterType;
                switch (paramType.BaseType)
                {
                    case EtecBaseType.eBase_BYTE:
                    case EtecBaseType.eBase_SHORT:
                        // Converted through Int32, so byte and short values are written as plain
                        // decimal digits.
                        attrValue.Value = Convert.ToInt32(DeviceParameter.Value).ToString();
                        break;
                    case EtecBaseType.eBase_DOUBLE:
                    case EtecBaseType.eBase_REAL:
                        // Written and parsed (SetParameterValue) with the invariant culture, so
                        // the decimal separator is the same on every machine.
                        attrValue.Value = Convert.ToDecimal(DeviceParameter.Value).ToString(System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case EtecBaseType.eBase_STRING:
                        attrValue.Value = Convert.ToString(DeviceParameter.Value);
                        break;
                }
                node.Attributes.Append(attrValue);
            }
            // Children are written in dictionary order, not in display order.
            foreach (var parameter in _children.Values)
            {
                parameter.ToXml(node);
            }
            parent.AppendChild(node);
        }

        public void BeginImport()
        {
            // Calling this before an import lets parameters matched by an earlier import be
            // matched again.
            ImportedParameter.Clear();
        }

        public void EndImport()
        {
            ImportedParameter.Clear();
        }

        public void ImportFromXml(XmlNode xmlNode, XmlNode parentNode)
        {
            if (xmlNode == null || _all == null) return;
            try
            {
                if (xmlNode.Name == "DeviceParameter")
                {
                    XmlAttribute attrId = xmlNode.Attributes["id"];
                    XmlAttribute attrValue = xmlNode.Attributes["value"];
                    if (attrId != null && attrValue != null && !string.IsNullOrEmpty(attrValue.Value))
                    {
                        IDeviceParameter idp = null;

                        var name = attrId.Value;
                        // Keeps the last '-' and everything after it, e.g. "123-Brightness" gives
                        // "-Brightness", so the EndsWith test below matches a parameter of that
                        // name whatever its number.
                        name = name.Substring(name.LastIndexOf("-"));
                        // An element passed in with no parentNode is not matched, but its children
                        // are still visited below.
                        if (parentNode != null)
                        {
                            _trace.WriteLine("searching for XML '" + attrId.Value + "' ('" + name + "')");
                            foreach (ETSParameter parameter in AllChildren)
                            {
                                // Any bitFunction id matches any other bitFunction id; every other
                                // id has to end with the same dash-and-name suffix.
                                if ((name.Contains("bitFunction") && parameter.ID.Contains("bitFunction")) ||
                                    parameter.ID.EndsWith(name))
                                {
                                    // Each device parameter is filled once per import, so several
                                    // XML elements with the same name fill successive matching
                                    // parameters in AllChildren order; parameters without a parent
                                    // parameter are never imported.
                                    if (!ImportedParameter.Contains(parameter.DeviceParameter) &&
                                        parameter.DeviceParameter.Parameter.ParentParameter != null)
                                    {
                                        // nameChild is the parent element's id after its last '-',
                                        // e.g. "45-Channel 1" gives "Channel 1"; the candidate's
                                        // parent parameter text has to end with it or with
                                        // nameSelect.
                                        var nameChild = parentNode.Attributes["id"].Value;
                                        nameChild = nameChild.Substring(nameChild.LastIndexOf("-") + 1);
                                        var nameSelect = parentNode.Attributes["id"].Value;
                                        nameSelect = nameSelect.Substring(nameSelect.LastIndexOf("Select") + 1);
                                        _trace.WriteLine("Parent '" +
                                            parameter.DeviceParameter.Parameter.ParentParameter.StdText + "' ('" + nameChild + "')");

                                        if (parameter.DeviceParameter.Parameter.ParentParameter.StdText.EndsWith(nameChild) ||
                                            parameter.DeviceParameter.Parameter.ParentParameter.StdText.EndsWith(nameSelect))
                                        {
                                            idp = parameter.DeviceParameter;
                                            ImportedParameter.Add(idp);
                                            _trace.WriteLine("found '" + parameter.ID + "' = '" + attrId.Value + "'");
                                            // The first candidate that passes all tests is used.
                                            break;
                                        }
                                    }
                                }
                            }
                            if (idp != null)
                            {
                                SetParameterValue(idp, attrValue.Value);
                                _trace.WriteLine("set'" + idp.Name + "' = '" + attrValue.Value + "'");
                            }
                            else
                            {
                                _trace.WriteLine("'" + attrId.Value + "' not found");
                            }
                        }
                    }
                }
                // Recurses into every child with this element as its parent node, whether or not
                // this element was matched.
                foreach (XmlNode node in xmlNode.ChildNodes)
                {
                    ImportFromXml(node, xmlNode);
                }
            }
            catch (Exception ex)
            {
                // An error skips only the rest of this element's subtree; the caller's loop over
                // its siblings goes on.
                _trace.WriteLine(ex);
            }
        }

        public void ReadFromXml(XmlNode xmlNode)
        {
            // Runs for every XML node visited, so window messages keep being processed while a
            // large file is read.
            Application.DoEvents();
            if (xmlNode == null || _all == null) return;
            try
            {
                if (xmlNode.Name == "DeviceParameter")
                {
                    XmlAttribute attrId = xmlNode.Attributes["id"];
                    XmlAttribute attrValue = xmlNode.Attributes["value"];
                    if (attrId != null && attrValue != null && !string.IsNullOrEmpty(attrValue.Value))
                    {
                        // Matches ids exactly, so only elements whose number and name both match a
                        // node are restored; unknown ids are ignored.
                        if (_all.ContainsKey(attrId.Value))
                        {
                            var parameter = _all[attrId.Value];
                            SetParameterValue(parameter.DeviceParameter, attrValue.Value);
                        }
                    }
                }
                foreach (XmlNode node in xmlNode.ChildNodes)
                {
                    ReadFromXml(node);
                }
            }
            catch (Exception ex)
            {
                _trace.WriteLine(ex);
            }
        }

        private void SetParameterValue(IDeviceParameter deviceParameter, string value)
        {
            // Base types other than byte, short, double, real and string are left unchanged; text
            // that fails to convert is traced and the old value is kept.
            if (string.IsNullOrEmpty(value) || deviceParameter == null) return;
            try
            {
                IParameterType paramType = deviceParameter.Parameter.ParameterType;
                switch (paramType.BaseType)
                {
                    case EtecBaseType.eBase_BYTE:
                    case EtecBaseType.eBase_SHORT:
                        // Example: "42" becomes the Int32 42 for both byte and short parameters.
                        deviceParameter.Value = Convert.ToInt32(value);
                        break;
                    case EtecBaseType.eBase_DOUBLE:
                    case EtecBaseType.eBase_REAL:
                        deviceParameter.Value = Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case EtecBaseType.eBase_STRING:
                        deviceParameter.Value = value;
                        break;
                }
            }
            catch (Exception ex)
            {
                _trace.WriteLine(ex);
            }
        }

        /// <summary>
        /// Each node prints as "---", "+" or "-" for visibility, ":" for a page, then name, id,
        /// value, parent value and display order; spaces go only before each child's first line,
        /// and that child's own children get indent + 4.
        /// </summary>
        protected string ToString(int indent)
        {
            StringBuilder strb = new StringBuilder();
            string line = "---";
            if (_deviceParameter != null)
            {
                strb.Append(line);
                strb.Append(_deviceParameter.Visible ? "+" : "-");
                if (DeviceParameter.Parameter.IsPageParameter)
                {
                    strb.Append(":");
                }
                strb.Append(DeviceParameter.Name);
                strb.Append(" (" + ID + ") ");
                if (_deviceParameter.Value != null)
                {
                    strb.AppendFormat(" - Value = '{0}'", _deviceParameter.Value);
                }
                if (_deviceParameter.Parameter.ParentParameterValue != null)
                {
                    strb.AppendFormat(" - ParentValue = '{0}'", _deviceParameter.Parameter.ParentParameterValue);
                }
                strb.AppendFormat(" - DisplayOrder = '{0}'", _deviceParameter.Parameter.DisplayOrder);
                strb.AppendLine("");

            }
            foreach (ETSParameter parameter in Children)
            {
                strb.Append(' ', indent);
                strb.Append(parameter.ToString(indent + 4));
            }
            return strb.ToString();
        }

        public static string GetID(IUIParameter parameter)
        {
            // Example: a parameter numbered 5473 and named CURRENT_MODE gets "5473-CURRENT_MODE";
            // null gives "root".
            if (parameter == null) return "root";
            return parameter.UniqueNumber.ToString() + "-" + parameter.Name;
        }

        /// <summary>
        /// Id-to-node index shared by all instances and rebuilt by each top-level Create, so
        /// lookups work for only one tree at a time.
        /// </summary>
        private static Dictionary<string, ETSParameter> _all = new Dictionary<string, ETSParameter>();

        public static ETSParameter Create(List<IDeviceParameter> parameterList)
        {
            var root = Create(parameterList, null);
            _trace.WriteLine(root);
            return root;
        }

        private static ETSParameter Create(List<IDeviceParameter> parameterList, ETSParameter etsParameter)
        {
            // The recursion ends when every parameter is placed, or when a pass places none: a
            // parameter whose parent never appears is left out.
            if (parameterList == null || parameterList.Count == 0) return null;
            _trace.Enter("Create");
            if (etsParameter == null)
            {
                // A new top-level build drops the index of any earlier tree.
                _all.Clear();
                etsParameter = new ETSParameter();
            }
            // A working copy, so placed parameters can be removed from it while the original list
            // is enumerated.
            List<IDeviceParameter> deviceParameters = new List<IDeviceParameter>(parameterList);
            foreach (var deviceParameter in parameterList)
            {
                ETSParameter parameter = null;
                // A parameter is placed only once its parent's node is in the index; otherwise it
                // waits for the next pass. Example: a child listed before its parent is placed in
                // the second pass.
                if (deviceParameter.Parameter.ParentParameter != null)
                {
                    var id = GetID(deviceParameter.Parameter.ParentParameter);
                    if (_all.ContainsKey(id))
                    {
                        parameter = _all[id];
                    }
                }
                else
                {
                    // Parameters with no parent parameter hang directly under the root.
                    parameter = etsParameter.Root;
                }
                if (parameter != null)
                {
                    ETSParameter newParameter = new ETSParameter();
                    newParameter._deviceParameter = deviceParameter;
                    // Dictionary.Add throws when two parameters under one parent share an id, and
                    // _all.Add below throws for a duplicate id anywhere in the tree.
                    parameter._children.Add(GetID(deviceParameter.Parameter), newParameter);
                    newParameter._parent = parameter;

                    deviceParameters.Remove(deviceParameter);
                    _all.Add(newParameter.ID, newParameter);
                }
            }
            // Recurses only when this pass placed at least one parameter.
            if (deviceParameters.Count < parameterList.Count)
            {
                Create(deviceParameters, etsParameter);
            }
            _trace.Leave("Create");
            return etsParameter;
        }

        /// <summary>
        /// Orders by DisplayOrder, then puts page parameters first on ties; two pages or two
        /// non-pages with the same DisplayOrder, and the root, with no device parameter, compare
        /// equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            ETSParameter other = (ETSParameter)obj;
            if (other.DeviceParameter == null || DeviceParameter == null) return 0;
            if (DeviceParameter.Parameter.DisplayOrder > other.DeviceParameter.Parameter.DisplayOrder)
            {
                return 1;
            }
            if (DeviceParameter.Parameter.DisplayOrder < other.DeviceParameter.Parameter.DisplayOrder)
            {
                return -1;
            }
            if (DeviceParameter.Parameter.IsPageParameter && !other.DeviceParameter.Parameter.IsPageParameter)
            {
                return -1;
            }
            if (other.DeviceParameter.Parameter.IsPageParameter && !DeviceParameter.Parameter.IsPageParameter)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Writes the parameter's name, path and parent name to the trace, followed by the non-page
        /// entries of its ParentCollection that have a parent parameter.
        /// </summary>
        public void TraceParameter(IDeviceParameter parameter)
        {
            if (parameter == null) return;
            StringBuilder strb = new StringBuilder("IDeviceParameter:\n");
            strb.AppendLine("Name               :" + parameter.Parameter.Name);

            var path = parameter.get_Path(null);
            if (path != null)
            {
                strb.AppendLine("Path             :" + path);
            }
            if (parameter.Parameter.ParentParameter != null)
            {
                strb.AppendLine("Parent             :" + parameter.Parameter.ParentParameter.Name);
            }
            if (parameter.ParentCollection != null)
            {
                strb.AppendLine("ParentCollection: {");
                foreach (IDeviceParameter param in parameter.ParentCollection)
                {
                    if (!param.Parameter.IsPageParameter && param.Parameter.ParentParameter != null)
                    {
                        if (param.Parameter.ParentParameter.Name == parameter.Parameter.Name)
                            strb.Append("HURRA!!!");
                        strb.AppendLine("   " + param.Parameter.Name);
                    }
                }
                strb.AppendLine("}");
            }
            _trace.WriteLine(strb.ToString());
        }

        /// <summary>
        /// Collects a non-page parameter and, recursively, its children in display order up to the
        /// first page child; a page parameter yields an empty list, and the node passed in has to
        /// carry a device parameter.
        /// </summary>
        public static List<IDeviceParameter> GetDependentDeviceParameter(ETSParameter etsParameter)
        {
            var dependents = new List<IDeviceParameter>();
            if (etsParameter.DeviceParameter.Parameter.IsPageParameter)
            {
                return dependents;
            }
            dependents.Add(etsParameter.DeviceParameter);
            foreach (ETSParameter child in etsParameter.Children)
            {
                if (child.DeviceParameter.Parameter.IsPageParameter)
                {
                    // Children are sorted so that pages come first when display orders tie; a page
                    // child stops the scan of the remaining children.
                    break;
                }
                dependents.AddRange(GetDependentDeviceParameter(child));
            }
            return dependents;
        }

        /// <summary>
        /// Trace shared by all instances; Create and the XML methods write their progress and
        /// errors through it.
        /// </summary>
        private static Trace _trace = new Trace("DALI", "ETSParameter", true);
    }
}
