/*
 * Names the twelve input configuration modes, numbered 1 to 12, each with display text. The
 * default project's Control entry for SPN 520300 uses the same range, 1 to 12, with 1 as its
 * default value.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.Efdr0201a.Enums
{
    public enum InputConfigurationMode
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
        [Description("Digital Input Pull Up")]
        DigitalInputPullUp = 6,
        [Description("Digital Input Pull Down")]
        DigitalInputPullDown = 7,
        [Description("Digital Input Pull Center")]
        DigitalInputPullCenter = 8,
        [Description("PWM Input Sinking")]
        PwmInputSinking = 9,
        [Description("PWM Input Sourcing")]
        PwmInputSourcing = 10,
        [Description("Frequency Input Sinking")]
        FrequencyInputSinking = 11,
        [Description("Frequency Input Sourcing")]
        FrequencyInputSourcing = 12,
    }
}
