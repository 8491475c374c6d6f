/*
 * Binds the ramp-up and ramp-down values of one ramp element, chosen by ele, to Parm defaults
 * whose SPNs come in blocks of 5 per element. Setting ele re-raises both properties. With the 255
 * sentinel the getters return 0 and the setters store nothing.
 */
using System.ComponentModel.Composition;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    /// <summary>
    /// Block Function View Model
    /// </summary>
    [Export]
    public class RampBViewModel : InformationViewModel
    {
        private int _ele = 255;
        /// <summary>
        /// Valid indexes are 0 to 50; any other value becomes 255.
        /// </summary>
        private readonly int _MaxElements = 51;
        public int ele
        {
            get { return _ele; }
            set
            {
                if (value < 0 || value > _MaxElements - 1) value = 255;
                _ele = value;
                FirePropertyChanged("RampRampUp");
                FirePropertyChanged("RampRampDown");
            }
        }

        public uint RampRampUp
        {
            get
            {
                if (_ele != 255)
                {
                    // Ramp up sits at 6003 plus five times the element, so element 10 reads 6053
                    // here and 6054 for ramp down.
                    Parm p = GetAndMonitorParameter((SPN)(6003 + _ele * 5), "RampRampUp");
                    if (p != null)
                        return (uint)p.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(6003 + _ele * 5), "RampRampUp");
                    if (p != null)
                    {
                        // Writes are checked against the parameter's own low and high limits
                        // before the store.
                        CheckLimits(value, p.LowLimit, p.HighLimit);
                        p.DefaultValue = value;
                    }
                }
            }
        }
        public uint RampRampDown
        {
            get
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(6004 + _ele * 5), "RampRampDown");
                    if (p != null)
                        return (uint)p.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(6004 + _ele * 5), "RampRampDown");
                    if (p != null)
                    {
                        CheckLimits(value, p.LowLimit, p.HighLimit);
                        p.DefaultValue = value;
                    }
                }
            }
        }
    }
}
