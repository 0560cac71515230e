/*
 * Lets the user edit an IPv4 address in four byte boxes and a port in a fifth, exposed as
 * IPAddress and Port. Each byte box's TextChanged handler rebuilds the cached address by replacing
 * its own octet, then raises IPAdressChanged unless _ignoreEvents is set. The IPAddress setter
 * sets that flag while it fills the boxes, so its own writes raise no event. The port is not
 * cached; Port parses the box text on every read. One KeyDown handler on all five boxes drops
 * non-digit keys.
 */
using System;
using System.Windows.Forms;
using System.Net;

namespace BRATAZO.Dalie64PlugIn
{
    public partial class IPEndpointControl : UserControl
    {
        #region -- construction --

        public IPEndpointControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// True only while the IPAddress setter writes the boxes. It mutes both change events but
        /// does not stop the handlers from rebuilding _ipAddress.
        /// </summary>
        private bool _ignoreEvents;

        #endregion

        /// <summary>
        /// Empty text reads as 0, and so does text TryParse rejects. For example, "70000" is too
        /// large for ushort and reads 0.
        /// </summary>
        public ushort Port
        {
            get
            {
                if (!string.IsNullOrEmpty(this.textBoxPort.Text))
                {
                    ushort port;
                    ushort.TryParse(textBoxPort.Text, out port);
                    return port;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                // Writing 0 empties the box instead of showing "0", so both read back as 0. This
                // setter leaves _ignoreEvents false, so it raises PortChanged.
                this.textBoxPort.Text = (value == 0) ? "" : value.ToString();
            }
        }

        /// <summary>
        /// This field is rebuilt by every byte box's TextChanged, not only by the IPAddress setter;
        /// setting null empties the boxes and keeps it null.
        /// </summary>
        private System.Net.IPAddress _ipAddress;
        public System.Net.IPAddress IPAddress
        {
            get
            {
                return _ipAddress;
            }
            set
            {
                _ipAddress = value;
                if(_ipAddress == null)
                {
                    // Emptied boxes raise no IPAdressChanged and leave no 0.0.0.0 behind.
                    _ignoreEvents = true;
                    textBoxByte1.Text = "";
                    textBoxByte2.Text = "";
                    textBoxByte3.Text = "";
                    textBoxByte4.Text = "";
                    _ignoreEvents = false;
                    _ipAddress = null;
                }
                else
                {
                    _ignoreEvents = true;
                    // Each box whose text changes runs its TextChanged handler, which copies the
                    // stored address and replaces one octet. Because _ipAddress already holds the
                    // new value, it ends unchanged.
                    byte[] addressBytes = _ipAddress.GetAddressBytes();
                    this.textBoxByte1.Text = addressBytes[0].ToString();
                    this.textBoxByte2.Text = addressBytes[1].ToString();
                    this.textBoxByte3.Text = addressBytes[2].ToString();
                    this.textBoxByte4.Text = addressBytes[3].ToString();
                    _ignoreEvents = false;
                }
            }
        }

        #region -- event IPAdressChanged --

        public event EventHandler IPAdressChanged;

        /// <summary>
        /// Text that does not parse as a byte, including empty text, gives octet 0; for example,
        /// "300" fits the three-character box but stores 0. With no address yet, the other octets
        /// start at 0, so typing "10" here gives 10.0.0.0.
        /// </summary>
        private void TextBoxByte1_TextChanged(object sender, EventArgs e)
        {
            byte octet = 0;
            byte.TryParse((sender as TextBox).Text, out octet);

            byte[] addressBytes = _ipAddress == null ? new byte[4] : _ipAddress.GetAddressBytes();
            addressBytes[0] = octet;
            _ipAddress = new IPAddress(addressBytes);

            if(!_ignoreEvents && this.IPAdressChanged != null)
                this.IPAdressChanged.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Same as the first box's handler, for octet index 1.
        /// </summary>
        private void TextBoxByte2_TextChanged(object sender, EventArgs e)
        {
            byte octet = 0;
            byte.TryParse((sender as TextBox).Text, out octet);

            byte[] addressBytes = _ipAddress == null ? new byte[4] : _ipAddress.GetAddressBytes();
            addressBytes[1] = octet;
            _ipAddress = new IPAddress(addressBytes);

            if (!_ignoreEvents && this.IPAdressChanged != null)
                this.IPAdressChanged.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Same as the first box's handler, for octet index 2.
        /// </summary>
        private void TextBoxByte3_TextChanged(object sender, EventArgs e)
        {
            byte octet = 0;
            byte.TryParse((sender as TextBox).Text, out octet);

            byte[] addressBytes = _ipAddress == null ? new byte[4] : _ipAddress.GetAddressBytes();
            addressBytes[2] = octet;
            _ipAddress = new IPAddress(addressBytes);

            if (!_ignoreEvents && this.IPAdressChanged != null)
                this.IPAdressChanged.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Same as the first box's handler, for octet index 3.
        /// </summary>
        private void TextBoxByte4_TextChanged(object sender, EventArgs e)
        {
            byte octet = 0;
            byte.TryParse((sender as TextBox).Text, out octet);

            byte[] addressBytes = _ipAddress == null ? new byte[4] : _ipAddress.GetAddressBytes();
            addressBytes[3] = octet;
            _ipAddress = new IPAddress(addressBytes);

            if (!_ignoreEvents && this.IPAdressChanged != null)
                this.IPAdressChanged.Invoke(this, new EventArgs());
        }

        #endregion
        #region -- event PortChanged --

        public event EventHandler PortChanged;

        /// <summary>
        /// Fires on each keystroke and on the Port setter. The value itself is parsed only when
        /// Port is read.
        /// </summary>
        private void TextBoxPort_TextChanged(object sender, EventArgs e)
        {
            if (!_ignoreEvents && this.PortChanged != null)
                this.PortChanged.Invoke(this, new EventArgs());
        }

        #endregion

        /// <summary>
        /// Key values 48–57 without Shift and the numpad digits pass. Other keys at or above
        /// Keys.Help are suppressed, while lower codes such as Back, Tab, Delete and the arrows
        /// still work.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (!(48 <= e.KeyValue && e.KeyValue <= 57 && !e.Shift)
                && !(Keys.NumPad0 <= e.KeyCode && e.KeyCode <= Keys.NumPad9))  // not a number 
            {
                // A top-row digit pressed with Shift reaches this check and is suppressed, since
                // digit key codes lie above Keys.Help. Numpad digits never get here.
                if (e.KeyCode >= Keys.Help)
                {
                    // suppress all other chars (like '-<+,-.!@#$.. etc.)
                    e.SuppressKeyPress = true;
                }
            }
        }

    }
}
