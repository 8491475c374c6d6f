/*
 * Exposes four output settings as uint properties for binding, each backed by a Parm record. Every
 * getter and setter calls GetAndMonitorParameter with an SPN key and the property's own name. When
 * no record comes back, the getter returns 0 and the setter changes nothing. The two frequency
 * properties show the stored decimal in tenths, while the two ramp properties pass the stored
 * value through unscaled. Each setter calls CheckLimits with the parameter's own LowLimit and
 * HighLimit before writing DefaultValue.
 */
using DmcLib;
using DmcLib.Events;
using AlmeTro.Modules.Efdr0201a.Enums;
using AlmeTro.Modules.Efdr0201a.XmlSerializer;
using System.ComponentModel.Composition;

namespace AlmeTro.Modules.Efdr0201a.Screens.Workspace
{
    [Export]
    public class OutputSettingsViewModel : Efdr0201aWorkspaceBaseViewModel
    {
        /// <summary>
        /// Shown in tenths: a stored 12.5 reads as 125, and a stored 12.57 reads as 125, because
        /// the cast to uint drops the fraction.
        /// </summary>
        public uint AOutputFrequency
        {
            get
            {
                Parm parm = GetAndMonitorParameter(SPN.AOutputFrequency, "AOutputFrequency");
                if (parm != null)
                    return (uint)(parm.DefaultValue * 10);
                return 0;
            }
            set
            {
                Parm parm = GetAndMonitorParameter(SPN.AOutputFrequency, "AOutputFrequency");
                if (parm != null)
                {
                    CheckLimits(value, parm.LowLimit, parm.HighLimit);
                    // Dividing by the decimal literal 10M keeps the fraction, so setting 125
                    // stores 12.5; integer division would store 12.
                    parm.DefaultValue = value / 10M;
                }
            }
        }

        /// <summary>
        /// Stored and shown in the same units; the decimal-to-uint cast truncates toward zero and
        /// throws OverflowException for a negative stored value.
        /// </summary>
        public uint AOutputRampUp
        {
            get
            {
                Parm parm = GetAndMonitorParameter(SPN.AOutputRampUp, "AOutputRampUp");
                if (parm != null)
                    return (uint)parm.DefaultValue;
                return 0;
            }
            set
            {
                Parm parm = GetAndMonitorParameter(SPN.AOutputRampUp, "AOutputRampUp");
                if (parm != null)
                {
                    CheckLimits(value, parm.LowLimit, parm.HighLimit);
                    parm.DefaultValue = value;
                }
            }
        }

        public uint AOutputRampDown
        {
            get
            {
                Parm parm = GetAndMonitorParameter(SPN.AOutputRampDown, "AOutputRampDown");
                if (parm != null)
                    return (uint)parm.DefaultValue;
                return 0;
            }
            set
            {
                Parm parm = GetAndMonitorParameter(SPN.AOutputRampDown, "AOutputRampDown");
                if (parm != null)
                {
                    CheckLimits(value, parm.LowLimit, parm.HighLimit);
                    parm.DefaultValue = value;
                }
            }
        }

        /// <summary>
        /// Uses the same tenths scaling as AOutputFrequency, against its own parameter record.
        /// </summary>
        public uint BOutputFrequency
        {
            get
            {
                Parm parm = GetAndMonitorParameter(SPN.BOutputFrequency, "BOutputFrequency");
                if (parm != null)
                    return (uint)(parm.DefaultValue * 10);
                return 0;
            }
            set
            {
                Parm parm = GetAndMonitorParameter(SPN.BOutputFrequency, "BOutputFrequency");
                if (parm != null)
                {
                    CheckLimits(value, parm.LowLimit, parm.HighLimit);
                    parm.DefaultValue = value / 10M;
                }
            }
        }
    }
}
