/*
 * Gives each device parameter a fixed unsigned number and a display label held in a
 * DescriptionAttribute, which reflection can read from the enum field. The numbers fall into
 * blocks by hundreds: 5202xx holds the J1939 address, baud rate, eight NAME entries and the
 * security key. 5203xx holds input configuration, output frequency, feedback and flash control.
 * 5204xx holds the A coil settings, and 5205xx holds the same B coil settings at the same offsets.
 */
namespace AlmeTro.Modules.Evdr0201a.Enums
{
    using System.ComponentModel;

    /// <summary>
    /// The values are stored as uint. Casting a member yields its listed number, for example
    /// (uint)SPN.BaudRate is 520201.
    /// </summary>
    public enum SPN : uint
    {
        [Description("J1939 Address")]
        J1939Address = 520200,
        [Description("Baud Rate")]
        BaudRate = 520201,
        /// <summary>
        /// NAME 1 to NAME 8 take eight consecutive values, 520202 to 520209, so NameN equals 520201
        /// + N.
        /// </summary>
        [Description("NAME 1")]
        Name1 = 520202,
        [Description("NAME 2")]
        Name2 = 520203,
        [Description("NAME 3")]
        Name3 = 520204,
        [Description("NAME 4")]
        Name4 = 520205,
        [Description("NAME 5")]
        Name5 = 520206,
        [Description("NAME 6")]
        Name6 = 520207,
        [Description("NAME 7")]
        Name7 = 520208,
        [Description("NAME 8")]
        Name8 = 520209,
        [Description("Security key")]
        SecurityKey = 520210,
        [Description("Input Configuration Mode")]
        InputConfigurationMode = 520300,
        [Description("TX external input enable")]
        TxExternalInputEnable = 520301,
        [Description("TX external input PGN ")]
        TxExternalInputPGN = 520302,
        [Description("TX external input transmission rate")]
        TxExternalInputTransmissionRate = 520303,
        /// <summary>
        /// The member names drop the word "Coil" that the descriptions use, so code matching on the
        /// description text will not match the member name.
        /// </summary>
        [Description("A Coil Output Frequency")]
        AOutputFrequency = 520304,
        [Description("B Coil Output Frequency")]
        BOutputFrequency = 520305,
        [Description("Input Error Minimum")]
        InputErrorMin = 520306,
        [Description("Input Error Maximum")]
        InputErrorMax = 520307,
        /// <summary>
        /// The numbering jumps from 520307 to 520330 here, so the values in this block are not
        /// contiguous.
        /// </summary>
        [Description("A Coil Feedback Current")]
        AFeedbackCurrent = 520330,
        [Description("B Coil Feedback Current")]
        BFeedbackCurrent = 520331,
        [Description("Flash Control")]
        FlashControl = 520332,
        [Description("A Coil Input Mode (0= disabled, 1= signal in, 2= J1939) ")]
        AInputMode = 520400,
        [Description("A Coil PGN")]
        APGN = 520401,
        [Description("A Coil Start Bit")]
        AStartBit = 520402,
        [Description("A Coil Data Length")]
        ADataLength = 520403,
        [Description("A Coil Timeout (ms)")]
        ATimeout = 520404,
        /// <summary>
        /// The signal curve has seven points in order: Minimum, Start, Breakpoints 1 to 3, End and
        /// Maximum. The current curve that follows has five: Start, Breakpoints 1 to 3 and End.
        /// </summary>
        [Description("A Coil Signal Minimum")]
        ASignalMin = 520405,
        [Description("A Coil Signal Start")]
        ASignalStart = 520406,
        [Description("A Coil Signal Breakpoint 1")]
        ASignalBreakpoint1 = 520407,
        [Description("A Coil Signal Breakpoint 2")]
        ASignalBreakpoint2 = 520408,
        [Description("A Coil Signal Breakpoint 3")]
        ASignalBreakpoint3 = 520409,
        [Description("A Coil Signal End")]
        ASignalEnd = 520410,
        [Description("A Coil Signal Maximum")]
        ASignalMax = 520411,
        [Description("A Coil Current Start")]
        ACurrentStart = 520412,
        [Description("A Coil Current Breakpoint 1")]
        ACurrentBreakpoint1 = 520413,
        [Description("A Coil Current Breakpoint 2")]
        ACurrentBreakpoint2 = 520414,
        [Description("A Coil Current Breakpoint 3")]
        ACurrentBreakpoint3 = 520415,
        [Description("A Coil Current End")]
        ACurrentEnd = 520416,
        /// <summary>
        /// The four ramp times, input up and down then output up and down, close the A coil block
        /// at 520417 to 520420.
        /// </summary>
        [Description("A Coil Input Ramp Up Time")]
        AInputRampUp = 520417,
        [Description("A Coil Input Ramp Down Time")]
        AInputRampDown = 520418,
        [Description("A Coil Output Ramp Up Time")]
        AOutputRampUp = 520419,
        [Description("A Coil Output Ramp Down Time")]
        AOutputRampDown = 520420,
        /// <summary>
        /// Every B coil member is its A coil counterpart plus 100. For example, ASignalMin is
        /// 520405 and BSignalMin is 520505.
        /// </summary>
        [Description("B Coil Input Mode (0= disabled, 1= signal in, 2= J1939) ")]
        BInputMode = 520500,
        [Description("B Coil PGN")]
        BPGN = 520501,
        [Description("B Coil Start Bit")]
        BStartBit = 520502,
        [Description("B Coil Data Length")]
        BDataLength = 520503,
        [Description("B Coil Timeout (ms)")]
        BTimeout = 520504,
        [Description("B Coil Signal Minimum")]
        BSignalMin = 520505,
        [Description("B Coil Signal Start")]
        BSignalStart = 520506,
        [Description("B Coil Signal Breakpoint 1")]
        BSignalBreakpoint1 = 520507,
        [Description("B Coil Signal Breakpoint 2")]
        BSignalBreakpoint2 = 520508,
        [Description("B Coil Signal Breakpoint 3")]
        BSignalBreakpoint3 = 520509,
        [Description("B Coil Signal End")]
        BSignalEnd = 520510,
        [Description("B Coil Signal Maximum")]
        BSignalMax = 520511,
        [Description("B Coil Current Start")]
        BCurrentStart = 520512,
        [Description("B Coil Current Breakpoint 1")]
        BCurrentBreakpoint1 = 520513,
        [Description("B Coil Current Breakpoint 2")]
        BCurrentBreakpoint2 = 520514,
        [Description("B Coil Current Breakpoint 3")]
        BCurrentBreakpoint3 = 520515,
        [Description("B Coil Current End")]
        BCurrentEnd = 520516,
        [Description("B Coil Input Ramp Up Time")]
        BInputRampUp = 520517,
        [Description("B Coil Input Ramp Down Time")]
        BInputRampDown = 520518,
        [Description("B Coil Output Ramp Up Time")]
        BOutputRampUp = 520519,
        [Description("B Coil Output Ramp Down Time")]
        BOutputRampDown = 520520
    }
}
