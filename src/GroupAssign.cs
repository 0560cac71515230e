namespace BRATAZO.Dalie64PlugIn
{
	/// <summary>
	/// Values of an ECG's GroupAssign parameter that are no group. Every other value is the group
	/// index itself; the device's group byte uses the same numbers (16 unassigned, 32 the
	/// converter/bank change marker, 0xff free).
	/// </summary>
	public enum GroupAssign
	{
		unused = 16,
		buffer = 32,
		invisible = 0xff
	}
}
