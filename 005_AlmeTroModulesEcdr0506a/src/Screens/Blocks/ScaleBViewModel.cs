/*
 * Edits the scale curve of one of 18 elements, each stored as a block of parameters in the project
 * data. The active element index picks SPNs 3002 to 3013, offset by 14 per element, and each of
 * the twelve scale properties reads or writes the DefaultValue of its parameter. Setters cascade
 * into later points so signal values stay non-decreasing from minimum to maximum. Hidden
 * breakpoints track the point before them, which lets BreakpointCount be inferred from which
 * points coincide. Each parameter lookup also registers the calling property against its SPN, so a
 * change to that parameter is re-announced under the property's name, and AnalogSeries turns the
 * points into the outline the chart plots.
 */
using XmlSerializer = AlmeTro.Modules.Ecdr0506a.XmlSerializer;

#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using Telerik.Windows.Data;

#endregion

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    /// <summary>
    /// View model for the scale settings of a service.
    /// </summary>
    [Export]
    public class ScaleBViewModel : InformationViewModel
    {
        /// <summary>
        /// Currently active service.
        /// </summary>
        public int ele
        {
            get
            {
                return _ele;
            }
            set
            {
                // Valid indices are 0 to _MaxElements - 1, that is 0 to 17. Anything else, such as
                // 18 or -1, becomes the 0xff sentinel, for which every scale getter returns 0 and
                // every scale setter does nothing.
                if (value < 0 || value > _MaxElements - 1)
                    value = 0xff;
                _ele = value;

                // Make sure that active breakpoint count is recalculated.
                _BreakpointCount = -1;
                // The breakpoint cache is cleared before these notifications, so a binding that
                // re-reads a visibility or the series while being notified gets the new element's
                // count and not the previous one's.
                FirePropertyChanged("Breakpoint1Visibility");
                FirePropertyChanged("Breakpoint2Visibility");
                FirePropertyChanged("Breakpoint3Visibility");
                FirePropertyChanged("BreakpointCount");

                // Update signal bounds.
                FirePropertyChanged("SignalMin");
                FirePropertyChanged("SignalStart");
                FirePropertyChanged("SignalBreakpoint1");
                FirePropertyChanged("SignalBreakpoint2");
                FirePropertyChanged("SignalBreakpoint3");
                FirePropertyChanged("SignalEnd");
                FirePropertyChanged("SignalMax");

                FirePropertyChanged("CurrentStart");
                FirePropertyChanged("CurrentBreakpoint1");
                FirePropertyChanged("CurrentBreakpoint2");
                FirePropertyChanged("CurrentBreakpoint3");
                FirePropertyChanged("CurrentEnd");

                FirePropertyChanged("YMin");
                FirePropertyChanged("YMax");
                FirePropertyChanged("XMin");

                // Change the data points of the series.
                FirePropertyChanged("AnalogSeries");
            }
        }

        /// <summary>
        /// Gets or sets the number of breakpoints used in the current scale.
        /// </summary>
        public int BreakpointCount
        {
            get
            {
                // -1 means the count has not been inferred since the last element change. It is
                // then computed once and cached until ele or the BreakpointCount setter changes
                // it.
                if (_BreakpointCount < 0)
                {
                    // Inference works from the top: a breakpoint counts as used if it differs from
                    // the point before it in signal or in current. Example: breakpoint 3 equal to
                    // breakpoint 2 in both, but SignalBreakpoint2 5000 and SignalBreakpoint1 4000,
                    // gives 2. This depends on the setters keeping unused breakpoints equal to
                    // their predecessor.
                    if (CurrentBreakpoint3 != CurrentBreakpoint2 ||
                        SignalBreakpoint3 != SignalBreakpoint2)
                    {
                        _BreakpointCount = 3;
                    }
                    else if (CurrentBreakpoint2 != CurrentBreakpoint1 ||
                        SignalBreakpoint2 != SignalBreakpoint1)
                    {
                        _BreakpointCount = 2;
                    }
                    else if (CurrentBreakpoint1 != CurrentStart ||
                        SignalBreakpoint1 != SignalStart)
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
                // The allowed range 0 to 3 is handed to CheckLimits before any point is touched.
                CheckLimits(value, 0, 3);

                // Only a decrease needs work: the points beyond the new count are copied from the
                // last point still in use, so the getter would infer the same count again. An
                // increase shows breakpoints that already sit on their predecessor.
                if (value < _BreakpointCount)
                {
                    // Collapse unused breakpoints onto the previous point.
                    if (value == 2)
                    {
                        // These assignments go through the property setters while _BreakpointCount
                        // still holds the old count, so their follow and push-up rules see the old
                        // count; the new count is stored only after the collapse.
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
                        // With zero breakpoints all three collapse onto the start point; a start
                        // of (2000, 200) makes every breakpoint (2000, 200).
                        SignalBreakpoint1 = SignalStart;
                        CurrentBreakpoint1 = CurrentStart;

                        SignalBreakpoint2 = SignalStart;
                        CurrentBreakpoint2 = CurrentStart;

                        SignalBreakpoint3 = SignalStart;
                        CurrentBreakpoint3 = CurrentStart;
                    }
                }

                // SetProperty is given the backing field, so the value stored there becomes the
                // cached count the getter returns from then on.
                SetProperty(ref _BreakpointCount, value);
                FirePropertyChanged("Breakpoint1Visibility");
                FirePropertyChanged("Breakpoint2Visibility");
                FirePropertyChanged("Breakpoint3Visibility");

                // Change the data points of the series.
                FirePropertyChanged("AnalogSeries");
            }
        }

        public Visibility Breakpoint1Visibility
        {
            get
            {
                // Breakpoint N is shown once the count reaches N. These three are re-announced
                // only by the ele and BreakpointCount setters.
                return BreakpointCount >= 1 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility Breakpoint2Visibility
        {
            get
            {
                return BreakpointCount >= 2 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility Breakpoint3Visibility
        {
            get
            {
                return BreakpointCount >= 3 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Value for when the output signal is at its minimum.
        /// </summary>
        public decimal SignalMin
        {
            get
            {
                // 0xff means no valid element, so the getter falls through to 0.
                if (_ele != 0xff)
                {
                    // Each element owns 14 consecutive SPNs from 3002, of which this class uses
                    // the first 12; SignalMin is offset 0. Example: element 2 reads SPN 3002 + 2 *
                    // 14 = 3030, and its CurrentEnd reads 3041.
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3002 + (_ele * 14)));

                    // Math.Round on a decimal rounds halves to even, so 2.5 reads as 2. Every
                    // signal comparison in the setters uses these rounded values.
                    if (parm != null)
                        return Math.Round(parm.DefaultValue);
                }
                // Also reached when no project is loaded or no parameter carries this SPN, since
                // the lookup then returns null.
                return 0;
            }
            set
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3002 + (_ele * 14)));

                    if (parm != null)
                    {
                        // The bounds come from the parameter itself, so each element's points can
                        // have their own limits.
                        CheckLimits(value, parm.LowLimit, parm.HighLimit);

                        parm.DefaultValue = value;
                        FirePropertyChanged("AnalogSeries");

                        // Signals are kept non-decreasing from SignalMin to SignalMax: raising a
                        // point above the next one drags the next one up, and that setter carries
                        // the chain on. Lowering SignalMin leaves SignalStart where it is.
                        if (value > SignalStart)
                        {
                            SignalStart = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Value for when the output signal is at the lowest positive scalable value.
        /// </summary>
        public decimal SignalStart
        {
            get
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3003 + (_ele * 14)));
                    if (parm != null)
                        return Math.Round(parm.DefaultValue);
                }
                return 0;
            }
            set
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3003 + (_ele * 14)));

                    if (parm != null)
                    {
                        CheckLimits(value, parm.LowLimit, parm.HighLimit);

                        parm.DefaultValue = value;
                        FirePropertyChanged("AnalogSeries");

                        // While no breakpoint is in use, breakpoint 1 follows the start point in
                        // both directions, so it stays hidden and the inferred count stays 0.
                        // Example: at count 0, SignalStart 2000 sets SignalBreakpoint1 to 2000.
                        // Its setter sets breakpoints 2 and 3 to 2000 and pushes SignalEnd up if
                        // it was below.
                        if (BreakpointCount < 1)
                        {
                            SignalBreakpoint1 = value;
                        }

                        // Once breakpoint 1 is in use it is only pushed up by the start point,
                        // never pulled down.
                        if (value > SignalBreakpoint1)
                        {
                            SignalBreakpoint1 = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Value for when the output signal is at the first breakpoint.
        /// </summary>
        public decimal SignalBreakpoint1
        {
            get
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3004 + (_ele * 14)));
                    if (parm != null)
                        return Math.Round(parm.DefaultValue);
                }
                return 0;
            }
            set
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3004 + (_ele * 14)));

                    if (parm != null)
                    {
                        CheckLimits(value, parm.LowLimit, parm.HighLimit);

                        parm.DefaultValue = value;

                        // The series is re-announced here only when breakpoint 1 is plotted; a
                        // visible point moved by the cascade below announces it again.
                        if (BreakpointCount > 0)
                            FirePropertyChanged("AnalogSeries");

                        // Hidden breakpoint 2 follows breakpoint 1 under the same rule as at
                        // SignalStart.
                        if (BreakpointCount < 2)
                        {
                            SignalBreakpoint2 = value;
                        }

                        if (value > SignalBreakpoint2)
                        {
                            SignalBreakpoint2 = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Value for when the output signal is at the second breakpoint.
        /// </summary>
        public decimal SignalBreakpoint2
        {
            get
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3005 + (_ele * 14)));
                    if (parm != null)
                        return Math.Round(parm.DefaultValue);
                }
                return 0;
            }
            set
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3005 + (_ele * 14)));

                    if (parm != null)
                    {
                        CheckLimits(value, parm.LowLimit, parm.HighLimit);

                        parm.DefaultValue = value;

                        if (BreakpointCount > 1)
                            FirePropertyChanged("AnalogSeries");

                        // Same hidden-breakpoint rule for breakpoint 3; once it is shown, it is
                        // only pushed up.
                        if (BreakpointCount < 3)
                        {
                            SignalBreakpoint3 = value;
                        }

                        if (value > SignalBreakpoint3)
                        {
                            SignalBreakpoint3 = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Value for when the output signal is at the third breakpoint.
        /// </summary>
        public decimal SignalBreakpoint3
        {
            get
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3006 + (_ele * 14)));
                    if (parm != null)
                        return Math.Round(parm.DefaultValue);
                }
                return 0;
            }
            set
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3006 + (_ele * 14)));

                    if (parm != null)
                    {
                        CheckLimits(value, parm.LowLimit, parm.HighLimit);

                        parm.DefaultValue = value;

                        if (BreakpointCount > 2)
                            FirePropertyChanged("AnalogSeries");

                        // Breakpoint 3 pushes SignalEnd even while hidden, because a hidden
                        // breakpoint 3 equals the last point in use, so the ordering also holds
                        // through hidden points.
                        if (value > SignalEnd)
                        {
                            SignalEnd = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Value for when the output signal is at its highest positive scalable value.
        /// </summary>
        public decimal SignalEnd
        {
            get
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3007 + (_ele * 14)));
                    if (parm != null)
                        return Math.Round(parm.DefaultValue);
                }
                return 0;
            }
            set
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3007 + (_ele * 14)));

                    if (parm != null)
                    {
                        CheckLimits(value, parm.LowLimit, parm.HighLimit);

                        parm.DefaultValue = value;
                        FirePropertyChanged("AnalogSeries");

                        // SignalMax is the last link in the chain and pushes nothing further.
                        if (value > SignalMax)
                        {
                            SignalMax = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Value for when the output signal is at its maximum.
        /// </summary>
        public decimal SignalMax
        {
            get
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3008 + (_ele * 14)));
                    if (parm != null)
                        return Math.Round(parm.DefaultValue);
                }
                return 0;
            }
            set
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3008 + (_ele * 14)));

                    if (parm != null)
                    {
                        CheckLimits(value, parm.LowLimit, parm.HighLimit);
                        parm.DefaultValue = value;
                        FirePropertyChanged("AnalogSeries");
                    }
                }
            }
        }

        /// <summary>
        /// Value for the scale of the current level for when the output signal is at its lowest positive value.
        /// </summary>
        public uint CurrentStart
        {
            get
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3009 + (_ele * 14)));
                    // Currents are not rounded. The explicit decimal to uint conversion drops the
                    // fraction, so 1200.9 reads as 1200, and it throws OverflowException for
                    // values outside uint, such as -1.
                    if (parm != null)
                        return (uint)parm.DefaultValue;
                }

                return 0;
            }
            set
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3009 + (_ele * 14)));

                    if (parm != null)
                    {
                        CheckLimits(value, parm.LowLimit, parm.HighLimit);
                        parm.DefaultValue = value;

                        // Currents have no ordering rule, which lets a scale fall as well as rise.
                        // Only the hidden-breakpoint rule applies, so a hidden breakpoint 1 takes
                        // the start current.
                        if (BreakpointCount < 1)
                        {
                            CurrentBreakpoint1 = value;
                        }
                        FirePropertyChanged("AnalogSeries");
                    }
                }
            }
        }

        /// <summary>
        /// Value for the scale of the current level for when the output signal is at the first breakpoint.
        /// </summary>
        public uint CurrentBreakpoint1
        {
            get
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3010 + (_ele * 14)));
                    if (parm != null)
                        return (uint)parm.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3010 + (_ele * 14)));

                    if (parm != null)
                    {
                        CheckLimits(value, parm.LowLimit, parm.HighLimit);

                        parm.DefaultValue = value;
                        FirePropertyChanged("AnalogSeries");

                        // Hidden breakpoint 2 follows breakpoint 1 here too; otherwise a point
                        // differing only in current would raise the inferred count.
                        if (BreakpointCount < 2)
                        {
                            CurrentBreakpoint2 = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Value for the scale of the current level for when the output signal is at the second breakpoint.
        /// </summary>
        public uint CurrentBreakpoint2
        {
            get
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3011 + (_ele * 14)));
                    if (parm != null)
                        return (uint)parm.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3011 + (_ele * 14)));

                    if (parm != null)
                    {
                        CheckLimits(value, parm.LowLimit, parm.HighLimit);

                        parm.DefaultValue = value;
                        FirePropertyChanged("AnalogSeries");

                        // Hidden breakpoint 3 follows breakpoint 2; CurrentBreakpoint3's own
                        // setter has nothing further to carry on to.
                        if (BreakpointCount < 3)
                        {
                            CurrentBreakpoint3 = value;
                        }
                    }
                }
            }
        }

       
        /// <summary>
        /// Value for the scale of the current level for when the output signal is at the third breakpoint.
        /// </summary>
        public uint CurrentBreakpoint3
        {
            get
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3012 + (_ele * 14)));
                    if (parm != null)
                        return (uint)parm.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3012 + (_ele * 14)));

                    if (parm != null)
                    {
                        CheckLimits(value, parm.LowLimit, parm.HighLimit);

                        parm.DefaultValue = value;
                        FirePropertyChanged("AnalogSeries");
                    }
                }
            }
        }
        /// <summary>
        /// Value for the scale of the current level for when the output signal is at its highest positive value.
        /// </summary>
        public uint CurrentEnd
        {
            get
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3013 + (_ele * 14)));
                    if (parm != null)
                        return (uint)parm.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_ele != 0xff)
                {
                    var parm = GetAndMonitorParameter((SPN)(ushort)(3013 + (_ele * 14)));

                    if (parm != null)
                    {
                        // CurrentEnd is never copied into a breakpoint, so the end point keeps its
                        // own value in the series.
                        CheckLimits(value, parm.LowLimit, parm.HighLimit);
                        parm.DefaultValue = value;
                        FirePropertyChanged("AnalogSeries");
                    }
                }
            }
        }

        /// <summary>
        /// Single slope rising from the start current to the end current.
        /// </summary>
        public void SingleOutputSingleSlope()
        {
            // Setting the count to 0 first makes the setters below treat every breakpoint as
            // hidden, so they follow the start point. The order matters: SignalMin 1000 may push
            // SignalStart up before SignalStart is set to 2000, and SignalEnd 8000 pushes
            // SignalMax up if it was lower. Result: (1000,0), (1000,200), (2000,200), (8000,1200),
            // (9000,1200), (9000,0).
            BreakpointCount = 0;
            SignalMin = 1000;
            SignalStart = 2000;
            SignalEnd = 8000;
            SignalMax = 9000;
            CurrentStart = 200;
            CurrentEnd = 1200;
        }

        /// <summary>
        /// Single slope falling from the start current to the end current.
        /// </summary>
        public void SingleOutputSingleSlopeReverse()
        {
            BreakpointCount = 0;
            SignalMin = 1000;
            SignalStart = 2000;
            SignalEnd = 8000;
            SignalMax = 9000;
            // Same as the rising preset with the currents swapped. Nothing orders currents, so
            // CurrentStart 1200 above CurrentEnd 200 gives a falling line, and the hidden
            // breakpoints take 1200.
            CurrentStart = 1200;
            CurrentEnd = 200;
        }

        /// <summary>
        /// A single linear scale.
        /// </summary>
        public void LinearScale()
        {
            // SignalMin equals SignalStart and SignalEnd equals SignalMax, so the flat segments at
            // both ends have zero width. The series runs from (0,0) straight to (10000,1200) and
            // down to (10000,0).
            BreakpointCount = 0;
            SignalMin = 0;
            SignalStart = 0;
            SignalEnd = 10000;
            SignalMax = 10000;
            CurrentStart = 0;
            CurrentEnd = 1200;
        }

        /// <summary>
        /// The minimum Y axis value used when plotting the scale graph.
        /// </summary>
        public decimal YMin
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// The maximum Y axis value used when plotting the scale graph.
        /// </summary>
        public decimal YMax
        {
            get
            {
                // Fixed and independent of the element, though the ele setter still announces it.
                return 2300;
            }
        }

        /// <summary>
        /// The minimum X axis value used when plotting the scale graph.
        /// </summary>
        public decimal XMin
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns all the analog (x, y) data points of the scale graph.
        /// </summary>
        public RadObservableCollection<ScaleSettingsDataPoint> AnalogSeries
        {
            get
            {
                // The same collection instance is cleared and refilled on every read, so a chart
                // bound to it sees the new points. Each read also calls the scale getters and so
                // re-registers their SPNs for monitoring.
                _AnalogSeries.Clear();
                // The outline starts and ends on the zero line. It rises at SignalMin to the start
                // current, runs flat to SignalStart, passes through the breakpoints in use to the
                // end point, then runs flat to SignalMax and drops to zero. That is 6 points with
                // no breakpoints and 9 with three.
                _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalMin, 0));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalMin, CurrentStart));

                _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalStart, CurrentStart));
                if (BreakpointCount >= 1)
                    _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalBreakpoint1, CurrentBreakpoint1));
                if (BreakpointCount >= 2)
                    _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalBreakpoint2, CurrentBreakpoint2));
                if (BreakpointCount >= 3)
                    _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalBreakpoint3, CurrentBreakpoint3));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalEnd, CurrentEnd));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalMax, CurrentEnd));

                _AnalogSeries.Add(new ScaleSettingsDataPoint(SignalMax, 0));
                return _AnalogSeries;
            }
        }

        /// <summary>
        /// Starting at the sentinel makes every scale property read 0 until ele is set.
        /// </summary>
        private int _ele = 0xff;
        private readonly int _MaxElements = 18;
        /// <summary>
        /// -1 means the count must be inferred on the next read.
        /// </summary>
        private int _BreakpointCount = -1;
        private RadObservableCollection<ScaleSettingsDataPoint> _AnalogSeries = new RadObservableCollection<ScaleSettingsDataPoint>();


        /// <summary>
        /// Pairs of an SPN and the name of the property that looked it up, each stored once and
        /// never removed, so SPNs of earlier elements stay registered.
        /// </summary>
        private readonly List<KeyValuePair<SPN, string>> _MonitoredSpns
            = new List<KeyValuePair<SPN, string>>();

        public ScaleBViewModel()
        {
        }

        public void ProjectRefresh()
        {
        }

        /// <summary>
        /// Returns the project's first Control parameter whose Spn matches, or null when no project
        /// is loaded or none matches. CallerMemberName supplies the calling property's name, such
        /// as SignalMin from its getter or setter.
        /// </summary>
        private XmlSerializer.Parm GetAndMonitorParameter(
            SPN spn, [CallerMemberName] string property = null)
        {
            XmlSerializer.Parm parm = null;

            if (ProjectData != null)
            {
                parm = ProjectData.Control.FirstOrDefault(p => p.Spn == (uint)spn);

                // FirstOrDefault yields the default pair when nothing matches, so comparing with
                // default(KeyValuePair) finds a missing entry; a real entry can't equal it because
                // property is not null here.
                if (property != null && parm != null)
                {
                    // Add the SPN and ViewModel property to our list to monitor.
                    if (_MonitoredSpns.FirstOrDefault(p => p.Key == spn && p.Value == property).Equals(
                        default(KeyValuePair<SPN, string>)))
                        _MonitoredSpns.Add(new KeyValuePair<SPN, string>(spn, property));

                    // Make sure to remove event handler before adding to prevent multiple subscriptions.
                    parm.PropertyChanged -= MonitoredParmChanged;
                    // Removing a handler that isn't attached does nothing, so each parameter
                    // object keeps exactly one subscription however often it is looked up.
                    parm.PropertyChanged += MonitoredParmChanged;
                }
            }
            return parm;
        }

        /// <summary>
        /// Runs for any property change on a monitored parameter and re-announces every view-model
        /// property registered against its SPN.
        /// </summary>
        private void MonitoredParmChanged(object sender, PropertyChangedEventArgs e)
        {
            var parm = sender as XmlSerializer.Parm;

            if (parm != null)
            {
                // ToList takes a copy because announcing a property can make bound getters call
                // GetAndMonitorParameter, which may add to _MonitoredSpns during the loop. A List
                // being enumerated throws InvalidOperationException when it is modified.
                foreach (var prop in _MonitoredSpns.Where(p => (uint) p.Key == parm.Spn).ToList())
                {
                    FirePropertyChanged(prop.Value);
                }
            }
        }
    }
}
