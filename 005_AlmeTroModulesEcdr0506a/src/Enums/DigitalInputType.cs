/*
 * Lists the switch, PWM and frequency input modes. Their numbers 6, 9 and 11 equal those of the
 * same members in InputType.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.Ecdr0506a.Enums
{
    public enum DigitalInputType
    {
        [DescriptionAttribute("Switch Input")]DigitalInput = 6,
        [DescriptionAttribute("PWM input")]PwmInput = 9,
        [DescriptionAttribute("Frequency Input")]FrequencyInput = 11,
    }
}
