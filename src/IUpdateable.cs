/*
 * Contract: initialize with a device, then update for any object.
 */
using EIBA.Interop.EtecDOM;

namespace BRATAZO.Dalie64PlugIn
{
    public interface IUpdateable
    {
        void Initialize(IDevice theDevice);
        void UpdateFor(object forThis);
    }
}
