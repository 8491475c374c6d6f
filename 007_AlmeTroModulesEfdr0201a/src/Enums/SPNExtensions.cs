using System.ComponentModel;

namespace AlmeTro.Modules.Efdr0201a.Enums
{
    // SPN.cs holds the SPN enum the module builds; this repeat of the same numbers under other names stays out of the build.
#if false
    public enum SPN : uint
    {
        [Description("Low Target Speed")]                       LowTargetRPM = 520200,
        [Description("Maximum Target Speed")]                   HighTargetRpm = 520201,
        [Description("Shutdown Time")]                          ShutdownTime = 520210,
        [Description("Reserved")]                               PulseWidth = 520300,
        [Description("Reserved")]                               PulseWidthResolution = 520301,
        [Description("Reserved")]                               PulseFrequency = 520302,
        [Description("J1939 Receive PGN")]                      J1939ReceivePgn = 520303,
        [Description("J1939 Receive PGN Data Length")]          J1939ReceivePgnDataLength = 520304,
        [Description("J1939 Transmit PGN")]                     J1939TransmitPgn = 520305,
        [Description("J1939 Transmit PGN Data Length")]         J1939TransmitPgnDataLength = 520306,
        [Description("J1939 Transmit Time")]                    J1939TransmitTime = 520307,
        [Description("Reserved")]                               ReverseTriggerMode = 520400,
        [Description("J1939 Trigger PGN")]                      J1939TriggerPgn = 520401,
        [Description("Periodic Reverse Cycle Counter")]         PeriodicReverseCycleCounter = 520402,
        [Description("Maximum Number of Reverses")]             MaximumNumberReverse = 520403,
        [Description("Reverse Gear Ratio")]                     ReverseGearRatio = 520404,
        [Description("Over Temperature High Threshold")]        OverTemperatureHighThreshold = 520405,
        [Description("Over Temperature Low Threshold")]         OverTemperatureLowThreshold = 520406,
        [Description("Reverse Time")]                           ReverseTime = 520407,
        [Description("Adaptive Reverse Threshold - Low")]       AdaptiveReverseThreshold_SpeedLevel1 = 520408,
        [Description("Adaptive Reverse Threshold - Low")]       AdaptiveReverseThreshold_SpeedLevel2 = 520409,
        [Description("Adaptive Reverse Threshold - Low")]       AdaptiveReverseThreshold_SpeedLevel3 = 520410,
        [Description("Adaptive Reverse Threshold - Low")]       AdaptiveReverseThreshold_SpeedLevel4 = 520411,
        [Description("Adaptive Reverse Threshold - Low")]       AdaptiveReverseThreshold_SpeedLevel5 = 520412,
        [Description("Adaptive Reverse Threshold - Low")]       AdaptiveReverseThreshold_SpeedLevel6 = 520413,
        [Description("Air System Discharge Pressure Threshold - High")]           AirSystem_High = 520414,
        [Description("Air System Discharge Pressure Threshold - Low")]            AirSystem_Low_Discharge = 520415,
        [Description("Air System Primary Pressure Threshold - Low")]              AirSystem_Low_Primary = 520416,
        [Description("Air System Secondary Pressure Threshold - Low")]            AirSystem_Low_Secondary = 520417,
        [Description("Reserved")]                               Coil_InputType = 520418,
        [Description("Reserved")]                               Coil_InputChannel = 520419,
        [Description("Reserved")]                               Coil_InputMode = 520500,
        [Description("Reserved")]                               Coil_J1939PGN = 520501,
        [Description("Reserved")]                               Coil_DataFieldStartBit = 520502,
        [Description("Reserved")]                               Coil_DataFieldsize = 520503,
        [Description("Reserved")]                               Coil_SignalHighThreshold = 520504,
        [Description("Reserved")]                               Coil_SignalLowThreshold = 520505,
        [Description("Reserved")]                               Coil_FrequencyLowThreshold=520506,
        [Description("Target Speed Minimum")]                   Coil_ResponseMinimum = 520507,
        [Description("Target Speed Medium")]                    Coil_ResponseMedium = 520508,
        [Description("Target Speed Response at 40% Throttle")]  Coil_ResponseP40 = 520509,
        [Description("Target Speed Response at 50% Throttle")]  Coil_ResponseP50 = 520510,
        [Description("Target Speed Response at 80% Throttle")]  Coil_ResponseP80 = 520512,
        [Description("Target Speed Response at 100% Throttle")] Coil_ResponseP100 = 520513,
        [Description("Reserved")]                               Coil_Scope = 520514,
        [Description("Reserved")]                               WastgateFault_CacheTemp = 520515,
        [Description("Wastegate Fault Parm 2")]                 WastegateFault_Parm2 = 520516,
        [Description("Wastegate Fault Parm 3")]                 WastegateFault_Parm3 = 520517,
        [Description("Reserved")]                               ReverseTimer1 = 520420,
        [Description("Reserved")]                               ReverseTimer2 = 520421,
        [Description("Reserved")]                               ReverseTimer3 = 520422,
        [Description("Reserved")]                               ReverseTimer4 = 520423,
        [Description("Reserved")]                               ReverseTimer5 = 520424,
        [Description("Reserved")]                               ReverseTimer6 = 520425,
        [Description("Reserved")]                               ReverseTimer7 = 520426,
        [Description("Reserved")]                               ReverseTimer8 = 520427,
        [Description("Reserved")]                               ReverseTimer9 = 520428,
        [Description("Reserved")]                               ReverseTimer10 = 520429,
        [Description("Reserved")]                               ReverseTimer11 = 520430,
        [Description("Reserved")]                               ReverseTimer12 = 520431,
        [Description("Reserved")]                               Wastegate_Duration = 520330,
        [Description("Reserved")]                               ReverseRpmSent = 520331,
        [Description("Reserved")]                               FaultStatus = 520332,
     }
#endif

    public static class SPNExtensions
    {
        public static string ToDescriptionString(this SPN value)
        {
            var attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }
    }

}
