/*
 * Event data carrying one device parameter, set in the constructor and read through
 * DeviceParameter.
 */
using EIBA.Interop.EtecDOM;
using System;

namespace BRATAZO.Dalie64PlugIn
{
	public class ValueChangedEventArgs : EventArgs
	{
		public IDeviceParameter _deviceParameter;

		public ValueChangedEventArgs(IDeviceParameter deviceParameter)
		{
			_deviceParameter = deviceParameter;
		}

		public IDeviceParameter DeviceParameter
		{
			get
			{
				return _deviceParameter;
			}
		}


	}

}
