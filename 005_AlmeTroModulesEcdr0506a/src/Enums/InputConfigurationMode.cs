/*
 * Lists the selectable input configurations, each with readable text in its DescriptionAttribute;
 * numbering runs from 1 to 12 without gaps, so no member has the value 0 and
 * default(InputConfigurationMode) is not a named mode.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.Ecdr0506a.Enums
{
    public enum InputConfigurationMode
    {
        [DescriptionAttribute("0 to 5 Volts")]ZeroToFiveVolts = 1,
        [DescriptionAttribute("0 to 10 Volts")]ZeroToTenVolts = 2,
        [DescriptionAttribute("0 to 20 milli amps")]ZeroToTwentyMilliamps = 3,
        [DescriptionAttribute("0 to 6,000 ohms")]ZeroToSixKOhms = 4,
        [DescriptionAttribute("ERT120 Input")]ERT120Input = 5,

        /// <summary>
        /// Values 6 to 12 are switch, PWM and frequency modes, while 1 to 5 cover the analog ranges
        /// and the ERT120 input.
        /// </summary>
        [DescriptionAttribute("Switch Input Pull Center")]DigitalInputPullCenter = 6,
        [DescriptionAttribute("Switch Input Pull Up")]DigitalInputPullUp = 7,
        [DescriptionAttribute("Switch Input Pull Down")]DigitalInputPullDown = 8,
        [DescriptionAttribute("PWM Input Sinking")]PwmInputSinking = 9,
        [DescriptionAttribute("PWM Input Sourcing")]PwmInputSourcing = 10,
        [DescriptionAttribute("Frequency Input Sinking")]FrequencyInputSinking = 11,
        [DescriptionAttribute("Frequency Input Sourcing")]FrequencyInputSourcing = 12,
    }
}
