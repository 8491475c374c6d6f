/*
 * Exposes six bindable uint settings, a frequency, a ramp up and a ramp down for each of outputs A
 * and B, backed by Parm objects fetched with GetAndMonitorParameter from an SPN key and the
 * property name. Each getter returns 0 when no parameter is found. Each setter silently does
 * nothing in that case; otherwise it calls CheckLimits with the parameter's low and high limits,
 * then stores the value. Frequencies are stored in tens and shown multiplied back by ten; ramps
 * pass through unchanged.
 */
using System.ComponentModel.Composition;
using System.Windows;
using AlmeTro.Modules.Evdr0201a;
using AlmeTro.Modules.Evdr0201a.Enums;
using AlmeTro.Modules.Evdr0201a.XmlSerializer;

namespace AlmeTro.Modules.Evdr0201a.Screens.Workspace
{
	[Export]
	public class OutputSettingsViewModel : Evdr0201aWorkspaceBaseViewModel
	{
		public uint AOutputFrequency
		{
			get
			{
				Parm af_frequency = GetAndMonitorParameter(SPN.AOutputFrequency, "AOutputFrequency");
				// The stored value counts in tens, so a stored 5 reads as 50.
				if (af_frequency != null)
					return (uint)af_frequency.DefaultValue * 10;
				return 0;
			}
			set
			{
				Parm af_frequency = GetAndMonitorParameter(SPN.AOutputFrequency, "AOutputFrequency");
				if (af_frequency != null)
				{
					// The limits are checked against the value as given, before the division by
					// ten.
					CheckLimits(value, af_frequency.LowLimit, af_frequency.HighLimit);
					// Integer division drops the remainder: setting 57 stores 5, and the getter
					// then returns 50.
					af_frequency.DefaultValue = value / 10;
				}
			}
		}

		public uint AOutputRampUp
		{
			get
			{
				Parm af_rotup = GetAndMonitorParameter(SPN.AOutputRampUp, "AOutputRampUp");
				if (af_rotup != null)
					return (uint)af_rotup.DefaultValue;
				return 0;
			}
			set
			{
				Parm af_rotup = GetAndMonitorParameter(SPN.AOutputRampUp, "AOutputRampUp");
				if (af_rotup != null)
				{
					CheckLimits(value, af_rotup.LowLimit, af_rotup.HighLimit);
					// Ramp values are stored as given, with no scaling.
					af_rotup.DefaultValue = value;
				}
			}
		}

		public uint AOutputRampDown
		{
			get
			{
				Parm af_rotdown = GetAndMonitorParameter(SPN.AOutputRampDown, "AOutputRampDown");
				if (af_rotdown != null)
					return (uint)af_rotdown.DefaultValue;
				return 0;
			}
			set
			{
				Parm af_rotdown = GetAndMonitorParameter(SPN.AOutputRampDown, "AOutputRampDown");
				if (af_rotdown != null)
				{
					CheckLimits(value, af_rotdown.LowLimit, af_rotdown.HighLimit);
					af_rotdown.DefaultValue = value;
				}
			}
		}

		public uint BOutputFrequency
		{
			get
			{
				Parm bf_frequency = GetAndMonitorParameter(SPN.BOutputFrequency, "BOutputFrequency");
				// Same scaling as output A: a stored 12 reads as 120.
				if (bf_frequency != null)
					return (uint)bf_frequency.DefaultValue * 10;
				return 0;
			}
			set
			{
				Parm bf_frequency = GetAndMonitorParameter(SPN.BOutputFrequency, "BOutputFrequency");
				if (bf_frequency != null)
				{
					CheckLimits(value, bf_frequency.LowLimit, bf_frequency.HighLimit);
					// Setting 125 stores 12, so the value read back is 120.
					bf_frequency.DefaultValue = value / 10;
				}
			}
		}

		public uint BOutputRampUp
		{
			get
			{
				Parm bf_rotup = GetAndMonitorParameter(SPN.BOutputRampUp, "BOutputRampUp");
				if (bf_rotup != null)
					return (uint)bf_rotup.DefaultValue;
				return 0;
			}
			set
			{
				Parm bf_rotup = GetAndMonitorParameter(SPN.BOutputRampUp, "BOutputRampUp");
				if (bf_rotup != null)
				{
					CheckLimits(value, bf_rotup.LowLimit, bf_rotup.HighLimit);
					bf_rotup.DefaultValue = value;
				}
			}
		}

		public uint BOutputRampDown
		{
			get
			{
				Parm bf_rotdown = GetAndMonitorParameter(SPN.BOutputRampDown, "BOutputRampDown");
				if (bf_rotdown != null)
					return (uint)bf_rotdown.DefaultValue;
				return 0;
			}
			set
			{
				Parm bf_rotdown = GetAndMonitorParameter(SPN.BOutputRampDown, "BOutputRampDown");
				if (bf_rotdown != null)
				{
					CheckLimits(value, bf_rotdown.LowLimit, bf_rotdown.HighLimit);
					bf_rotdown.DefaultValue = value;
				}
			}
		}
	}
}
