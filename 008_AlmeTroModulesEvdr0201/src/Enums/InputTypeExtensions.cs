/*
 * Extension methods that turn an input configuration mode into what the UI needs: its InputType
 * group, full-scale value, divider, unit names, decimal places and ramp rate units. Each is a
 * plain switch with no shared state, so a new mode must be added to every method or it falls to
 * each default. Read together, ZeroToFiveVolts yields max 5, divider 1000, volts, 2 decimals and
 * mV/sec.
 */
using AlmeTro.Modules.Evdr0201.XmlSerializer;

namespace AlmeTro.Modules.Evdr0201.Enums
{
    public static class InputTypeExtensions
    {
        /// <summary>
        /// The three pull variants, the two PWM variants and the two frequency variants each
        /// collapse to one UI type.
        /// </summary>
        public static InputType ToUiType(this InputConfigurationMode value)
        {
            switch (value)
            {
                case InputConfigurationMode.DigitalInputPullUp:
                case InputConfigurationMode.DigitalInputPullDown:
                case InputConfigurationMode.DigitalInputPullCenter:
                    return InputType.DigitalInput;

                case InputConfigurationMode.PwmInputSinking:
                case InputConfigurationMode.PwmInputSourcing:
                    return InputType.PwmInput;

                case InputConfigurationMode.FrequencyInputSinking:
                case InputConfigurationMode.FrequencyInputSourcing:
                    return InputType.FrequencyInput;

                default:
                    // Any other mode is cast by its number, so this relies on InputType having a
                    // member with the same numeric value; the cast never fails, so a mode without
                    // one yields an unnamed InputType value.
                    return (InputType)value;
            }
        }

        /// <summary>
        /// Gives the top of the display range for each mode, e.g. 5000 for the resistance input,
        /// 100 for PWM duty and 10000 for frequency.
        /// </summary>
        public static int GetMaxScale(this InputConfigurationMode inputMode)
        {
             switch (inputMode)
             {
                 case InputConfigurationMode.ZeroToFiveVolts:
                     return 5;

                 case InputConfigurationMode.ZeroToTenVolts:
                     return 10;

                 case InputConfigurationMode.ZeroToTwentyMilliamps:
                     return 20;

                 case InputConfigurationMode.ZeroToFiveKOhms:
                     return 5000;

                 // ERT120Input reports in celsius, per GetUnits, with 150 as its top of scale.
                 case InputConfigurationMode.ERT120Input:
                     return 150;

                 // The three digital modes are listed separately but all return 2.
                 case InputConfigurationMode.DigitalInputPullUp:
                     return 2;

                 case InputConfigurationMode.DigitalInputPullDown:
                     return 2;
                     
                 case InputConfigurationMode.DigitalInputPullCenter:
                     return 2;

                 case InputConfigurationMode.PwmInputSinking:
                 case InputConfigurationMode.PwmInputSourcing:
                     return 100;

                 case InputConfigurationMode.FrequencyInputSinking:
                 case InputConfigurationMode.FrequencyInputSourcing:
                     return 10000;

                 default:
                     // Unlisted modes fall back to 5, the same as ZeroToFiveVolts.
                     return 5;
             }
        }

        public static int GetDivider(this InputConfigurationMode inputMode)
        {
            switch (inputMode)
            {
                // The voltage and current modes share a divider of 1000, while resistance,
                // temperature, digital and frequency modes use 1.
                case InputConfigurationMode.ZeroToFiveVolts:
                    return 1000;

                case InputConfigurationMode.ZeroToTenVolts:
                    return 1000;

                case InputConfigurationMode.ZeroToTwentyMilliamps:
                    return 1000;

                case InputConfigurationMode.ZeroToFiveKOhms:
                    return 1;

                case InputConfigurationMode.ERT120Input:
                    return 1;

                case InputConfigurationMode.DigitalInputPullUp:
                case InputConfigurationMode.DigitalInputPullDown:
                case InputConfigurationMode.DigitalInputPullCenter:
                    return 1;
                    
                case InputConfigurationMode.PwmInputSinking:
                case InputConfigurationMode.PwmInputSourcing:
                    // PWM alone uses 10, which lines up with its one decimal place in
                    // GetDecimalPlaces and its 0.1% step in GetRampUnits.
                    return 10;

                case InputConfigurationMode.FrequencyInputSinking:
                case InputConfigurationMode.FrequencyInputSourcing:
                    return 1;

                default:
                    // Unlisted modes get 5, a value none of the listed modes uses here.
                    return 5;
            }
        }
        
