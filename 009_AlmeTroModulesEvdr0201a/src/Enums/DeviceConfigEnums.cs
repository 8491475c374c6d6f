using System.ComponentModel;

namespace AlmeTro.Modules.Evdr0201a.Enums
{
    /// <summary>
    /// Enumeration for the different parameter types available
    /// </summary>
    public enum InputType
    {
        /// <summary>
        /// Zero to five volts
        /// </summary>
        [Description("0 to 5 Volts")]
        ZeroToFiveVolts = 0x1,
        /// <summary>
        /// Zero to ten Volts
        /// </summary>
        [Description("0 to 10 Volts")]
        ZeroToTenVolts = 0x2,
        /// <summary>
        /// Zero to 20 milli amps
        /// </summary>
        [Description("0 to 20 milli amps")]
        ZeroToTwentyMilliamps = 0x3,
        /// <summary>
        /// Zero to 6000 ohms
        /// </summary>
        [Description("0 to 6,000 ohms")]
        ZeroToSixKOhms = 0x4,
        /// <summary>
        /// ERT120 input
        /// </summary>
        [Description("ERT120 Input")]
        ERT120Input = 0x5,
        /// <summary>
        /// Digital Input
        /// </summary>
        [Description("Digital Input")]
        DigitalInput = 0x6,
        /// <summary>
        /// PWM input
        /// </summary>
        [Description("PWM input")]
        PwmInput = 0x9,
        /// <summary>
        /// Frequency input
        /// </summary>
        [Description("Frequency Input")]
        FrequencyInput = 0x0b,
    }

    /// <summary>
    /// Enumeration for the different parameter types available
    /// </summary>
    public enum InputConfigurationMode
    {
        /// <summary>
        /// Zero to five volts
        /// </summary>
        [Description("0 to 5 Volts")]
        ZeroToFiveVolts = 0x1,
        /// <summary>
        /// Zero to ten Volts
        /// </summary>
        [Description("0 to 10 Volts")]
        ZeroToTenVolts = 0x2,
        /// <summary>
        /// Zero to 20 milli amps
        /// </summary>
        [Description("0 to 20 milli amps")]
        ZeroToTwentyMilliamps = 0x3,
        /// <summary>
        /// Zero to 6000 ohms
        /// </summary>
        [Description("0 to 6,000 ohms")]
        ZeroToSixKOhms = 0x4,
        /// <summary>
        /// ERT120 input
        /// </summary>
        [Description("ERT120 Input")]
        ERT120Input = 0x5,
        /// <summary>
        /// Digital Input Pull up
        /// </summary>
        [Description("Digital Input Pull Up")]
        DigitalInputPullUp = 0x6,
        /// <summary>
        /// Digital Input Pull Down
        /// </summary>
        [Description("Digital Input Pull Down")]
        DigitalInputPullDown = 0x7,
        /// <summary>
        /// Digital Input Pull Center
        /// </summary>
        [Description("Digital Input Pull Center")]
        DigitalInputPullCenter = 0x8,
        /// <summary>
        /// PWM Input Sinking
        /// </summary>
        [Description("PWM Input Sinking")]
        PwmInputSinking = 0x9,
        /// <summary>
        /// PWM Input Sourcing
        /// </summary>
        [Description("PWM Input Sourcing")]
        PwmInputSourcing = 0xa,
        /// <summary>
        /// Frequency Input sinking
        /// </summary>
        [Description("Frequency Input Sinking")]
        FrequencyInputSinking = 0x0b,
        /// <summary>
        /// Frequency Input Sourcing
        /// </summary>
        [Description("Frequency Input Sourcing")]
        FrequencyInputSourcing = 0x0c,
    }

    /// <summary>
    /// Enumeration for which type of coil input is configured
    /// </summary>
    public enum CoilInputType
    {
        /// <summary>
        /// Not used
        /// </summary>
        [Description("Not Used")]
        Disabled = 0x00,

        /// <summary>
        /// External input
        /// </summary>
        [Description("External Input")]
        SignalIn = 0x01,

        /// <summary>
        /// J1939 message
        /// </summary>
        [Description("J1939 Message")]
        J1939 = 0x02
    }

    /// <summary>
    /// Enumeration for the module type
    /// </summary>
    public enum ExDR0201AType : uint
    {
        /// <summary>
        /// ECDR-0201A
        /// </summary>
        [Description("ECDR-0201A")]
        ECDR0201A = 0x3d0900,

        /// <summary>
        /// EVDR-0201A
        /// </summary>
        [Description("EVDR-0201A")]
        EVDR0201A = 0x3e900e,

        /// <summary>
        /// EFDR-0201A
        /// </summary>
        [Description("EFDR-0201A")]
        EFDR0201A = 0x3e9012,

        /// <summary>
        /// ECDR-0201A-001
        /// </summary>
        [Description("ECDR-0201A-001")]
        ECDR0201A001 = 0x3e9018,

        /// <summary>
        /// EVDR-0201A-001
        /// </summary>
        [Description("EVDR-0201A-001")]
        EVDR0201A001 = 0x3e902e,

        /// <summary>
        /// EGDR-0201A
        /// </summary>
        [Description("EGDR-0201A")]
        EGDR0201A = 0x3e9036,

        /// <summary>
        /// EFDR-0201A-002
        /// </summary>
        [Description("EFDR-0201A-002")]
        EFDR0201A002 = 0x3e9047,

        /// <summary>
        /// ETDR-0201A
        /// </summary>
        [Description("ETDR-0201A")]
        ETDR0201A = 0x3e9049
    }
}
