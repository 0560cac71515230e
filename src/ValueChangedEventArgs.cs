using EIBA.Interop.EtecDOM;
using System;

namespace BRATAZO.Dalie64PlugIn
{
	/// <summary>
	/// Carries the changed device parameter. The public field and the property return the same
	/// reference.
	/// </summary>
	public class ValueChangedEventArgs : EventArgs
	{
		public IDeviceParameter _deviceParamter;

		public ValueChangedEventArgs(IDeviceParameter deviceParameter)
		{
			_deviceParamter = deviceParameter;
		}

		public IDeviceParameter DeviceParamter
		{
			get
			{
				return _deviceParamter;
			}
		}


	}

}
