/*
 * Maps an input configuration mode to a coarser InputType and to the numbers and text used to show
 * that input's value: the scale maximum, a unit label and a number of decimal places. Each method
 * is a standalone switch over the mode with no shared state, so they can be called in any order.
 * For example, PwmInputSourcing gives PwmInput, 100, "% duty cycle" and 1 decimal place, while
 * FrequencyInputSinking gives FrequencyInput, 10000, "hertz" and 0.
 */
namespace AlmeTro.Modules.Efdr0201a.Enums
{
  public static class InputTypeExtensions
  {
    /// <summary>
    /// The pull-up, pull-down and pull-center modes all become DigitalInput, and the sinking and
    /// sourcing variants become PwmInput or FrequencyInput.
    /// </summary>
    public static InputType ToUiType(this InputConfigurationMode value)
    {
      switch (value)
      {
        case InputConfigurationMode.DigitalInputPullUp:
          return InputType.DigitalInput;
        case InputConfigurationMode.DigitalInputPullDown:
          return InputType.DigitalInput;
        case InputConfigurationMode.DigitalInputPullCenter:
          return InputType.DigitalInput;
        case InputConfigurationMode.PwmInputSinking:
          return InputType.PwmInput;
        case InputConfigurationMode.PwmInputSourcing:
          return InputType.PwmInput;
        case InputConfigurationMode.FrequencyInputSinking:
          return InputType.FrequencyInput;
        case InputConfigurationMode.FrequencyInputSourcing:
          return InputType.FrequencyInput;
        // Any other mode is cast by its underlying number, so the result depends on both enums
        // sharing values; a number with no named InputType member gives an unnamed enum value
        // rather than an exception.
        default:
          return (InputType)value;
      }
    }

    /// <summary>
    /// Gives the upper end of the input's range in its own units, for example 6000 for
    /// ZeroToSixKOhms and 2 for every digital mode.
    /// </summary>
    public static int GetMaxScale(this InputConfigurationMode inputMode)
    {
      int value;
      switch (inputMode)
      {
        case InputConfigurationMode.ZeroToFiveVolts:
          value = 5;
          break;
        case InputConfigurationMode.ZeroToTenVolts:
          value = 10;
          break;
        case InputConfigurationMode.ZeroToTwentyMilliamps:
          value = 20;
          break;
        case InputConfigurationMode.ZeroToSixKOhms:
          value = 6000;
          break;
        case InputConfigurationMode.ERT120Input:
          value = 150;
          break;
        case InputConfigurationMode.DigitalInputPullUp:
        case InputConfigurationMode.DigitalInputPullDown:
        case InputConfigurationMode.DigitalInputPullCenter:
          value = 2;
          break;
        case InputConfigurationMode.PwmInputSinking:
        case InputConfigurationMode.PwmInputSourcing:
          value = 100;
          break;
        case InputConfigurationMode.FrequencyInputSinking:
        case InputConfigurationMode.FrequencyInputSourcing:
          value = 10000;
          break;
        // Modes not listed fall back to 5, the same as ZeroToFiveVolts.
        default:
          value = 5;
          break;
      }
      return value;
    }

    /// <summary>
    /// Digital modes and any unlisted mode have no case here, so they get an empty string.
    /// </summary>
    public static string GetUnits(this InputConfigurationMode inputMode)
    {
      var stringToReturn = string.Empty;
      switch (inputMode)
      {
        case InputConfigurationMode.ZeroToFiveVolts:
        case InputConfigurationMode.ZeroToTenVolts:
          stringToReturn = "volts";
          break;
        case InputConfigurationMode.ZeroToTwentyMilliamps:
          stringToReturn = "milliamps";
          break;
        case InputConfigurationMode.ZeroToSixKOhms:
          stringToReturn = "ohms";
          break;
        case InputConfigurationMode.ERT120Input:
          stringToReturn = "celsius";
          break;
        case InputConfigurationMode.PwmInputSinking:
        case InputConfigurationMode.PwmInputSourcing:
          stringToReturn = "% duty cycle";
          break;
        case InputConfigurationMode.FrequencyInputSinking:
        case InputConfigurationMode.FrequencyInputSourcing:
          stringToReturn = "hertz";
          break;
      }
      return stringToReturn;
    }

    /// <summary>
    /// Voltage and current show 2 decimal places and PWM duty cycle shows 1; every other mode shows
    /// whole numbers.
    /// </summary>
    public static int GetDecimalPlaces(this InputConfigurationMode inputMode)
    {
      switch (inputMode)
      {
        case InputConfigurationMode.ZeroToFiveVolts:
        case InputConfigurationMode.ZeroToTenVolts:
        case InputConfigurationMode.ZeroToTwentyMilliamps:
          return 2;
        case InputConfigurationMode.PwmInputSinking:
        case InputConfigurationMode.PwmInputSourcing:
          return 1;
        default:
          return 0;
      }
    }
  }
}
