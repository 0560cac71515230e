/*
 * A numbered scene holding an ordered list of scene items, a dimming duration and a dirty flag.
 * ToXml writes the flag, the duration and one child element per item, and InitWithXml rebuilds the
 * list from those children.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Bratazo;

namespace BRATAZO.Dalie64PlugIn
{
	public class Scene : ControllerItem
	{
		private List<SceneItem> _items = new List<SceneItem>();
		private TimeSpanEnum _dimmTimeSpan;
		private bool _isDirty;

		public Scene(Int32 index)
			: base(index)
		{
		}
		#region Properties
		public override string Name
		{
			get
			{
				// The name is always generated from the index, and the stored base name is never
				// returned; index 0 with the default format gives "Scene 1".
				return string.Format(LocalizedText.Get("SCENE_NAME_FORMAT", "Scene {0}"), (Index + 1));
			}
			set
			{
				base.Name = value;
			}
		}
		public List<SceneItem> Items
		{
			get
			{
				return _items;
			}
		}

		public TimeSpanEnum DimmTimeSpan
		{
			get
			{
				return _dimmTimeSpan;
			}
			set
			{
				_dimmTimeSpan = value;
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
		#endregion Properties

		public override XmlElement ToXml(XmlDocument doc)
		{
			XmlElement el = base.ToXml(doc);

			XmlAttribute attr = doc.CreateAttribute("isDirty");
			attr.Value = IsDirty.ToString();
			el.Attributes.Append(attr);

			attr = doc.CreateAttribute("dimmTime");
			// Stored as the enum's integer so that InitWithXml can parse it back with
			// Int32.TryParse.
			attr.Value = ((int)(DimmTimeSpan)).ToString();
			el.Attributes.Append(attr);

			foreach (SceneItem item in _items)
			{
				XmlElement itemEl = item.ToXml(doc);
				el.AppendChild(itemEl);
			}

			return el;
		}

		public override void InitWithXml(XmlElement element)
		{
			base.InitWithXml(element);
			bool isDirty = false;
			XmlAttribute attr = element.Attributes["isDirty"];
			if (attr != null && !String.IsNullOrEmpty(attr.Value) && bool.TryParse(attr.Value, out isDirty))
			{
				IsDirty = isDirty;
			}

			attr = element.Attributes["dimmTime"];
			int dimmTimeAsInt;
			if (attr != null && !String.IsNullOrEmpty(attr.Value) && Int32.TryParse(attr.Value, out dimmTimeAsInt))
			{
				DimmTimeSpan = (TimeSpanEnum)dimmTimeAsInt;
			}
			// Cleared first, so loading replaces any existing items instead of appending to them.
			Items.Clear();
			foreach (XmlElement itemElement in element.ChildNodes)
			{
				// Only children named exactly "SceneItem" are loaded, each as a plain SceneItem.
				if (itemElement.Name == typeof(SceneItem).Name)
				{
					SceneItem sceneItem = new SceneItem();
					sceneItem.InitWithXml(itemElement);
					Items.Add(sceneItem);
				}
			}
		}
	}
}
