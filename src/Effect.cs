/*
 * Represents one controller effect: a name derived from its index, a mode byte whose lowest bit
 * marks repetition, a dirty flag and an ordered list of EffectStep items. ToXml and InitWithXml
 * carry these through the attributes mode, isRepeating and isDirty, plus one child element per
 * step. When reading, mode takes precedence, and isRepeating is used only when mode is missing or
 * empty. The view edits Steps and IsRepeating directly, and Steps returns the stored list itself,
 * so those edits change the effect.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Bratazo;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// The constructor only forwards the index to ControllerItem, which also supplies Description,
    /// DisplayName and the base XML handling used here.
    /// </summary>
    public class Effect : ControllerItem
    {
        /// <summary>
        /// Bit 0x01 is read and written through IsRepeating. Other bits pass unchanged through Mode
        /// and the XML, and the view tests bit 0x02.
        /// </summary>
        private Byte _Mode;
        /// <summary>
        /// Created once with the object and never reassigned; InitWithXml clears and refills this
        /// same list.
        /// </summary>
        private List<EffectStep> _steps = new List<EffectStep>();
        /// <summary>
        /// Saved and loaded as isDirty. The view ORs it into its own dirty flag when the effect is
        /// selected.
        /// </summary>
        private bool _isDirty;

        #region constructors

        public Effect(int index)
            : base(index)
        {
        }
        #endregion

        #region properties

        /// <summary>
        /// The name of the effect 
        /// </summary>
        public override string Name
        {
            // Built from Index only and shown one-based: Index 0 gives "Effect 1" with the
            // fallback format. A name assigned through the setter is not read here.
            get
            {
                return String.Format(
                    LocalizedText.Get("EFFECT_NAME_FORMAT", "Effect {0}"),
                    this.Index + 1);
            }
            set
            {
                base.Name = value;
            }
        }

        /// <summary>
        /// Mode flags of the effect; the first bit marks a repeating effect
        /// </summary>
        public Byte Mode
        {
            get
            {
                return _Mode;
            }
            set
            {
                _Mode = value;
            }
        }

        public bool IsRepeating
        {
            get
            {
                // Example: Mode 0x03 reads as repeating, and Mode 0x02 reads as not repeating.
                return ((_Mode & 0x01) == 0x01);
            }
            set
            {
                // Only bit 0 changes: setting false masks with 0xFE, so 0x03 becomes 0x02 and the
                // other bits are kept.
                if (value)
                    _Mode |= 0x01;
                else
                    _Mode &= 0xFE;
            }
        }

        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            set
            {
                _isDirty = value;
            }
        }

        /// <summary>
        /// Gets the items of the effect.
        /// </summary>
        public List<EffectStep> Steps
        {
            get
            {
                return _steps;
            }
        }
        #endregion

        /// <summary>
        /// Adds attributes to the element the base produced. isRepeating repeats bit 0 of mode, and
        /// InitWithXml reads it only when mode is absent.
        /// </summary>
        public override System.Xml.XmlElement ToXml(System.Xml.XmlDocument doc)
        {
            XmlElement element = base.ToXml(doc);
            XmlAttribute attr = doc.CreateAttribute("mode");
            attr.Value = _Mode.ToString();
            element.Attributes.Append(attr);
            attr = doc.CreateAttribute("isRepeating");
            attr.Value = IsRepeating.ToString();
            element.Attributes.Append(attr);
            attr = doc.CreateAttribute("isDirty");
            attr.Value = IsDirty.ToString();
            element.Attributes.Append(attr);
            // Steps are written in list order, which InitWithXml restores as the step order.
            foreach (EffectStep step in _steps)
            {
                element.AppendChild(step.ToXml(doc));
            }
            return element;
        }

        public override void InitWithXml(System.Xml.XmlElement element)
        {
            base.InitWithXml(element);
            XmlAttribute attr = element.Attributes["mode"];
            bool localIsRepeating;
            if ((attr != null) && !String.IsNullOrEmpty(attr.Value))
            {
                // A non-numeric or out-of-range value such as "300" makes TryParse fail, which
                // sets _Mode to 0.
                Byte.TryParse(attr.Value, out _Mode);
            }
            else
            {
                attr = element.Attributes["isRepeating"];
                if ((attr != null) && !String.IsNullOrEmpty(attr.Value))
                {
                    // On a failed parse localIsRepeating is false, so an unreadable value clears
                    // bit 0.
                    Boolean.TryParse(attr.Value, out localIsRepeating);
                    this.IsRepeating = localIsRepeating;
                }

            }

            // A missing, empty or unparseable isDirty leaves the current flag untouched.
            attr = element.Attributes["isDirty"];
            bool localIsDirty;
            if ((attr != null) && !String.IsNullOrEmpty(attr.Value) &&
                Boolean.TryParse(attr.Value, out localIsDirty))
            {
                this.IsDirty = localIsDirty;
            }

            // now load the steps from the xml
            Steps.Clear();
            foreach (XmlNode childNode in element.ChildNodes)
            {
                // ignore anything not named as the type, and comments or whitespace
                XmlElement childElement = childNode as XmlElement;
                if (childElement == null || childElement.Name != typeof(EffectStep).Name)
                {
                    continue;
                }

                // Each step starts empty, fills itself from its element and is appended, so
                // document order becomes step order.
                EffectStep eStep = new EffectStep();
                eStep.InitWithXml(childElement);
                Steps.Add(eStep);
            }
        }
    }
}
