/*
 * A controller item used as the delay entry of an effect. It is always built with index 0 and
 * supplies a localized default name.
 */
using System;
using Bratazo;

namespace BRATAZO.Dalie64PlugIn
{
    public class EffectDelay : ControllerItem
    {
        public EffectDelay()
            : base(0)
        {
        }

        public override string Name
        {
            get
            {
                // The default is stored in base.Name on first read, so later reads return it
                // unless a non-empty name is set.
                if (String.IsNullOrEmpty(base.Name))
                {
                    base.Name = LocalizedText.Get("TREENODE_DELAY", "Delay");
                }
                return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }
    }
}
