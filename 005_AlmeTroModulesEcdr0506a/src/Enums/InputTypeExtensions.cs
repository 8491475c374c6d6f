namespace AlmeTro.Modules.Ecdr0506a.Enums
{
#if false // the enum stands in InputConfigurationMode.cs with the numbering every caller writes
    public enum InputConfigurationMode
    {
        ZeroToFiveVolts = 0,
        ZeroToTenVolts = 1,
        ZeroToTwentyMilliamps = 2,
        ZeroToSixKOhms = 3,
        ERT120Input = 4,
        DigitalInputPullCenter = 5,
        PwmInputSinking = 6,
        PwmInputSourcing = 7,
        FrequencyInputSinking = 8,
        FrequencyInputSourcing = 9,
        DigitalInputPullUp = 10,
        DigitalInputPullDown = 11,
    }
#endif

    public static class InputTypeExtensions
    {
        public static InputType ToUiType(this InputConfigurationMode value)
        {
            switch (value)
            {
                case InputConfigurationMode.DigitalInputPullCenter: return InputType.DigitalInput;
                case InputConfigurationMode.DigitalInputPullUp: return InputType.DigitalInput;
                case InputConfigurationMode.DigitalInputPullDown: return InputType.DigitalInput;
                case InputConfigurationMode.PwmInputSinking: return InputType.PwmInput;
                case InputConfigurationMode.PwmInputSourcing: return InputType.PwmInput;
                case InputConfigurationMode.FrequencyInputSinking: return InputType.FrequencyInput;
                case InputConfigurationMode.FrequencyInputSourcing: return InputType.FrequencyInput;

                default: return (InputType)value;
            }
        }

        public static int GetMaxScale(this InputConfigurationMode inputMode)
        {
            switch (inputMode)
            {
                case InputConfigurationMode.ZeroToFiveVolts: return 5000;
                case InputConfigurationMode.ZeroToTenVolts: return 10000;
                case InputConfigurationMode.ZeroToTwentyMilliamps: return 2000;
                case InputConfigurationMode.ZeroToSixKOhms: return 6000;
                case InputConfigurationMode.ERT120Input: return 150;
                case InputConfigurationMode.DigitalInputPullCenter: return 2;
                case InputConfigurationMode.DigitalInputPullUp: return 2;
                case InputConfigurationMode.DigitalInputPullDown: return 2;
                case InputConfigurationMode.PwmInputSinking: return 1000;
                case InputConfigurationMode.PwmInputSourcing: return 1000;
                case InputConfigurationMode.FrequencyInputSinking: return 10000;
                case InputConfigurationMode.FrequencyInputSourcing: return 10000;
            }
            return 10000;
        }

        public static int GetDivider(this InputConfigurationMode inputMode)
        {
            switch (inputMode)
            {
                case InputConfigurationMode.ZeroToFiveVolts: return 1000;
                case InputConfigurationMode.ZeroToTenVolts: return 1000;
                case InputConfigurationMode.ZeroToTwentyMilliamps: return 100;
                case InputConfigurationMode.ZeroToSixKOhms: return 1;
                case InputConfigurationMode.ERT120Input: return 1;
                case InputConfigurationMode.DigitalInputPullCenter: return 1;
                case InputConfigurationMode.DigitalInputPullUp: return 1;
                case InputConfigurationMode.DigitalInputPullDown: return 1;
                case InputConfigurationMode.PwmInputSinking: return 10;
                case InputConfigurationMode.PwmInputSourcing: return 10;
                case InputConfigurationMode.FrequencyInputSinking: return 1;
                case InputConfigurationMode.FrequencyInputSourcing: return 1;
            }
            return 1;
        }

        public static string GetUnits(this InputConfigurationMode inputMode)
        {
            switch (inputMode)
            {
                case InputConfigurationMode.ZeroToFiveVolts: return "volts";
                case InputConfigurationMode.ZeroToTenVolts: return "volts";
                case InputConfigurationMode.ZeroToTwentyMilliamps: return "milliamps";
                case InputConfigurationMode.ZeroToSixKOhms: return "ohms";
                case InputConfigurationMode.ERT120Input: return "celsius";
                case InputConfigurationMode.DigitalInputPullCenter: return "";
                case InputConfigurationMode.DigitalInputPullUp: return "";
                case InputConfigurationMode.DigitalInputPullDown: return "";
                case InputConfigurationMode.PwmInputSinking: return "% duty cycle";
                case InputConfigurationMode.PwmInputSourcing: return "% duty cycle";
                case InputConfigurationMode.FrequencyInputSinking: return "hertz";
                case InputConfigurationMode.FrequencyInputSourcing: return "hertz";
            }
            return string.Empty;
        }

        public static int GetDecimalPlaces(this InputConfigurationMode inputMode)
        {
            switch (inputMode)
            {
                case InputConfigurationMode.ZeroToFiveVolts: return 2;
                case InputConfigurationMode.ZeroToTenVolts: return 2;
                case InputConfigurationMode.ZeroToTwentyMilliamps: return 2;
                case InputConfigurationMode.ZeroToSixKOhms: return 0;
                case InputConfigurationMode.ERT120Input: return 0;
                case InputConfigurationMode.DigitalInputPullCenter: return 0;
                case InputConfigurationMode.DigitalInputPullUp: return 0;
                case InputConfigurationMode.DigitalInputPullDown: return 0;
                case InputConfigurationMode.PwmInputSinking: return 1;
                case InputConfigurationMode.PwmInputSourcing: return 1;
                case InputConfigurationMode.FrequencyInputSinking: return 0;
                case InputConfigurationMode.FrequencyInputSourcing: return 0;
            }
            return 0;
        }

        public static string GetRampUnits(this InputConfigurationMode inputMode)
        {
            switch (inputMode)
            {
                case InputConfigurationMode.ZeroToFiveVolts: return "mV/sec";
                case InputConfigurationMode.ZeroToTenVolts: return "mV/sec";
                case InputConfigurationMode.ZeroToTwentyMilliamps: return "mA/sec";
                case InputConfigurationMode.ZeroToSixKOhms: return "ohms/sec";
                case InputConfigurationMode.ERT120Input: return "celsius/sec";
                case InputConfigurationMode.DigitalInputPullCenter: return string.Empty;
                case InputConfigurationMode.DigitalInputPullUp: return string.Empty;
                case InputConfigurationMode.DigitalInputPullDown: return string.Empty;
                case InputConfigurationMode.PwmInputSinking: return "0.1% per second";
                case InputConfigurationMode.PwmInputSourcing: return "0.1% per second";
                case InputConfigurationMode.FrequencyInputSinking: return "Hertz/sec";
                case InputConfigurationMode.FrequencyInputSourcing: return "Hertz/sec";
            }
            return string.Empty;
        }
    }
}
