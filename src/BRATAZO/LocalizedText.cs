/*
 * Keeps a static table of user-interface texts loaded from an XML file for each language and hands
 * them out by id. Setting LanguageId clears the table and loads the file for that language from
 * the Lng folder beside the assembly; Get then returns the loaded text or a fallback. Ids that are
 * requested with a default but not found are collected. Serialize writes the loaded texts and the
 * collected ones to a single XML file, so that file lists each id the current language lacks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Reflection;
using System.IO;
using Bratazo.Diagnostics;

namespace Bratazo
{
    public class LocalizedText
    {
        /// <summary>
        /// Maps each id to its text for the current language; only LoadXmlConfiguration fills it.
        /// </summary>
        private static Dictionary<string, string> _texts = new Dictionary<string, string>();
        /// <summary>
        /// Maps each id looked up by Get(id, defaultText) without a match to its default; it is
        /// kept when the language changes.
        /// </summary>
        private static Dictionary<string, string> _missingTexts = new Dictionary<string, string>();
        private static Trace _trace = new Trace("DALI", "LocalizedText");
        private static string _langId = "EN";
        public static string LanguageId 
        {
            get { return _langId; }
            set
            {
                _langId = value;
                // The texts of the language before are dropped; ids the new file lacks fall back
                // to their defaults.
                _texts.Clear();
                // Example: LanguageId "de" loads LocalizedText_DE.xml from the Lng folder below
                // the assembly's folder; the id is upper-cased only in the file name, while
                // _langId keeps the case given.
                string fileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "." + System.IO.Path.DirectorySeparatorChar + "Lng" + System.IO.Path.DirectorySeparatorChar + "LocalizedText_" + _langId.ToUpper() + ".xml");
                LoadXmlConfiguration(fileName);
            }
        }

        public static void LoadXmlConfiguration(string fileName)
        {
            // A missing file leaves the table as it is, which after a language change means it
            // stays empty and every Get falls back.
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName)) return;
            // A malformed file is ignored, and any texts added before the error stay in the table.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(fileName);
                XmlElement root = doc.DocumentElement;
                if (root != null)
                {
                    // The root's lang attribute replaces _langId, so after a load LanguageId
                    // reports the file's value, or an empty string when the attribute is absent.
                    _langId = root.GetAttribute("lang");
                    foreach (XmlNode textNode in root.ChildNodes)
                    {
                        if (textNode is XmlElement)
                        {
                            XmlElement element = textNode as XmlElement;
                            string id = element.GetAttribute("id");
                            // A literal backslash followed by n in the file text becomes a real
                            // line break.
                            string text = element.InnerText.Replace(@"\n", "\n");
                            // An id given twice in the file keeps its first text.
                            if (!_texts.ContainsKey(id))
                            {
                                _texts.Add(id, text);
                            }
                        }
                    }
                }
            }
            catch (Exception )
            {
            }
        }

        public static string Get(string id, string defaultText)
        {
            if (!string.IsNullOrEmpty(id) && _texts.ContainsKey(id))
            {
                return _texts[id];
            }
            // Only this overload records misses, and the first default given for an id is the one
            // kept.
            if (id != null && !_missingTexts.ContainsKey(id))
            {
                _missingTexts.Add(id, defaultText);
            }
            return defaultText;
        }

        /// <summary>
        /// Unlike the two-argument form, a miss returns the id itself and is not recorded, and a
        /// null or empty id yields an empty string.
        /// </summary>
        public static string Get(string id)
        {
            if (string.IsNullOrEmpty(id)) return "";
            if (_texts.ContainsKey(id))
            {
                return _texts[id];
            }
            return id;
        }

        public static void Serialize(string xmlFileName)
        {
            _trace.WriteLine("Serialize", "xmlFileName = '{0}'", xmlFileName);
            // Overwrites the file; the writer is closed even when a write fails.
            XmlTextWriter w = new XmlTextWriter(xmlFileName, Encoding.UTF8);
            try
            {
                w.Formatting = Formatting.Indented;
                w.Indentation = 2;
                w.IndentChar = ' ';
                w.WriteStartDocument();
                w.WriteStartElement("texts");
                w.WriteAttributeString("lang", _langId);
                w.WriteComment("available texts");
                // Loaded texts come first and missing ones after them; an id that was missed
                // before a language change and then loaded appears in both sections.
                foreach (var key in _texts.Keys)
                {
                    w.WriteStartElement("text");
                    w.WriteAttributeString("id", key);
                    w.WriteString(_texts[key]);
                    w.WriteEndElement();
                }
                w.WriteComment("missing texts");
                foreach (var key in _missingTexts.Keys)
                {
                    w.WriteStartElement("text");
                    w.WriteAttributeString("id", key);
                    w.WriteString(_missingTexts[key]);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndDocument();
            }
            finally
            {
                w.Close();
            }
        }
    }
}
