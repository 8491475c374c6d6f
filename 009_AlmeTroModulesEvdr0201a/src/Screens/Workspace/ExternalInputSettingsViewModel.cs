/*
 * Exposes one external input's configuration to a WPF view by reading and writing the DefaultValue
 * of parameters fetched through GetAndMonitorParameter, with the mode returned by
 * GetAndMonitorInputConfigurationMode driving every other property. A mode combines an input type
 * with a pull or sinking/sourcing option: InputMode picks the type and reuses the current pull
 * choice, while the three pull setters swap the option and keep the type. Enabled and visibility
 * properties are recomputed from the mode on every read. The error-limit and ramp properties
 * convert between stored raw values and displayed units with factors chosen by the mode's type,
 * and their setters pass the display value and converted bounds to CheckLimits before storing the
 * raw value.
 */
namespace AlmeTro.Modules.Evdr0201a.Screens.Workspace
{
    using System.ComponentModel.Composition;
    using System.Windows;

    using AlmeTro.Modules.Evdr0201a.Enums;
    using AlmeTro.Modules.Evdr0201a.Resources.Strings;
    using AlmeTro.Modules.Evdr0201a.XmlSerializer;

    /// <summary>
    /// The class holds no fields; every property goes straight to parameter DefaultValue, so
    /// nothing is cached between reads and each getter reflects the latest stored mode.
    /// </summary>
    [Export]
    public class ExternalInputSettingsViewModel : Evdr0201aWorkspaceBaseViewModel
    {
        public int InputMode
        {
            get
            {
                // The stored mode is collapsed to its InputType and cast to int for binding, so
                // modes that differ only in pull option read back as the same value.
                return (int)GetAndMonitorInputConfigurationMode().ToUiType();
            }

            set
            {
                // If the parameter is missing, the assignment is silently ignored.
                Parm parameter = GetAndMonitorParameter(SPN.InputConfigurationMode);
                if (null != parameter)
                {
                    // Each type maps to a fixed code, and an int matching no case leaves the
                    // parameter unchanged; digital, PWM and frequency codes also depend on the
                    // pull choice, read through PullUpChecked and PullCenterChecked from the mode
                    // stored before this write.
                    switch ((InputType)value)
                    {
                        case InputType.ZeroToFiveVolts:
                            parameter.DefaultValue = 1;
                            break;
                        case InputType.ZeroToTenVolts:
                            parameter.DefaultValue = 2;
                            break;
                        case InputType.ZeroToTwentyMilliamps:
                            parameter.DefaultValue = 3;
                            break;
                        case InputType.ZeroToSixKOhms:
                            parameter.DefaultValue = 4;
                            break;
                        case InputType.ERT120Input:
                            parameter.DefaultValue = 5;
                            break;
                        case InputType.DigitalInput:
                            // Example: switching from PwmInputSinking, which PullUpChecked counts
                            // as checked, stores 6; switching from a mode that is neither pull-up
                            // nor pull-center, such as ZeroToTenVolts, stores 7.
                            if (this.PullUpChecked)
                                parameter.DefaultValue = 6;
                            else if (this.PullCenterChecked)
                                parameter.DefaultValue = 8;
                            else
                                parameter.DefaultValue = 7;
                            break;
                        case InputType.PwmInput:
                            // PWM and frequency have no center option, so anything other than
                            // pull-up picks the second code.
                            if (this.PullUpChecked)
                                parameter.DefaultValue = 9;
                            else
                                parameter.DefaultValue = 10;
                            break;
                        case InputType.FrequencyInput:
                            if (this.PullUpChecked)
                                parameter.DefaultValue = 11;
                            else
                                parameter.DefaultValue = 12;
                            break;
                    }
                }
            }
        }

        public bool PullUpEnabled
        {
            get
            {
                // True for the three types that carry a pull option; PullDownEnabled applies the
                // same test.
                return GetAndMonitorInputConfigurationMode().ToUiType() == InputType.DigitalInput ||
                    GetAndMonitorInputConfigurationMode().ToUiType() == InputType.FrequencyInput ||
                    GetAndMonitorInputConfigurationMode().ToUiType() == InputType.PwmInput;
            }
        }

