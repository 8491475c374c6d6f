/*
 * Maps each InputConfigurationMode to a UI input type and to a set of display values: maximum
 * scale, divider, units, decimal places and ramp units. Each method is a separate switch over the
 * same modes, so a new mode must be added to every one of them or it gets that method's fallback.
 * The pull-up/down/center modes share values within each method, and so do the sinking/sourcing
 * pairs. The fallbacks differ: 5 for scale and divider, 0 decimal places, empty strings for both
 * unit methods, and a numeric cast for the UI type.
 */
namespace AlmeTro.Modules.Evdr0201a.Enums
{
  public static class InputTypeExtensions
  {
    /// <summary>
    /// Every mode not listed is cast by its underlying number, so those InputConfigurationMode
    /// values must match the numbers of the intended InputType members.
    /// </summary>
    public static InputType ToUiType(this InputConfigurationMode value)
    {
      switch (value)
      {
        // The three digital variants differ only in pull configuration, and all of them map to
        // DigitalInput.
        case InputConfigurationMode.DigitalInputPullUp:
          return InputType.DigitalInput;
        case InputConfigurationMode.DigitalInputPullDown:
          return InputType.DigitalInput;
        case InputConfigurationMode.DigitalInputPullCenter:
          return InputType.DigitalInput;
        // Each sinking/sourcing pair collapses to a single PwmInput or FrequencyInput type.
        case InputConfigurationMode.PwmInputSinking:
          return InputType.PwmInput;
        case InputConfigurationMode.PwmInputSourcing:
          return InputType.PwmInput;
        case InputConfigurationMode.FrequencyInputSinking:
          return InputType.FrequencyInput;
        case InputConfigurationMode.FrequencyInputSourcing:
          return InputType.FrequencyInput;
        default:
          // For example, ZeroToFiveVolts comes back as whichever InputType member has the same
          // underlying number.
          return (InputType)value;
      }
    }



    /// <summary>
    /// Unlisted modes fall back to 5, the same value as ZeroToFiveVolts.
    /// </summary>
    public static int GetMaxScale(this InputConfigurationMode inputMode)
    {
      int value;
      switch (inputMode)
      {
        // Example: ZeroToTenVolts returns 10 here, 1000 from GetDivider, 2 from GetDecimalPlaces
        // and "volts" from GetUnits.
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
        // ERT120Input returns 150, paired with "celsius" in GetUnits and 0 decimal places.
        case InputConfigurationMode.ERT120Input:
          value = 150;
          break;
        case InputConfigurationMode.DigitalInputPullUp:
          value = 2;
          break;
        case InputConfigurationMode.DigitalInputPullDown:
          value = 2;
          break;
        case InputConfigurationMode.DigitalInputPullCenter:
          value = 2;
          break;
        case InputConfigurationMode.PwmInputSinking:
          value = 100;
          break;
        case InputConfigurationMode.PwmInputSourcing:
          value = 100;
          break;
        // The frequency modes return 10000, with divider 1 and units "hertz".
        case InputConfigurationMode.FrequencyInputSinking:
          value = 10000;
          break;
        case InputConfigurationMode.FrequencyInputSourcing:
          value = 10000;
          break;
        default:
          value = 5;
          break;
      }
      return value;
    }

    /// <summary>
    /// The voltage and current modes return 1000 and the PWM modes 10; unlisted modes get 5, while
    /// every other listed mode gets 1.
    /// </summary>
    public static int GetDivider(this InputConfigurationMode inputMode)
    {
      int value;
      switch (inputMode)
      {
        case InputConfigurationMode.ZeroToFiveVolts:
          value = 1000;
          break;
        case InputConfigurationMode.ZeroToTenVolts:
          value = 1000;
          break;
        case InputConfigurationMode.ZeroToTwentyMilliamps:
          value = 1000;
          break;
        case InputConfigurationMode.ZeroToSixKOhms:
          value = 1;
          break;
        case InputConfigurationMode.ERT120Input:
          value = 1;
          break;
        case InputConfigurationMode.DigitalInputPullUp:
          value = 1;
          break;
        case InputConfigurationMode.DigitalInputPullDown:
          value = 1;
          break;
        case InputConfigurationMode.DigitalInputPullCenter:
          value = 1;
          break;
        // The PWM modes pair divider 10 with one decimal place and a scale of 100 "% duty cycle".
        case InputConfigurationMode.PwmInputSinking:
          value = 10;
          break;
        case InputConfigurationMode.PwmInputSourcing:
          value = 10;
          break;
        case InputConfigurationMode.FrequencyInputSinking:
          value = 1;
          break;
        case InputConfigurationMode.FrequencyInputSourcing:
          value = 1;
          break;
        default:
          value = 5;
          break;
      }
      return value;
    }

