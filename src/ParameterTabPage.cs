/*
 * Shows device parameters as rows of a label and an editor on a tab page, and writes edits back
 * into the parameters. Assigning DependentParameters rebuilds every row through SetControls. Each
 * editor's Tag holds its IDeviceParameter, so the shared Control_Changed handler knows which
 * parameter changed. Control_Changed may first show a Yes/No warning when a matching communication
 * object already has associations. On No it rebuilds the rows, which discards the edit; otherwise
 * it stores the new value and raises ValueChanged. PageParameter only supplies the tab caption.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using EIBA.Interop.EtecDOM;

namespace BRATAZO.Dalie64PlugIn
{
    public class ParameterTabPage : TabPage
    {
        #region Members

        private IContainer components;

        private IDeviceParameter _pageParameter = null;
        private IDeviceParameter[] _dependentParameters = null;

        #endregion
        #region Event Handling

        /// <summary>
        /// Raised after Control_Changed has stored a new value, with the changed parameter in the
        /// event args.
        /// </summary>
        public event ValueChangedEventHandler ValueChanged;

        #region Delegates

        public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);

        #endregion

        #endregion
        #region Constructor & Destructor

        public ParameterTabPage()
            : base()
        {
            InitializeComponent();
        }

        public ParameterTabPage(string text)
            : base(text)
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ParameterTabPage
            // 
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.ResumeLayout(false);

        }

        #endregion
        #region Properties

        public IDeviceParameter PageParameter
        {
            get => this._pageParameter;
            // Setting null keeps the previous tab caption, because Text is only updated for a
            // non-null parameter.
            set
            {
                this._pageParameter = value;
                if (this._pageParameter != null)
                {
                    this.Text = _pageParameter.Description;
                }
            }
        }

        public IDeviceParameter[] DependentParameters
        {
            get => this._dependentParameters;
            // Every assignment rebuilds the page at once. The array must be non-null, because
            // SetControls enumerates it without a check.
            set
            {
                this._dependentParameters = value;

                SetControls();
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Sets the controls, displaying filtered parameters.
        /// </summary>
        private void SetControls()
        {
            using (new WaitCursor())
            {
                // Clearing first means each call, including the rebuild that undoes an edit in
                // Control_Changed, draws the rows from the parameters' current values.
                this.Controls.Clear();

                // Rows are 14 + 12 = 26 px apart. The widget starts at x = 10 + 320 + 12 = 342, 3
                // px above its label. For example, the first row has its label at y = 10 and its
                // widget at y = 7; the second has its label at y = 36.
                Size labelSize = new Size(320, 14);
                Size widgetSize = new Size(220, 20);
                int distance = 12;
                Point location = new Point(10, 10);

                // Invisible parameters get no row and do not move location, so visible rows stay
                // packed. A base type other than the three handled gets a label but no editor and
                // no Tag.
                foreach (IDeviceParameter dPar in _dependentParameters)
                {
                    Label descLabel;
                    IParameterType parType;
                    Point widgetLocation;
                    Control ctl = null;

                    if (dPar.Visible)
                    {
                        #region Create and position Label
                        descLabel = new Label();
                        descLabel.Text = dPar.Parameter.Description;
                        descLabel.Location = location;
                        descLabel.Size = labelSize;

                        this.Controls.Add(descLabel);
                        #endregion
                        #region Create and position Widget
                        widgetLocation = new Point(location.X + labelSize.Width + distance, location.Y - 3);
                        location.Y += labelSize.Height + distance;

                        parType = dPar.Parameter.ParameterType;

                        switch (parType.BaseType)
                        {
                            #region EtecBaseType.COMBOBOX, EtecBaseType.RADIOBUTTONS
                            case EIBA.Interop.EtecDOM.EtecBaseType.COMBOBOX:
                            case EIBA.Interop.EtecDOM.EtecBaseType.RADIOBUTTONS:
                                int indexToSet;
                                ctl = new ComboBox();
                                ctl.Size = widgetSize;
                                ctl.Location = widgetLocation;
                                // The GroupAssign parameter is shown but cannot be changed.
                                if (dPar.Name == "GroupAssign") ctl.Enabled = false;
                                foreach (IParameterEnumValue enumValue in (IParameterEnumValues)parType.ParameterEnumValues)
                                {
                                    indexToSet = (ctl as ComboBox).Items.Add(enumValue.DisplayedValue);    // normal Case - Display it

                                    // Each entry whose RealValue equals the current value selects
                                    // its index, so with duplicates the last match wins, and with
                                    // no match the box starts unselected. Selection happens before
                                    // SelectedIndexChanged is attached, so filling the box does
                                    // not call Control_Changed.
                                    if (Convert.ToInt32(dPar.Value) == enumValue.RealValue)
                                    {
                                        (ctl as ComboBox).SelectedIndex = indexToSet;
                                    }
                                }

                                (ctl as ComboBox).SelectedIndexChanged += new EventHandler(this.Control_Changed);
                                (ctl as ComboBox).DropDownStyle = ComboBoxStyle.DropDownList;

                                this.Controls.Add(ctl);
                                break;
                            #endregion
                            #region EtecBaseType.NUMERIC_UPDOWN, EtecBaseType.NUMERIC_BOX
                            case EIBA.Interop.EtecDOM.EtecBaseType.NUMERIC_UPDOWN:
                            case EIBA.Interop.EtecDOM.EtecBaseType.NUMERIC_BOX:
                                // Minimum and Maximum are set before Value, which must lie between
                                // them or NumericUpDown throws ArgumentOutOfRangeException.
                                // ValueChanged is attached only after the initial value is set, so
                                // that value raises no change.
                                ctl = new NumericUpDown();
                                ctl.Size = widgetSize;
                                ctl.Location = widgetLocation;
                                (ctl as NumericUpDown).Minimum = Convert.ToInt32(parType.MinimumValue);
                                (ctl as NumericUpDown).Maximum = Convert.ToInt32(parType.MaximumValue);

                                this.Controls.Add(ctl);

                                (ctl as NumericUpDown).Value = Convert.ToDecimal(dPar.Value);
                                (ctl as NumericUpDown).ValueChanged += new EventHandler(this.Control_Changed);
                                break;
                            #endregion
                            #region EtecBaseType.EDITBOX
                            case EIBA.Interop.EtecDOM.EtecBaseType.EDITBOX:
                                // MaxLength is SizeInBits / 8 characters; for example, 112 bits
                                // allow 14. Under 8 bits this gives 0, which TextBox treats as its
                                // default limit. Validated fires when focus leaves the box, not on
                                // each keystroke.
                                ctl = new TextBox();
                                ctl.Size = widgetSize;
                                ctl.Location = widgetLocation;

                                (ctl as TextBox).MaxLength = parType.SizeInBits / 8;

                                this.Controls.Add(ctl);

                                (ctl as TextBox).Text = Convert.ToString(dPar.Value);
                                (ctl as TextBox).Validated += new EventHandler(this.Control_Changed);
                                break;
                                #endregion
                        }
                        #endregion

                        // Control_Changed reads this Tag to find the parameter; labels carry no
                        // Tag.
                        if (ctl != null) ctl.Tag = dPar;
                    }
                }
            }
        }

        #endregion
        #region Event Handler

        // Delegate the event by invoking it.
        protected virtual void OnValueChanged(ValueChangedEventArgs e)
        {
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, e);
            }
        }

        private void Control_Changed(object sender, EventArgs e)
        {
            // The sender is expected to be an editor built by SetControls, whose Tag holds an
            // IDeviceParameter.
            IDeviceParameter dParameter = (IDeviceParameter)(sender as Control).Tag;

            // Check if group addresses are already used in the overwritten group and warn the user if that's the case.
            foreach (IDeviceCommunicationObject dco in ETSParameter.DeviceCommunicationObjects)
            {
                // A warning is due only for a visible communication object whose parent parameter
                // has the same StdText, that has at least one association, and whose
                // ParentParameterValue differs from the parameter's still unchanged Value.
                if (dco.CommunicationObject.ParentParameter.StdText == dParameter.Parameter.StdText &&
                    dco.Visible &&
                    ((IAssociations)dco.Associations).Count > 0 &&
                    dco.CommunicationObject.ParentParameterValue != dParameter.Value)
                {
                    if (MessageBox.Show(Form.ActiveForm, 
                        Bratazo.LocalizedText.Get("MSGBOX_TEXT_DELETEGROUPADDRESS", "Bei dieser Änderung werden bereits verknüpfte Gruppenadressen gelöscht!\nMöchten Sie fortfahren?"), 
                        Bratazo.LocalizedText.Get("MSGBOX_TITLE_WARNING", "Warnung"), 
                        MessageBoxButtons.YesNo, 
                        MessageBoxIcon.Warning) == DialogResult.No)
                    {
                        // Value has not been written yet, so rebuilding puts the editor back to
                        // the stored value and no ValueChanged is raised.
                        SetControls();
                        return;
                    }
                    // After Yes, the loop stops, so the user is asked at most once per change.
                    break;
                }
            }

            #region set the Value of the Parameter to the matching Control

            // A TextBox stores its text, a NumericUpDown its decimal Value, and a ComboBox the
            // RealValue of the entry whose displayed text is selected.
            if (sender is TextBox)
            {
                dParameter.Value = (sender as TextBox).Text;
            }
            else if (sender is NumericUpDown)
            {
                dParameter.Value = (sender as NumericUpDown).Value;
            }
            else if (sender is ComboBox)
            {
                IParameterEnumValue enumVal = this.GetParameterEnumValueForParameterAndDisplayedValue(dParameter, (string)(sender as ComboBox).SelectedItem);

                dParameter.Value = enumVal.RealValue;
            }

            #endregion

            this.OnValueChanged(new ValueChangedEventArgs(dParameter));
        }

        #endregion
        #region Methods

        /// <summary>
        /// Returns the first enum value whose DisplayedValue equals the text, so with duplicate
        /// texts the earliest wins; returns null when none match.
        /// </summary>
        private IParameterEnumValue GetParameterEnumValueForParameterAndDisplayedValue(IDeviceParameter parameter, string displayedValue)
        {
            foreach (IParameterEnumValue pev in (IParameterEnumValues)parameter.Parameter.ParameterType.ParameterEnumValues)
            {
                if (pev.DisplayedValue == displayedValue)
                {
                    return pev;
                }
            }

            return null;
        }

        #endregion
    }
}
