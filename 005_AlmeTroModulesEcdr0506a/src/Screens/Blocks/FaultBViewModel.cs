/*
 * Edits one fault entry at a time from a table of 63, each entry stored in SPN parameters starting
 * at 20001 + ele*4. The first parameter holds the FMI in its low byte and the lowest SPN byte in
 * bits 8 to 15; the second holds the SPN's upper 16 bits. isProprietary classifies the SPN and
 * sets spnMin and spnMax, which limit the _SPN_ setter. isStandard reads the flag isProprietary
 * caches, so it is current only after isProprietary was read or set.
 */
using System.ComponentModel.Composition;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    [Export]
    public class FaultBViewModel : Ecdr0506aWorkspaceBaseViewModel
    {
        /// <summary>
        /// 255 means no entry is selected; valid indices are 0 to 62, and any other value becomes
        /// 255.
        /// </summary>
        private int _ele = 255;
        private readonly int _MaxElements = 63;
        public FaultBViewModel()
        {
        }

        public int ele
        {
            get
            {
                return _ele;
            }
            set
            {
                if ((value < 0) || (value > (_MaxElements - 1)))
                    value = 255;
                _ele = value;
                // Each raised property reads the new entry's parameters; the isProprietary getter
                // also refreshes the SPN limits and the isStandard flag.
                FirePropertyChanged("_FMI_");
                FirePropertyChanged("_SPN_");
                FirePropertyChanged("isProprietary");
                FirePropertyChanged("isStandard");
            }
        }
        public int _FMI_
        {
            get
            {
                uint r = 0;
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(20001 + _ele*4), "_FMI_");
                    if (p != null)
                        r =  (uint)p.DefaultValue & 0xff;
                }
                return (int)r;
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(20001 + _ele*4), "_FMI_");
                    if (p != null)
                    {
                        CheckLimits(value, 0, 31);
                        // Only the low byte is replaced and bits 8 to 15, which hold part of the
                        // SPN, are kept; e.g. stored 0x1D05 with FMI 2 becomes 0x1D02.
                        p.DefaultValue = (decimal)(((uint)p.DefaultValue & 0xff00) | (uint)value);
                    }
                }
            }
        }
        public int _SPN_
        {
            get
            {
                uint r = 0;
                if (_ele != 255)
                {
                    Parm p1 = GetAndMonitorParameter((SPN)(20001 + _ele*4), "_SPN_");
                    Parm p2 = GetAndMonitorParameter((SPN)(20002 + _ele*4), "_SPN_");
                    // Reassembles a 24-bit SPN from the second parameter's low 16 bits shifted up
                    // by 8 plus bits 8 to 15 of the first; e.g. 0x7F0 and 0x0000 give 0x7F000 =
                    // 520192.
                    if ((p1 != null) && (p2 != null))
                        r = (((uint)p2.DefaultValue & 0xffff) << 8) | (((uint)p1.DefaultValue >> 8) & 0xff);
                }
                return (int)r;
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p1 = GetAndMonitorParameter((SPN)(20001 + _ele*4), "_SPN_");
                    Parm p2 = GetAndMonitorParameter((SPN)(20002 + _ele*4), "_SPN_");
                    if ((p1 != null) && (p2 != null))
                    {
                        // Limits come from spnMin and spnMax, so the range chosen through
                        // isProprietary has to be in place before this write.
                        CheckLimits(value, spnMin, spnMax);
                        p1.DefaultValue = (decimal)(((uint)p1.DefaultValue & 0xff) | (uint)((value & 0xff) << 8));
                        // Splits the value back. E.g. 29 puts 0x1D into bits 8 to 15 of the first
                        // parameter and 0 into the second; bits above 24 are dropped.
                        p2.DefaultValue = (decimal)(((uint)(value & 0xffff00))>>8);
                    }
                }
            }
        }
        
        /// <summary>
        /// Cached result of the last classification, returned by isStandard.
        /// </summary>
        private bool _isProprietary;
        /// <summary>
        /// Current limits for the _SPN_ setter, 0 to 4100 until a proprietary SPN is seen.
        /// </summary>
        private int spnMin = 0;
        private int spnMax = 4100;
        public bool isProprietary 
        {
            get
            {
                // Reading classifies the stored SPN: below 4100 is standard with limits 0 to 4100.
                // Anything else, 4100 included, is proprietary with limits 520192 to 524266.
                if (_ele != 255)
                {
                    if (_SPN_ < 4100)
                    {
                        _isProprietary = false;
                        spnMin = 0;
                        spnMax = 4100;
                        // An SPN of 0 is replaced by 29 on read, so merely displaying an unset
                        // entry writes to its parameters.
                        if (_SPN_ == 0)
                        {
                            spnMin = 0;
                            spnMax = 4100;
                            _SPN_ = 29;
                            FirePropertyChanged("_SPN_");
                        }
                    }
                    else
                    {
                        spnMin = 520192;
                        spnMax = 524266;
                        _isProprietary = true;
                    }
                }
                else
                    _isProprietary = false;
                FirePropertyChanged("isStandard");
                return _isProprietary;
            }
            set
            {
                if (_ele != 255)
                {
                // Switching kind sets the limits first, so the _SPN_ setter accepts the new start
                // value of 520192 or 29.
                _isProprietary = value;
                    if (_isProprietary)
                    {
                        spnMin = 520192;
                        spnMax = 524266;
                        _SPN_ = 520192;
                        FirePropertyChanged("_SPN_");
                        FirePropertyChanged("isProprietary");
                        FirePropertyChanged("isStandard");
                    }
                    else
                    {
                        spnMin = 0;
                        spnMax = 4100;
                        _SPN_ = 29;
                        FirePropertyChanged("_SPN_");
                        FirePropertyChanged("isProprietary");
                        FirePropertyChanged("isStandard");
                    }
                }
            }
        }
        public bool isStandard { get { return !_isProprietary; } }
    }
}
