/*
 * Extends ECG with a link to its ETSECG object, a set of device state flags, a localized fallback
 * name, and a group setter that maps the unused group value to the unassigned group. Two DeviceECG
 * values compare equal through == when their Index and GroupIndex match, not only when they are
 * the same object.
 */
using System;
using EIBA.Interop.EtecFwk;
using EIBA.Interop.EtecDOM;
using Bratazo;
using Bratazo.Diagnostics;

namespace BRATAZO.Dalie64PlugIn
{
    public class DeviceECG : ECG
    {
        /// <summary>
        /// Flags can be combined; OK is the empty set, so State == OK means that no error or
        /// lifetime bit is set.
        /// </summary>
        [Flags]
        public enum DeviceStates
        {
            OK = 0x00,
            ErrorLamp = 0x01, // Bit0 = 1 = reports ErrorlampData (stateCoAdr+3)
            ErrorECG = 0x02, // Bit1 = 1 = Error reported in stateCoAdr+2
            ErrorConverter = 0x04, // Bit2 = 1 = Error reported in stateCoAdr+4
            Lifetime = 0x08, // Bit3 = 1 = reports LifetimeData in stateCoAdr+1
        }
        private ETSECG _ETSECG = null;
        private DeviceStates _state = DeviceStates.OK;

        public DeviceECG(int index) : base(index)
        {
        }

        /// <summary>
        /// Copies the name, description, group, ETSECG link and type but not State, so the copy
        /// starts as OK.
        /// </summary>
        public DeviceECG(DeviceECG ecg) : base(ecg.Index)
        {
            // Reading ecg.Name gives the generated fallback when the source has no name, so the
            // copy stores that text as a real name.
            Name = ecg.Name;
            Description = ecg.Description;
            GroupIndex = ecg.GroupIndex;
            ETSECG = ecg.ETSECG;
            Type = ecg.Type;
        }

        public override string Name
        {
            get
            {
                if (string.IsNullOrEmpty(base.Name))
                {
                    // Example: an unnamed ECG with Number 3 shows as the localized "ECG" text
                    // followed by " 3".
                    return string.Format("{0} {1}", LocalizedText.Get("ECG"), Number);
                }
                return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }

        public ETSECG ETSECG
        {
            get { return _ETSECG; }
            set { _ETSECG = value; }
        }
        public DeviceStates State
        {
            get { return _state; }
            set { _state = value; }
        }

        public override int GroupIndex
        {
            get
            {
                return base.GroupIndex;
            }
            set
            {
                // A value set through this property is never stored as GroupAssign.unused; it
                // becomes Group.GROUP_UNASSIGNED.
                if (value == (int)GroupAssign.unused) 
                    base.GroupIndex = Group.GROUP_UNASSIGNED;
                else
                    base.GroupIndex = value;
            }
        }

        public static bool operator ==(DeviceECG a, DeviceECG b)
        {
            if (object.ReferenceEquals(a, b))
            {
                return true;
            }
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }
            // When both operands are non-null, only the index and the group decide equality; name,
            // type, state and ETSECG are ignored.
            return a.Index == b.Index && a.GroupIndex == b.GroupIndex;
        }

        public static bool operator !=(DeviceECG a, DeviceECG b)
        {
            return !(a == b);
        }
    }
}