        public bool PullUpChecked
        {
            get
            {
                // Pull-up and the sinking variants of frequency and PWM all count as checked, so
                // one flag covers all three types.
                return GetAndMonitorInputConfigurationMode() == InputConfigurationMode.DigitalInputPullUp ||
                    GetAndMonitorInputConfigurationMode() == InputConfigurationMode.FrequencyInputSinking ||
                    GetAndMonitorInputConfigurationMode() == InputConfigurationMode.PwmInputSinking;
            }

            set
            {
                // Only true is acted on; assigning false leaves the mode alone, so clearing this
                // option depends on another pull setter writing a different mode.
                if (value)
                {
                    Parm parameter = GetAndMonitorParameter(SPN.InputConfigurationMode);
                    if (null != parameter)
                    {
                        // The type comes from the raw stored value rather than
                        // GetAndMonitorInputConfigurationMode, and a type with no pull option
                        // falls through every branch and is left unchanged.
                        InputType currentType = ((InputConfigurationMode)parameter.DefaultValue).ToUiType();
                        if (currentType == InputType.DigitalInput)
                            parameter.DefaultValue = (decimal)InputConfigurationMode.DigitalInputPullUp;
                        else if (currentType == InputType.FrequencyInput)
                            parameter.DefaultValue = (decimal)InputConfigurationMode.FrequencyInputSinking;
                        else if (currentType == InputType.PwmInput)
                            parameter.DefaultValue = (decimal)InputConfigurationMode.PwmInputSinking;
                    }
                }
            }
        }

        public Visibility BiasVisibility
        {
            get
            {
                // Visible only for digital, PWM and frequency inputs, the same types for which
                // PullUpEnabled is true.
                return GetAndMonitorInputConfigurationMode().ToUiType() != InputType.DigitalInput &&
                    GetAndMonitorInputConfigurationMode().ToUiType() != InputType.PwmInput &&
                    GetAndMonitorInputConfigurationMode().ToUiType() != InputType.FrequencyInput ? 
                        Visibility.Collapsed : Visibility.Visible;
            }
        }

