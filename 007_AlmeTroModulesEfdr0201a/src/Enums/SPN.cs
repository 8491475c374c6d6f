/*
 * Gives each configurable or monitored J1939 parameter a uint number with display text. The
 * numbers fall in blocks: 5202xx network and identity settings, 5203xx shared input and status
 * values, 5204xx coil A and scaling, and 5205xx coil B and reverse timing. Parm.Spn holds these
 * same numbers, and the default project in Efdr0201aProject writes them as literals, so
 * renumbering a member here also means changing those entries.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.Efdr0201a.Enums
{
    public enum SPN : uint
    {
        /// <summary>
        /// Network identity block 520200–520210; the default project keeps the address at 34 within
        /// 1–240 and the baud-rate value at 3 within 2–3. The eight NAME entries have no default
        /// Control entry.
        /// </summary>
        [Description("J1939 Address")]
        J1939Address = 520200,
        [Description("Baud Rate")]
        BaudRate = 520201,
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

        /// <summary>
        /// 520300–520307 are shared input settings; the default range of 520300, 1–12, matches
        /// InputConfigurationMode.
        /// </summary>
        [Description("Input Configuration Mode")]
        InputConfigurationMode = 520300,

        [Description("TX external input enable")]
        TxExternalInputEnable = 520301,

        [Description("TX external input PGN ")]
        TxExternalInputPGN = 520302,

        [Description("TX external input transmission rate")]
        TxExternalInputTransmissionRate = 520303,

        [Description("A Coil Output Frequency")]
        AOutputFrequency = 520304, //Параметры сигнала

        [Description("B Coil Output Frequency")]
        BOutputFrequency = 520305,

        [Description("Input Error Minimum")]
        InputErrorMin = 520306, //Диагностика входного сигнала

        [Description("Input Error Maximum")]
        InputErrorMax = 520307,

        /// <summary>
        /// 520330–520332 are the three entries the default project places in Monitor instead of
        /// Control, with the flash value limited to 0–255.
        /// </summary>
        [Description("A Coil Feedback Current")]
        AFeedbackCurrent = 520330,

        [Description("B Coil Feedback Current")]
        BFeedbackCurrent = 520331,

        [Description("Flash Control")]
        FlashControl = 520332,

        /// <summary>
        /// The 0/1/2 values in this text follow CoilInputType's declaration order; the default
        /// limits allow 1–2 for coil A, while coil B's entry, 520500, allows 0–2.
        /// </summary>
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

        [Description("A Coil Fan Stop Current")]
        AFanStopCurrent = 520405, //Калибровка сигнала

        [Description("A Coil Fan Full Speed Current")]
        AFanFullSpeedCurrent = 520406,

        [Description("A Coil Cold Shot Current")]
        AColdShotCurrent = 520407,

        /// <summary>
        /// 520408–520413 are the signal points of coil A; their defaults rise 0, 2000, 4000, 5000,
        /// 8000, 10000 within the 0–10000 limits.
        /// </summary>
        [Description("A Coil Signal Minimum")]
        ASignalMin = 520408,

        [Description("A Coil Signal Start")]
        ASignalStart = 520409,

        [Description("A Coil Signal Breakpoint 1")]
        ASignalBreakpoint1 = 520410,

        [Description("A Coil Signal Breakpoint 2")]
        ASignalBreakpoint2 = 520411,

        [Description("A Coil Signal End")]
        ASignalEnd = 520412,

        [Description("A Coil Signal Maximum")]
        ASignalMax = 520413,

        /// <summary>
        /// 520414–520417 are the matching current points, with defaults falling 1200, 800, 400, 200
        /// within 0–2000.
        /// </summary>
        [Description("A Coil Current Start")]
        ACurrentStart = 520414,

        [Description("A Coil Current Breakpoint 1")]
        ACurrentBreakpoint1 = 520415,

        [Description("A Coil Current Breakpoint 2")]
        ACurrentBreakpoint2 = 520416,

        [Description("A Coil Current End")]
        ACurrentEnd = 520417,

        [Description("A Coil Output Ramp Up Time")]
        AOutputRampUp = 520418, //Временные задержки

        [Description("A Coil Output Ramp Down Time")]
        AOutputRampDown = 520419,

        /// <summary>
        /// Input scale points 520420–520424 and temperature scale entries 520425–520431 sit in coil
        /// A's number block, but they all default to 0 within 0–10000.
        /// </summary>
        [Description("Input Scale Point 1")]
        InputScalePoint1 = 520420,

        [Description("Input Scale Point 2")]
        InputScalePoint2 = 520421,

        [Description("Input Scale Point 3")]
        InputScalePoint3 = 520422,

        [Description("Input Scale Point 4")]
        InputScalePoint4 = 520423,

        [Description("Input Scale Point 5")]
        InputScalePoint5 = 520424,

        [Description("Temperature Scale Start")]
        TemperatureScaleStart = 520425,

        [Description("Temperature Scale Point 1")]
        TemperatureScalePoint1 = 520426,

        [Description("Temperature Scale Point 2")]
        TemperatureScalePoint2 = 520427,

        [Description("Temperature Scale Point 3")]
        TemperatureScalePoint3 = 520428,

        [Description("Temperature Scale Point 4")]
        TemperatureScalePoint4 = 520429,

        [Description("Temperature Scale Point 5")]
        TemperatureScalePoint5 = 520430,

        [Description("Temperature Scale End")]
        TemperatureScaleEnd = 520431,

        BInputMode = 520500,

        [Description("B Coil PGN")]
        BPGN = 520501,

        [Description("B Coil Start Bit")]
        BStartBit = 520502,

        [Description("B Coil Data Length")]
        BDataLength = 520503,

        [Description("B Coil Timeout (ms)")]
        BTimeout = 520504,

        /// <summary>
        /// Coil B has its own hot-shot and hold currents, limited to 0–2000 by default, and no
        /// signal or current curve points.
        /// </summary>
        [Description("B Coil Hot Shot Current")]
        BHotShotCurrent = 520505,

        [Description("B Coil Hold Current")]
        BHoldCurrent = 520506,

        /// <summary>
        /// 520507–520513 are timing and reverse values, each defaulting to 0 within 0–65535; the
        /// number 520511 is not assigned.
        /// </summary>
        [Description("Reverse Time")]
        TReverseTime = 520507,

        [Description("Stop Delay Time")]
        TStopDelayTime = 520508,

        [Description("Cold Shot Time")]
        TColdShotTime = 520509,

        [Description("Reverse Lockout Time")]
        ReverseLockoutTime = 520510,

        [Description("Reverse J1939 Point")]
        ReverseJ1939Point = 520512,

        [Description("Reverse Periodic")]
        ReversePeriodic = 520513,

        [Description("Reverse Function")]
        ReverseFunction = 520514,

        /// <summary>
        /// Defaults to 145 with limits 0–149 in the default project.
        /// </summary>
        [Description("Overtemperture")]
        Overtemp = 520515,

        [Description("B Coil Output Ramp Up Time")]
        BOutputRampUp = 520516,

        [Description("B Coil Output Ramp Down Time")]
        BOutputRampDown = 520517,

        /// <summary>
        /// This member has no entry in either default array.
        /// </summary>
        [Description("Temperature Monitor Value")]
        TemperatureMonitorValue = 520530,


    }
}
