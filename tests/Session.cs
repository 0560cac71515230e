using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using BRATAZO.Dalie64PlugIn;
using EIBA.Interop.EtecDOM;
using EtsStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The plug-in's state for a device as the host example builds it, set up as the start does,
    /// with a fresh gateway stand-in reached over IP (loopback, no bus) or over the bus path only.
    /// </summary>
    public sealed class Session : IDisposable, IProgressIndicator
    {
        public readonly Device Device = HostExample.Program.CreateDevice();
        public readonly Gateway Gateway = new Gateway(null);
        public readonly List<int> Progress = new List<int>();
        private Form _form;

        public Session(bool ip = false)
        {
            ETSParameter.DeviceExtData = Device;
            ETSParameter.DeviceCommunicationObjects = Device.CommunicationObjects.Cast<IDeviceCommunicationObject>().ToList();
            Controller.Clear();
            Controller.Initialize(ETSParameter.Create(Device.Parameters.Cast<IDeviceParameter>().ToList()));
            if (ip)
            {
                Gateway.Start(0);
                Controller.IP = IPAddress.Loopback;
                Controller.Port = (ushort)Gateway.Port;
                Controller.IPEnabled = true;
            }
            else
            {
                Device.Gateway = Gateway;
            }
        }

        public Dalie64Controller Controller
        {
            get { return Dalie64Controller.Instance; }
        }

        public DeviceConnection Connect()
        {
            return new IPDeviceConnection(Controller.IPEnabled ? Controller.IP : null, Controller.Port, IntPtr.Zero, Device);
        }

        /// <summary>
        /// Puts ECGs on the gateway's sync table: pairs of (address, type byte, group byte).
        /// </summary>
        public void SeedSync(params int[] entries)
        {
            byte[] sync = Enumerable.Repeat((byte)0xff, 128).ToArray();
            for (int i = 0; i < entries.Length; i += 3)
            {
                sync[2 * entries[i]] = (byte)entries[i + 1];
                sync[2 * entries[i] + 1] = (byte)entries[i + 2];
            }
            Gateway.Write(202, 1, 64, sync);
        }

        public static IDeviceParameter Param(ETSECG ecg, string name)
        {
            return ecg.ETSParameter.GetDeviceParameter().First(p => p.Name == name);
        }

        /// <summary>
        /// Calls a view's own (private) handler or job, as its buttons and menus do.
        /// </summary>
        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(target, args);
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>
        /// Shows a content view in a form of its own, as the main dialog does.
        /// </summary>
        public T Show<T>(T view) where T : ContentView
        {
            _form = new Form { Size = new System.Drawing.Size(900, 600) };
            view.Dock = DockStyle.Fill;
            view.Device = Device;
            view.ProgressIndicator = this;
            _form.Controls.Add(view);
            _form.Show();
            view.ViewDidAppear();
            Application.DoEvents();
            return view;
        }

        public void SetProgressValue(int value)
        {
            Progress.Add(value);
        }

        public void SetProgressText(string value)
        {
        }

        public void ResetProgressIndicator()
        {
        }

        public void Dispose()
        {
            if (_form != null)
            {
                _form.Dispose();
            }
            Gateway.Dispose();
        }
    }
}
