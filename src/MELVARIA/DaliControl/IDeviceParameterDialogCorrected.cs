using System;
using System.Runtime.InteropServices;

namespace MELVARIA.DaliControl
{
    /// <summary>
    /// COM declaration that takes an array of objects with an explicit length. SizeParamIndex = 0
    /// tells the marshaller that cObjects gives the array length.
    /// </summary>
    [Guid("9E81CEC9-B33D-4E4D-B035-B1A26112A53C")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDeviceParameterDialogCorrected // (this interface is only to have a version that is correctly marshalled)
    {
        void SetObjects(uint cObjects, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.IUnknown, SizeParamIndex = 0)] object[] TheDevice);
        void ShowModal(IntPtr hWndOwner);
    }       
}
