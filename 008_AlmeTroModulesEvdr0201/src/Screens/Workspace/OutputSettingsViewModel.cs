/*
 * Exposes the A and B output frequency and dither parameters from the project's control data to
 * bindings. Each accessor looks up its parameter through the base class by SPN and property name.
 * When the lookup returns null, the getter yields 0 and the setter does nothing. Frequencies are
 * stored in tenths of the value shown, while dither values are stored as shown.
 */
using System.ComponentModel.Composition;
using AlmeTro.Modules.Evdr0201.Enums;
using AlmeTro.Modules.Evdr0201.XmlSerializer;

namespace AlmeTro.Modules.Evdr0201.Screens.Workspace
{
    [Export]
    public class OutputSettingsViewModel : Evdr0201WorkspaceBaseViewModel
    {
        /// <summary>
        /// The value shown is ten times the stored one: a stored 20 reads as 200. Writing 205
        /// stores 20 because uint division truncates, so the property then reads back 200 rather
        /// than 205.
        /// </summary>
        public uint AOutputFrequency
        {
            get
            {
                Parm p = this.GetAndMonitorParameter(SPN.AOutputFrequency, "AOutputFrequency");
                if (p != null) return (uint)p.DefaultValue * 10;
                return 0;

            }
            set
            {
                Parm p = this.GetAndMonitorParameter(SPN.AOutputFrequency, "AOutputFrequency");
                if (p != null)
                {
                    this.CheckLimits(value, p.LowLimit, p.HighLimit);
                    p.DefaultValue = value / 10;
                }
                
            }
        }
        /// <summary>
        /// Dither is read and written with no scaling, unlike the frequencies.
        /// </summary>
        public uint AOutputDither
        {
            get
            {
                Parm p = this.GetAndMonitorParameter(SPN.AOutputDither, "AOutputDither");
                if (p != null) return (uint)p.DefaultValue;
                return 0;
            }
            set
            {
                Parm p = this.GetAndMonitorParameter(SPN.AOutputDither, "AOutputDither");
                if (p != null)
                {
                    this.CheckLimits(value, p.LowLimit, p.HighLimit);
                    p.DefaultValue = value;
                }
                
            }
        }
        /// <summary>
        /// Uses the same tenfold scaling and truncation as the A channel frequency.
        /// </summary>
        public uint BOutputFrequency
        {
            get
            {
                Parm p = this.GetAndMonitorParameter(SPN.BOutputFrequency, "BOutputFrequency");
                if (p != null) return (uint)p.DefaultValue * 10;
                return 0;
            }
            set
            {
                Parm p = this.GetAndMonitorParameter(SPN.BOutputFrequency, "BOutputFrequency");
                if (p != null)
                {
                    this.CheckLimits(value, p.LowLimit, p.HighLimit);
                    p.DefaultValue = value / 10;
                }
                
            }
        }
        public uint BOutputDither
        {
            get
            {
                Parm p = this.GetAndMonitorParameter(SPN.BOutputDither, "BOutputDither");
                if (p != null) return (uint)p.DefaultValue;
                return 0;
            }
            set
            {
                Parm p = this.GetAndMonitorParameter(SPN.BOutputDither, "BOutputDither");
                if (p != null)
                {
                    this.CheckLimits(value, p.LowLimit, p.HighLimit);
                    p.DefaultValue = value;
                }
                

            }
        }
    }
}
