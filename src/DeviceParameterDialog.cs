/*
 * Connects the host to the plug-in's dialog. SetObjects stores the device the host passes.
 * ShowModal then sets up configuration, tracing and the UI language, copies the device's
 * communication objects and parameters into lists, and rebuilds the shared Dalie64Controller,
 * first from the parameter tree and then from the state saved in the device's ext data. The main
 * dialog runs modally over the host window, and however it ends, the controller's state is
 * serialized and tracing is stopped. SetObjects must run before ShowModal, which reads the device
 * it stored.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

using EIBA.Interop.EtecDOM;
using MELVARIA.DaliControl;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// Entry point the host creates through COM: it hands over the device, then shows the main
    /// dialog; the controller's state is kept in the device's ext data between sessions.
    /// </summary>
    [ComVisible(true)]
    [Guid("9767448E-7E31-4041-8D0F-4A5E40A010BA")]
    [ProgId("BRATAZO.Dalie64PlugIn.DeviceParameterDialog")]
    [ClassInterface(ClassInterfaceType.None)]
    public class DeviceParameterDialog : IDeviceParameterDialogCorrected
    {
        private IDevice _device;

        public void SetObjects(uint cObjects, object[] TheDevice)
        {
            // Only the first object is used and cObjects is not read; a null array, an empty one,
            // or a first object that is not an IDevice leaves the field null.
            _device = (TheDevice != null && TheDevice.Length > 0) ? TheDevice[0] as IDevice : null;
        }

        public void ShowModal(IntPtr hWndOwner)
        {
            Configuration.Instance.Initialize();
            Bratazo.FileTraceListener.Start();
            // The host's language (an LCID) as a two-letter name: 1031 gives "DE".
            Bratazo.LocalizedText.LanguageId = new System.Globalization.CultureInfo((int)Ets3Helper.CurrentRunningEts3Language).TwoLetterISOLanguageName.ToUpper();

            ETSParameter.DeviceExtData = _device as IDeviceExtData;
            var communicationObjects = new List<IDeviceCommunicationObject>();
            foreach (IDeviceCommunicationObject communicationObject in _device.DeviceCommunicationObjects)
            {
                communicationObjects.Add(communicationObject);
            }
            ETSParameter.DeviceCommunicationObjects = communicationObjects;

            var parameters = new List<IDeviceParameter>();
            foreach (IDeviceParameter parameter in _device.DeviceParameters)
            {
                parameters.Add(parameter);
            }
            ETSParameter tree = ETSParameter.Create(parameters);
            // Clear comes first so nothing from an earlier session stays in the singleton, and the
            // saved XML below is then applied on top of what the tree built.
            Dalie64Controller.Instance.Clear();
            Dalie64Controller.Instance.Initialize(tree);

            // The state saved by the last session is UTF-16 XML (see Dalie64Controller.Serialize).
            byte[] data = ETSParameter.Data;
            if (data != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(System.Text.Encoding.Unicode.GetString(data));
                Dalie64Controller.Instance.Initialize(doc.DocumentElement);
            }

            NativeWindow owner = null;
            if (hWndOwner != IntPtr.Zero)
            {
                owner = new NativeWindow();
                owner.AssignHandle(hWndOwner);
            }
            try
            {
                using (MainDialog dialog = new MainDialog(_device))
                {
                    dialog.ShowDialog(owner);
                }
            }
            finally
            {
                // This runs even when the dialog throws, so the owner wrapper is detached from the
                // host window without destroying it, the controller state is still serialized and
                // tracing is stopped.
                if (owner != null)
                {
                    owner.ReleaseHandle();
                }
                Dalie64Controller.Instance.Serialize();
                Bratazo.FileTraceListener.Stop();
            }
        }
    }
}
