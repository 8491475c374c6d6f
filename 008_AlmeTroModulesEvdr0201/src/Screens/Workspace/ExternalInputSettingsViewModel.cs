/*
 * Presents the device's external-input settings to a WPF view as bindable properties that read and
 * write device parameters. One InputConfigurationMode parameter holds both the input type and the
 * pull or bias choice, so InputMode, every Pull*Checked setter and every Enabled or Visibility
 * getter reads or rewrites that single value. The InputMode setter reads PullUpChecked and
 * PullCenterChecked from the stored mode before overwriting it, so the pull choice carries over
 * when the type changes. Error limits are stored in ten-thousandths of the mode's maximum scale,
 * and ramp times in tenths of a second. Each accessor passes its own property name as a string to
 * the lookup helpers.
 */
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Evdr0201;
using AlmeTro.Modules.Evdr0201.Device;
using AlmeTro.Modules.Evdr0201.Enums;
using AlmeTro.Modules.Evdr0201.XmlSerializer;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace AlmeTro.Modules.Evdr0201.Screens.Workspace
{
  [Export]
  public class ExternalInputSettingsViewModel : Evdr0201WorkspaceBaseViewModel
  {
    #region Local Member Data

    Visibility _BiasVisibility;
    Visibility _NonDigitalVisibility;

    #endregion Local Member Data

    #region Constructor

    #endregion Constructor

    #region Properties

    /// <summary>
    /// Gets the stored mode collapsed to its InputType. Sets the stored mode from an InputType; for
    /// digital, PWM and frequency inputs the variant also depends on the pull option currently
    /// stored.
    /// </summary>
    public int InputMode
    {
      get { return (int)GetAndMonitorInputConfigurationMode("InputMode").ToUiType(); }
      set
      {
        // When the parameter is not found the assignment is silently dropped.
        Parm parm = GetAndMonitorParameter(Enums.SPN.InputConfigurationMode, "InputMode");

        if (parm != null)
        {
          // An int matching none of these cases leaves the stored mode unchanged.
          switch ((InputType)value)
          {
            case InputType.ZeroToFiveVolts:
              parm.DefaultValue = (decimal)InputConfigurationMode.ZeroToFiveVolts;
              break;
            case InputType.ZeroToTenVolts:
              parm.DefaultValue = (decimal)InputConfigurationMode.ZeroToTenVolts;
              break;
            case InputType.ZeroToTwentyMilliamps:
              parm.DefaultValue = (decimal)InputConfigurationMode.ZeroToTwentyMilliamps;
              break;
            case InputType.ZeroToFiveKOhms:
              parm.DefaultValue = (decimal)InputConfigurationMode.ZeroToFiveKOhms;
              break;
            case InputType.DigitalInput:
              // These checks read the mode still stored, before it is overwritten. Example: the
              // stored mode is PwmInputSinking, so PullUpChecked is true, and choosing
              // DigitalInput stores DigitalInputPullUp. A stored mode that is neither pull-up nor
              // pull-centre falls through to pull-down.
              if (PullUpChecked)
                parm.DefaultValue = (decimal)InputConfigurationMode.DigitalInputPullUp;
              else if (PullCenterChecked)
                parm.DefaultValue = (decimal)InputConfigurationMode.DigitalInputPullCenter;
              else
                parm.DefaultValue = (decimal)InputConfigurationMode.DigitalInputPullDown;
              break;
            case InputType.PwmInput:
              // There is no centre variant here, so any state other than pull-up, including a
              // stored DigitalInputPullCenter, becomes Sourcing.
              if (PullUpChecked)
                parm.DefaultValue = (decimal)InputConfigurationMode.PwmInputSinking;
              else
                parm.DefaultValue = (decimal)InputConfigurationMode.PwmInputSourcing;
              break;
            case InputType.FrequencyInput:
              if (PullUpChecked)
                parm.DefaultValue = (decimal)InputConfigurationMode.FrequencyInputSinking;
              else
                parm.DefaultValue = (decimal)InputConfigurationMode.FrequencyInputSourcing;
              break;
          }
        }
      }
    }

    public bool PullUpEnabled
    {
      get
      {
        // Pull-up is offered only for the digital, frequency and PWM types, and not for the analog
        // ranges.
        return GetAndMonitorInputConfigurationMode("PullUpEnabled").ToUiType() == InputType.DigitalInput ||
               GetAndMonitorInputConfigurationMode("PullUpEnabled").ToUiType() == InputType.FrequencyInput ||
               GetAndMonitorInputConfigurationMode("PullUpEnabled").ToUiType() == InputType.PwmInput;
      }
    }

    public bool PullUpChecked
    {
      get
      {
        // The Sinking variants count as pull-up, so one checkbox covers all three switched input
        // types.
        return GetAndMonitorInputConfigurationMode("PullUpChecked") == InputConfigurationMode.FrequencyInputSinking ||
               GetAndMonitorInputConfigurationMode("PullUpChecked") == InputConfigurationMode.PwmInputSinking ||
               GetAndMonitorInputConfigurationMode("PullUpChecked") == InputConfigurationMode.DigitalInputPullUp;
      }

      set
      {
        // Setting false is ignored. Clearing this option happens only when another option's setter
        // is set to true.
        if (value == true)
        {
          Parm parm = GetAndMonitorParameter(Enums.SPN.InputConfigurationMode, "PullUpChecked");
          
          if (parm != null)
          {
            InputType currentMode = ((InputConfigurationMode)parm.DefaultValue).ToUiType();

            // For analog types no pull variant exists, so the stored mode is left unchanged.
            if (currentMode == InputType.DigitalInput)
              parm.DefaultValue = (decimal)InputConfigurationMode.DigitalInputPullUp;
            else if (currentMode == InputType.FrequencyInput)
              parm.DefaultValue = (decimal)InputConfigurationMode.FrequencyInputSinking;
            else if (currentMode == InputType.PwmInput)
              parm.DefaultValue = (decimal)InputConfigurationMode.PwmInputSinking;
          }
        }
      }
    }

    public Visibility BiasVisibility
    {
      // Visible only for types other than digital, PWM and frequency, that is, the analog ranges.
      get { return (GetAndMonitorInputConfigurationMode("BiasVisibility").ToUiType() != InputType.DigitalInput &&
                    GetAndMonitorInputConfigurationMode("BiasVisibility").ToUiType() != InputType.PwmInput &&
                    GetAndMonitorInputConfigurationMode("BiasVisibility").ToUiType() != InputType.FrequencyInput) ? Visibility.Visible : Visibility.Collapsed; }
    }

    public Visibility NonDigitalVisibility
    {
      // Unlike the bias fields, these stay visible for PWM and frequency inputs and collapse only
      // for digital.
      get { return GetAndMonitorInputConfigurationMode("NonDigitalVisibility").ToUiType() != InputType.DigitalInput ? Visibility.Visible : Visibility.Collapsed; }
    }

    public bool PullCenterEnabled
    {
      get
      {
        InputType mode = GetAndMonitorInputConfigurationMode("PullCenterEnabled").ToUiType();

        // The centre option exists only in the DigitalInput family.
        return (mode == InputType.DigitalInput);
      }
    }

    public bool PullCenterChecked
    {
      get
      {
        InputConfigurationMode mode = GetAndMonitorInputConfigurationMode("PullCenterChecked");

        return (mode == InputConfigurationMode.DigitalInputPullCenter);
      }

      set
      {
        if (value == true)
        {
          Parm parm = GetAndMonitorParameter(Enums.SPN.InputConfigurationMode, "PullCenterChecked");

          if (parm != null)
          {
            InputType currentMode = ((InputConfigurationMode)parm.DefaultValue).ToUiType();

            // Centre has no PWM or frequency variant, so those modes are left unchanged.
            if (currentMode == InputType.DigitalInput)
              parm.DefaultValue = (decimal)InputConfigurationMode.DigitalInputPullCenter;
          }
        }
      }
    }

    public bool PullDownEnabled
    {
      get
      {
        return GetAndMonitorInputConfigurationMode("PullDownEnabled").ToUiType() == InputType.DigitalInput ||
               GetAndMonitorInputConfigurationMode("PullDownEnabled").ToUiType() == InputType.FrequencyInput ||
               GetAndMonitorInputConfigurationMode("PullDownEnabled").ToUiType() == InputType.PwmInput;
      }
    }

    public bool PullDownChecked
    {
      get
      {
        // The Sourcing variants count as pull-down, mirroring PullUpChecked's use of the Sinking
        // variants.
        return GetAndMonitorInputConfigurationMode("PullDownChecked") == InputConfigurationMode.FrequencyInputSourcing ||
               GetAndMonitorInputConfigurationMode("PullDownChecked") == InputConfigurationMode.PwmInputSourcing ||
               GetAndMonitorInputConfigurationMode("PullDownChecked") == InputConfigurationMode.DigitalInputPullDown;
      }

      set
      {
        if (value == true)
        {
          Parm parm = GetAndMonitorParameter(Enums.SPN.InputConfigurationMode, "PullDownChecked");
          
          if (parm != null)
          {
            InputType currentMode = ((InputConfigurationMode)parm.DefaultValue).ToUiType();

            // The same type-preserving switch as PullUpChecked, selecting the pull-down or
            // sourcing variant instead.
            if (currentMode == InputType.DigitalInput)
              parm.DefaultValue = (decimal)InputConfigurationMode.DigitalInputPullDown;
            else if (currentMode == InputType.FrequencyInput)
              parm.DefaultValue = (decimal)InputConfigurationMode.FrequencyInputSourcing;
            else if (currentMode == InputType.PwmInput)
              parm.DefaultValue = (decimal)InputConfigurationMode.PwmInputSourcing;
          }
        }
      }
    }

    public bool TextFieldsEnabled
    {
      get
      {
        // This getter has a side effect: each time it is read in digital mode, it writes zero to
        // all four ramp-time parameters through their setters.
        if (GetAndMonitorInputConfigurationMode("TextFieldsEnabled").ToUiType() == InputType.DigitalInput)
        {
          ARampUp = 0;
          ARampDown = 0;
          BRampUp = 0;
          BRampDown = 0;
        }

        // Text fields are enabled for every type except DigitalInput.
        return GetAndMonitorInputConfigurationMode("TextFieldsEnabled").ToUiType() == InputType.DigitalInput ? false : true;
      }
    }

    public decimal InputErrorMaximum
    {
      get
      {
        decimal maxScale = (decimal)GetAndMonitorInputConfigurationMode("InputErrorMaximum").GetMaxScale();
        Parm parm = GetAndMonitorParameter(Enums.SPN.InputErrorMax, "InputErrorMaximum");

        // The stored value is a fraction of maxScale in units of 1/10000. Example: a stored 5000
        // with a maxScale of 10 reads as 5.
        if (parm != null)
          return (parm.DefaultValue / 10000) * maxScale;

        // A missing parameter reads as 0.
        return 0;
      }

      set
      {
        Parm parm = GetAndMonitorParameter(Enums.SPN.InputErrorMax, "InputErrorMaximum");

        if (parm != null)
        {
          decimal maxScale = (decimal)GetAndMonitorInputConfigurationMode("InputErrorMaximum").GetMaxScale();
          // The parameter's low limit is converted to UI units and then raised to the current
          // minimum. Example: LowLimit 0, maxScale 5 and InputErrorMinimum 1 give a floor of 1.
          decimal lowLimit = parm.LowLimit * maxScale / 10000;
          if (lowLimit < InputErrorMinimum)
            lowLimit = InputErrorMinimum;
          CheckLimits(value, lowLimit, parm.HighLimit * maxScale / 10000);
          // Converts back to storage units. Example: 2.5 with a maxScale of 5 stores 5000.
          parm.DefaultValue = value * 10000 / maxScale;
        }
      }
    }

    public decimal InputErrorMinimum
    {
      get
      {
        decimal maxScale = (decimal)GetAndMonitorInputConfigurationMode("InputErrorMinimum").GetMaxScale();
        Parm parm = GetAndMonitorParameter(Enums.SPN.InputErrorMin, "InputErrorMinimum");

        if (parm != null)
          return (parm.DefaultValue / 10000) * maxScale;

        return 0;
      }

      set
      {
        Parm parm = GetAndMonitorParameter(Enums.SPN.InputErrorMin, "InputErrorMinimum");

        if (parm != null)
        {
          decimal maxScale = (decimal)GetAndMonitorInputConfigurationMode("InputErrorMinimum").GetMaxScale();
          // The mirror of the maximum setter: the converted high limit is lowered to the current
          // InputErrorMaximum.
          decimal highLimit = parm.HighLimit / 10000 * maxScale;
          if (highLimit > InputErrorMaximum)
            highLimit = InputErrorMaximum;
          CheckLimits(value, parm.LowLimit / 10000 * maxScale, highLimit);
          parm.DefaultValue = value * 10000 / maxScale;
        }
      }
    }

    public string ARampUpLabel { get { return "A Ramp Up Time (seconds)"; } }

    /// <summary>
    /// Stored in tenths of a second. Example: a stored 25 reads as 2.5.
    /// </summary>
    public decimal ARampUp
    {
      get
      {
        Parm parm = GetAndMonitorParameter(Enums.SPN.AInputRampUp, "ARampUp");

        if (parm != null)
          return parm.DefaultValue / 10;

        return 0;
      }

      set
      {
        Parm parm = GetAndMonitorParameter(Enums.SPN.AInputRampUp, "ARampUp");

        if (parm != null)
          parm.DefaultValue = (uint)(value * 10);
      }
    }

    public string ARampDownLabel { get { return "A Ramp Down Time (seconds)"; } }

    public decimal ARampDown
    {
      get
      {
        Parm parm = GetAndMonitorParameter(Enums.SPN.AInputRampDown, "ARampDown");

        if (parm != null)
          return parm.DefaultValue / 10;

        return 0;
      }

      set
      {
        Parm parm = GetAndMonitorParameter(Enums.SPN.AInputRampDown, "ARampDown");

        if (parm != null)
          parm.DefaultValue = (uint)(value * 10);
      }
    }

    public string BRampUpLabel { get { return "B Ramp Up Time (seconds)"; } }

    public decimal BRampUp
    {
      get
      {
        Parm parm = GetAndMonitorParameter(Enums.SPN.BInputRampUp, "BRampUp");

        if (parm != null)
          return parm.DefaultValue / 10;

        return 0;
      }

      set
      {
        Parm parm = GetAndMonitorParameter(Enums.SPN.BInputRampUp, "BRampUp");

        if (parm != null)
          parm.DefaultValue = (uint)(value * 10);
      }
    }

    public string BRampDownLabel { get { return "B Ramp Down Time (seconds)"; } }

    public decimal BRampDown
    {
      get
      {
        Parm parm = GetAndMonitorParameter(Enums.SPN.BInputRampDown, "BRampDown");

        if (parm != null)
          return parm.DefaultValue / 10;

        return 0;
      }

      set
      {
        Parm parm = GetAndMonitorParameter(Enums.SPN.BInputRampDown, "BRampDown");

        if (parm != null)
          parm.DefaultValue = (uint)(value * 10);
      }
    }

    #endregion Properties
  }
}
