/*
 * Binds the settings of one PID element, chosen by ele, to parameters whose SPNs are laid out in
 * blocks of 11 per element starting at 9004. Each property reads or writes a Parm DefaultValue,
 * and most writes are limit-checked. PID_Mode drives an integral-window state: mode 1 turns it on.
 * While the window is off, IntegralOn and IntegralHold are forced to fixed values on read.
 * Changing ele or the mode re-raises notification for the dependent properties.
 */
using System.ComponentModel.Composition;
using System.Windows;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    /// <summary>
    /// Block Function View Model
    /// </summary>
    [Export]
    public class PID_BViewModel : InformationViewModel
    {
        /// <summary>
        /// 255 means no element. The parameter getters then return 0, or 65535 for IntegralOn.
        /// </summary>
        private int _ele = 255;
        /// <summary>
        /// Valid element indexes are 0 to 22; any other value set through ele becomes 255.
        /// </summary>
        private readonly int _MaxElements = 23;
        public int ele
        {
            get { return _ele; }
            set
            {
                if (value < 0 || value > _MaxElements - 1) value = 255;
                _ele = value;
                FirePropertyChanged("ProportionalGain");
                FirePropertyChanged("IntegralGain");
                FirePropertyChanged("DerivativeGain");
                FirePropertyChanged("WindupGuard");
                FirePropertyChanged("PID_Mode");
                FirePropertyChanged("IntegralCheckboxVisibility");
                FirePropertyChanged("IsIntegralWindowOn");
                FirePropertyChanged("IntegralWindowVisibility");
                FirePropertyChanged("IntegralOn");
                FirePropertyChanged("IntegralHold");
            }
        }

        public int ProportionalGain
        {
            get
            {
                if (_ele != 255)
                {
                    // Each element owns 11 SPNs. Element 2 uses 9026 for the proportional gain,
                    // 9027 integral, 9028 derivative, 9029 mode, 9030 windup guard, 9031
                    // IntegralOn and 9032 IntegralHold.
                    Parm p = GetAndMonitorParameter((SPN)(9004 + _ele * 11), "ProportionalGain");
                    if (p != null)
                        return (int)p.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(9004 + _ele * 11), "ProportionalGain");
                    if (p != null)
                    {
                        CheckLimits(value, p.LowLimit, p.HighLimit);
                        p.DefaultValue = value;
                    }
                }
            }
        }
        public int IntegralGain
        {
            get
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(9005 + _ele * 11), "IntegralGain");
                    if (p != null)
                        return (int)p.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(9005 + _ele * 11), "IntegralGain");
                    if (p != null)
                    {
                        CheckLimits(value, p.LowLimit, p.HighLimit);
                        p.DefaultValue = value;
                    }
                }
            }
        }
        public int DerivativeGain
        {
            get
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(9006 + _ele * 11), "DerivativeGain");
                    if (p != null)
                        return (int)p.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(9006 + _ele * 11), "DerivativeGain");
                    if (p != null)
                    {
                        CheckLimits(value, p.LowLimit, p.HighLimit);
                        p.DefaultValue = value;
                    }
                }
            }
        }
        public int WindupGuard
        {
            get
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(9008 + _ele * 11), "WindupGuard");
                    if (p != null)
                        return (int)p.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(9008 + _ele * 11), "WindupGuard");
                    if (p != null)
                    {
                        CheckLimits(value, p.LowLimit, p.HighLimit);
                        p.DefaultValue = value;
                    }
                }
            }
        }
        public int PID_Mode
        {
            get
            {
                Parm p = _ele != 255 ? GetAndMonitorParameter((SPN)(9007 + _ele * 11), "PID_Mode") : null;
                if (p != null)
                {
                    // Reading normalises the stored mode, writing back 0 for anything outside 0 to
                    // 2.
                    if (p.DefaultValue < 0 || p.DefaultValue > 2) p.DefaultValue = 0;
                    return (int)p.DefaultValue;
                }
                return 0;
            }
            set
            {
                Parm p = _ele != 255 ? GetAndMonitorParameter((SPN)(9007 + _ele * 11), "PID_Mode") : null;
                if (p != null)
                {
                    // Only 1 and 2 are stored as given; any other value, such as 5 or -1, stores
                    // 0.
                    p.DefaultValue = (byte)(value > 0 && value < 3 ? value : 0);
                    FirePropertyChanged("IsIntegralWindowOn");
                }
            }
        }
        public bool IsIntegralWindowOn
        {
            // The window is on only in mode 1; mode 2 counts as off.
            get { return PID_Mode == 1; }
            set
            {
                // Clearing the flag sets mode 0 even when the mode was 2.
                PID_Mode = value ? 1 : 0;
                // The window-dependent properties and the mode itself are re-raised so bindings
                // see the new state.
                FirePropertyChanged("IntegralWindowVisibility");
                FirePropertyChanged("IntegralOn");
                FirePropertyChanged("IntegralHold");
                FirePropertyChanged("PID_Mode");
            }
        }

        public Visibility IntegralCheckboxVisibility
        {
            // Visible in modes 0 and 1, collapsed in mode 2.
            get { return PID_Mode < 2 ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility IntegralWindowVisibility
        {
            get { return IsIntegralWindowOn ? Visibility.Visible : Visibility.Collapsed; }
        }

        public int IntegralOn
        {
            get
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(9009 + _ele * 11), "IntegralOn");
                    if (p != null)
                    {
                        // While the window is off, the stored value is overwritten with 65535 and
                        // 65535 is returned, so reading also resets the parameter.
                        if (IsIntegralWindowOn) return (int)p.DefaultValue;
                        p.DefaultValue = 65535;
                    }
                }
                return 65535;
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(9009 + _ele * 11), "IntegralOn");
                    // Writes happen only while the window is on; otherwise the assignment is
                    // ignored.
                    if (p != null && IsIntegralWindowOn)
                    {
                        if (IsIntegralWindowOn)
                        {
                            CheckLimits(value, p.LowLimit, p.HighLimit);
                            p.DefaultValue = value;
                        }
                        else
                            p.DefaultValue = 65535;
                    }
                }
            }
        }
        public int IntegralHold
        {
            get
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(9010 + _ele * 11), "IntegralHold");
                    if (p != null)
                    {
                        // With the window off, reading writes 0 back and returns 0.
                        if (IsIntegralWindowOn) return (int)p.DefaultValue;
                        p.DefaultValue = 0;
                    }
                }
                return 0;
            }
            set
            {
                Parm p = GetAndMonitorParameter((SPN)(9010 + _ele * 11), "IntegralHold");
                if (p != null)
                {
                    // With the window off, the setter stores 0 whatever value was given.
                    if (IsIntegralWindowOn)
                    {
                        CheckLimits(value, p.LowLimit, p.HighLimit);
                        p.DefaultValue = value;
                    }
                    else p.DefaultValue = 0;
                }
            }
        }
    }
}
