using System;
using System.Collections.Generic;

namespace BRATAZO.Dalie64PlugIn
{
	/// <summary>
	/// ECG Group
	/// </summary>
	public class Group : ControllerItem
	{
		public static int GROUP_UNASSIGNED = -1;	// group unassigned, ECG do not with this group

		private static int DCO_STARTINDEX = 23;		// the index of the groups Description DCO
		private static int DCO_LENGTH = 9;			// the range of the group, length of DCO

		ETSParameter _etsParameter;											// group object owned ETSParameter show the parameters.
		List<ECG> _ecgs = new List<ECG>();									// ECGs associated with this group.


		#region Constructors


		/// <summary>
		/// Creates a new group.
		/// </summary>
		public Group(int index)
			: base(index)
		{
		}


		#endregion


		#region Public Properties

		/// <summary>
		/// ETS parameter this control is associated with.
		/// </summary>
		public ETSParameter ETSParameter
		{
			get { return _etsParameter; }
			set { _etsParameter = value; }
		}

		/// <summary>
		/// ECGs associated with this group
		/// </summary>
		public ECG[] ECGs
		{
			// don't edit the ECGArray directly to avoid breaking relationships.
			get { return _ecgs.ToArray(); }
		}

		/// <summary>
		/// Group Name, it is name of parameter in the ETS.
		/// </summary>
		public override string Name
		{
			get
			{
				// Loaded once while null, from the parameter description or else the device
				// parameter name. The result is then cached, so later parameter changes are not
				// picked up.
				if (base.Name == null && this._etsParameter != null)
				{
					if (!string.IsNullOrEmpty(this._etsParameter.DeviceParameter.Parameter.Description))
						base.Name = this._etsParameter.DeviceParameter.Parameter.Description;
					else
						base.Name = this._etsParameter.DeviceParameter.Name;
				}
				return base.Name;
			}
			set
			{
				base.Name = value;
			}
		}

		/// <summary>
		/// Group Description, which is associated with the DCO associated with the PageParameter(page selector) of the ETS
		/// </summary>
		public override string Description
		{
			get
			{
				// Stops at the first page parameter. If it is not text, the description stays null
				// and is retried on the next read.
				if (base.Description == null && this._etsParameter != null)
				{
					foreach (ETSParameter etsParam in _etsParameter.Children)
					{
						if (etsParam.DeviceParameter.Parameter.IsPageParameter)
						{
							if (etsParam.DeviceParameter.Parameter.ParameterType.BaseType == EIBA.Interop.EtecDOM.EtecBaseType.etbtText)
								base.Description = System.Convert.ToString(etsParam.DeviceParameter.Value);
							break;
						}
					}
				}
				return base.Description;
			}
			set
			{
				// Writes through to the first text page parameter and to this group's description
				// communication objects.
				base.Description = value;
				if (this._etsParameter != null)
				{
					foreach (ETSParameter etsParam in _etsParameter.Children)
					{
						if (etsParam.DeviceParameter.Parameter.IsPageParameter &&
							 etsParam.DeviceParameter.Parameter.ParameterType.BaseType == EIBA.Interop.EtecDOM.EtecBaseType.etbtText)
						{
							etsParam.DeviceParameter.Value = base.Description;
							break;
						}
					}
				}
				// For example, Index 2 gives a start of 23 + 2 * 9 = 41, so objects 41 through 49
				// get the description.
				if (ETSParameter.DeviceCommunicationObjects != null)
				{
					// The group's Description DCOs span DCO_LENGTH numbers from its start index
					int iStartIndex = DCO_STARTINDEX + Index * DCO_LENGTH;
					foreach (EIBA.Interop.EtecDOM.IDeviceCommunicationObject dco in ETSParameter.DeviceCommunicationObjects)
					{
						if (dco.CommunicationObjectNumber < iStartIndex) continue;
						// The early exit relies on the objects being enumerated in ascending
						// number order.
						if (dco.CommunicationObjectNumber >= iStartIndex + DCO_LENGTH) break;
						dco.Description = value;
					}
				}
			}
		}

		#endregion


		#region Public Methods

		/// <summary>
		/// Adds a new ECG to this group.
		/// </summary>
		/// <param name="ecg">ECG to add</param>
		public void AddECG(ECG ecg)
		{
			if (ecg == null) return;
			// Detaching from the previous group first keeps each ECG in one group only. Re-adding
			// to the same group moves it to the end.
			if (ecg.Group != null)
			{
				ecg.Group.RemoveECG(ecg);
			}
			_ecgs.Add(ecg);
			ecg.Group = this;
		}


		/// <summary>
		/// Removes an ECG from this group.
		/// </summary>
		/// <param name="ecg">ECG to remove</param>
		public void RemoveECG(ECG ecg)
		{
			// An ECG that is not in this group keeps its Group reference.
			if (ecg == null || !_ecgs.Contains(ecg)) return;
			_ecgs.Remove(ecg);
			ecg.Group = null;
		}
		#endregion

	}
}
