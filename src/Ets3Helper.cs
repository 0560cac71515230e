/*
 * Static helper that reads two host settings once, in the static constructor, and caches them for
 * the process: the default locale id and whether group addresses are formatted with two levels.
 * Both are exposed only through read-only properties. It also registers a named window message and
 * keeps its id. The remaining methods are stateless: one maps a communication-object length code
 * to a size in bits, and one finds the device parameter tied to a communication object's parent
 * parameter.
 */
using System;
using EIBA.Interop.EtecDOM;
using System.Runtime.InteropServices;
using EIBA.Interop.EtecFwk;

namespace BRATAZO.Dalie64PlugIn
{
    public class Ets3Helper
    {
        /// <summary>
        /// Default LCID, set only by ReadLCIDfromEts3 and returned by CurrentRunningEts3Language.
        /// </summary>
        private static uint s_ets3LCID;
        /// <summary>
        /// True when a formatted group address splits into exactly two '/' parts.
        /// </summary>
        private static bool s_twoLevelGroups;
        /// <summary>
        /// Id returned by RegisterWindowMessageA for the named message; kept for the process
        /// lifetime.
        /// </summary>
        private static uint s_windowMessageHotParameter;

        [DllImport(@"User32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        extern static int SendMessageA(
            IntPtr hwnd,
            int message,
            int wparam,
            int lparam
        );

        [DllImport(@"User32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        extern static uint RegisterWindowMessageA(string messageName);

        /// <summary>
        /// If either COM read throws here, the type initializer fails, and every later use of
        /// Ets3Helper throws TypeInitializationException.
        /// </summary>
        static Ets3Helper()
        {
            s_ets3LCID = 0;
            s_twoLevelGroups = false;

            ReadLCIDfromEts3();
            ReadTwoLevelGroupAddresses();
            s_windowMessageHotParameter = RegisterWindowMessageA("ETS3:GETAPPPROC");
        }

        private delegate int GetLifeDeviceConnection(
            IDevice device,
            bool localConnection,
            bool connectionless,
            uint accessKey,
            ref Guid riid,
            out IntPtr deviceManagement
        );

        /// <summary>
        /// Codes 0 to 7 give code plus one bits (3 gives 4), while codes 8 to 14 jump to wider
        /// sizes (9 gives 24). Any other code, including negatives, gives -1, so callers must check
        /// the result.
        /// </summary>
        public static short ConvertCommunicationLengthToSizeInBits(short communicationObjectLength)
        {
            switch (communicationObjectLength)
            {
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
                case 3:
                    return 4;
                case 4:
                    return 5;
                case 5:
                    return 6;
                case 6:
                    return 7;
                case 7:
                    return 8;
                case 8:
                    return 16;
                case 9:
                    return 24;
                case 10:
                    return 32;
                case 11:
                    return 48;
                case 12:
                    return 64;
                case 13:
                    return 80;
                case 14:
                    return 112;
                default:
                    return -1;
            }
        }

        public static uint CurrentRunningEts3Language
        {
            get
            {
                return s_ets3LCID;
            }
        }

        /// <summary>
        /// Matches by reference equality on the parent parameter and returns the first match.
        /// Returns null when no device parameter matches. The cast throws InvalidCastException if
        /// Parent is not an IDevice.
        /// </summary>
        public static IDeviceParameter GetVisibilityParameterFor(IDeviceCommunicationObject deviceCommObject)
        {
            IUIParameter parentParameter = deviceCommObject.CommunicationObject.ParentParameter;
            foreach (IDeviceParameter dp in ((IDevice)deviceCommObject.Parent).DeviceParameters)
            {
                if (dp.Parameter == parentParameter)
                {
                    return dp;
                }
            }
            return null;
        }

        public static bool UsesTwoLevelGroupaddresses
        {
            get
            {
                return s_twoLevelGroups;
            }
        }

        private static void ReadLCIDfromEts3()
        {
            ILocalise localiseObject = new LocaliseClass();
            // Passed as an out argument, so GetDefaultLCID replaces this value rather than using
            // it.
            uint currentLcid = 0x0409;

            localiseObject.GetDefaultLCID(out currentLcid);
            s_ets3LCID = currentLcid;
        }

        private static void ReadTwoLevelGroupAddresses()
        {
            EIBA.Interop.EtecFwk.FormatterParserClass formatter = new EIBA.Interop.EtecFwk.FormatterParserClass();
            // Formats the value 1 as a group address and counts its '/' parts: "0/1" gives 2
            // (true), while "0/0/1" gives 3 (false).
            string formattedAddress = formatter.Format(1, "eteC.GroupAddress", 0);

            s_twoLevelGroups = (formattedAddress.Split('/').Length == 2);
        }

    }
}
