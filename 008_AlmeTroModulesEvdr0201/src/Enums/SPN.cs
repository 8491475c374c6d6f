/*
 * Numbers the module's configurable parameters by uint code and gives each a display label, with
 * an extension method that reads that label back. ToDescriptionString finds the enum field whose
 * name matches the value, reads its DescriptionAttribute, and falls back to the member name when
 * no label exists.
 */
using System.ComponentModel;
using System.Reflection;


namespace AlmeTro.Modules.Evdr0201.Enums
{
    /// <summary>
    /// Coil B codes are coil A codes plus 18, for example ATimeout 520206 + 18 = BTimeout 520224
    /// and AOutputFrequency 520218 + 18 = BOutputFrequency 520236.
    /// </summary>
    public enum SPN :uint
    {
        /// <summary>
        /// Codes are not contiguous: 520195, 520200, 520205, 520219 and 520237 have no member, and
        /// BaudRate 520259 lies far above its neighbours.
        /// </summary>
        [Description("J1939 Address")]
        J1939Address = 520194,
        [Description("Baud Rate")]
        BaudRate = 520259,
        [Description("Input Configuration Mode")]
        InputConfigurationMode = 520196,
        [Description("TX external input enable")]
        TxExternalInputEnable = 520197,
        [Description("TX external input PGN ")]
        TxExternalInputPGN = 520198,
        [Description("Input TX message start bit")]
        TxExternalInputStartBit = 520199,
        [Description("TX external input transmission rate")]
        TxExternalInputTransmissionRate = 520201,
        /// <summary>
        /// The numbers in this label are the CoilInputType values Disabled, SignalIn and J1939.
        /// </summary>
        [Description("A Coil Input Mode (0= disabled, 1= signal in, 2= J1939) ")]
        AInputMode = 520202,
        [Description("A Coil PGN")]
        APGN = 520203,
        [Description("A Coil Start Bit")]
        AStartBit = 520204,
        [Description("A Coil Timeout (ms)")]
        ATimeout = 520206,
        [Description("A Coil Signal Minimum")]
        ASignalMin = 520207,
        [Description("A Coil Signal Start")]
        ASignalStart = 520209,
        [Description("A Coil Signal Breakpoint")]
        ASignalBreakpoint1 = 520210,
        [Description("A Coil Signal End")]
        ASignalEnd = 520211,
        /// <summary>
        /// Declaration order differs from numeric order here, so Enum.GetValues, which sorts by
        /// value, returns Maximum 520208 before Start 520209 rather than after End.
        /// </summary>
        [Description("A Coil Signal Maximum")]
        ASignalMax = 520208,
        [Description("A Coil Current Start")]
        ACurrentStart = 520212,
        [Description("A Coil Current Breakpoint")]
        ACurrentBreakpoint1 = 520213,
        [Description("A Coil Current End")]
        ACurrentEnd = 520214,
        [Description("A Coil Input Ramp Up Time")]
        AInputRampUp = 520215,
        [Description("A Coil Input Ramp Down Time")]
        AInputRampDown = 520216,
        [Description("A Coil Output Dither Amplitude")]
        AOutputDither = 520217,
        [Description("A Coil Output Frequency")]
        AOutputFrequency = 520218,
        [Description("B Coil Input Mode (0= disabled, 1= signal in, 2= J1939) ")]
        BInputMode = 520220,
        [Description("B Coil PGN")]
        BPGN = 520221,
        [Description("B Coil Start Bit")]
        BStartBit = 520222,
        [Description("B Coil Timeout (ms)")]
        BTimeout = 520224,
        [Description("B Coil Signal Minimum")]
        BSignalMin = 520225,
        [Description("B Coil Signal Start")]
        BSignalStart = 520227,
        [Description("B Coil Signal Breakpoint")]
        BSignalBreakpoint1 = 520228,
        [Description("B Coil Signal End")]
        BSignalEnd = 520229,
        [Description("B Coil Signal Maximum")]
        BSignalMax = 520226,
        [Description("B Coil Current Start")]
        BCurrentStart = 520230,
        [Description("B Coil Current Breakpoint")]
        BCurrentBreakpoint1 = 520231,
        [Description("B Coil Current End")]
        BCurrentEnd = 520232,
        [Description("B Coil Input Ramp Up Time")]
        BInputRampUp = 520233,
        [Description("B Coil Input Ramp Down Time")]
        BInputRampDown = 520234,
        [Description("B Coil Output Dither Amplitude")]
        BOutputDither = 520235,
        [Description("B Coil Output Frequency")]
        BOutputFrequency = 520236,
        [Description("Input Error Minimum")]
        InputErrorMin = 520238,
        [Description("Input Error Maximum")]
        InputErrorMax = 520239
    }

    public static class SPNExtensions
    {
        /// <summary>
        /// The value must be a named member: for an unnamed one such as (SPN)520195, ToString
        /// yields digits, GetField finds no field and the chained call cannot continue.
        /// </summary>
        public static string ToDescriptionString(this SPN value)
        {
            // Reflection looks up the public static field that the enum member compiles to, using
            // its name from ToString; inherit is false, so only attributes declared on that field
            // are returned.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])value
               .GetType()
               .GetField(value.ToString())
               .GetCustomAttributes(typeof(DescriptionAttribute), false);

            // With no Description attribute the member name is used, so ToDescriptionString never
            // returns an empty label for a named member unless the attribute text is itself empty.
            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }
    }
}
