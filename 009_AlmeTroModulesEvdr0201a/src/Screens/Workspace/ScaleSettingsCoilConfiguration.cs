/*
 * Turns one coil's project parameters into bindable properties for a scaling screen: the input
 * type, the signal and current points of a piecewise curve, the chart axes, and the analog and
 * digital chart series. Each getter looks up its parameter through GetAndMonitorParameter, which
 * also records the calling property's name, so a later change on that parameter re-raises that
 * name through MonitoredParmChanged. Signal points are stored in ten-thousandths of MaxScale and
 * converted on every read and write, while currents are stored unscaled. Setters keep the signal
 * points in ascending order and copy each value into the breakpoints that are not in use, so those
 * stay equal to the last used point; BreakpointCount later re-derives the count from that pattern.
 * ProjectRefresh clears the cached count so it is derived again from freshly loaded values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using DmcLib.Events;
using AlmeTro.Modules.Evdr0201a.Enums;
using AlmeTro.Modules.Evdr0201a.Resources.Strings;
using AlmeTro.Modules.Evdr0201a.XmlSerializer;
using Telerik.Windows.Data;

namespace AlmeTro.Modules.Evdr0201a.Screens.Workspace
{
    /// <summary>
    /// Until the parent's ProjectData is present, every parameter lookup returns null, so the
    /// getters fall back to 0 or to their default texts and modes.
    /// </summary>
    public class ScaleSettingsCoilConfiguration : NotifyPropertyChanged
    {
        public Visibility AnalogVisible
        {
            get
            {
                // Side effect: when the configuration mode maps to the digital UI type and
                // InputType is 1, the count is set to 3. Since 3 is never below the stored count,
                // no points are collapsed; only the breakpoint visibility and AnalogSeries
                // notifications are raised.
                var inputType = GetAndMonitorInputConfigurationMode().ToUiType();
                if (inputType == Enums.InputType.DigitalInput && InputType == 1) BreakpointCount = 3;

                // The analog panel shows for any mode that does not map to the digital UI type,
                // and also for InputType 2 even with such a mode. DigitalVisible is the exact
                // complement of this condition.
                if (inputType != Enums.InputType.DigitalInput || InputType == 2)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        public Visibility DigitalVisible
        {
            get
            {
                var inputType = GetAndMonitorInputConfigurationMode().ToUiType();
                if (inputType == Enums.InputType.DigitalInput && InputType != 2)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        public int InputType
        {
            // 0 = None, 1 = Analog, 2 = Digital
            get
            {
                // Passing string.Empty registers the mode parameter under an empty name, so
                // MonitoredParmChanged re-raises an empty property name rather than InputType. A
                // missing parameter reads as 0.
                var param = GetAndMonitorParameter(_IsB ? SPN.BInputMode : SPN.AInputMode, string.Empty);
                return param != null ? (int)param.DefaultValue : 0;
            }
            set
            {
                var param = GetAndMonitorParameter(_IsB ? SPN.BInputMode : SPN.AInputMode, string.Empty);
                if (param == null) return;

                // The raw value is stored without a range check, and the parent is told through
                // CoilConfigurationChanged instead of a property change being raised here.
                param.DefaultValue = value;
                _ViewModel.CoilConfigurationChanged(this);
            }
        }

        public string InputUnits
        {
            get
            {
                // Units only apply to input type 1; other types get an empty string.
                if (InputType != 1) return "";

                var mode = GetAndMonitorInputConfigurationMode();
                var result = mode.GetUnits();

                return "(" + string.Format(result) + ")";
            }
        }

        public int MaxScale
        {
            get
            {
                // For input type 1 the full scale comes from the configuration mode. For type 2 it
                // is the largest unsigned value that fits the data length in bits, e.g. a length
                // of 8 gives (1 << 8) - 1 = 255. Any other type, or a missing length parameter,
                // gives 0.
                if (InputType == 1) return GetAndMonitorInputConfigurationMode(string.Empty).GetMaxScale();
                if (InputType == 2)
                {
                    var param = GetAndMonitorParameter(_IsB ? SPN.BDataLength : SPN.ADataLength, string.Empty);
                    if (param != null) return (1 << (int)param.DefaultValue) - 1;
                }
                return 0;
            }
        }

        public int DecimalPlaces
        {
            get
            {
                // Only input type 1 has decimal places, so the signal values of other types are
                // rounded to whole numbers.
                if (InputType == 1) return GetAndMonitorInputConfigurationMode(string.Empty).GetDecimalPlaces();
                return 0;
            }
        }

        /// <summary>
        /// -1 means the count has not been derived yet; the getter computes it once from the stored
        /// points, and ProjectRefresh resets it to -1.
        /// </summary>
        int _BreakpointCount = -1;
        public int BreakpointCount
        {
            get
            {
                // Unused breakpoints are kept equal to the point before them, so the count is the
                // highest breakpoint that differs from its predecessor in signal or in current.
                // Example: Start (0,100), breakpoint 1 (20,300), breakpoints 2 and 3 equal to
                // breakpoint 1. Then 3 equals 2, 2 equals 1, and 1 differs from Start, so the
                // count is 1.
                if (_BreakpointCount < 0)
                {
                    if (CurrentBreakpoint3 != CurrentBreakpoint2 || SignalBreakpoint3 != SignalBreakpoint2)
                        _BreakpointCount = 3;
                    else if (CurrentBreakpoint2 != CurrentBreakpoint1 || SignalBreakpoint2 != SignalBreakpoint1)
                        _BreakpointCount = 2;
                    else if (CurrentBreakpoint1 != CurrentStart || SignalBreakpoint1 != SignalStart)
                        _BreakpointCount = 1;
                    else
                        _BreakpointCount = 0;
                }

                return _BreakpointCount;
            }
            set
            {
                // Values outside 0..3 throw ArgumentException before anything changes.
                CheckLimits(value, 0, 3);
                // Raising the count changes no points, so a new breakpoint starts on top of the
                // previous point and the curve looks the same until it is edited. Lowering the
                // count collapses every dropped breakpoint onto the last kept point, or onto Start
                // for 0, which restores the pattern the getter relies on.
                if (value < _BreakpointCount)
                {
                    // These writes run while the old, larger count is still stored, so each setter
                    // checks its limits against the old neighbours. The explicit assignments cover
                    // every dropped point whether or not a setter's own cascade also fires.
                    if (value == 2)
                    {
                        SignalBreakpoint3 = SignalBreakpoint2;
                        CurrentBreakpoint3 = CurrentBreakpoint2;
                    }
                    else if (value == 1)
                    {
                        SignalBreakpoint2 = SignalBreakpoint1;
                        CurrentBreakpoint2 = CurrentBreakpoint1;
                        SignalBreakpoint3 = SignalBreakpoint1;
                        CurrentBreakpoint3 = CurrentBreakpoint1;
                    }
                    else
                    {
                        SignalBreakpoint1 = SignalStart;
                        CurrentBreakpoint1 = CurrentStart;
                        SignalBreakpoint2 = SignalStart;
                        CurrentBreakpoint2 = CurrentStart;
                        SignalBreakpoint3 = SignalStart;
                        CurrentBreakpoint3 = CurrentStart;
                    }
                }

                // The new count is stored before the visibility and AnalogSeries notifications are
                // raised, so their getters read the new value.
                SetProperty(ref _BreakpointCount, value);

                FirePropertyChanged("Breakpoint1Visibility");
                FirePropertyChanged("Breakpoint2Visibility");
                FirePropertyChanged("Breakpoint3Visibility");
                FirePropertyChanged("AnalogSeries");
            }
        }

        public Visibility Breakpoint1Visibility
        {
            get
            {
                var parm = GetAndMonitorParameter(SPN.InputConfigurationMode);
                if (parm != null)
                {
                    // Configuration mode 8 always shows breakpoint 1, and modes 7 and 6 always
                    // hide it, whatever the count. Any other mode, or a missing parameter, follows
                    // the count. Mode 8 is also the mode in which DigitalSeries plots breakpoint
                    // 1.
                    if (parm.DefaultValue == 8) return Visibility.Visible;
                    if (parm.DefaultValue == 7 || parm.DefaultValue == 6) return Visibility.Collapsed;
                    return BreakpointCount >= 1 ? Visibility.Visible : Visibility.Collapsed;
                }
                return BreakpointCount >= 1 ? Visibility.Visible : Visibility.Collapsed;

            }
        }

        public Visibility Breakpoint2Visibility
        {
            get { return BreakpointCount >= 2 ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility Breakpoint3Visibility
        {
            get { return BreakpointCount >= 3 ? Visibility.Visible : Visibility.Collapsed; }
        }

        public decimal SignalMin
        {
            get
            {
                if (InputType == 0) return 0;                                                                                   // Hide for No input
                var param = GetAndMonitorParameter(_IsB ? SPN.BSignalMin : SPN.ASignalMin, "SignalMin");
                // Stored values are in ten-thousandths of MaxScale and are rounded to
                // DecimalPlaces on read. Example: MaxScale 255 and stored 5000 give 5000 * 255 /
                // 10000 = 127.5, shown as 128 with 0 decimal places.
                if (param != null)
                    return Math.Round(param.DefaultValue * MaxScale / 10000, DecimalPlaces);
                return 0;
            }
            set
            {
                // Unlike the other signal setters, the limit check runs first, even when the
                // parameter is missing or the input type is 0. The value is then written without
                // being compared to the stored one.
                CheckLimits(value, 0, SignalStart);
                var param = GetAndMonitorParameter(_IsB ? SPN.BSignalMin : SPN.ASignalMin, "SignalMin");
                if (param != null && InputType != 0)
                {
                    // Inverse of the getter's scaling: 127.5 with MaxScale 255 stores 5000.
                    param.DefaultValue = value * 10000 / MaxScale;
                    FirePropertyChanged("AnalogSeries");
                }
            }
        }

        public decimal SignalStart
        {
            get
            {
                if (InputType == 0) return 0;
                var param = GetAndMonitorParameter(_IsB ? SPN.BSignalStart : SPN.ASignalStart, "SignalStart");
                if (param != null) return Math.Round(param.DefaultValue * MaxScale / 10000, DecimalPlaces);
                return 0;
            }
            set
            {
                var param = GetAndMonitorParameter(_IsB ? SPN.BSignalStart : SPN.ASignalStart, "SignalStart");
                if (param != null && InputType != 0)
                {
                    // Signal points must stay ascending: Min ≤ Start ≤ breakpoint 1 ≤ 2 ≤ 3 ≤ End
                    // ≤ Max ≤ MaxScale. When the next breakpoint is unused, End is the upper bound
                    // instead.
                    CheckLimits(value, SignalMin, BreakpointCount > 0 ? SignalBreakpoint1 : SignalEnd);
                    // Comparing in stored units means that an unchanged value triggers neither the
                    // cascade nor the notification.
                    if (param.DefaultValue != value * 10000 / MaxScale)
                    {
                        param.DefaultValue = value * 10000 / MaxScale;
                        FirePropertyChanged("AnalogSeries");
                        // With no breakpoints in use, the new start is copied to breakpoint 1,
                        // whose setter copies it on to 2 and 3, so unused points stay equal to the
                        // last used one. Example: with count 0, setting Start to 40 leaves
                        // breakpoints 1, 2 and 3 all at 40.
                        if (BreakpointCount < 1)
                        {
                            SignalBreakpoint1 = value;
                        }
                    }
                }
            }
        }

        public decimal SignalBreakpoint1
        {
            get
            {
                if (InputType == 0) return 0;
                var param = GetAndMonitorParameter(_IsB ? SPN.BSignalBreakpoint1 : SPN.ASignalBreakpoint1, "SignalBreakpoint1");
                if (param != null) return Math.Round(param.DefaultValue * MaxScale / 10000, DecimalPlaces);
                return 0;
            }
            set
            {
                var param = GetAndMonitorParameter(_IsB ? SPN.BSignalBreakpoint1 : SPN.ASignalBreakpoint1, "SignalBreakpoint1");
                if (param != null && InputType != 0)
                {
                    CheckLimits(value, SignalStart, BreakpointCount > 1 ? SignalBreakpoint2 : SignalEnd);
                    if (param.DefaultValue != value * 10000 / MaxScale)
                    {
                        param.DefaultValue = value * 10000 / MaxScale;
                        // The chart only changes if breakpoint 1 is drawn, which needs a count of
                        // at least 1.
                        if (BreakpointCount > 0) FirePropertyChanged("AnalogSeries");
                        // While they are unused, breakpoint 2 follows this value, and through its
                        // setter so does breakpoint 3.
                        if (BreakpointCount < 2)
                        {
                            SignalBreakpoint2 = value;
                        }
                    }
                }
            }
        }

        public decimal SignalBreakpoint2
        {
            get
            {
                if (InputType == 0) return 0;
                var param = GetAndMonitorParameter(_IsB ? SPN.BSignalBreakpoint2 : SPN.ASignalBreakpoint2, "SignalBreakpoint2");
                if (param != null) return Math.Round(param.DefaultValue * MaxScale / 10000, DecimalPlaces);
                return 0;
            }
            set
            {
                var param = GetAndMonitorParameter(_IsB ? SPN.BSignalBreakpoint2 : SPN.ASignalBreakpoint2, "SignalBreakpoint2");
                if (param != null && InputType != 0)
                {
                    CheckLimits(value, SignalBreakpoint1, BreakpointCount > 2 ? SignalBreakpoint3 : SignalEnd);
                    if (param.DefaultValue != value * 10000 / MaxScale)
                    {
                        param.DefaultValue = value * 10000 / MaxScale;
                        // Breakpoint 2 is drawn only with a count of at least 2.
                        if (BreakpointCount > 1) FirePropertyChanged("AnalogSeries");
                        // While it is unused, breakpoint 3 follows this value.
                        if (BreakpointCount < 3)
                        {
                            SignalBreakpoint3 = value;
                        }
                    }
                }
            }
        }

        public decimal SignalBreakpoint3
        {
            get
            {
                if (InputType == 0) return 0;
                var param = GetAndMonitorParameter(_IsB ? SPN.BSignalBreakpoint3 : SPN.ASignalBreakpoint3, "SignalBreakpoint3");
                if (param != null) return Math.Round(param.DefaultValue * MaxScale / 10000, DecimalPlaces);
                return 0;
            }
            set
            {
                var param = GetAndMonitorParameter(_IsB ? SPN.BSignalBreakpoint3 : SPN.ASignalBreakpoint3, "SignalBreakpoint3");
                if (param != null && InputType != 0)
                {
                    // Breakpoint 3 ends the chain, so it has no cascade and is bounded only by
                    // breakpoint 2 and End.
                    CheckLimits(value, SignalBreakpoint2, SignalEnd);
                    if (param.DefaultValue != value * 10000 / MaxScale)
                    {
                        param.DefaultValue = value * 10000 / MaxScale;
                        if (BreakpointCount > 2) FirePropertyChanged("AnalogSeries");
                    }
                }
            }
        }

        public decimal SignalEnd
        {
            get
            {
                if (InputType == 0) return 0;
                var param = GetAndMonitorParameter(_IsB ? SPN.BSignalEnd : SPN.ASignalEnd, "SignalEnd");
                if (param != null) return Math.Round(param.DefaultValue * MaxScale / 10000, DecimalPlaces);
                return 0;
            }
            set
            {
                var param = GetAndMonitorParameter(_IsB ? SPN.BSignalEnd : SPN.ASignalEnd, "SignalEnd");
                if (param != null && InputType != 0)
                {
                    // When breakpoints are in use, breakpoint 3 is the lower bound; through the
                    // cascade it holds the value of the highest used breakpoint.
                    CheckLimits(value, BreakpointCount > 0 ? SignalBreakpoint3 : SignalStart, SignalMax);
                    if (param.DefaultValue != value * 10000 / MaxScale)
                    {
                        param.DefaultValue = value * 10000 / MaxScale;
                        FirePropertyChanged("AnalogSeries");
                    }
                }
            }
        }

        public decimal SignalMax
        {
            get
            {
                if (InputType == 0) return 0;
                var param = GetAndMonitorParameter(_IsB ? SPN.BSignalMax : SPN.ASignalMax, "SignalMax");
                if (param != null) return Math.Round(param.DefaultValue * MaxScale / 10000, DecimalPlaces);
                return 0;
            }
            set
            {
                var param = GetAndMonitorParameter(_IsB ? SPN.BSignalMax : SPN.ASignalMax, "SignalMax");
                if (param != null && InputType != 0)
                {
                    // Max is bounded above by the full scale itself, so its stored value stays at
                    // or below 10000.
                    CheckLimits(value, SignalEnd, MaxScale);
                    if (param.DefaultValue != value * 10000 / MaxScale)
                    {
                        param.DefaultValue = value * 10000 / MaxScale;
                        FirePropertyChanged("AnalogSeries");
                    }
                }
            }
        }

        public uint CurrentStart
        {
            get
            {
                if (InputType == 0)
                    return 0;
                var param = GetAndMonitorParameter(_IsB ? SPN.BCurrentStart : SPN.ACurrentStart, "CurrentStart");
                // Currents are read back as stored, cast to uint, with no scaling or rounding.
                if (param != null) return (uint)param.DefaultValue;
                return 0;
            }
            set
            {
                var param = GetAndMonitorParameter(_IsB ? SPN.BCurrentStart : SPN.ACurrentStart, "CurrentStart");
                if (param != null)
                {
                    // Currents are checked only against the parameter's own LowLimit and
                    // HighLimit, not against each other, and their setters do not depend on the
                    // input type.
                    CheckLimits(value, param.LowLimit, param.HighLimit);
                    param.DefaultValue = value;
                    FirePropertyChanged("AnalogSeries");
                    // Start, breakpoint 1 and End feed both charts, so both series are raised;
                    // breakpoints 2 and 3 appear only in AnalogSeries.
                    FirePropertyChanged("DigitalSeries");
                    // This is the same cascade as for the signal points: while breakpoint 1 is
                    // unused it follows Start, and its setter passes the value on.
                    if (BreakpointCount < 1)
                    {
                        CurrentBreakpoint1 = value;
                    }
                }
            }
        }

        public uint CurrentBreakpoint1
        {
            get
            {
                if (InputType == 0)
                    return 0;
                var param = GetAndMonitorParameter(_IsB ? SPN.BCurrentBreakpoint1 : SPN.ACurrentBreakpoint1, "CurrentBreakpoint1");
                if (param != null) return (uint)param.DefaultValue;
                return 0;
            }
            set
            {
                var param = GetAndMonitorParameter(_IsB ? SPN.BCurrentBreakpoint1 : SPN.ACurrentBreakpoint1, "CurrentBreakpoint1");
                if (param != null)
                {
                    CheckLimits(value, param.LowLimit, param.HighLimit);
                    param.DefaultValue = value;
                    FirePropertyChanged("AnalogSeries");
                    FirePropertyChanged("DigitalSeries");
                    // While unused, breakpoint 2 follows breakpoint 1, and through its setter
                    // breakpoint 3 follows too.
                    if (BreakpointCount < 2)
                    {
                        CurrentBreakpoint2 = value;
                    }
                }
            }
        }

        public uint CurrentBreakpoint2
        {
            get
            {
                if (InputType == 0)
                    return 0;
                var param = GetAndMonitorParameter(_IsB ? SPN.BCurrentBreakpoint2 : SPN.ACurrentBreakpoint2, "CurrentBreakpoint2");
                if (param != null) return (uint)param.DefaultValue;
                return 0;
            }
            set
            {
                var param = GetAndMonitorParameter(_IsB ? SPN.BCurrentBreakpoint2 : SPN.ACurrentBreakpoint2, "CurrentBreakpoint2");
                if (param != null)
                {
                    CheckLimits(value, param.LowLimit, param.HighLimit);
                    param.DefaultValue = value;
                    FirePropertyChanged("AnalogSeries");
                    // Only the analog series plots breakpoint 2, so DigitalSeries is not raised;
                    // while unused, breakpoint 3 follows.
                    if (BreakpointCount < 3)
                    {
                        CurrentBreakpoint3 = value;
                    }
                }
            }
        }

        public uint CurrentBreakpoint3
        {
            get
            {
                if (InputType == 0)
                    return 0;
                var param = GetAndMonitorParameter(_IsB ? SPN.BCurrentBreakpoint3 : SPN.ACurrentBreakpoint3, "CurrentBreakpoint3");
                if (param != null) return (uint)param.DefaultValue;
                return 0;
            }
            set
            {
                var param = GetAndMonitorParameter(_IsB ? SPN.BCurrentBreakpoint3 : SPN.ACurrentBreakpoint3, "CurrentBreakpoint3");
                if (param != null)
                {
                    // The current chain ends here, so there is no cascade.
                    CheckLimits(value, param.LowLimit, param.HighLimit);
                    param.DefaultValue = value;
                    FirePropertyChanged("AnalogSeries");
                }
            }
        }

        public uint CurrentEnd
        {
            get
            {
                if (InputType == 0)
                    return 0;
                var param = GetAndMonitorParameter(_IsB ? SPN.BCurrentEnd : SPN.ACurrentEnd, "CurrentEnd");
                if (param != null) return (uint)param.DefaultValue;
                return 0;
            }
            set
            {
                var param = GetAndMonitorParameter(_IsB ? SPN.BCurrentEnd : SPN.ACurrentEnd, "CurrentEnd");
                if (param != null)
                {
                    CheckLimits(value, param.LowLimit, param.HighLimit);
                    param.DefaultValue = value;
                    FirePropertyChanged("AnalogSeries");
                    FirePropertyChanged("DigitalSeries");
                }
            }
        }

        public string DigitalGroundText
        {
            get
            {
                var param = GetAndMonitorParameter(SPN.InputConfigurationMode, "DigitalGroundText");
                if (param != null )
                {
                    // Configuration mode 7 relabels the ground state as open; every other mode, or
                    // a missing parameter, keeps the ground text.
                    if (param.DefaultValue == 7) return Evdr0201aText.ScaleScreen_DigitalOpen;
                    return Evdr0201aText.ScaleScreen_DigitalGround;
                }
                return Evdr0201aText.ScaleScreen_DigitalGround;
            }
        }

        public string DigitalBatteryText
        {
            get
            {
                var param = GetAndMonitorParameter(SPN.InputConfigurationMode, "DigitalBatteryText");
                if (param != null)
                {
                    // Mode 6 relabels the battery state as open, in the same way as
                    // DigitalGroundText does for mode 7.
                    if (param.DefaultValue == 6) return Evdr0201aText.ScaleScreen_DigitalOpen;
                    return Evdr0201aText.ScaleScreen_DigitalBattery;
                }
                return Evdr0201aText.ScaleScreen_DigitalBattery;
            }
        }

        /// <summary>
        /// The chart bounds are fixed except for XMax: both axes start at 0, and the Y axis ends at
        /// 2300.
        /// </summary>
        public decimal YMin
        {
            get { return 0; }
        }

        public decimal YMax
        {
            get { return 2300; }
        }

        public decimal XMin
        {
            get { return 0; }
        }

        public decimal XMax
        {
            get
            {
                if (InputType == 1)
                {
                    var mode = GetAndMonitorInputConfigurationMode("XMax");
                    // A digital-style mode under input type 1 plots against the positions 1, 2 and
                    // 3 used by DigitalSeries. The axis ends at 3, or at 4 when breakpoints are in
                    // use.
                    if (mode.ToUiType() == Enums.InputType.DigitalInput) return BreakpointCount > 0 ? 4 : 3;
                    return mode.GetMaxScale();
                }
                if (InputType == 2)
                {
                    var param = GetAndMonitorParameter(_IsB ? SPN.BDataLength : SPN.ADataLength, "XMax");
                    if (param != null) return (1 << (int)param.DefaultValue) - 1;
                }
                return 0;
            }
        }

        public decimal XInterval
        {
            get
            {
                if (InputType == 1)
                {
                    var mode = GetAndMonitorInputConfigurationMode("XInterval");
                    if (mode.ToUiType() == Enums.InputType.DigitalInput) return 1;
                    // Full scale is split into five grid divisions, e.g. 255 / 5 = 51;
                    // digital-style modes step by 1 per position.
                    return mode.GetMaxScale() / 5.0M;
                }
                if (InputType == 2)
                {
                    var param = GetAndMonitorParameter(_IsB ? SPN.BDataLength : SPN.ADataLength, "XInterval");
                    // The same five-way split is applied over the data-length range, e.g. 255 / 5
                    // = 51 for an 8-bit length.
                    if (param != null) return ((1 << (int)param.DefaultValue) - 1) / 5.0M;
                }
                return 0;
            }
        }

        public string XAxisTitle
        {
            get
            {
                if (InputType == 1)
                {
                    var result = GetAndMonitorInputConfigurationMode("XAxisTitle").GetUnits();
                    return !string.IsNullOrEmpty(result) ? string.Format("Input Signal ({0})", result) : "Input Signal";
                }

                // Input type 2 has a fixed title; no input returns a single space rather than an
                // empty string.
                if (InputType == 2) return "Input Signal (J1939 Message)";
                return " ";
            }
        }

        /// <summary>
        /// One collection instance is reused: each read clears and refills it, so a bound chart
        /// keeps the same reference and receives the reset and the adds.
        /// </summary>
        RadObservableCollection<ScaleSettingsDataPoint> _AnalogSeries = new RadObservableCollection<ScaleSettingsDataPoint>();
        public RadObservableCollection<ScaleSettingsDataPoint> AnalogSeries
        {
            get
            {
                // Traces a closed outline: down to 0 at SignalMin, up to CurrentStart, flat to
                // SignalStart, through each used breakpoint, to CurrentEnd at SignalEnd, flat to
                // SignalMax and back down to 0. That gives 6 points with no breakpoints and 9 with
                // three.
                _AnalogSeries.Clear();
                _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalMin, 0));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalMin, CurrentStart));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalStart, CurrentStart));
                if (BreakpointCount >= 1) _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalBreakpoint1, CurrentBreakpoint1));
                if (BreakpointCount >= 2) _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalBreakpoint2, CurrentBreakpoint2));
                if (BreakpointCount >= 3) _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalBreakpoint3, CurrentBreakpoint3));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalEnd, CurrentEnd));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalMax, CurrentEnd));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalMax, 0));
                return _AnalogSeries;
            }
        }

        public ScaleSettingsDataPoint[] DigitalSeries
        {
            get
            {
                var param = GetAndMonitorParameter(SPN.InputConfigurationMode, "DigitalSeries");
                if (param != null)
                {
                    // Mode 8 plots three positions with breakpoint 1 in the middle, and other
                    // modes plot two. Without a mode parameter, three zero-current points are
                    // returned.
                    if (param.DefaultValue == 8)
                    {
                        return new[]
                                   {
                                       new ScaleSettingsDataPoint(1, CurrentStart),
                                       new ScaleSettingsDataPoint(2, CurrentBreakpoint1),
                                       new ScaleSettingsDataPoint(3, CurrentEnd)
                                   };
                    }
                    return new[]
                               {
                                   new ScaleSettingsDataPoint(1, CurrentStart),
                                   new ScaleSettingsDataPoint(2, CurrentEnd)
                               };
                }
                return new[]
                           {
                               new ScaleSettingsDataPoint(1, 0),
                               new ScaleSettingsDataPoint(2, 0),
                               new ScaleSettingsDataPoint(3, 0)
                           };
                
            }
        }

        readonly ScaleSettingsViewModel _ViewModel;
        /// <summary>
        /// When true, every read and write uses the B-prefixed SPNs; when false, the A-prefixed
        /// ones.
        /// </summary>
        readonly bool _IsB;
        public ScaleSettingsCoilConfiguration(ScaleSettingsViewModel parent, bool isB)
        {
            _ViewModel = parent;
            _IsB = isB;
        }

        public void ProjectRefresh()
        {
            // Only the cached count is cleared, and the next read of BreakpointCount re-derives it
            // from the loaded points. The names in _MonitoredSpns are kept.
            _BreakpointCount = -1;
        }

        /// <summary>
        /// Holds pairs of parameter and property name. Each pair is stored once, and its name is
        /// re-raised whenever that parameter reports a change.
        /// </summary>
        readonly List<KeyValuePair<SPN, string>> _MonitoredSpns = new List<KeyValuePair<SPN, string>>();
        Parm GetAndMonitorParameter(SPN spn, [CallerMemberName] string property = null)
        {
            Parm ret = null;
            if (_ViewModel.ProjectData != null)
            {
                // Matches on the SPN's numeric value and returns the first entry. The result is
                // null when no project data is loaded or no entry matches, and callers turn that
                // into 0 or a default.
                ret = _ViewModel.ProjectData.Control.FirstOrDefault(p => p.Spn == (uint)spn);
                // A null name skips monitoring. The CallerMemberName default fills in the calling
                // property, so getters register themselves under their own names.
                if (property != null && ret != null)
                {
                    var existing = _MonitoredSpns.FirstOrDefault(p => p.Key == spn && p.Value == property);              //  Handle Project Refreshes/Aggregates
                    if (existing.Equals(default(KeyValuePair<SPN, string>))) _MonitoredSpns.Add(new KeyValuePair<SPN, string>(spn, property));
                    ret.PropertyChanged -= MonitoredParmChanged;                                                        //  In case it occurs twice
                    ret.PropertyChanged += MonitoredParmChanged;
                }
            }
            return ret;
        }

        void MonitoredParmChanged(object sender, PropertyChangedEventArgs e)
        {
            var parm = sender as Parm;
            if (parm != null)
            {
                // Any property change on the parameter re-raises every name registered for its
                // SPN. The ToList snapshot matters because raising a name can make bound getters
                // call GetAndMonitorParameter, which may add to _MonitoredSpns while it is being
                // enumerated.
                foreach (var prop in _MonitoredSpns.Where(prop => (uint)prop.Key == parm.Spn).ToList())
                {
                    FirePropertyChanged(prop.Value);
                }
            }
        }

        InputConfigurationMode GetAndMonitorInputConfigurationMode([CallerMemberName] string property = null)
        {
            var param = GetAndMonitorParameter(SPN.InputConfigurationMode, property);
            // A missing mode parameter falls back to ZeroToFiveVolts, so the mode-based getters
            // still have a mode to ask for scale, units and decimals.
            return param != null ? (InputConfigurationMode)param.DefaultValue : InputConfigurationMode.ZeroToFiveVolts;
        }

        void CheckLimits(decimal value, decimal low, decimal high)
        {
            // Bounds are inclusive. An out-of-range value throws ArgumentException with both
            // bounds in its message, and because every setter checks before it writes, the
            // caller's write does not happen.
            if (value < low || value > high) throw new ArgumentException(string.Format("Value must be between {0} and {1}.", low, high));
        }
    }
}
