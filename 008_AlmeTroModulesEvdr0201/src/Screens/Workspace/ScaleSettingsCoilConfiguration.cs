/*
 * Presents one coil channel's mapping from input signal to coil current as bindable properties for
 * the scale settings screen. It reads and writes parameters held in the view model's project data,
 * and _IsB picks the B-side SPNs over the A-side ones. Each property fetches its parameter through
 * GetAndMonitorParameter, which records which property read which SPN and subscribes to that
 * parameter, so MonitoredParmChanged can later re-announce the change under every recorded name.
 * Signal values are stored on a 10000-based scale and converted to display units through MaxScale
 * and DecimalPlaces, while currents are stored unscaled. Setters keep min ≤ start ≤ breakpoint 1 ≤
 * end ≤ max through CheckLimits and announce AnalogSeries and DigitalSeries, which rebuild the
 * chart points from the current values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DmcLib.Events;
using AlmeTro.Modules.Evdr0201.Enums;
using Strings = AlmeTro.Modules.Evdr0201.Resources.Strings;
using System.Runtime.CompilerServices;
using AlmeTro.Modules.Evdr0201.XmlSerializer;
using Telerik.Windows.Data;
using System.Windows;

namespace AlmeTro.Modules.Evdr0201.Screens.Workspace
{
    public class ScaleSettingsCoilConfiguration : NotifyPropertyChanged
    {
        /// <summary>
        /// Supplies ProjectData, whose Control list holds the parameters, and is told through
        /// CoilConfigurationChanged when InputType is written.
        /// </summary>
        private readonly ScaleSettingsViewModel _ViewModel;
        /// <summary>
        /// Selects the B-side SPN of each pair instead of the A-side one; shared SPNs such as
        /// InputConfigurationMode ignore it.
        /// </summary>
        private readonly bool _IsB;
        /// <summary>
        /// -1 means not yet derived; the BreakpointCount getter then works it out from the stored
        /// breakpoint and start values.
        /// </summary>
        private int _BreakpointCount = -1;
        /// <summary>
        /// One instance reused by the AnalogSeries getter, which clears and refills it on every
        /// read.
        /// </summary>
        private RadObservableCollection<ScaleSettingsDataPoint> _AnalogSeries = new RadObservableCollection<ScaleSettingsDataPoint>();
        /// <summary>
        /// Pairs of SPN and the property name that read it, consulted by MonitoredParmChanged; one
        /// SPN can appear under several names.
        /// </summary>
        private readonly List<KeyValuePair<SPN, string>> _MonitoredSpns = new List<KeyValuePair<SPN, string>>();

        /// <summary>
        /// No parameter is looked up here; subscriptions begin with the first property read.
        /// </summary>
        public ScaleSettingsCoilConfiguration(ScaleSettingsViewModel parent, bool isB)
        {
            _ViewModel = parent;
            _IsB = isB;
        }

        /// <summary>
        /// Call after the project data changes: clearing the cached count makes the next
        /// BreakpointCount read re-derive it, and the empty name is the INotifyPropertyChanged
        /// convention for announcing all properties.
        /// </summary>
        public void ProjectRefresh()
        {
            _BreakpointCount = -1;
            FirePropertyChanged(string.Empty);
        }

        public Visibility AnalogVisible
        {
            get
            {
                // for (pressure) Voltage input type when digital input is selected then changes the breackpoint count to 1
                if (GetAndMonitorInputConfigurationMode().ToUiType() == Enums.InputType.DigitalInput && InputType == 1)
                {
                    // When the cached count is 2 or 3, this lands in the setter's empty value == 1
                    // branch, so breakpoint values stay as they are; from 0 or -1 it only raises
                    // notifications.
                    BreakpointCount = 1;
                }
                // Collapsed only for a digital mode with InputType other than 2; an analog mode,
                // or InputType 2 in any mode, gives Visible, so this is always the opposite of
                // DigitalVisible.
                return !(GetAndMonitorInputConfigurationMode().ToUiType() != Enums.InputType.DigitalInput || InputType == 2) ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        public Visibility DigitalVisible
        {
            get
            {
                // when voltage input type was selected and the input type is switched to digital 
                if (GetAndMonitorInputConfigurationMode().ToUiType() == Enums.InputType.DigitalInput && InputType == 1)
                {
                    // Stored values on the 10000-based scale: min and start at 0, breakpoint 1 at
                    // 5000, end and max at 10000, which display as 0, MaxScale / 2 and MaxScale.
                    // These reads are recorded under DigitalVisible, so each read rewrites the
                    // channel's signal values.
                    var parm = GetAndMonitorParameter(_IsB ? SPN.BSignalMin : SPN.ASignalMin);
                    if (parm != null) parm.DefaultValue = 0;
                    parm = GetAndMonitorParameter(_IsB ? SPN.BSignalStart : SPN.ASignalStart);
                    if (parm != null) parm.DefaultValue = 0;
                    parm = GetAndMonitorParameter(_IsB ? SPN.BSignalBreakpoint1 : SPN.ASignalBreakpoint1);
                    if (parm != null) parm.DefaultValue = 5000;
                    parm = GetAndMonitorParameter(_IsB ? SPN.BSignalEnd : SPN.ASignalEnd);
                    if (parm != null) parm.DefaultValue = 10000;
                    parm = GetAndMonitorParameter(_IsB ? SPN.BSignalMax : SPN.ASignalMax);
                    if (parm != null) parm.DefaultValue = 10000;
                }
                // Visible only for a digital mode with InputType other than 2, the mirror of
                // AnalogVisible.
                return (GetAndMonitorInputConfigurationMode().ToUiType() != Enums.InputType.DigitalInput || InputType == 2) ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        public int InputType
        {
            get
            {
                // InputType is 0, 1 or 2 throughout: 0 makes the signal and current getters return
                // 0, 1 scales by the input configuration mode, and 2 uses a fixed 10000 scale. The
                // explicit empty name is recorded in place of InputType.
                var parm = GetAndMonitorParameter(_IsB ? SPN.BInputMode : SPN.AInputMode, string.Empty);
                // The stored decimal is cast to int, dropping any fraction.
                if (parm != null) return (int)parm.DefaultValue;
                return 0;

            }
            set
            {
                var parm = GetAndMonitorParameter(_IsB ? SPN.BInputMode : SPN.AInputMode, string.Empty);
                if (parm != null)
                {
                    parm.DefaultValue = value;
                    // The parent is told only after a write to an existing parameter.
                    _ViewModel.CoilConfigurationChanged(this);
                }
            }
        }
        public string InputUnits
        {
            get
            {
                // Only InputType 1 has mode-dependent units, shown in parentheses; other types
                // show none.
                if (InputType == 1)
                {
                    string units = GetAndMonitorInputConfigurationMode().GetUnits();
                    return "(" + string.Format(units) + ")";
                }
                else
                {
                    return "";
                }
            }
        }
        public int MaxScale
        {
            get
            {
                // Display full scale onto which the stored 10000-based signal values map. It is 0
                // for InputType 0, and the signal setters divide by it, so they need InputType 1
                // or 2.
                if (InputType == 1)
                {
                    // The empty name is recorded here in place of MaxScale.
                    return GetAndMonitorInputConfigurationMode(string.Empty).GetMaxScale();
                }
                else if (InputType == 2)
                {
                    return 10000;
                }
                return 0;
            }
        }
        public int DecimalPlaces
        {
            get
            {
                // Rounding precision for displayed signal values; types other than 1 round to
                // whole numbers.
                if (InputType == 1)
                {
                    return GetAndMonitorInputConfigurationMode(string.Empty).GetDecimalPlaces();
                }
                return 0;
            }
        }
        //  When breakpoint 1 is removed and set to 0 by the user, all values corresponding to the first breakpoint is moved to the next point 
        public int BreakpointCount
        {
            // On the first read after construction or ProjectRefresh, the count is derived as 1 if
            // breakpoint 1 differs from start in either current or signal, otherwise 0. It is then
            // cached, so later parameter changes do not re-derive it.
            get
            {
                if (_BreakpointCount < 0)
                {
                    if (CurrentBreakpoint1 != CurrentStart || SignalBreakpoint1 != SignalStart)
                    {
                        _BreakpointCount = 1;
                    }
                    else
                    {
                        _BreakpointCount = 0;
                    }
                }
                return _BreakpointCount;
            }
            set
            {
                // Accepts 0 to 3 inclusive. When the count drops to anything but 1, breakpoint 1
                // is collapsed onto the start point, so the derived count reads 0 again. The
                // comparison uses the cached field, so nothing collapses while it is still -1.
                CheckLimits(value, 0, 3);
                if (value < _BreakpointCount)
                {
                    if (value == 1)
                    {
                    }
                    else
                    {
                        // SignalStart is the lower bound of the breakpoint setter's own
                        // SignalStart..SignalEnd check, so this copy sits at the edge of the
                        // allowed range.
                        SignalBreakpoint1 = SignalStart;
                        CurrentBreakpoint1 = CurrentStart;
                    }

                }
                // SetProperty announces BreakpointCount itself; the chart and
                // Breakpoint1Visibility depend on it and are raised here.
                SetProperty(ref _BreakpointCount, value, "BreakpointCount");
                FirePropertyChanged("Breakpoint1Visibility");
                FirePropertyChanged("AnalogSeries");
            }
        }
        //  Function for displaying Breakpoint1 when Digital Ground / Battery / Open is selected
        public Visibility Breakpoint1Visibility
        {
            get
            {
                // Uses the shared InputConfigurationMode, not a per-channel SPN.
                // DigitalInputPullCenter always shows the breakpoint, while PullUp and PullDown
                // always hide it. Any other mode, or a missing parameter, follows BreakpointCount
                // >= 1.
                var parm = GetAndMonitorParameter(SPN.InputConfigurationMode);
                if (parm != null)
                {
                    if (parm.DefaultValue == (decimal)InputConfigurationMode.DigitalInputPullCenter)
                    {
                        return  Visibility.Visible;
                    }
                    else if (parm.DefaultValue == (decimal)InputConfigurationMode.DigitalInputPullUp || parm.DefaultValue == (decimal)InputConfigurationMode.DigitalInputPullDown)
                    {
                        // hide breakpoint1 when ground or battery or open selected as input mode
                        return Visibility.Collapsed;
                    }
                    return BreakpointCount >= 1 ? Visibility.Visible : Visibility.Collapsed;
                }
                return BreakpointCount >= 1 ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        //  Function for displaying Signal Min value
        public decimal SignalMin
        {
            get
            {
                if (InputType == 0) return 0;

                var parm = GetAndMonitorParameter(_IsB ? SPN.BSignalMin : SPN.ASignalMin);
                if (parm != null)
                {
                    // Display value = stored × MaxScale / 10000, rounded to DecimalPlaces. With
                    // InputType 2 the scale is 10000, so a stored 5000 reads 5000; with a MaxScale
                    // of 50 it would read 25.
                    return Math.Round((decimal)parm.DefaultValue * MaxScale / 10000, DecimalPlaces);
                }
                return 0;
            }
            set
            {
                // The range is 0 to the current SignalStart, checked before the lookup. The
                // inverse conversion stores value × 10000 / MaxScale unrounded, so 25 with
                // MaxScale 50 stores 5000.
                CheckLimits(value, 0, SignalStart);
                var parm = GetAndMonitorParameter(_IsB ? SPN.BSignalMin : SPN.ASignalMin);
                if (parm != null)
                {
                    parm.DefaultValue = value * 10000 / MaxScale;
                    FirePropertyChanged("AnalogSeries");
                }
            }
        }
        //  Function for displaying Signal Start value
        public decimal SignalStart
        {
            get
            {
                if (InputType == 0) return 0;

                var parm = GetAndMonitorParameter(_IsB ? SPN.BSignalStart : SPN.ASignalStart);
                if (parm != null) return Math.Round((decimal)parm.DefaultValue * MaxScale / 10000, DecimalPlaces);
                return 0;
            }
            set
            {
                var parm = GetAndMonitorParameter(_IsB ? SPN.BSignalStart : SPN.ASignalStart);
                if (parm != null)
                {
                    // The upper bound is breakpoint 1 while one is counted, otherwise SignalEnd,
                    // because an uncounted breakpoint sits on the start point and must not block
                    // moving it.
                    CheckLimits(value, SignalMin, BreakpointCount > 0 ? SignalBreakpoint1 : SignalEnd);
                    // The write and the chart notification happen only when the stored value
                    // actually changes.
                    if (parm.DefaultValue != value * 10000 / MaxScale)
                    {
                        parm.DefaultValue = value * 10000 / MaxScale;
                        FirePropertyChanged("AnalogSeries");

                        if (BreakpointCount < 1)
                        {
                            // With no breakpoint, breakpoint 1 follows start, so the count still
                            // derives as 0 after a ProjectRefresh.
                            SignalBreakpoint1 = value;
                        }
                    }
                }
            }
        }
        //  Function for displaying Signal Breakpoint value
        public decimal SignalBreakpoint1
        {
            get
            {
                if (InputType == 0) return 0;

                var parm = GetAndMonitorParameter(_IsB ? SPN.BSignalBreakpoint1 : SPN.ASignalBreakpoint1);
                if (parm != null) return Math.Round((decimal)parm.DefaultValue * MaxScale / 10000, DecimalPlaces);
                return 0;
            }
            set
            {
                var parm = GetAndMonitorParameter(_IsB ? SPN.BSignalBreakpoint1 : SPN.ASignalBreakpoint1);
                if (parm != null)
                {
                    // Bounded by start and end inclusive, on the same display scale as the
                    // getters.
                    CheckLimits(value, SignalStart, SignalEnd);
         
                    if (parm.DefaultValue != value * 10000 / MaxScale)
                    { 
                        parm.DefaultValue = value * 10000 / MaxScale;
                        // AnalogSeries omits breakpoint 1 at count 0, so the chart is refreshed
                        // only when the breakpoint is plotted.
                        if (BreakpointCount > 0) FirePropertyChanged("AnalogSeries");
                    }
                }
            }
        }
        //  Function for displaying Signal End value
        public decimal SignalEnd
        {
            get
            {
                if (InputType == 0) return 0;

                var parm = GetAndMonitorParameter(_IsB ? SPN.BSignalEnd : SPN.ASignalEnd);
                if (parm != null) return Math.Round((decimal)parm.DefaultValue * MaxScale / 10000, DecimalPlaces);
                return 0;
            }
            set
            {
                var parm = GetAndMonitorParameter(_IsB ? SPN.BSignalEnd : SPN.ASignalEnd);
                if (parm != null)
                {
                    // The lower bound skips the breakpoint when none is counted, mirroring
                    // SignalStart's upper bound.
                    CheckLimits(value, BreakpointCount > 0 ? SignalBreakpoint1 : SignalStart, SignalMax);

                    if (parm.DefaultValue != value * 10000 / MaxScale)
                    {
                        parm.DefaultValue = value * 10000 / MaxScale;
                        FirePropertyChanged("AnalogSeries");
                    }
                }
            }
        }
        //  Function for displaying Signal Max value
        public decimal SignalMax 
        {
            get
            {
                if (InputType == 0) return 0;

                var parm = GetAndMonitorParameter(_IsB ? SPN.BSignalMax : SPN.ASignalMax);
                if (parm != null) return Math.Round((decimal)parm.DefaultValue * MaxScale / 10000, DecimalPlaces);
                return 0;
            }
            set
            {
                var parm = GetAndMonitorParameter(_IsB ? SPN.BSignalMax : SPN.ASignalMax);
                if (parm != null)
                {
                    // Capping at MaxScale keeps the stored value at or below 10000.
                    CheckLimits(value, SignalEnd, MaxScale);

                    if (parm.DefaultValue != value * 10000 / MaxScale)
                    {
                        parm.DefaultValue = value * 10000 / MaxScale;
                        FirePropertyChanged("AnalogSeries");
                    }
                }
            }
        }
        //  Function for displaying Current Start value
        public uint CurrentStart
        {
            get
            {
                if (InputType == 0)
                {
                    return 0;
                }


                var parm = GetAndMonitorParameter(_IsB ? SPN.BCurrentStart : SPN.ACurrentStart);
                // Currents are stored and shown without scaling; the decimal is truncated to uint.
                if (parm != null) return (uint)parm.DefaultValue;
                return 0;
            }
            set
            {
                 var parm = GetAndMonitorParameter(_IsB ? SPN.BCurrentStart : SPN.ACurrentStart);
                if (parm != null)
                {
                    // Limits come from the parameter's own LowLimit and HighLimit rather than from
                    // neighbouring points. Both series are announced because the digital chart
                    // plots currents too.
                    CheckLimits(value, parm.LowLimit, parm.HighLimit);
                    parm.DefaultValue = value;
                    FirePropertyChanged("AnalogSeries");
                    FirePropertyChanged("DigitalSeries");

                    if (BreakpointCount < 1)
                    {
                        // Same coupling as SignalStart: an uncounted breakpoint keeps tracking
                        // start.
                        CurrentBreakpoint1 = value;
                    }
                }
            }
        }
        //  Function for displaying Current Breakpoint 1 value
        public uint CurrentBreakpoint1
        {
            get
            {
                if (InputType == 0)
                {
                    return 0;
                }
                var parm = GetAndMonitorParameter(_IsB ? SPN.BCurrentBreakpoint1 : SPN.ACurrentBreakpoint1);
                if (parm != null) return (uint)parm.DefaultValue;
                return 0;
            }
            set
            {
                var parm = GetAndMonitorParameter(_IsB ? SPN.BCurrentBreakpoint1 : SPN.ACurrentBreakpoint1);
                if (parm != null)
                {
                    // Both series are announced even with no breakpoint counted, because
                    // DigitalSeries plots this current in DigitalInputPullCenter.
                    CheckLimits(value, parm.LowLimit, parm.HighLimit);
                    parm.DefaultValue = value;
                    FirePropertyChanged("AnalogSeries");
                    FirePropertyChanged("DigitalSeries");
                }
            }
        }
        //  Function for displaying Current End value
        public uint CurrentEnd
        {
            get
            {
                if (InputType == 0)
                {
                    return 0;
                }
                var parm = GetAndMonitorParameter(_IsB ? SPN.BCurrentEnd : SPN.ACurrentEnd);
                if (parm != null) return (uint)parm.DefaultValue;
                return 0;
            }
            set
            {
                var parm = GetAndMonitorParameter(_IsB ? SPN.BCurrentEnd : SPN.ACurrentEnd);
                if (parm != null)
                {
                    // This value forms the upper plateau of AnalogSeries and the last digital
                    // point.
                    CheckLimits(value, parm.LowLimit, parm.HighLimit);
                    parm.DefaultValue = value;
                    FirePropertyChanged("AnalogSeries");
                    FirePropertyChanged("DigitalSeries");
                }
            }
        }

        public string DigitalGroundText
        {
            get
            {
                // Label for the ground-side digital state: the open-state text under
                // DigitalInputPullDown, and the ground text in every other case, including a
                // missing parameter.
                var parm = GetAndMonitorParameter(SPN.InputConfigurationMode);
                if (parm != null)
                {
                    if (parm.DefaultValue == (decimal)InputConfigurationMode.DigitalInputPullDown)
                    {
                        return Strings.Evdr0201Text.ScaleScreen_DigitalOpen;
                    }
                    else
                    {
                        return Strings.Evdr0201Text.ScaleScreen_DigitalGround;
                    }
                }
                else
                {
                    return Strings.Evdr0201Text.ScaleScreen_DigitalGround;
                }
            }
        }
        public string DigitalBatteryText
        {
            get
            {
                // Counterpart of DigitalGroundText: PullUp swaps the battery label for the
                // open-state text, so at most one of the two labels reads open.
                var parm = GetAndMonitorParameter(SPN.InputConfigurationMode);
                if (parm != null)
                {
                    if (parm.DefaultValue == (decimal)InputConfigurationMode.DigitalInputPullUp)
                    {
                        return Strings.Evdr0201Text.ScaleScreen_DigitalOpen;
                    }
                    else
                    {
                        return Strings.Evdr0201Text.ScaleScreen_DigitalBattery;
                    }
                }
                else
                {
                    return Strings.Evdr0201Text.ScaleScreen_DigitalBattery;
                }
            }
        }



        /// <summary>
        /// Fixed Y range of the chart, whose Y values are the coil currents.
        /// </summary>
        public decimal YMin { get { return 0; } }
        public decimal YMax { get { return 2300; } }
        public decimal XMin { get { return 0; } }
        public decimal XMax
        {
            // Digital modes with InputType 1 plot states at x = 1, 2 and possibly 3, so the axis
            // ends at 4 with a breakpoint and at 3 without. Analog modes use the mode's full
            // scale, and InputType 2 uses the fixed 10000.
            get
            {
                if (InputType == 1)
                {
                    var mode = GetAndMonitorInputConfigurationMode();
                    if (mode.ToUiType() == Enums.InputType.DigitalInput) return BreakpointCount > 0 ? 4 : 3;
                    return mode.GetMaxScale();
                }
                else if (InputType == 2)
                {
                    return 10000;
                }
                else return 0;
            }
        }
        public decimal XInterval
        {
            // Digital axes tick at every state. Analog axes are cut into five equal steps, so a
            // full scale of 10 ticks every 2, and InputType 2 gives 10000 / 5 = 2000.
            get
            {
                if (InputType == 1)
                {
                    var mode = GetAndMonitorInputConfigurationMode();
                    if (mode.ToUiType() == Enums.InputType.DigitalInput) return 1;
                    return mode.GetMaxScale() / 5.0m;
                }
                else if (InputType == 2)
                {
                    return 2000;
                }
                else return 0;

            }
        }

        // Function for the x-axis name for both Input types. For the voltage input type the units are added when there are any
        public string XAxisTitle
        {
            // InputType 0 returns a single space rather than an empty title.
            get
            {
                if (InputType == 1)
                {
                    var units = GetAndMonitorInputConfigurationMode().GetUnits();
                    return !string.IsNullOrEmpty(units) 
                        ? string.Format("Input Signal ({0})", units) 
                        : "Input Signal";
                }
                else if (InputType == 2)
                {
                    return "Input Signal (J1939 Message)";
                }
                else return " ";
            }
        }

        
        public RadObservableCollection<ScaleSettingsDataPoint> AnalogSeries
        {
            // Draws a closed outline: up from 0 at SignalMin to CurrentStart, flat to SignalStart,
            // through breakpoint 1 if counted, ramping to CurrentEnd at SignalEnd, flat to
            // SignalMax and down to 0. Min 0, start 1, end 4, max 5 with currents 100 and 900
            // gives (0,0),(0,100),(1,100),(4,900),(5,900),(5,0).
            get
            {
                // The same instance is cleared and refilled on each read, so the binding keeps one
                // reference while its contents change.
                _AnalogSeries.Clear();
                _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalMin, 0));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalMin, (decimal)CurrentStart));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalStart, (decimal)CurrentStart));
                if (BreakpointCount >= 1) _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalBreakpoint1, (decimal)CurrentBreakpoint1));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalEnd, (decimal)CurrentEnd));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalMax, (decimal)CurrentEnd));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalMax, 0));
                return _AnalogSeries;
            }
        }
        public ScaleSettingsDataPoint[] DigitalSeries
        {
            get
            {
                // A fresh array is returned on each read. DigitalInputPullCenter gives three
                // states with the breakpoint current in the middle, any other mode gives two, and
                // a missing mode parameter gives three zero points.
                var parm = GetAndMonitorParameter(SPN.InputConfigurationMode);
                if (parm != null)
                {
                    if (parm.DefaultValue == (decimal)InputConfigurationMode.DigitalInputPullCenter)
                    {
                        return new[]
                        {
                            new ScaleSettingsDataPoint(1, (decimal)CurrentStart),
                            new ScaleSettingsDataPoint(2, (decimal)CurrentBreakpoint1),
                            new ScaleSettingsDataPoint(3, (decimal)CurrentEnd)
                        };
                    }
                    else
                    {
                        return new[]
                        {
                            new ScaleSettingsDataPoint(1, (decimal)CurrentStart),
                            new ScaleSettingsDataPoint(2, (decimal)CurrentEnd)
                        };
                    }
                }
                else
                {
                    return new[]
                    {
                        new ScaleSettingsDataPoint(1, 0),
                        new ScaleSettingsDataPoint(2, 0),
                        new ScaleSettingsDataPoint(3, 0)
                    };
                }
            }
        }

        /// <summary>
        /// Returns the first Control parameter whose Spn matches, or null when there is no project
        /// data or no match. When a name is given, which CallerMemberName supplies for callers that
        /// omit it, the pair is recorded once.
        /// </summary>
        private Parm GetAndMonitorParameter(SPN spn, [CallerMemberName] string property = null)
        {
            Parm parm = null;
            if (_ViewModel.ProjectData != null)
            {
                parm = _ViewModel.ProjectData.Control.FirstOrDefault(p => p.Spn == (uint)spn);
                if (property != null && parm != null)
                {
                    var x = _MonitoredSpns.FirstOrDefault(p => p.Key == spn && p.Value == property);
                    // A missing pair comes back as the default KeyValuePair, whose Value is null.
                    // A recorded pair always carries a non-null name, so it can never be mistaken
                    // for that default.
                    if (x.Equals(default(KeyValuePair<SPN, string>))) _MonitoredSpns.Add(new KeyValuePair<SPN, string>(spn, property));
                    // Detaching before attaching leaves each parameter with one handler from this
                    // instance, however often it is read.
                    parm.PropertyChanged -= MonitoredParmChanged;
                    parm.PropertyChanged += MonitoredParmChanged;
                }
            }
            return parm;
        }
        private void MonitoredParmChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Reacts to any property change on a parameter, not only DefaultValue, and
            // re-announces every name recorded for its SPN.
            var parm = sender as Parm;
            if (parm != null)
            {
                // ToList copies the matches first, because raising notifications can run getters
                // that add pairs to _MonitoredSpns during the loop.
                foreach (var prop in _MonitoredSpns.Where(prop => (uint)prop.Key == parm.Spn).ToList())
                {
                    FirePropertyChanged(prop.Value);
                }
            }
        }
        private InputConfigurationMode GetAndMonitorInputConfigurationMode([CallerMemberName] string property = null)
        {
            // Recorded under the caller's name, as with GetAndMonitorParameter. The decimal goes
            // through int before the enum cast, and a missing parameter falls back to
            // ZeroToFiveVolts.
            var parm = GetAndMonitorParameter(SPN.InputConfigurationMode, property);
            if (parm != null) return (InputConfigurationMode)(int)parm.DefaultValue;
            return InputConfigurationMode.ZeroToFiveVolts;
        }
        private void CheckLimits(decimal value, decimal low, decimal high)
        {
            // Bounds are inclusive. Setters call this before writing, so an out-of-range value
            // leaves the parameter untouched and surfaces as an ArgumentException.
            if (value < low || value > high) throw new ArgumentException(string.Format("Value must be between {0} and {1}.", low, high));
        }
    }
}
