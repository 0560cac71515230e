/*
 * Contract for objects that expose a ContentView.
 */
using EIBA.Interop.EtecDOM;

namespace BRATAZO.Dalie64PlugIn
{
    interface IContent
    {
        ContentView ContentView
        {
            get;
        }
    }
}
