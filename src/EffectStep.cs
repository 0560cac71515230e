/*
 * A scene item that also carries a step duration, kept as a TimeSpanEnum and exposed as its
 * integer value for the XML "time" attribute.
 */
using System;
using System.Xml;
using Bratazo;

namespace BRATAZO.Dalie64PlugIn
{
	public class EffectStep : SceneItem
	{

		#region Properties

		private TimeSpanEnum _timeSpan;

		public TimeSpanEnum TimeSpan
		{
			get
			{
				return (_timeSpan);
			}
			set
			{
				_timeSpan = value;
			}
		}

		public int TimeSpanValue
		{
			get
			{
				return (int)_timeSpan;
			}
			set
			{
				// Any integer is cast without checking that it names a defined member.
				_timeSpan = (TimeSpanEnum)value;
			}
		}

		#endregion

		#region Methods
		public override XmlElement ToXml(XmlDocument doc)
		{
			XmlElement el = base.ToXml(doc);
			XmlAttribute attr = doc.CreateAttribute("time");
			attr.Value = this.TimeSpanValue.ToString();
			el.Attributes.Append(attr);
			return el;
		}

		public override void InitWithXml(XmlElement element)
		{
			base.InitWithXml(element);
			int timeSpan = 0;
			XmlAttribute attr = element.Attributes["time"];
			// A missing or unparsable time leaves the previous duration in place.
			if (attr != null && !String.IsNullOrEmpty(attr.Value) && Int32.TryParse(attr.Value, out timeSpan))
			{
				this.TimeSpanValue = timeSpan;
			}
		}
		#endregion
	}
}
