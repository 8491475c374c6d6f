/*
 * Groups the inputs more coarsely: each value equals the first matching InputConfigurationMode
 * number, so digital is 6, PWM is 9 and frequency is 11, which leaves gaps.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.Efdr0201a.Enums
{
    public enum InputType
    {
        [Description("0 to 5 Volts")]
        ZeroToFiveVolts = 1,
        [Description("0 to 10 Volts")]
        ZeroToTenVolts = 2,
        [Description("0 to 20 milli amps")]
        ZeroToTwentyMilliamps = 3,
        [Description("0 to 6,000 ohms")]
        ZeroToSixKOhms = 4,
        [Description("ERT120 Input")]
        ERT120Input = 5,
        [Description("Digital Input")]
        DigitalInput = 6,
        [Description("PWM input")]
        PwmInput = 9,
        [Description("Frequency Input")]
        FrequencyInput = 11,
    }
}
