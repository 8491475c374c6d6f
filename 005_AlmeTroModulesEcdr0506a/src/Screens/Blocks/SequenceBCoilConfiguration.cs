/*
 * Exposes one unit's six-step coil profile, six durations and six current levels, as bindable
 * properties, and derives chart axes and a polyline series from them. Each time and current
 * property reads or writes the DefaultValue of a Parm found in the view model's
 * ProjectData.Control, at an SPN offset of 14 per unit. Reading a property registers its SPN under
 * that property's name and hooks the Parm's PropertyChanged. A later change to that Parm then
 * re-raises the matching properties here. Setters write the Parm and raise the axis, interval and
 * series notifications so a bound chart redraws, and the two profile methods load presets through
 * those same setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DmcLib.Events;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using Telerik.Windows.Data;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    public class SequenceBCoilConfiguration : NotifyPropertyChanged
    {
        /// <summary>
        /// Owner that supplies ProjectData and CheckLimits; assigned once in the constructor and
        /// never replaced.
        /// </summary>
        private readonly SequenceBViewModel _ViewModel;
        /// <summary>
        /// Shifts every SPN by _Unit*14, e.g. unit 2 reads SequenceBlock1Period1 + 28; when it is
        /// 0xFF every getter returns 0 and every setter does nothing.
        /// </summary>
        private readonly uint _Unit;

        /// <summary>
        /// Duration of the first step, held as the DefaultValue of the unit's Period1 parameter.
        /// </summary>
        public decimal TimePeriod1
        {
            get
            {
                if (_Unit!=0xFF)
                {
                    // CallerMemberName supplies "TimePeriod1" here, so this read also registers
                    // the Period1 SPN for monitoring under that name.
                    var parm = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Period1 + _Unit*14));
                    if (parm != null) return parm.DefaultValue;
                }
                // Reached when the unit is 0xFF, ProjectData is null or no Parm carries the SPN.
                return 0;
            }
            set
            {
                if (_Unit != 0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Current1 + _Unit*14));
                    if (parm != null)
                    {
                        _ViewModel.CheckLimits(value, 0, 65535);
                        var XTimePeriod = GetAndMonitorParameter((SPN)(SPN.SequenceBlock1Period1 + _Unit * 14));
                        if (XTimePeriod != null)
                        {
                            // Only a changed value is written and announced, so assigning the same
                            // number raises nothing.
                            if (XTimePeriod.DefaultValue != value)
                            {
                                // XMax sums all six periods, and XInterval and AnalogSeries derive
                                // from it, so all of them are re-raised after the write.
                                XTimePeriod.DefaultValue = value;
                                // Update Timer chart
                                FirePropertyChanged(nameof(XMax));
                                FirePropertyChanged(nameof(XInterval));
                                FirePropertyChanged(nameof(AnalogSeries));
                                // nameof yields just "TimerBlock", so this raises that name on
                                // this object, not on the view model.
                                FirePropertyChanged(nameof(SequenceBViewModel.TimerBlock));
                            }

                        }

                    }
                }
            }
        }

        /// <summary>
        /// Second step duration at the unit's Period2 SPN; it reads, writes and notifies under the
        /// same rules as TimePeriod1.
        /// </summary>
        public decimal TimePeriod2
        {
            get
            {
                if (_Unit!=0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Period2 + _Unit*14));
                    if (parm != null) return parm.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_Unit != 0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN)(SPN.SequenceBlock1Current2 + _Unit * 14));
                    if (parm != null)
                    {
                        _ViewModel.CheckLimits(value, 0, 65535);

                        var XTimePeriod = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Period2 + _Unit * 14));
                        if (XTimePeriod != null)
                        {
                            // As in TimePeriod1, an unchanged value produces no write and no
                            // notifications.
                            if (XTimePeriod.DefaultValue != value)
                            {
                                XTimePeriod.DefaultValue = value;
                                // Update Timer chart
                                FirePropertyChanged(nameof(XMax));
                                FirePropertyChanged(nameof(XInterval));
                                FirePropertyChanged(nameof(AnalogSeries));
                                FirePropertyChanged(nameof(SequenceBViewModel.TimerBlock));
                           }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Third step duration at the unit's Period3 SPN, with the same rules as TimePeriod1.
        /// </summary>
        public decimal TimePeriod3
        {
            get
            {
                if (_Unit!=0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Period3 + _Unit*14));
                    if (parm != null) return parm.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_Unit != 0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN)(SPN.SequenceBlock1Current3 + _Unit * 14));
                    if (parm != null)
                    {
                        _ViewModel.CheckLimits(value, 0, 65535);
                        var XTimePeriod = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Period3 + _Unit * 14));
                        if (XTimePeriod != null)
                        {
                            if (XTimePeriod.DefaultValue != value)
                            {
                                XTimePeriod.DefaultValue = value;
                                // Update Timer chart
                                FirePropertyChanged(nameof(XMax));
                                FirePropertyChanged(nameof(XInterval));
                                FirePropertyChanged(nameof(AnalogSeries));
                                FirePropertyChanged(nameof(SequenceBViewModel.TimerBlock));
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fourth step duration at the unit's Period4 SPN, with the same rules as TimePeriod1.
        /// </summary>
        public decimal TimePeriod4
        {
            get
            {
                if (_Unit!=0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Period4 + _Unit*14));
                    if (parm != null) return parm.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_Unit != 0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN)(SPN.SequenceBlock1Current4 + _Unit * 14));
                    if (parm != null)
                    {
                        _ViewModel.CheckLimits(value, 0, 65535);
                        var XTimePeriod = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Period4 + _Unit * 14));
                        if (XTimePeriod != null)
                        {
                            if (XTimePeriod.DefaultValue != value)
                            {
                                XTimePeriod.DefaultValue = value;
                                // Update Timer chart
                                FirePropertyChanged(nameof(XMax));
                                FirePropertyChanged(nameof(XInterval));
                                FirePropertyChanged(nameof(AnalogSeries));
                                FirePropertyChanged(nameof(SequenceBViewModel.TimerBlock));
                           }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fifth step duration at the unit's Period5 SPN, with the same rules as TimePeriod1.
        /// </summary>
        public decimal TimePeriod5
        {
            get
            {
                if (_Unit!=0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Period5 + _Unit*14));
                    if (parm != null) return parm.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_Unit != 0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN)(SPN.SequenceBlock1Current5 + _Unit * 14));
                    if (parm != null)
                    {
                        _ViewModel.CheckLimits(value, 0, 65535);
                        var XTimePeriod = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Period5 + _Unit * 14));
                        if (XTimePeriod != null)
                        {
                            if (XTimePeriod.DefaultValue != value)
                            {
                                XTimePeriod.DefaultValue = value;
                                // Update Timer chart
                                FirePropertyChanged(nameof(XMax));
                                FirePropertyChanged(nameof(XInterval));
                                FirePropertyChanged(nameof(AnalogSeries));
                                FirePropertyChanged(nameof(SequenceBViewModel.TimerBlock));
                           }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sixth step duration; it is also the level that AnalogSeries extends past the total time.
        /// </summary>
        public decimal TimePeriod6
        {
            get
            {
                if (_Unit!=0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Period6 + _Unit*14));
                    if (parm != null) return parm.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_Unit != 0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN)(SPN.SequenceBlock1Current6 + _Unit * 14));
                    if (parm != null)
                    {
                        _ViewModel.CheckLimits(value, 0, 65535);
                        var XTimePeriod = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Period6 + _Unit * 14));
                        if (XTimePeriod != null)
                        {
                            if (XTimePeriod.DefaultValue != value)
                            {
                                XTimePeriod.DefaultValue = value;
                                // Update Timer chart
                                FirePropertyChanged(nameof(XMax));
                                FirePropertyChanged(nameof(XInterval));
                                FirePropertyChanged(nameof(AnalogSeries));
                                FirePropertyChanged(nameof(SequenceBViewModel.TimerBlock));
                           }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Current level of the first step, read from the unit's Current1 parameter.
        /// </summary>
        public uint CurrentPeriod1
        {
            get
            {
                if (_Unit != 0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Current1 + _Unit*14));
                    // The explicit decimal-to-uint cast drops any fraction, so 2.7 becomes 2. It
                    // throws OverflowException for a negative DefaultValue.
                    if (parm != null) return (uint) parm.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_Unit != 0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN)(SPN.SequenceBlock1Period1 + _Unit * 14));
                    if (parm != null)
                    {
                        _ViewModel.CheckLimits(value, 0, 65535);
                        // Passes the name explicitly, so the Current1 SPN is registered under
                        // "CurrentPeriod1".
                        var YCurrent = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Current1 + _Unit * 14), nameof(CurrentPeriod1));
                        if (YCurrent != null)
                        {
                            // Unlike the TimePeriod setters, there is no equality check here.
                            // Every assignment writes the Parm and raises the Y-axis and series
                            // notifications, even for an unchanged value.
                            YCurrent.DefaultValue = value;
                            // Update Timer chart
                            FirePropertyChanged(nameof(YMax));
                            FirePropertyChanged(nameof(YInterval));
                            FirePropertyChanged(nameof(AnalogSeries));
                            FirePropertyChanged(nameof(SequenceBViewModel.TimerBlock));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Second step current at the unit's Current2 SPN; the cast and write rules match
        /// CurrentPeriod1.
        /// </summary>
        public uint CurrentPeriod2
        {
            get
            {
                if (_Unit != 0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Current2 + _Unit*14));
                    if (parm != null) return (uint) parm.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_Unit != 0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN)(SPN.SequenceBlock1Period2 + _Unit * 14));
                    if (parm != null)
                    {
                        _ViewModel.CheckLimits(value, 0, 65535);
                        var YCurrent = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Current2 + _Unit * 14), nameof(CurrentPeriod2));
                        if (YCurrent != null)
                        {
                            YCurrent.DefaultValue = value;
                            // Update Timer chart
                            FirePropertyChanged(nameof(YMax));
                            FirePropertyChanged(nameof(YInterval));
                           FirePropertyChanged(nameof(AnalogSeries));
                           FirePropertyChanged(nameof(SequenceBViewModel.TimerBlock));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Third step current at the unit's Current3 SPN; the cast and write rules match
        /// CurrentPeriod1.
        /// </summary>
        public uint CurrentPeriod3
        {
            get
            {
                if (_Unit != 0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Current3 + _Unit*14));
                    if (parm != null) return (uint) parm.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_Unit != 0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN)(SPN.SequenceBlock1Period3 + _Unit * 14));
                    if (parm != null)
                    {
                        _ViewModel.CheckLimits(value, 0, 65535);
                        var YCurrent = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Current3 + _Unit * 14), nameof(CurrentPeriod3));
                        if (YCurrent != null)
                        {
                            YCurrent.DefaultValue = value;
                            // Update Timer chart
                            FirePropertyChanged(nameof(YMax));
                            FirePropertyChanged(nameof(YInterval));
                            FirePropertyChanged(nameof(AnalogSeries));
                            FirePropertyChanged(nameof(SequenceBViewModel.TimerBlock));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fourth step current at the unit's Current4 SPN; the cast and write rules match
        /// CurrentPeriod1.
        /// </summary>
        public uint CurrentPeriod4
        {
            get
            {
                if (_Unit != 0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Current4 + _Unit*14));
                    if (parm != null) return (uint) parm.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_Unit != 0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN)(SPN.SequenceBlock1Period4 + _Unit * 14));
                    if (parm != null)
                    {
                        _ViewModel.CheckLimits(value, 0, 65535);
                        var YCurrent = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Current4 + _Unit * 14), nameof(CurrentPeriod4));
                        if (YCurrent != null)
                        {
                            YCurrent.DefaultValue = value;
                            // Update Timer chart
                            FirePropertyChanged(nameof(YMax));
                            FirePropertyChanged(nameof(YInterval));
                            FirePropertyChanged(nameof(AnalogSeries));
                            FirePropertyChanged(nameof(SequenceBViewModel.TimerBlock));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fifth step current at the unit's Current5 SPN; the cast and write rules match
        /// CurrentPeriod1.
        /// </summary>
        public uint CurrentPeriod5
        {
            get
            {
                if (_Unit != 0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Current5 + _Unit*14));
                    if (parm != null) return (uint) parm.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_Unit != 0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN)(SPN.SequenceBlock1Period5 + _Unit * 14));
                    if (parm != null)
                    {
                        _ViewModel.CheckLimits(value, 0, 65535);
                        var YCurrent = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Current5 + _Unit * 14), nameof(CurrentPeriod5));
                        if (YCurrent != null)
                        {
                            YCurrent.DefaultValue = value;
                            // Update Timer chart
                            FirePropertyChanged(nameof(YMax));
                            FirePropertyChanged(nameof(YInterval));
                            FirePropertyChanged(nameof(AnalogSeries));
                            FirePropertyChanged(nameof(SequenceBViewModel.TimerBlock));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sixth step current; AnalogSeries holds this level through its final, extended point.
        /// </summary>
        public uint CurrentPeriod6
        {
            get
            {
                if (_Unit != 0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Current6 + _Unit*14));
                    if (parm != null) return (uint) parm.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_Unit != 0xFF)
                {
                    var parm = GetAndMonitorParameter((SPN)(SPN.SequenceBlock1Period6 + _Unit * 14));
                    if (parm != null)
                    {
                        _ViewModel.CheckLimits(value, 0, 65535);
                        var YCurrent = GetAndMonitorParameter((SPN) (SPN.SequenceBlock1Current6 + _Unit * 14), nameof(CurrentPeriod6));
                        if (YCurrent != null)
                        {
                            YCurrent.DefaultValue = value;
                            // Update Timer chart
                            FirePropertyChanged(nameof(YMax));
                            FirePropertyChanged(nameof(YInterval));
                            FirePropertyChanged(nameof(AnalogSeries));
                            FirePropertyChanged(nameof(SequenceBViewModel.TimerBlock));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The Y axis always starts at zero, so YInterval divides YMax alone.
        /// </summary>
        public decimal YMin => 0;

        /// <summary>
        /// Adds 100 to the largest current and rounds to a multiple of 100 with Math.Round's
        /// default half-to-even rule. Worked values: 2300 → 24 → 2400; 650 → 7.5 → 8 → 800; 550 →
        /// 6.5 → 6 → 600; all zero → 100.
        /// </summary>
        public decimal YMax
        {
            get
            {
                // Reading the six CurrentPeriod properties here also registers their SPNs under
                // the CurrentPeriodN names.
                var max=(decimal)new[]
                {
                    CurrentPeriod1, CurrentPeriod2, CurrentPeriod3, CurrentPeriod4, CurrentPeriod5, CurrentPeriod6
                }.Max();
                return Math.Round((max+100)/100)*100;
            }
        }

        /// <summary>
        /// Five equal divisions, e.g. YMax 2400 gives 480.
        /// </summary>
        public decimal YInterval => (YMax-YMin) / 5;

        public decimal XMin => 0;

        /// <summary>
        /// Adds a fifth of the period total plus 5, then rounds half-to-even to a multiple of 10.
        /// Worked values: hot-shot total 1000 → 1205 → 120.5 → 120 → 1200; clutch total 2100 → 2525
        /// → 252.5 → 252 → 2520.
        /// </summary>
        public decimal XMax
        {
            get
            {
                var max = TimePeriod1 + TimePeriod2 + TimePeriod3 + TimePeriod4 + TimePeriod5 +
                          TimePeriod6;
                // With all periods zero this gives 5, which rounds from 0.5 to 0, so XMax and
                // XInterval are then both 0.
                max = max + (max/5) + 5;
                return Math.Round(max/10)*10;
            }
        }

        /// <summary>
        /// Five equal divisions, e.g. XMax 1200 gives 240.
        /// </summary>
        public decimal XInterval => (XMax-XMin) / 5;

        public string XAxisTitle => "Time (ms)";

        /// <summary>
        /// Each read clears and refills the same collection, raising collection-change events for
        /// bound charts while the instance stays the same.
        /// </summary>
        public RadObservableCollection<TimerSettingsDataPoint> AnalogSeries
        {
            get 
            {
                _AnalogSeries.Clear();
                // Starts at the origin, then rises to the first current at time zero.
                _AnalogSeries.Add(new TimerSettingsDataPoint(0, 0));
                _AnalogSeries.Add(new TimerSettingsDataPoint(0, CurrentPeriod1));
                // Each later point pairs the cumulative end time of period n with current n. With
                // the hot-shot values the points are (1000, 2300), then (1000, 600) five times,
                // because periods 2 to 6 are zero.
                _AnalogSeries.Add(new TimerSettingsDataPoint(TimePeriod1, CurrentPeriod1));
                _AnalogSeries.Add(new TimerSettingsDataPoint(TimePeriod1 + TimePeriod2, CurrentPeriod2));
                _AnalogSeries.Add(new TimerSettingsDataPoint(TimePeriod1 + TimePeriod2 + TimePeriod3, CurrentPeriod3));
                _AnalogSeries.Add(new TimerSettingsDataPoint(TimePeriod1+TimePeriod2+TimePeriod3+TimePeriod4, CurrentPeriod4));
                _AnalogSeries.Add(new TimerSettingsDataPoint(TimePeriod1+TimePeriod2+TimePeriod3+TimePeriod4+TimePeriod5, CurrentPeriod5));
                _AnalogSeries.Add(new TimerSettingsDataPoint(TimePeriod1 + TimePeriod2 + TimePeriod3 + TimePeriod4 + TimePeriod5 + TimePeriod6, CurrentPeriod6));
                // Extends the sixth current by XMax past the total time, e.g. 1000 + 1200 = 2200
                // for hot-shot, which lies beyond the X-axis maximum of 1200.
                _AnalogSeries.Add(new TimerSettingsDataPoint(TimePeriod1 + TimePeriod2 + TimePeriod3 + TimePeriod4 + TimePeriod5 + TimePeriod6+XMax, CurrentPeriod6));
                return _AnalogSeries;
            }
        }

        /// <summary>
        /// Single collection reused by every AnalogSeries read.
        /// </summary>
        private RadObservableCollection<TimerSettingsDataPoint> _AnalogSeries = new RadObservableCollection<TimerSettingsDataPoint>();

        /// <summary>
        /// Pairs of SPN and property name to re-raise when that SPN's Parm changes; one SPN can map
        /// to several names.
        /// </summary>
        private readonly List<KeyValuePair<SPN, string>> _MonitoredSpns =
            new List<KeyValuePair<SPN, string>>();

        /// <summary>
        /// Only stores the owner and unit; no Parm is looked up or monitored until a property is
        /// first read or written.
        /// </summary>
        public SequenceBCoilConfiguration(SequenceBViewModel parent, uint Unit)
        {
            _ViewModel = parent;
            _Unit = Unit;
        }

        public void ProjectRefresh()
        {
        }

        /// <summary>
        /// Looks up the Parm with a matching Spn. When a property name is known, it records the
        /// (SPN, name) pair and subscribes to that Parm's changes. Returns null when ProjectData is
        /// null or no Parm matches.
        /// </summary>
        private Parm GetAndMonitorParameter(SPN spn, [CallerMemberName]string property = null)
        {
            Parm parm = null;
            if (_ViewModel.ProjectData != null)
            {
                // FirstOrDefault takes the first Parm with that Spn; any later entry with the same
                // Spn is never used.
                parm = _ViewModel.ProjectData.Control.FirstOrDefault(p => p.Spn == (uint)spn);
                if (property != null && parm != null)
                {
                    // FirstOrDefault yields the default pair (SPN 0, null name) when nothing
                    // matches, so equality with that default means the pair is new. Each pair is
                    // therefore added once.
                    if (_MonitoredSpns.FirstOrDefault(p => p.Key == spn && p.Value == property).Equals(new KeyValuePair<SPN, string>()))
                        _MonitoredSpns.Add(new KeyValuePair<SPN, string>(spn, property));
                    // Removing before adding leaves one subscription of this handler per Parm,
                    // however often the property is read.
                    parm.PropertyChanged -= MonitoredParmChanged;
                    parm.PropertyChanged += MonitoredParmChanged;
                }
            }
            return parm;
        }

        /// <summary>
        /// Re-raises every property name registered for the changed Parm's SPN, whichever property
        /// of the Parm changed.
        /// </summary>
        private void MonitoredParmChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Parm parm = sender as Parm;
            if (parm != null)
            {
                // ToList takes a snapshot because raised notifications can make bindings read
                // properties again. Those reads may add pairs to _MonitoredSpns while the loop
                // runs.
                foreach (var prop in _MonitoredSpns.Where(prop => (uint) prop.Key == parm.Spn).ToList())
                {
                    FirePropertyChanged(prop.Value);
                }
            }
        }

        /// <summary>
        /// Loads a preset: period 1 is 1000 at current 2300, and the other periods are 0 with
        /// current 600. Each value goes through its setter, so each is written and announced
        /// separately, and nothing is applied when _Unit is 0xFF or the parameters are missing.
        /// </summary>
        public void HotShotProfile()
        {
            TimePeriod1 = 1000;
            TimePeriod2 = 0;
            TimePeriod3 = 0;
            TimePeriod4 = 0;
            TimePeriod5 = 0;
            TimePeriod6 = 0;
            CurrentPeriod1 = 2300;
            CurrentPeriod2 = 600;
            CurrentPeriod3 = 600;
            CurrentPeriod4 = 600;
            CurrentPeriod5 = 600;
            CurrentPeriod6 = 600;
        }
        /// <summary>
        /// Loads a six-step preset whose periods total 2100 and whose currents run 400, 100, 100,
        /// 125, 200, 600. This gives XMax 2520 and YMax 700 (600 + 100 → 7 → 700).
        /// </summary>
        public void ClutchProfile()
        {
            TimePeriod1 = 300;
            TimePeriod2 = 0;
            TimePeriod3 = 300;
            TimePeriod4 = 500;
            TimePeriod5 = 500;
            TimePeriod6 = 500;
            CurrentPeriod1 = 400;
            CurrentPeriod2 = 100;
            CurrentPeriod3 = 100;
            CurrentPeriod4 = 125;
            CurrentPeriod5 = 200;
            CurrentPeriod6 = 600;
        }
    }

    /// <summary>
    /// Data point for AnalogSeries: InputSignal is the time on the X axis and OutputCurrent the
    /// current on the Y axis. It raises no change events, so the chart updates only when
    /// AnalogSeries is rebuilt.
    /// </summary>
    public class TimerSettingsDataPoint
    {
        private decimal _InputSignal;
        public decimal InputSignal
        {
            get { return _InputSignal; }
            set
            {
                _InputSignal = value ;
            }
        }
        private decimal _OutputCurrent;
        public decimal OutputCurrent
        {
            get { return _OutputCurrent; }
            set
            {
                _OutputCurrent = value;
            }
        }
        public TimerSettingsDataPoint(decimal input, decimal output)
        {
            InputSignal = input;
            OutputCurrent = output;
        }
    }
}