        public Visibility NonDigitalVisibility
        {
            get
            {
                // Collapsed only for digital input; every other type shows the non-digital
                // controls.
                return GetAndMonitorInputConfigurationMode().ToUiType() != InputType.DigitalInput ?
                    Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool PullCenterEnabled
        {
            get
            {
                // The center option exists only for digital input, unlike up and down, which also
                // cover PWM and frequency.
                InputType type = GetAndMonitorInputConfigurationMode().ToUiType();
                return type == InputType.DigitalInput;
            }
        }

        public bool PullCenterChecked
        {
            get
            {
                InputConfigurationMode type = GetAndMonitorInputConfigurationMode();
                return type == InputConfigurationMode.DigitalInputPullCenter;
            }

            set
            {
                // As with PullUpChecked, false is ignored, and the write happens only when the
                // stored type is digital.
                if (value)
                {
                    Parm parameter = GetAndMonitorParameter(SPN.InputConfigurationMode);
                    if (null != parameter)
                    {
                        InputType currentType = ((InputConfigurationMode)parameter.DefaultValue).ToUiType();
                        if (currentType == InputType.DigitalInput)
                            parameter.DefaultValue = (decimal)InputConfigurationMode.DigitalInputPullCenter;
                    }
                }
            }
        }

        public bool PullDownEnabled
        {
            get
            {
                return GetAndMonitorInputConfigurationMode().ToUiType() == InputType.DigitalInput ||
                    GetAndMonitorInputConfigurationMode().ToUiType() == InputType.FrequencyInput ||
                    GetAndMonitorInputConfigurationMode().ToUiType() == InputType.PwmInput;
            }
        }

        public bool PullDownChecked
        {
            get
            {
                // Mirror of PullUpChecked: pull-down and the sourcing variants of frequency and
                // PWM count as checked.
                return GetAndMonitorInputConfigurationMode() == InputConfigurationMode.DigitalInputPullDown ||
                    GetAndMonitorInputConfigurationMode() == InputConfigurationMode.FrequencyInputSourcing ||
                    GetAndMonitorInputConfigurationMode() == InputConfigurationMode.PwmInputSourcing;
            }

            set
            {
                if (value)
                {
                    Parm parameter = GetAndMonitorParameter(SPN.InputConfigurationMode);
                    if (null != parameter)
                    {
                        InputType currentType = ((InputConfigurationMode)parameter.DefaultValue).ToUiType();
                        if (currentType == InputType.DigitalInput)
                            parameter.DefaultValue = (decimal)InputConfigurationMode.DigitalInputPullDown;
                        else if (currentType == InputType.FrequencyInput)
                            parameter.DefaultValue = (decimal)InputConfigurationMode.FrequencyInputSourcing;
                        else if (currentType == InputType.PwmInput)
                            parameter.DefaultValue = (decimal)InputConfigurationMode.PwmInputSourcing;
                    }
                }
            }
        }

        public bool TextFieldsEnabled
        {
            get
            {
                // For a digital input, reading this property writes 0 to all four ramp properties
                // through their setters, where digital has no case and so falls to the default
                // with factor 1.
                if (GetAndMonitorInputConfigurationMode().ToUiType() == InputType.DigitalInput)
                {
                    ARampUp = 0.0m;
                    ARampDown = 0.0m;
                    BRampUp = 0.0m;
                    BRampDown = 0.0m;
                }
                // The mode is read again after those writes; the ramp setters only touch ramp
                // parameters, so the result matches the test above.
                return GetAndMonitorInputConfigurationMode().ToUiType() != InputType.DigitalInput;
            }
        }

        /// <summary>
        /// The stored value is in ten-thousandths of the mode's maximum scale: a stored 2500 with
        /// GetMaxScale of 10 reads 2500 / 10000 * 10 = 2.5; a missing parameter reads 0.
        /// </summary>
        public decimal InputErrorMaximum
        {
            get
            {
                decimal scaleFactor = (decimal)GetAndMonitorInputConfigurationMode().GetMaxScale();
                Parm parameter = GetAndMonitorParameter(SPN.InputErrorMax);
                if (null != parameter)
                    return (parameter.DefaultValue / 10000) * scaleFactor;
                return 0;
            }

            set
            {
                Parm parameter = GetAndMonitorParameter(SPN.InputErrorMax);
                if (null != parameter)
                {
                    decimal scaleFactor = (decimal)GetAndMonitorInputConfigurationMode().GetMaxScale();
                    // The lower bound is LowLimit in display units, raised to the current minimum
                    // so the maximum is never checked against a floor below it.
                    decimal minLimit = (parameter.LowLimit * scaleFactor) / 10000;
                    if (minLimit < InputErrorMinimum)
                        minLimit = InputErrorMinimum;

                    CheckLimits(value, minLimit, (parameter.HighLimit * scaleFactor) / 10000);
                    // Inverse of the getter, reached only after CheckLimits: 2.5 with scale 10
                    // stores 2.5 * 10000 / 10 = 2500.
                    parameter.DefaultValue = (value * 10000) / scaleFactor;
                }
            }
        }

        public decimal InputErrorMinimum
        {
            get
            {
                // Same ten-thousandths scaling as InputErrorMaximum, read from the minimum
                // parameter.
                decimal scaleFactor = (decimal)GetAndMonitorInputConfigurationMode().GetMaxScale();
                Parm parameter = GetAndMonitorParameter(SPN.InputErrorMin);
                if (null != parameter)
                    return (parameter.DefaultValue / 10000) * scaleFactor;
                return 0;
            }

            set
            {
                Parm parameter = GetAndMonitorParameter(SPN.InputErrorMin);
                if (null != parameter)
                {
                    decimal scaleFactor = (decimal)GetAndMonitorInputConfigurationMode().GetMaxScale();
                    // The upper bound is HighLimit in display units, capped at the current
                    // maximum, so the minimum is checked against whichever bound is tighter.
                    decimal maxLimit = (parameter.HighLimit / 10000) * scaleFactor;
                    if (maxLimit > InputErrorMaximum)
                        maxLimit = InputErrorMaximum;

                    CheckLimits(value, (parameter.LowLimit / 10000) * scaleFactor, maxLimit);
                    // Stored with the same inverse scaling as the maximum, after the limit check.
                    parameter.DefaultValue = (value * 10000) / scaleFactor;
                }
            }
        }

        public string ARampUpLabel
        {
            get
            {
                // When GetRampUnits returns null or empty, the label without units is used;
                // otherwise the units are formatted into the label text.
                string units = GetAndMonitorInputConfigurationMode().GetRampUnits();
                return !string.IsNullOrEmpty(units) ?
                    string.Format(Evdr0201aText.InputScreen_ARampUpUnitsFormat, units) :
                    Evdr0201aText.InputScreen_ARampUp;
            }
        }

        /// <summary>
        /// Getter and setter must use matching per-type factors, or a value read and written back
        /// changes on each round trip; the same factors are repeated in all four ramp properties.
        /// </summary>
        public decimal ARampUp
        {
            get
            {
                Parm parameter = GetAndMonitorParameter(SPN.AInputRampUp);
                if (null != parameter)
                {
                    InputConfigurationMode type = GetAndMonitorInputConfigurationMode();
                    // ZeroToFiveVolts and ZeroToSixKOhms halve the raw value (stored 30 reads 15),
                    // ZeroToTwentyMilliamps scales by GetMaxScale / 10000, PwmInput divides by 100
                    // (stored 250 reads 2.5), digital reads 0, and other types such as
                    // ZeroToTenVolts, ERT120Input and FrequencyInput pass it through.
                    switch (type.ToUiType())
                    {
                        case InputType.ZeroToFiveVolts:
                        case InputType.ZeroToSixKOhms:
                            return parameter.DefaultValue / 2;

                        case InputType.ZeroToTwentyMilliamps:
                            return (parameter.DefaultValue * (decimal)type.GetMaxScale()) / 10000;

                        case InputType.PwmInput:
                            return parameter.DefaultValue / 100;

                        case InputType.DigitalInput:
                            return 0; // Should not be displayed

                        default:
                            return parameter.DefaultValue;
                    }
                }
                // A missing parameter reads as 0 regardless of type.
                return 0;
            }

            set
            {
                Parm parameter = GetAndMonitorParameter(SPN.AInputRampUp);
                if (null != parameter)
                {
                    decimal newValue;
                    decimal scaleFactor;
                    InputConfigurationMode type = GetAndMonitorInputConfigurationMode();
                    // Each case yields both the raw value to store and the factor used to bring
                    // LowLimit and HighLimit into display units.
                    switch (type.ToUiType())
                    {
                        case InputType.ZeroToFiveVolts:
                        case InputType.ZeroToSixKOhms:
                            newValue = value * 2;
                            scaleFactor = 2;
                            break;

                        case InputType.ZeroToTwentyMilliamps:
                            // With GetMaxScale of 20 the factor is 10000 / 20 = 500, so a display
                            // value of 4 stores 4 * 10000 / 20 = 2000, which the getter reads back
                            // as 2000 * 20 / 10000 = 4.
                            newValue = (value * 10000) / (decimal)type.GetMaxScale();
                            scaleFactor = (decimal)10000 / (decimal)type.GetMaxScale();
                            break;

                        case InputType.PwmInput:
                            newValue = (value * 100);
                            scaleFactor = 100;
                            break;

                        default:
                            // DigitalInput has no case here, so it shares factor 1 with the
                            // pass-through types.
                            newValue = value;
                            scaleFactor = 1;
                            break;
                    }

                    // Bounds are checked in display units: for ZeroToFiveVolts with limits 0 to
                    // 200 the value is checked against 0 to 100, and a value of 15 then stores 30.
                    CheckLimits(value, parameter.LowLimit / scaleFactor, parameter.HighLimit / scaleFactor);
                    parameter.DefaultValue = newValue;
                }
            }
        }

        /// <summary>
        /// Same pattern as ARampUpLabel, using the ramp-down strings.
        /// </summary>
        public string ARampDownLabel
        {
            get
            {
                string units = GetAndMonitorInputConfigurationMode().GetRampUnits();
                return !string.IsNullOrEmpty(units) ?
                    string.Format(Evdr0201aText.InputScreen_ARampDownUnitsFormat, units) :
                    Evdr0201aText.InputScreen_ARampDown;
            }
        }

        /// <summary>
        /// Same conversion as ARampUp, applied to the A ramp-down parameter.
        /// </summary>
        public decimal ARampDown
        {
            get
            {
                Parm parameter = GetAndMonitorParameter(SPN.AInputRampDown);
                if (null != parameter)
                {
                    InputConfigurationMode type = GetAndMonitorInputConfigurationMode();
                    switch (type.ToUiType())
                    {
                        case InputType.ZeroToFiveVolts:
                        case InputType.ZeroToSixKOhms:
                            return parameter.DefaultValue / 2;

                        case InputType.ZeroToTwentyMilliamps:
                            return (parameter.DefaultValue * (decimal)type.GetMaxScale()) / 10000;

                        case InputType.PwmInput:
                            return parameter.DefaultValue / 100;

                        case InputType.DigitalInput:
                            return 0; // Should not be displayed

                        default:
                            return parameter.DefaultValue;
                    }
                }
                return 0;
            }

            // Same inverse factors and display-unit limit check as the ARampUp setter.
            set
            {
                Parm parameter = GetAndMonitorParameter(SPN.AInputRampDown);
                if (null != parameter)
                {
                    decimal newValue;
                    decimal scaleFactor;
                    InputConfigurationMode type = GetAndMonitorInputConfigurationMode();
                    switch (type.ToUiType())
                    {
                        case InputType.ZeroToFiveVolts:
                        case InputType.ZeroToSixKOhms:
                            newValue = value * 2;
                            scaleFactor = 2;
                            break;

                        case InputType.ZeroToTwentyMilliamps:
                            newValue = (value * 10000) / (decimal)type.GetMaxScale();
                            scaleFactor = (decimal)10000 / (decimal)type.GetMaxScale();
                            break;

                        case InputType.PwmInput:
                            newValue = (value * 100);
                            scaleFactor = 100;
                            break;

                        default:
                            newValue = value;
                            scaleFactor = 1;
                            break;
                    }

                    CheckLimits(value, parameter.LowLimit / scaleFactor, parameter.HighLimit / scaleFactor);
                    // Stored only after CheckLimits is called with the scaled bounds.
                    parameter.DefaultValue = newValue;
                }
            }
        }

        /// <summary>
        /// Same pattern as ARampUpLabel, using the B ramp-up strings.
        /// </summary>
        public string BRampUpLabel
        {
            get
            {
                string units = GetAndMonitorInputConfigurationMode().GetRampUnits();
                return !string.IsNullOrEmpty(units) ?
                    string.Format(Evdr0201aText.InputScreen_BRampUpUnitsFormat, units) :
                    Evdr0201aText.InputScreen_BRampUp;
            }
        }

        /// <summary>
        /// Same conversion as ARampUp, applied to the B ramp-up parameter.
        /// </summary>
        public decimal BRampUp
        {
            get
            {
                Parm parameter = GetAndMonitorParameter(SPN.BInputRampUp);
                if (null != parameter)
                {
                    InputConfigurationMode type = GetAndMonitorInputConfigurationMode();
                    switch (type.ToUiType())
                    {
                        case InputType.ZeroToFiveVolts:
                        case InputType.ZeroToSixKOhms:
                            return parameter.DefaultValue / 2;

                        case InputType.ZeroToTwentyMilliamps:
                            return (parameter.DefaultValue * (decimal)type.GetMaxScale()) / 10000;

                        case InputType.PwmInput:
                            return parameter.DefaultValue / 100;

                        case InputType.DigitalInput:
                            return 0; // Should not be displayed

                        default:
                            return parameter.DefaultValue;
                    }
                }
                return 0;
            }

            // Same inverse factors as the ARampUp setter; for PwmInput, 2.5 stores 250 and the
            // limits are divided by 100.
            set
            {
                Parm parameter = GetAndMonitorParameter(SPN.BInputRampUp);
                if (null != parameter)
                {
                    decimal newValue;
                    decimal scaleFactor;
                    InputConfigurationMode type = GetAndMonitorInputConfigurationMode();
                    switch (type.ToUiType())
                    {
                        case InputType.ZeroToFiveVolts:
                        case InputType.ZeroToSixKOhms:
                            newValue = value * 2;
                            scaleFactor = 2;
                            break;

                        case InputType.ZeroToTwentyMilliamps:
                            newValue = (value * 10000) / (decimal)type.GetMaxScale();
                            scaleFactor = (decimal)10000 / (decimal)type.GetMaxScale();
                            break;

                        case InputType.PwmInput:
                            newValue = (value * 100);
                            scaleFactor = 100;
                            break;

                        default:
                            newValue = value;
                            scaleFactor = 1;
                            break;
                    }

                    CheckLimits(value, parameter.LowLimit / scaleFactor, parameter.HighLimit / scaleFactor);
                    parameter.DefaultValue = newValue;
                }
            }
        }

        /// <summary>
        /// Same pattern as ARampUpLabel, using the B ramp-down strings.
        /// </summary>
        public string BRampDownLabel
        {
            get
            {
                string units = GetAndMonitorInputConfigurationMode().GetRampUnits();
                return !string.IsNullOrEmpty(units) ?
                    string.Format(Evdr0201aText.InputScreen_BRampDownUnitsFormat, units) :
                    Evdr0201aText.InputScreen_BRampDown;
            }
        }

        /// <summary>
        /// Same conversion as ARampUp, applied to the B ramp-down parameter; digital reads 0,
        /// matching the value TextFieldsEnabled writes.
        /// </summary>
        public decimal BRampDown
        {
            get
            {
                Parm parameter = GetAndMonitorParameter(SPN.BInputRampDown);
                if (null != parameter)
                {
                    InputConfigurationMode type = GetAndMonitorInputConfigurationMode();
                    switch (type.ToUiType())
                    {
                        case InputType.ZeroToFiveVolts:
                        case InputType.ZeroToSixKOhms:
                            return parameter.DefaultValue / 2;

                        case InputType.ZeroToTwentyMilliamps:
                            return (parameter.DefaultValue * (decimal)type.GetMaxScale()) / 10000;

                        case InputType.PwmInput:
                            return parameter.DefaultValue / 100;

                        case InputType.DigitalInput:
                            return 0; // Should not be displayed

                        default:
                            return parameter.DefaultValue;
                    }
                }
                return 0;
            }

            // Same inverse factors as the ARampUp setter; for ZeroToSixKOhms, 15 stores 30 and the
            // limits are halved.
            set
            {
                Parm parameter = GetAndMonitorParameter(SPN.BInputRampDown);
                if (null != parameter)
                {
                    decimal newValue;
                    decimal scaleFactor;
                    InputConfigurationMode type = GetAndMonitorInputConfigurationMode();
                    switch (type.ToUiType())
                    {
                        case InputType.ZeroToFiveVolts:
                        case InputType.ZeroToSixKOhms:
                            newValue = value * 2;
                            scaleFactor = 2;
                            break;

                        case InputType.ZeroToTwentyMilliamps:
                            newValue = (value * 10000) / (decimal)type.GetMaxScale();
                            scaleFactor = (decimal)10000 / (decimal)type.GetMaxScale();
                            break;

                        case InputType.PwmInput:
                            newValue = (value * 100);
                            scaleFactor = 100;
                            break;

                        default:
                            newValue = value;
                            scaleFactor = 1;
                            break;
                    }

                    // The range check runs on the display value before the raw value replaces
                    // DefaultValue.
                    CheckLimits(value, parameter.LowLimit / scaleFactor, parameter.HighLimit / scaleFactor);
                    parameter.DefaultValue = newValue;
                }
            }
        }
    }
}