    /// <summary>
    /// There is no default branch, so unlisted modes return the empty string, the same as the three
    /// digital modes.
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
        case InputConfigurationMode.DigitalInputPullUp:
          stringToReturn = "";
          break;
        case InputConfigurationMode.DigitalInputPullDown:
          stringToReturn = "";
          break;
        case InputConfigurationMode.DigitalInputPullCenter:
          stringToReturn = "";
          break;
        case InputConfigurationMode.PwmInputSinking:
          stringToReturn = "% duty cycle";
          break;
        case InputConfigurationMode.PwmInputSourcing:
          stringToReturn = "% duty cycle";
          break;
        case InputConfigurationMode.FrequencyInputSinking:
          stringToReturn = "hertz";
          break;
        case InputConfigurationMode.FrequencyInputSourcing:
          stringToReturn = "hertz";
          break;
      }
      return stringToReturn;
    }

      
    /// <summary>
    /// Two places for the voltage and current modes, one for PWM, and zero for every other mode,
    /// including unlisted ones.
    /// </summary>
    public static int GetDecimalPlaces(this InputConfigurationMode inputMode)
    {
      int value;
      switch (inputMode)
      {
        case InputConfigurationMode.ZeroToFiveVolts:
          value = 2;
          break;
        case InputConfigurationMode.ZeroToTenVolts:
          value = 2;
          break;
        case InputConfigurationMode.ZeroToTwentyMilliamps:
          value = 2;
          break;
        case InputConfigurationMode.ZeroToSixKOhms:
          value = 0;
          break;
        case InputConfigurationMode.ERT120Input:
          value = 0;
          break;
        case InputConfigurationMode.DigitalInputPullUp:
          value = 0;
          break;
        case InputConfigurationMode.DigitalInputPullDown:
          value = 0;
          break;
        case InputConfigurationMode.DigitalInputPullCenter:
          value = 0;
          break;
        case InputConfigurationMode.PwmInputSinking:
          value = 1;
          break;
        case InputConfigurationMode.PwmInputSourcing:
          value = 1;
          break;
        case InputConfigurationMode.FrequencyInputSinking:
          value = 0;
          break;
        case InputConfigurationMode.FrequencyInputSourcing:
          value = 0;
          break;
        default:
          value = 0;
          break;
      }
      return value;
    }

    /// <summary>
    /// Rate units for each mode; as in GetUnits there is no default, so unlisted and digital modes
    /// return the empty string.
    /// </summary>
    public static string GetRampUnits(this InputConfigurationMode inputMode)
    {
      var stringToReturn = string.Empty;
      switch (inputMode)
      {
        case InputConfigurationMode.ZeroToFiveVolts:
        case InputConfigurationMode.ZeroToTenVolts:
          stringToReturn = "mV/sec";
          break;
        case InputConfigurationMode.ZeroToTwentyMilliamps:
          stringToReturn = "mA/sec";
          break;
        case InputConfigurationMode.ZeroToSixKOhms:
          stringToReturn = "ohms/sec";
          break;
        case InputConfigurationMode.ERT120Input:
          stringToReturn = "celsius/sec";
          break;
        case InputConfigurationMode.DigitalInputPullUp:
          stringToReturn = string.Empty;
          break;
        case InputConfigurationMode.DigitalInputPullDown:
          stringToReturn = string.Empty;
          break;
        case InputConfigurationMode.DigitalInputPullCenter:
          stringToReturn = string.Empty;
          break;
        case InputConfigurationMode.PwmInputSinking:
          stringToReturn = "% per second";
          break;
        case InputConfigurationMode.PwmInputSourcing:
          stringToReturn = "% per second";
          break;
        case InputConfigurationMode.FrequencyInputSinking:
          stringToReturn = "Hertz/sec";
          break;
        case InputConfigurationMode.FrequencyInputSourcing:
          stringToReturn = "Hertz/sec";
          break;
      }
      return stringToReturn;
    }
  }
}
