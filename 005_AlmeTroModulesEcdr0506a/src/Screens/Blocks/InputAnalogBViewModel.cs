/*
 * Edits the configuration of one of four analog inputs, selected by ele (0–3), by reading and
 * writing parameter objects returned by GetAndMonitorParameter. There are three such parameters: a
 * mode code at SPN 520300 + ele, and a calibration error minimum and maximum at 1000 + 2·ele and
 * 1001 + 2·ele. Setting ele raises change notifications for each of the other public properties,
 * so bindings re-read them against the new input. Setting Input__Mode rewrites the mode code and
 * resets the limits and defaults of the calibration pair, which the error properties then check
 * against. The same file also holds the InputDigitalB control, whose ele forwards to an imported
 * InputDigitalBViewModel.
 */
using System.Windows.Controls;
using AlmeTro.Modules.Ecdr0506a.Enums;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    [System.ComponentModel.Composition.Export]
    public class InputAnalogBViewModel : Workspace.InformationViewModel
    {
        /// <summary>
        /// 255 means no input is selected. Each public property checks for it and returns a neutral
        /// result (0, false or Collapsed) instead of touching parameters.
        /// </summary>
        private int _ele = 255;
        public int ele
        {
            get { return _ele; }
            set        // initial
            {
                // Anything outside 0–3 becomes 255, so ele = 4 or ele = -1 leaves the view model
                // with no input rather than addressing a parameter number beyond the four inputs.
                if (value < 0 || value > 3) value = 255;
                _ele = value;
                FirePropertyChanged("Input__Mode");
                FirePropertyChanged("Input__ErrorMaximum");
                FirePropertyChanged("Input__ErrorMinimum");
                FirePropertyChanged("Text__FieldsEnabled");
                FirePropertyChanged("Bias__Visibility");
                FirePropertyChanged("PullUp__Enabled");
                FirePropertyChanged("PullUp__Checked");
                FirePropertyChanged("PullCenter__Enabled");
                FirePropertyChanged("PullCenter__Checked");
                FirePropertyChanged("PullDown__Enabled");
                FirePropertyChanged("PullDown__Checked");
            }
        }
        /// <summary>
        /// Reads the stored mode code of the current input and casts it to InputConfigurationMode,
        /// falling back to ZeroToFiveVolts when no parameter is returned. For ele = 3 it reads SPN
        /// 520303. CallerMemberName hands the calling property's name to GetAndMonitorParameter. It
        /// does not test for 255 itself, so every caller checks that first.
        /// </summary>
        protected Enums.InputConfigurationMode GetAndMonitorInputConfigurationMode([System.Runtime.CompilerServices.CallerMemberName] string property = null)
        {
            XmlSerializer.Parm InCf = GetAndMonitorParameter((Enums.SPN) (520300 + _ele), property);
            return InCf == null ? Enums.InputConfigurationMode.ZeroToFiveVolts : (Enums.InputConfigurationMode) InCf.DefaultValue;
        }

        public int Input__Mode
        {
            // Returns 0 with no input; otherwise the stored mode is mapped by ToUiType to the UI
            // input type and returned as an int for the bound control.
            get { return _ele == 255 ? 0 : (int) GetAndMonitorInputConfigurationMode().ToUiType(); }
            set
            {
                XmlSerializer.Parm InCf = _ele == 255 ? null : GetAndMonitorParameter((Enums.SPN) (520300 + _ele));       // n520300 + [0-3]	Input 1(-4) Configuration Parameters	Input	Vary Max
                if (InCf != null)
                {
                    // Fetched only once the configuration parameter exists; for ele = 2 these are
                    // SPN 1004 (minimum) and SPN 1005 (maximum).
                    XmlSerializer.Parm CalMin = GetAndMonitorParameter((Enums.SPN) (1000 + _ele*2)); // n1000+[0-3]*2	Calibration Mode Analog In 1(-4) Error Minimum Parameters
                    XmlSerializer.Parm CalMax = GetAndMonitorParameter((Enums.SPN) (1001 + _ele*2)); // n1001+[0-3]*2	Calibration Mode Analog In 1(-4) Error Maximum Parameters
                    // Each case writes a numeric mode code and resets both calibration parameters
                    // to that input type's range, with the minimum defaulting to its low limit and
                    // the maximum to its high limit. For example, ele = 1 with ZeroToTenVolts
                    // writes 2 to SPN 520301 and gives SPN 1002 and SPN 1003 the range 0–10000
                    // with defaults 0 and 10000. A value matching no case writes nothing but still
                    // raises the two error notifications below.
                    switch ((Enums.AnalogInputType) value)
                    {
                        case Enums.AnalogInputType.ZeroToFiveVolts:
                            InCf.DefaultValue = 1;
                            if (CalMin != null)
                            {
                                CalMin.LowLimit = 0;
                                CalMin.HighLimit = 5000;
                                CalMin.DefaultValue = CalMin.LowLimit;
                            }
                            if (CalMax != null)
                            {
                                CalMax.LowLimit = 0;
                                CalMax.HighLimit = 5000;
                                CalMax.DefaultValue = CalMax.HighLimit;
                            }
                            break;
                        case Enums.AnalogInputType.ZeroToTenVolts:
                            InCf.DefaultValue = 2;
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
                        case Enums.AnalogInputType.ZeroToTwentyMilliamps:
                            InCf.DefaultValue = 3;
                            if (CalMin != null)
                            {
                                CalMin.LowLimit = 0;
                                CalMin.HighLimit = 2000;
                                CalMin.DefaultValue = CalMin.LowLimit;
                            }
                            if (CalMax != null)
                            {
                                CalMax.LowLimit = 0;
                                CalMax.HighLimit = 2000;
                                CalMax.DefaultValue = CalMax.HighLimit;
                            }
                            break;
                        case Enums.AnalogInputType.ZeroToSixKOhms:
                            InCf.DefaultValue = 4;
                            if (CalMin != null)
                            {
                                CalMin.LowLimit = 0;
                                CalMin.HighLimit = 6000;
                                CalMin.DefaultValue = CalMin.LowLimit;
                            }
                            if (CalMax != null)
                            {
                                CalMax.LowLimit = 0;
                                CalMax.HighLimit = 6000;
                                CalMax.DefaultValue = CalMax.HighLimit;
                            }
                            break;
                        case Enums.AnalogInputType.ERT120Input:
                            InCf.DefaultValue = 5;
                            if (CalMin != null)
                            {
                                CalMin.LowLimit = 0;
                                CalMin.HighLimit = 150;
                                CalMin.DefaultValue = CalMin.LowLimit;
                            }
                            if (CalMax != null)
                            {
                                CalMax.LowLimit = 0;
                                CalMax.HighLimit = 150;
                                CalMax.DefaultValue = CalMax.HighLimit;
                            }
                            break;
                        case Enums.AnalogInputType.DigitalInput:
                            // PullUp__Checked and PullCenter__Checked are read before the write,
                            // so they reflect the previous mode. Coming from ZeroToFiveVolts,
                            // neither is true and the code becomes 8; if the stored mode was
                            // DigitalInputPullUp it becomes 7.
                            InCf.DefaultValue = PullUp__Checked ? 7 : PullCenter__Checked ? 6 : 8;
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
                    }
                    // The calibration limits and defaults have just been reset, so the bound error
                    // fields are told to re-read them.
                    FirePropertyChanged("Input__ErrorMaximum");
                    FirePropertyChanged("Input__ErrorMinimum");
                }
            }
        }

        public bool PullUp__Enabled
        {
            // All three Enabled properties use this test: the pull options are usable only when
            // the stored mode maps to DigitalInput. With no input, the zero InputType value is
            // compared instead.
            get { return (_ele == 255 ? 0 : GetAndMonitorInputConfigurationMode().ToUiType()) == Enums.InputType.DigitalInput; }
        }
        public bool PullUp__Checked
        {
            // True only when the stored mode is exactly DigitalInputPullUp; with no input, the
            // zero mode value is compared.
            get { return (_ele == 255 ? (Enums.InputConfigurationMode) 0 : GetAndMonitorInputConfigurationMode()) == Enums.InputConfigurationMode.DigitalInputPullUp; }
            set
            {
                // Only a true value has any effect; setting false changes nothing, so changing the
                // pull option means setting the newly chosen one to true. The write also requires
                // that the stored mode already maps to DigitalInput, so an analog mode is never
                // replaced by a pull setting.
                if (value)
                {
                    XmlSerializer.Parm InCf = _ele == 255 ? null : GetAndMonitorParameter((Enums.SPN) (520300 + _ele));   // n520300 + [0-3]	Input 1(-4) Configuration Parameters	Input	Vary Max
                    if (InCf != null)
                    {
                        Enums.InputType Mode = ((Enums.InputConfigurationMode) InCf.DefaultValue).ToUiType();
                        if (Mode == Enums.InputType.DigitalInput)          // Only change pullup/down status if analog values have been written
                            InCf.DefaultValue = (int)Enums.InputConfigurationMode.DigitalInputPullUp;
                    }       
                }
            }
        }
        public System.Windows.Visibility Bias__Visibility
        {
            // Collapsed with no input and for every analog mode; the bias options are shown only
            // for DigitalInput.
            get { return _ele == 255 ? System.Windows.Visibility.Collapsed : GetAndMonitorInputConfigurationMode().ToUiType() == Enums.InputType.DigitalInput ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; }
        }
        public bool PullCenter__Enabled
        {
            get { return (_ele == 255 ? 0 : GetAndMonitorInputConfigurationMode().ToUiType()) == Enums.InputType.DigitalInput; }
        }
        public bool PullCenter__Checked
        {
            // Same test as PullUp__Checked, against DigitalInputPullCenter.
            get { return (_ele == 255 ? (Enums.InputConfigurationMode) 0 : GetAndMonitorInputConfigurationMode()) == Enums.InputConfigurationMode.DigitalInputPullCenter; }
            set
            {
                // Same rule as the pull-up setter: only true acts, and only while the stored mode
                // is digital.
                if (value)
                {
                    XmlSerializer.Parm InCf = _ele == 255 ? null : GetAndMonitorParameter((Enums.SPN) (520300 + _ele));   // n520300 + [0-3]	Input 1(-4) Configuration Parameters	Input	Vary Max
                    if (InCf != null)
                    {
                        Enums.InputType Mode = ((Enums.InputConfigurationMode) InCf.DefaultValue).ToUiType();
                        if (Mode == Enums.InputType.DigitalInput)          // Only change pullup/down status if analog values have been written
                            InCf.DefaultValue = (int)Enums.InputConfigurationMode.DigitalInputPullCenter;
                    }
                }
            }
        }
        public bool PullDown__Enabled
        {
            get { return (_ele == 255 ? 0 : GetAndMonitorInputConfigurationMode().ToUiType()) == Enums.InputType.DigitalInput; }
        }
        public bool PullDown__Checked
        {
            // Same test as PullUp__Checked, against DigitalInputPullDown.
            get { return (_ele == 255 ? (Enums.InputConfigurationMode) 0 : GetAndMonitorInputConfigurationMode()) == Enums.InputConfigurationMode.DigitalInputPullDown; }
            set
            {
                // Same rule as the pull-up setter, writing DigitalInputPullDown.
                if (value)
                {
                    XmlSerializer.Parm InCf = _ele == 255 ? null : GetAndMonitorParameter((Enums.SPN) (520300 + _ele));   // n520300 + [0-3]	Input 1(-4) Configuration Parameters	Input	Vary Max
                    if (InCf != null)
                    {
                        Enums.InputType Mode = ((Enums.InputConfigurationMode) InCf.DefaultValue).ToUiType();
                        if (Mode == Enums.InputType.DigitalInput)          // Only change pullup/down status if analog values have been written
                                InCf.DefaultValue = (int)Enums.InputConfigurationMode.DigitalInputPullDown;
                    }
                }
            }
        }
        public bool Text__FieldsEnabled
        {
            // The opposite of the Enabled test: the calibration text fields are editable only for
            // analog modes, and are disabled with no input.
            get { return _ele == 255 ? false : GetAndMonitorInputConfigurationMode().ToUiType() != Enums.InputType.DigitalInput; }
        }

        public decimal Input__ErrorMaximum 
        {
            get 
            {
                // Returns 0 with no input or when no parameter is returned; otherwise the stored
                // maximum, whose limits the Input__Mode setter resets.
                XmlSerializer.Parm CalMax = _ele == 255 ? null : GetAndMonitorParameter((Enums.SPN) (1001 + _ele*2), "Input__ErrorMaximum"); // n1001+[0-3]*2	Calibration Mode Analog In 1(-4) Error Maximum Parameters
                return CalMax == null ? 0 : CalMax.DefaultValue;
            }
            set
            {
                XmlSerializer.Parm CalMax = _ele == 255 ? null : GetAndMonitorParameter((Enums.SPN) (1001 + _ele*2), "Input__ErrorMaximum"); // n1001+[0-3]*2	Calibration Mode Analog In 1(-4) Error Maximum Parameters
                if (CalMax != null) 
                {
                    // Validated against the parameter's current LowLimit and HighLimit before
                    // being stored; with no input or no parameter the value is dropped.
                    CheckLimits(value, CalMax.LowLimit, CalMax.HighLimit);
                    CalMax.DefaultValue = value;
                }
            }
        }
        public decimal Input__ErrorMinimum
        {
            get
            {
                XmlSerializer.Parm CalMin = _ele == 255 ? null : GetAndMonitorParameter((Enums.SPN)(1000 + _ele * 2), "Input__ErrorMinimum"); // n1000+[0-3]*2	Calibration Mode Analog In 1(-4) Error Minimum Parameters
                return CalMin == null ? 0 : CalMin.DefaultValue;
            }
            set
            {
                XmlSerializer.Parm CalMin = _ele == 255 ? null : GetAndMonitorParameter((Enums.SPN)(1000 + _ele * 2), "Input__ErrorMinimum"); // n1000+[0-3]*2	Calibration Mode Analog In 1(-4) Error Minimum Parameters
                if (CalMin != null)
                {
                    // Same check as the maximum, using the minimum parameter's own limits.
                    CheckLimits(value, CalMin.LowLimit, CalMin.HighLimit);
                    CalMin.DefaultValue = value;
                }
            }
        }
    }

    /// <summary>
    /// Interaction logic for InputDigitalB.xaml
    /// </summary>
    [System.ComponentModel.Composition.Export]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public partial class InputDigitalB : UserControl
    {
        /// <summary>
        /// Forwards to the imported view model, so it can be set only after the import has assigned
        /// ViewModel. The view model turns anything other than 4 or 5 into 255.
        /// </summary>
        public int ele
        {
            get { return ViewModel.ele; }
            set { ViewModel.ele = value; }
        }
        public InputDigitalB() 
        {
            InitializeComponent();
            // Cleared so the DataContext holds nothing until the import assigns the view model
            // through the ViewModel setter.
            DataContext = null;
        }

        /// <summary>
        /// The imported view model is kept only as the DataContext, so the XAML bindings and ele
        /// work on the same object. Reading it back yields null if the DataContext holds anything
        /// else.
        /// </summary>
        [System.ComponentModel.Composition.Import]
        private InputDigitalBViewModel ViewModel
        {
            get { return DataContext as InputDigitalBViewModel; }
            set { DataContext = value; }
        }
    }
}