        public static string GetUnits(this InputConfigurationMode inputMode)
        {
            switch (inputMode)
            {
                // Both voltage ranges share volts; the range itself comes from GetMaxScale.
                case InputConfigurationMode.ZeroToFiveVolts:
                case InputConfigurationMode.ZeroToTenVolts:
                    return "volts";

                case InputConfigurationMode.ZeroToTwentyMilliamps:
                    return "milliamps";

                case InputConfigurationMode.ZeroToFiveKOhms:
                    return "ohms";

                case InputConfigurationMode.ERT120Input:
                    return "celsius";

                case InputConfigurationMode.DigitalInputPullUp:
                case InputConfigurationMode.DigitalInputPullDown:
                case InputConfigurationMode.DigitalInputPullCenter:
                    return "";
                
                case InputConfigurationMode.PwmInputSinking:
                case InputConfigurationMode.PwmInputSourcing:
                    return "% duty cycle";

                case InputConfigurationMode.FrequencyInputSinking:
                case InputConfigurationMode.FrequencyInputSourcing:
                    return "hertz";

                default:
                    return string.Empty;
            }
        }
        
        public static int GetDecimalPlaces(this InputConfigurationMode inputMode)
        {
            switch (inputMode)
            {
                case InputConfigurationMode.ZeroToFiveVolts:
                case InputConfigurationMode.ZeroToTenVolts:
                case InputConfigurationMode.ZeroToTwentyMilliamps:
                    // Voltage and current show two decimals, PWM one, and every other listed mode,
                    // like the default, shows whole numbers.
                    return 2;

                case InputConfigurationMode.ZeroToFiveKOhms:
                case InputConfigurationMode.ERT120Input:
                case InputConfigurationMode.DigitalInputPullUp:
                case InputConfigurationMode.DigitalInputPullDown:
                case InputConfigurationMode.DigitalInputPullCenter:
                case InputConfigurationMode.FrequencyInputSinking:
                case InputConfigurationMode.FrequencyInputSourcing:
                    return 0;


                case InputConfigurationMode.PwmInputSinking:
                case InputConfigurationMode.PwmInputSourcing:
                    return 1;

                default:
                    return 0;
            }
        }
        
        /// <summary>
        /// Mirrors GetUnits per second, one case group per family of modes.
        /// </summary>
        public static string GetRampUnits(this InputConfigurationMode inputMode)
        {
            switch (inputMode)
            {
                case InputConfigurationMode.ZeroToFiveVolts:
                case InputConfigurationMode.ZeroToTenVolts:
                    // Voltage ramps are in millivolts per second while GetUnits reports plain
                    // volts.
                    return "mV/sec";

                case InputConfigurationMode.ZeroToTwentyMilliamps:
                    return "mA/sec";

                case InputConfigurationMode.ZeroToFiveKOhms:
                    return "ohms/sec";

                case InputConfigurationMode.ERT120Input:
                    return "celsius/sec";

                case InputConfigurationMode.DigitalInputPullUp:
                case InputConfigurationMode.DigitalInputPullDown:
                case InputConfigurationMode.DigitalInputPullCenter:
                    return string.Empty;

                case InputConfigurationMode.PwmInputSinking:
                case InputConfigurationMode.PwmInputSourcing:
                    // PWM ramps in tenths of a percent per second, finer than the percent duty
                    // cycle display unit.
                    return "0.1% per second";

                case InputConfigurationMode.FrequencyInputSinking:
                case InputConfigurationMode.FrequencyInputSourcing:
                    return "Hertz/sec";

                default:
                    return string.Empty;
            }
        }        
    }
}
