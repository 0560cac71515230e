/*
 * A toolbar item hosting a panel with an enable checkbox and an IP endpoint editor. It exposes the
 * checkbox state, port and address as properties, and re-raises each child's change event with
 * itself as sender, so handlers see the toolbar item.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Net;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Bratazo;

namespace BRATAZO.Dalie64PlugIn
{
	[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.All)]
	public class ToolStripDeviceAddress : ToolStripControlHost
	{
		private FlowLayoutPanel _flPanel;
		private CheckBox _checkBox;
		private IPEndpointControl _ipControl;

		public ToolStripDeviceAddress()
			: base(new FlowLayoutPanel())
		{
			// The base class created the panel, so the hosted Control is cast back to reach it.
			_flPanel = (FlowLayoutPanel)this.Control;
			_flPanel.BackColor = Color.Transparent;
			_flPanel.Dock = DockStyle.Fill;


			_checkBox = new CheckBox();
			_checkBox.Size = new Size(15, 20);
			_checkBox.Checked = false;
			_checkBox.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
			_flPanel.Controls.Add(_checkBox);

			_ipControl = new IPEndpointControl();
			_flPanel.Controls.Add(_ipControl);

			this.ToolTipText = LocalizedText.Get("TOOLSTRIP_ADDRESS_TOOLTIPTEXT", "Device Adress");
			_ipControl.IPAdressChanged += new EventHandler(IpControl_IPAdressChanged);
			_ipControl.PortChanged += new EventHandler(IpControl_PortChanged);
		}

		void CheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (IPEnabledChanged != null)
			{
				// Passes this item rather than the checkbox as sender; CheckedChanged fires only
				// on an actual change, including one made through IPEnabled.
				IPEnabledChanged(this, e);
			}
		}

		void IpControl_PortChanged(object sender, EventArgs e)
		{
			if (PortChanged != null)
			{
				PortChanged(this, e);
			}
		}

		void IpControl_IPAdressChanged(object sender, EventArgs e)
		{
			if (IPAdressChanged != null)
			{
				IPAdressChanged(this, e);
			}
		}

		public event EventHandler IPAdressChanged;
		public event EventHandler PortChanged;
		public event EventHandler IPEnabledChanged;

		public bool IPEnabled
		{
			get
			{
				return _checkBox.Checked;
			}
			set
			{
				_checkBox.Checked = value;
			}
		}

		public UInt16 Port
		{
			get
			{
				// The port and address live in the editor control; this item keeps no copy of
				// them.
				return _ipControl.Port;
			}
			set
			{
				_ipControl.Port = value;
			}
		}

		public System.Net.IPAddress IPAddress
		{
			get
			{
				return _ipControl.IPAddress;
			}
			set
			{
				_ipControl.IPAddress = value;
			}
		}
	}
}
