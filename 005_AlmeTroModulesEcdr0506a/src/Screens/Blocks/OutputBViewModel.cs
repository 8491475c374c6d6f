/*
 * Exposes the settings of one output element, chosen by ele, as bindable properties. Each property
 * reads or writes the DefaultValue of a Parm found by an SPN derived from the element index.
 * Setting ele re-raises change notification for the dependent properties so bindings re-read for
 * the new element. PWM_Mode and CustomPID share one stored parameter per element, and _CustomPID
 * caches the custom-PID part between calls. Proportional and Integral exist only for elements 0 to
 * 3, and the load resistance only for element 4.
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
    public class OutputBViewModel : InformationViewModel
    {      
        /// <summary>
        /// 255 marks no element selected. The parameter getters then return 0 or false, and their
        /// setters store nothing.
        /// </summary>
        private int _ele = 255;      
        public int ele
        {
            get { return _ele; }
            set 
            {
                // Anything outside 0 to 4 becomes the 255 sentinel, so 7 and -1 both select no
                // element.
                if (value < 0 || value > 4) value = 255;
                _ele = value;         
                FirePropertyChanged("OutputSelect");                
                FirePropertyChanged("OutputFrequency");
                FirePropertyChanged("LoadRes_Visible");
                FirePropertyChanged("OutputLoadResistance");
                FirePropertyChanged("CustomPID");
                FirePropertyChanged("PWM_Mode");
                FirePropertyChanged("CustomPid_Visible");
                FirePropertyChanged("Proportional");
                FirePropertyChanged("Integral");
            }
        }

        /// <summary>
        /// Only element 4 has a load resistance parameter; any other index yields SPN.None.
        /// </summary>
        private SPN OBResSPN(int elem)
        {
            if (elem == 4) return SPN.Output5Resistance;
            else return SPN.None;
        }

        public int OutputSelect
        {
            get
            {
                Parm p = null;
                // The SPN is 1 plus the element index, so element 2 reads SPN value 3.
                if (255 != _ele)
                    p = GetAndMonitorParameter((SPN)(1 + _ele), "OutputSelect");
                if (null != p)
                    return (int)p.DefaultValue;
                else
                    return 0;
            }
            set
            {
                Parm p = null;
                if (255 != _ele)
                    p = GetAndMonitorParameter((SPN)(1 + _ele), "OutputSelect");
                if (null != p)
                {
                    p.DefaultValue = value;
                }
            }
        }
        public uint OutputFrequency
        {
            get
            {
                Parm p = null;
                // Frequencies sit at consecutive SPNs from 520306, so element 3 uses 520309.
                if (255 != _ele)
                    p = GetAndMonitorParameter((SPN)(520306 + _ele), "OutputFrequency");
                if (null != p)
                    return (uint)p.DefaultValue;
                else
                    return 0;
            }
            set
            {
                Parm p = null;
                if (255 != _ele)
                    p = GetAndMonitorParameter((SPN)(520306 + _ele), "OutputFrequency");
                if (null != p)
                {
                    CheckLimits(value, p.LowLimit, p.HighLimit);
                    p.DefaultValue = value;
                }
            }
        }
        /// <summary>
        /// The value stored at 520312 plus the element index packs two settings. Stored 1 means
        /// PWM_Mode is 1, and stored 2 means CustomPID is true with PWM_Mode 0. This is why
        /// CustomPID reads the same SPN.
        /// </summary>
        public int PWM_Mode
        {
            get
            {
                Parm p = null;
                if (255 != _ele)
                    p = GetAndMonitorParameter((SPN)(520312 + _ele), "PWM_Mode");
                if (p != null)
                {
					// Reading also normalises the stored value. Element 4 accepts only 0 or 1 and
					// the others accept 0 to 2; anything larger is written back as 0.
					if (_ele == 4)
					{
						if (p.DefaultValue > 1) p.DefaultValue = 0;
					}
					else
					{
						if (p.DefaultValue > 2) p.DefaultValue = 0;
					}
                    // Only a stored 1 reports mode 1; a stored 2, the custom-PID case, reports 0.
                    return p.DefaultValue == 1 ? 1 : 0;
                }
                return 0;
            }
            set
            {
                Parm p = null;
                if (255 != _ele)
                    p = GetAndMonitorParameter((SPN)(520312 + _ele), "PWM_Mode");
                if (p != null)
                {
                    // Switching to mode 1 first clears the custom-PID flag. That makes _CustomPID
                    // 0 before the sum below, and it also resets Proportional and Integral.
                    if (value == 1)
                    {
                        CustomPID = false;
                        FirePropertyChanged("CustomPID");
                    }

					CheckLimits(value + _CustomPID, p.LowLimit, p.HighLimit);
					// The stored value is the mode plus the cached custom-PID part. Mode 0 with
					// custom PID on stores 0 + 2 = 2 and keeps the flag; mode 1 stores 1 + 0 = 1.
					p.DefaultValue = value + _CustomPID;

                    // Both visibilities depend on PWM_Mode, so they are re-raised after the store.
                    FirePropertyChanged("CustomPid_Visible");
                    FirePropertyChanged("LoadRes_Visible");
                }
            }
        }
        public Visibility LoadRes_Visible
        {
            get
            {
                // The resistance field shows only for element 4 while PWM_Mode is 0.
                return 4 == _ele && 0 == PWM_Mode ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        public uint OutputLoadResistance
        {
            get
            {
                Parm p = null;
                // Only element 4 is looked up. For other elements the getter returns 0 and the
                // setter stores nothing.
                if (4 == _ele)
                    p = GetAndMonitorParameter(OBResSPN(_ele), "OutputLoadResistance");
                if (p != null)
                    return (uint)p.DefaultValue;
                return 0;
            }
            set
            {
                Parm p = null;
                if (4 == _ele)
                    p = GetAndMonitorParameter(OBResSPN(_ele), "OutputLoadResistance");
                if (p != null)
                {
                    CheckLimits(value, p.LowLimit, p.HighLimit);
                    p.DefaultValue = value;
                }
            }
        }
        public Visibility CustomPid_Visible
        {
            get
            {
                // Hidden while PWM_Mode is 1, and always hidden for element 4, which has no
                // Proportional or Integral parameters.
                return PWM_Mode == 1 || _ele == 4 ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        /// <summary>
        /// Caches the custom-PID part of the shared parameter, either 0 or the stored value.
        /// CustomPID refreshes it whenever it reads or writes a found parameter, and the PWM_Mode
        /// setter adds it in, so it must be current before that setter runs.
        /// </summary>
        int _CustomPID = 0;
        public bool CustomPID
        {
            get
            {
                Parm p = null;
                if (255 != _ele)
                    p = GetAndMonitorParameter((SPN)(520312 + _ele), "CustomPID");
                if (p != null)
                {
                    // A stored 1 belongs to PWM mode, so it counts as no custom PID. Any other
                    // stored value is cached as is, and only 2 reads as true.
                    _CustomPID = p.DefaultValue == 1 ? 0 : (int)p.DefaultValue;
                }
                else return false;

                return _CustomPID == 2;
            }
            set
            {
                Parm p = null;
                if (255 != _ele)
                    p = GetAndMonitorParameter((SPN)(520312 + _ele), "CustomPID");
                if (p != null)
                {
                    if (value)
                    {
                        _CustomPID = 2;
                        // Storing 2 also makes PWM_Mode read 0.
                        p.DefaultValue = 2;
                    }
                    else
                    {
                        _CustomPID = 0;
                        p.DefaultValue = 0;
						// Turning custom PID off restores Proportional to 0.13 (stored as 1300)
						// and Integral to 0. These setters act only for elements 0 to 3.
						Proportional = 0.13;
						Integral = 0;
						FirePropertyChanged("Proportional");
						FirePropertyChanged("Integral");
                    }
                    FirePropertyChanged("CustomPID");
                    FirePropertyChanged("PWM_Mode");
                }
            }
        }
        public double Proportional
        {
            get
            {
                double res = 0;
                Parm p = null;
                // Proportional lives at 520317 plus the element index for elements 0 to 3. The 255
                // sentinel also fails this test, so it reads 0.
                if (_ele < 4)
                    p = GetAndMonitorParameter((SPN)(520317 + _ele), "Proportional");
                if (p != null)
                {
                    // Stored values are scaled by 10000 and capped at 10000. A stored 1300 reads
                    // as 0.13, and anything above 10000 is reset to 0 on read.
                    if (p.DefaultValue > 10000) p.DefaultValue = 0;
                    res = (double)p.DefaultValue / 10000;
                }
                return res;
            }
            set
            {
                Parm p = null;
                if (_ele < 4)
                    p = GetAndMonitorParameter((SPN)(520317 + _ele), "Proportional");
                if (p != null)
                {
                    // The value is checked against 0 to 1 and stored scaled, so 0.25 becomes 2500.
                    CheckLimits((decimal)value, 0, 1);
                    p.DefaultValue = (decimal)(value * 10000);
                }
            }
        }
        public double Integral
        {
            get
            {
                double res = 0;
                Parm p = null;
                // Integral uses the next block of four SPNs, 520321 to 520324, with the same
                // 1/10000 scaling and 0 to 1 range as Proportional.
                if (_ele < 4)
                    p = GetAndMonitorParameter((SPN)(520321 + _ele), "Integral");
                if (p != null)
                {
                    if (p.DefaultValue > 10000) p.DefaultValue = 0;
                    res = (double)p.DefaultValue / 10000;
                }
                return res;
            }
            set
            {
                Parm p = null;
                if (_ele < 4)
                    p = GetAndMonitorParameter((SPN)(520321 + _ele), "Integral");
                if (p != null)
                {
                    CheckLimits((decimal)value, 0, 1);
                    p.DefaultValue = (decimal)(value * 10000);
                }
            }
        }
    }
}
