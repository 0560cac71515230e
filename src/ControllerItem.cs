#region Using directives

using System;
using System.ComponentModel;
using System.Xml;

#endregion

namespace BRATAZO.Dalie64PlugIn
{
	/// <summary>
	/// Base class to implement methods used by all other classes.
	/// </summary>
	public abstract class ControllerItem : INotifyPropertyChanged
	{
		public static string XML_ATT_INDEX = "index";

		private int _index;
		private string _name, _description;
		private string _devdescription;

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion


		#region Construtor/Destructors.

		/// <summary>
		/// Base class constructor.
		/// </summary>
		/// <param name="index">Index of the item.</param>
		protected ControllerItem(int index)
		{
			_index = index;
		}

		#endregion


		#region Public Methods.

		/// <summary>
		/// The number of the item would be Index+1. 
		/// It is the label of input to output: OUTn is connected from input Inn.
		/// </summary>
		public int Index
		{
			get { return _index; }
		}

		/// <summary>
		/// The number of the item would be Index+1. 
		/// It is the label of input to output: OUTn is connected from input Inn.
		/// </summary>
		public int Number
		{
			// One-based number for display, e.g. Index 0 gives Number 1.
			get { return (Index + 1); }
		}

		/// <summary>
		/// The description used for this item.
		/// </summary>
		public virtual string Description
		{
			get { return this._description; }
			set
			{
				this._description = value;
				OnNotifyPropertyChanged("Description");
			}
		}

		/// <summary>
		/// The device description used for this item.
		/// </summary>
		public virtual string DevDescription
		{
			get { return this._devdescription; }
			set
			{
				// Unlike Name and Description, this raises no PropertyChanged.
				this._devdescription = value;
			}
		}

		/// <summary>
		/// Name of the item
		/// </summary>
		public virtual string Name
		{
			get { return _name; }
			set
			{
				_name = value;
				OnNotifyPropertyChanged("Name");
			}
		}

		/// <summary>
		/// XML serialize display name
		/// </summary>
		public virtual string DisplayName
		{
			// Reads the backing field rather than the virtual Description, so a description a
			// subclass fills lazily in its getter shows here only after that getter has run. Name
			// "G1" with description "Hall" gives "G1 (Hall)".
			get { return Name + (!string.IsNullOrEmpty(this._description) ? " (" + this._description + ")" : ""); }
		}

		/// <summary>
		/// Report property change to subscribers.
		/// </summary>
		/// <param name="name">Name of changed Property.</param>
		protected void OnNotifyPropertyChanged(string name)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		/// Convert element to XmlElement
		/// </summary>
		/// <param name="doc">XmlDocument</param>
		/// <returns>XmlElement</returns>
		public virtual XmlElement ToXml(XmlDocument doc)
		{
			if (doc == null) return null;
			// The element is named after the runtime type, so only InitWithXml on an item of the
			// same type accepts it.
			XmlElement element = doc.CreateElement(this.GetType().Name);
			// index
			XmlAttribute att = doc.CreateAttribute(XML_ATT_INDEX);
			// Index is always written. Other attributes are written only when non-empty, and on
			// load a missing attribute leaves the current value.
			att.Value = Index.ToString();
			element.Attributes.Append(att);
			// name
			if (!string.IsNullOrEmpty(Name))
			{
				att = doc.CreateAttribute("name");
				att.Value = Name;
				element.Attributes.Append(att);
			}
			// description
			if (!string.IsNullOrEmpty(Description))
			{
				att = doc.CreateAttribute("description");
				att.Value = Description;
				element.Attributes.Append(att);
			}
			//  device description
			if (!string.IsNullOrEmpty(DevDescription))
			{
				att = doc.CreateAttribute("devdescription");
				att.Value = DevDescription;
				element.Attributes.Append(att);
			}

			return element;
		}

		/// <summary>
		/// Initial data from XML element
		/// </summary>
		/// <param name="element">XmlElement</param>
		public virtual void InitWithXml(XmlElement element)
		{
			// Elements written by another item type are ignored entirely.
			if (element == null || element.Name != this.GetType().Name) return;
			int iValue;
			// index
			XmlAttribute att = element.Attributes[XML_ATT_INDEX];
			// A missing or non-integer index keeps the index given to the constructor.
			if (att != null && !string.IsNullOrEmpty(att.Value) && int.TryParse(att.Value, out iValue))
			{
				_index = iValue;
			}

			// name
			att = element.Attributes["name"];
			if (att != null && !string.IsNullOrEmpty(att.Value))
			{
				Name = att.Value;
			}

			// description
			att = element.Attributes["description"];
			// An empty description is skipped, but an empty devdescription is applied. Both go
			// through the virtual setters, so subclass side effects run.
			if (att != null && !string.IsNullOrEmpty(att.Value))
			{
				// Descriptions are capped at 30 characters and device descriptions at 10.
				if (att.Value.Length > 30)
					Description = att.Value.Substring(0, 30);
				else
					Description = att.Value;
			}
			// devdescription
			att = element.Attributes["devdescription"];
			if (att != null && att.Value != null)
			{
				if (att.Value.Length > 10)
					DevDescription = att.Value.Substring(0, 10);
				else
					DevDescription = att.Value;
			}

		}

		#endregion
	}
}
