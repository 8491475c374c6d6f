/*
 * Edits one of two digital inputs, selected by ele (4 or 5), through three parameters returned by
 * GetAndMonitorParameter: the mode code at SPN 520300 + ele, and the calibration minimum and
 * maximum at 1000 + 2·ele and 1001 + 2·ele. Input__Mode chooses digital, PWM or frequency
 * operation and writes one of a pair of codes, keeping the current pull-up or pull-down choice;
 * the pull setters switch between the two codes of the same pair. The error properties show PWM
 * values at one tenth of their stored size and bound each limit by the other. Setting ele raises
 * notifications so bindings re-read against the new input.
 */
using System.Windows;
using System.Windows.Controls;
using AlmeTro.Modules.Ecdr0506a.Enums;
using DM = AlmeTro.Modules.Ecdr0506a.Enums;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    [System.ComponentModel.Composition.Export]
    public class InputDigitalBViewModel : Workspace.InformationViewModel
    {
        /// <summary>
        /// 255 means no input is selected. The mode helper and every public property except the two
        /// visibility properties check for it.
        /// </summary>
        private int _ele = 255;
        public int ele
        {
            get { return _ele; }
            set        // initial
            {
                // Only 4 and 5 are accepted; any other value, including the analog range 0–3,
                // becomes 255.
                if (value < 4 || value > 5) value = 255;
                _ele = value;
                FirePropertyChanged("Input__Mode");
                FirePropertyChanged("Input__ErrorMaximum");
                FirePropertyChanged("Input__ErrorMinimum");
                FirePropertyChanged("Text__FieldsEnabled");
                FirePropertyChanged("PullUp__Checked");
                FirePropertyChanged("PullCenter__Checked");
                FirePropertyChanged("PullDown__Checked");
                FirePropertyChanged("PWMVisibility");
                FirePropertyChanged("GenVisibility");
            }
        }
        protected DM.InputConfigurationMode GetAndMonitorInputConfigurationMode([System.Runtime.CompilerServices.CallerMemberName] string property = null)
        {
            // This version checks for 255 itself, so PWMVisibility and GenVisibility can call it
            // without their own check; with no input it reports ZeroToFiveVolts.
            XmlSerializer.Parm InCf = _ele == 255 ? null : GetAndMonitorParameter((DM.SPN)(520300 + _ele), property);
            return InCf == null ? DM.InputConfigurationMode.ZeroToFiveVolts : (DM.InputConfigurationMode)InCf.DefaultValue;
        }

        public int Input__Mode
        {
            get { return _ele == 255 ? 0 : (int)GetAndMonitorInputConfigurationMode().ToUiType(); }
            set
            {
                XmlSerializer.Parm InCf = _ele == 255 ? null : GetAndMonitorParameter((DM.SPN)(520300 + _ele));
                if (InCf != null)
                {
                    XmlSerializer.Parm CalMin = GetAndMonitorParameter((DM.SPN)(1000 + _ele * 2));
                    XmlSerializer.Parm CalMax = GetAndMonitorParameter((DM.SPN)(1001 + _ele * 2));
                    // The case chooses the operation. Within each case, PullUp__Checked picks the
                    // first code of the pair, otherwise the second; it is read before the write,
                    // so it reflects the previous mode. For example, ele = 4 moving from
                    // DigitalInputPullUp to PwmInput writes 9 to SPN 520304 and gives SPN 1008 and
                    // SPN 1009 the range 0–1000 with defaults 0 and 1000.
                    switch ((DM.DigitalInputType)value)
                    {
                        case DM.DigitalInputType.DigitalInput:
                            InCf.DefaultValue = PullUp__Checked ? 7 : 8;
                            if (CalMin != null)
                            {
                                CalMin.LowLimit = 0;
                                CalMin.HighLimit = 2;
                                CalMin.DefaultValue = CalMin.LowLimit;
                            }
                            if (CalMax != null)
                            {
                                CalMax.LowLimit = 0;
                                CalMax.HighLimit = 2;
                                CalMax.DefaultValue = CalMax.HighLimit;
                            }
                            break;
                        case DM.DigitalInputType.PwmInput:
                            InCf.DefaultValue = PullUp__Checked ? 9 : 10;
                            if (CalMin != null)
                            {
                                CalMin.LowLimit = 0;
                                CalMin.HighLimit = 1000;
                                CalMin.DefaultValue = CalMin.LowLimit;
                            }
                            if (CalMax != null)
                            {
                                CalMax.LowLimit = 0;
                                CalMax.HighLimit = 1000;
                                CalMax.DefaultValue = CalMax.HighLimit;
                            }
                            break;
                        case DM.DigitalInputType.FrequencyInput:
                            InCf.DefaultValue = PullUp__Checked ? 11 : 12;
                            if (CalMin != null)
                            {
                                CalMin.LowLimit = 0;
                                CalMin.HighLimit = 10000;
                                CalMin.DefaultValue = CalMin.LowLimit;
                            }
                            if (CalMax != null)
                            {
                                CalMax.LowLimit = 0;
                                CalMax.HighLimit = 10000;
                                CalMax.DefaultValue = CalMax.HighLimit;
                            }
                            break;
                    }
                    // A mode change can switch between the PWM-only and general field sets and
                    // resets the calibration pair, so these four bindings are refreshed.
                    FirePropertyChanged("PWMVisibility");
                    FirePropertyChanged("GenVisibility");
                    FirePropertyChanged("Input__ErrorMaximum");
                    FirePropertyChanged("Input__ErrorMinimum");
                }
            }
        }
        public bool PullUp__Checked
        {
            get
            {
                DM.InputConfigurationMode Mode = _ele == 255 ? 0 : GetAndMonitorInputConfigurationMode();
                // Pull-up also covers the sinking frequency and PWM modes, so one setting serves
                // all three operations.
                return (Mode == DM.InputConfigurationMode.DigitalInputPullUp || Mode == DM.InputConfigurationMode.FrequencyInputSinking || Mode == DM.InputConfigurationMode.PwmInputSinking);
            }
            set
            {
                if (value)
                {
                    XmlSerializer.Parm InCf = _ele == 255 ? null : GetAndMonitorParameter((DM.SPN)(520300 + _ele));
                    if (InCf != null)
                    {
                        DM.InputType Mode = ((DM.InputConfigurationMode)InCf.DefaultValue).ToUiType();
                        // As in digital mode, false is ignored. Frequency and PWM get the first
                        // code of their pair, matching the codes Input__Mode writes when pull-up
                        // is checked.
                        if (Mode == DM.InputType.DigitalInput)          // Only change pullup/down status if analog values have been written
                            InCf.DefaultValue = (int)DM.InputConfigurationMode.DigitalInputPullUp;
                        else if (Mode == DM.InputType.FrequencyInput) 
                            InCf.DefaultValue = 11;
                        else if (Mode == DM.InputType.PwmInput)
                            InCf.DefaultValue = 9;
                    }
                }
            }
        }
        public bool PullDown__Checked
        {
            get
            {
                DM.InputConfigurationMode Mode = _ele == 255 ? 0 : GetAndMonitorInputConfigurationMode();
                // The last term makes this true whenever PullUp__Checked is false, so at least one
                // of the two always reads true, including for analog codes and with no input.
                return (Mode == DM.InputConfigurationMode.DigitalInputPullDown || Mode == DM.InputConfigurationMode.FrequencyInputSourcing || Mode == DM.InputConfigurationMode.PwmInputSourcing || !PullUp__Checked);
            }
            set
            {
                if (value)
                {
                    XmlSerializer.Parm InCf = _ele == 255 ? null : GetAndMonitorParameter((DM.SPN)(520300 + _ele));
                    if (InCf != null)
                    {
                        DM.InputType Mode = ((DM.InputConfigurationMode)InCf.DefaultValue).ToUiType();
                        // Mirror of the pull-up setter, writing the second code of each pair.
                        if (Mode == DM.InputType.DigitalInput)          // Only change pullup/down status if analog values have been written
                            InCf.DefaultValue = (int)DM.InputConfigurationMode.DigitalInputPullDown;
                        else if (Mode == DM.InputType.FrequencyInput)
                            InCf.DefaultValue = 12;
                        else if (Mode == DM.InputType.PwmInput)
                            InCf.DefaultValue = 10;
                    }
                }
            }
        }
        public bool Text__FieldsEnabled
        {
            // Disabled with no input and for DigitalInput; editable for PWM, frequency and any
            // other stored code.
            get { return _ele == 255 ? false : GetAndMonitorInputConfigurationMode().ToUiType() != DM.InputType.DigitalInput; }
        }

        public decimal Input__ErrorMaximum
        {
            get
            {
                decimal maxScale = 1;
                XmlSerializer.Parm CalMax = null;
                if (_ele != 255)
                {
                    // The upper bound comes from GetMaxScale of the current mode, not from the
                    // parameter's HighLimit.
                    maxScale = (decimal)GetAndMonitorInputConfigurationMode("Input__ErrorMaximum").GetMaxScale();
                    CalMax = GetAndMonitorParameter((DM.SPN)(1001 + _ele * 2), "Input__ErrorMaximum");
                }
                if (CalMax != null)
                {
                    // A stored maximum outside 0 to maxScale is overwritten with maxScale, so
                    // reading this property can change the parameter. The check uses the stored
                    // value, before the PWM division.
                    if (CalMax.DefaultValue > maxScale || CalMax.DefaultValue < 0)
                        CalMax.DefaultValue = maxScale;
                    // In the two PWM modes the stored value is ten times the displayed one, so a
                    // stored 750 reads as 75; other modes return the stored value unchanged.
                    return GetAndMonitorInputConfigurationMode("Input__ErrorMaximum") == DM.InputConfigurationMode.PwmInputSinking || GetAndMonitorInputConfigurationMode("Input__ErrorMaximum") == DM.InputConfigurationMode.PwmInputSourcing ? (CalMax.DefaultValue / 10) : CalMax.DefaultValue; 
                }
                return 0;
            }
            set
            {
                XmlSerializer.Parm CalMax = _ele == 255 ? null : GetAndMonitorParameter((DM.SPN)(1001 + _ele * 2), "Input__ErrorMaximum");
                if (CalMax != null)
                {
                    // The lower bound is the larger of LowLimit and the displayed minimum, so the
                    // maximum cannot be set below the minimum. Reading Input__ErrorMinimum here
                    // can itself reset an out-of-range stored minimum to 0.
                    decimal minScale = CalMax.LowLimit;
                    if (minScale < Input__ErrorMinimum)
                        minScale = Input__ErrorMinimum;

                    if (GetAndMonitorInputConfigurationMode("Input__ErrorMaximum") == DM.InputConfigurationMode.PwmInputSinking || GetAndMonitorInputConfigurationMode("Input__ErrorMaximum") == DM.InputConfigurationMode.PwmInputSourcing)
                    {
                        // PWM works in displayed units and stores the value times ten. With
                        // LowLimit 0, HighLimit 1000 and a displayed minimum of 20, the allowed
                        // range is 20–100, and 75 is stored as 750.
                        CheckLimits(value, System.Math.Max(CalMax.LowLimit / 10, Input__ErrorMinimum), CalMax.HighLimit / 10);
                        CalMax.DefaultValue = value * 10;
                    }
                    else
                    {
                        // Other modes check against the combined lower bound and HighLimit and
                        // store the value as given.
                        CheckLimits(value, minScale, CalMax.HighLimit);
                        CalMax.DefaultValue = value;
                    }
                }
            }
        }
        public decimal Input__ErrorMinimum
        {
            get
            {
                decimal maxScale = 1;
                XmlSerializer.Parm CalMin = null;
                if (_ele != 255)
                {
                    maxScale = (decimal)GetAndMonitorInputConfigurationMode("Input__ErrorMinimum").GetMaxScale();
                    CalMin = GetAndMonitorParameter((DM.SPN)(1000 + _ele * 2), "Input__ErrorMinimum");
                }
                if (CalMin != null)
                {
                    // An out-of-range stored minimum is reset to 0, the opposite end from the
                    // maximum getter, which resets to maxScale.
                    if (CalMin.DefaultValue > maxScale || CalMin.DefaultValue < 0)
                        CalMin.DefaultValue = 0;
                    return GetAndMonitorInputConfigurationMode("Input__ErrorMinimum") == DM.InputConfigurationMode.PwmInputSinking || GetAndMonitorInputConfigurationMode("Input__ErrorMinimum") == DM.InputConfigurationMode.PwmInputSourcing ? (CalMin.DefaultValue / 10) : CalMin.DefaultValue;
                }
                return 0;
            }
            set
            {
                XmlSerializer.Parm CalMin = _ele == 255 ? null : GetAndMonitorParameter((DM.SPN)(1000 + _ele * 2), "Input__ErrorMinimum");
                if (CalMin != null)
                {
                    decimal maxScale = CalMin.HighLimit;
                    // Mirrors the maximum setter: the upper bound is the smaller of HighLimit and
                    // the displayed maximum. Reading that maximum can reset an out-of-range stored
                    // maximum to maxScale.
                    if (maxScale > Input__ErrorMaximum)
                        maxScale = Input__ErrorMaximum;
                    if (GetAndMonitorInputConfigurationMode("Input__ErrorMinimum") == DM.InputConfigurationMode.PwmInputSinking || GetAndMonitorInputConfigurationMode("Input__ErrorMinimum") == DM.InputConfigurationMode.PwmInputSourcing)
                    {
                        // The displayed maximum is already divided by ten, so it is compared
                        // directly with HighLimit / 10, and the value is stored times ten.
                        CheckLimits(value, CalMin.LowLimit / 10, System.Math.Min(CalMin.HighLimit / 10, Input__ErrorMaximum));
                        CalMin.DefaultValue = value * 10;
                    }
                    else
                    {
                        CheckLimits(value, CalMin.LowLimit, maxScale);
                        CalMin.DefaultValue = value;
                    }
                }
            }
        }
        public Visibility PWMVisibility
        {
            // Visible only in the two PWM modes. GenVisibility is its exact complement, so exactly
            // one field set shows, and with no input the helper's ZeroToFiveVolts result shows the
            // general set.
            get { return GetAndMonitorInputConfigurationMode("PWMVisibility") == DM.InputConfigurationMode.PwmInputSinking || GetAndMonitorInputConfigurationMode("PWMVisibility") == DM.InputConfigurationMode.PwmInputSourcing ? Visibility.Visible : Visibility.Collapsed; }
        }
        public Visibility GenVisibility
        {
            get { return GetAndMonitorInputConfigurationMode("GenVisibility") != DM.InputConfigurationMode.PwmInputSinking && GetAndMonitorInputConfigurationMode("GenVisibility") != DM.InputConfigurationMode.PwmInputSourcing ? Visibility.Visible : Visibility.Collapsed; }
        }
    }
}
