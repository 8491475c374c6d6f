/*
 * Presents reverse-sequence settings as bindable properties for a WPF screen and draws two
 * coil-current-over-time curves from them. Each property looks up a device parameter through
 * GetAndMonitorParameter by parameter id and its own name. Getters return that parameter's
 * DefaultValue, or 0 when it is missing. Setters range-check with CheckLimits, write DefaultValue
 * and, for timing and current values, notify the chart axes and both series. ACoilSeries chains
 * five plot segments shaped by the ramp-up and ramp-down rates and stores the end time in _XMax,
 * which XMax then reports. BCoilSeries is built from the timing values alone.
 */
using AlmeTro.Modules.Efdr0201a.Enums;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Telerik.Windows.Data;

namespace AlmeTro.Modules.Efdr0201a.Screens.Workspace
{
    /// <summary>
    /// ViewModel for the Reverse Sequence Screen
    /// </summary>
    [Export]
    public class ReverseSequenceViewModel : Efdr0201aWorkspaceBaseViewModel
    {
        /// <summary>
        /// End time of the last A coil segment, set only by the ACoilSeries getter through the XMax
        /// setter. While it is 0 (no series built yet, or every segment has zero length), XMax
        /// falls back to an estimate from the timing values.
        /// </summary>
        private decimal _XMax;
        /// <summary>
        /// Both series collections are created once and then cleared and refilled on every getter
        /// call, so a bound chart keeps the same collection instances.
        /// </summary>
        private RadObservableCollection<ReverseSequenceDataPoint> _ACoilSeries = new RadObservableCollection<ReverseSequenceDataPoint>();
        private RadObservableCollection<ReverseSequenceDataPoint> _BCoilSeries = new RadObservableCollection<ReverseSequenceDataPoint>();

        /// <summary>
        /// Trigger type read from and written to the ReverseFunction parameter, or 0 when that
        /// parameter is missing. Getter and setter both map the trigger to B_InputMode:
        /// J1939_Trigger gives J1939, Disabled gives Disabled, and any other trigger gives
        /// SignalIn. Merely reading this property therefore rewrites B_InputMode.
        /// </summary>
        public int ReverseTriggerType
        {
            get                
            { 
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.ReverseFunction, "ReverseTriggerType");
                if (tempParm != null)
                {
                    if (tempParm.DefaultValue == (decimal)ReverseTrigger.J1939_Trigger)
                    {
                        B_InputMode = (decimal)CoilInputType.J1939;
                    }
                    else if (tempParm.DefaultValue == (decimal)ReverseTrigger.Disabled)
                    {
                        B_InputMode = (decimal)CoilInputType.Disabled;
                    }
                    else
                    {
                        B_InputMode = (decimal)CoilInputType.SignalIn;
                    }

                    // The cast to int drops any fractional part of the stored decimal.
                    return (int)tempParm.DefaultValue;
                }
                else
                {
                    return 0;
                }
            }

            set
            {
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.ReverseFunction, "ReverseTriggerType");
                if (tempParm != null)
                {
                    // Stored before the mapping below, so the comparisons test the new value.
                    tempParm.DefaultValue = (decimal)value;
                    // Same mapping as in the getter. The visibility flags are re-notified
                    // afterwards because they are derived from this same ReverseFunction value.
                    if (tempParm.DefaultValue == (decimal)ReverseTrigger.J1939_Trigger)
                    {
                        B_InputMode = (decimal)CoilInputType.J1939;
                    }
                    else if (tempParm.DefaultValue == (decimal)ReverseTrigger.Disabled)
                    {
                        B_InputMode = (decimal)CoilInputType.Disabled;
                    }
                    else
                    {
                        B_InputMode = (decimal)CoilInputType.SignalIn;
                    }

                    // Tell the screen that the visible fields have changed and need a repaint.
                    this.FirePropertyChanged("SwitchVisible");
                    this.FirePropertyChanged("OverTemperatureVisible");
                    this.FirePropertyChanged("J1939TriggerVisible");
                    this.FirePropertyChanged("PeriodicReverseVisible");
                }
            }

        }
                
        /// <summary>
        /// Visible only for the two over-temperature triggers, continuous or once. Collapsed for
        /// every other trigger and when the ReverseFunction parameter is missing.
        /// </summary>
        public Visibility OverTemperatureVisible
        {
            get
            {
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.ReverseFunction, "OverTemperatureVisible");
                if (tempParm != null)
                {
                    if ((tempParm.DefaultValue == (decimal)ReverseTrigger.Over_Temperature_Continuous) || 
                        (tempParm.DefaultValue == (decimal)ReverseTrigger.Over_Temperature_Once))
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Visible only when the trigger is J1939_Trigger; collapsed otherwise or when the
        /// parameter is missing.
        /// </summary>
        public Visibility J1939TriggerVisible
        {
            get
            {
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.ReverseFunction, "J1939TriggerVisible");
                if (tempParm != null)
                {
                    if (tempParm.DefaultValue == (decimal)ReverseTrigger.J1939_Trigger)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Reads InputConfigurationMode and defaults to DigitalInputPullCenter when the parameter
        /// is missing, so a missing parameter means collapsed. SelectVisible2 applies the same test
        /// inverted, so exactly one of the two is visible.
        /// </summary>
        public Visibility SelectVisible1
        {
            get
            {
                InputConfigurationMode tempResult = InputConfigurationMode.DigitalInputPullCenter;
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.InputConfigurationMode, "SelectVisible1");
                if (tempParm != null)
                {
                    tempResult = (InputConfigurationMode)(int)tempParm.DefaultValue;
                }
                if (tempResult == InputConfigurationMode.ERT120Input)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Inverse of SelectVisible1: collapsed only for ERT120Input, including the visible case
        /// when the parameter is missing.
        /// </summary>
        public Visibility SelectVisible2
        {
            get
            {
                InputConfigurationMode tempResult = InputConfigurationMode.DigitalInputPullCenter;
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.InputConfigurationMode, "SelectVisible2");
                if (tempParm != null)
                {
                    tempResult = (InputConfigurationMode)(int)tempParm.DefaultValue;
                }
                if (tempResult == InputConfigurationMode.ERT120Input)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }


        /// <summary>
        /// Visible only for the Periodic_Reverse trigger.
        /// </summary>
        public Visibility PeriodicReverseVisible
        {
            get
            {
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.ReverseFunction, "PeriodicReverseVisible");
                if (tempParm != null)
                {
                    if (tempParm.DefaultValue == (decimal)ReverseTrigger.Periodic_Reverse)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// B input mode from the BInputMode parameter, truncated to a whole number on read and 0
        /// when absent. The setter has no range check and raises no notification. Within this class
        /// it is written only by ReverseTriggerType.
        /// </summary>
        public decimal B_InputMode
        {
            get
            {
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.BInputMode, "B_InputMode");
                if (tempParm != null)
                {
                    return (decimal)(int)tempParm.DefaultValue;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.BInputMode, "B_InputMode");
                if (tempParm != null)
                {
                    tempParm.DefaultValue = value;
                }
            }

        }

        /// <summary>
        /// Over Temperature
        /// </summary>
        public decimal Overtemp
        {
            // This getter and the numeric getters below convert DefaultValue through uint. A
            // fractional value is truncated (12.7 reads as 12), and a value outside the uint range
            // throws OverflowException, because decimal-to-integer casts are checked.
            get
            {
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.Overtemp, "Overtemp");
                if (tempParm != null)
                    return (decimal)(uint)tempParm.DefaultValue;
                else
                    return 0;
            }

            set
            {
                // The check runs before the parameter lookup, so a rejected value throws and
                // leaves the stored value unchanged. Bounds are inclusive: 210 is accepted and 211
                // is rejected.
                CheckLimits(value, 0, 210);
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.Overtemp, "Overtemp");
                if (tempParm != null)
                {
                    tempParm.DefaultValue = value;
                }
            }
        }

        /// <summary>
        /// J1939 Reverse SwitchPoint
        /// </summary>
        public decimal J1939SwitchPoint
        {
            get
            {
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.ReverseJ1939Point, "J1939SwitchPoint");
                if (tempParm != null)
                    return (decimal)(uint)tempParm.DefaultValue;
                else
                    return 0;
            }

            set
            {
                CheckLimits(value, 0, 65535);
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.ReverseJ1939Point, "J1939SwitchPoint");
                if (tempParm != null)
                {
                    tempParm.DefaultValue = value;
                }
            }
        }

        /// <summary>
        /// Periodic Reverse SwitchPoint
        /// </summary>
        public decimal PeriodicReverse
        {
            get
            {
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.ReversePeriodic, "PeriodicReverse");
                if (tempParm != null)
                    return (decimal)(uint)tempParm.DefaultValue;
                else
                    return 0;
            }

            set
            {
                CheckLimits(value, 0, (decimal)65535);
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.ReversePeriodic, "PeriodicReverse");
                if (tempParm != null)
                {
                    tempParm.DefaultValue = value;
                }
            }
        }

        /// <summary>
        /// Forward Stop Time
        /// </summary>
        public decimal ForwardStopTime
        {
            // ForwardStopTime and ReverseStopTime are both backed by TStopDelayTime, so they
            // always read the same value.
            get
            {
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.TStopDelayTime, "ForwardStopTime");
                if (tempParm != null)
                    return (decimal)(uint)tempParm.DefaultValue;
                else
                    return 0;
            }

            set
            {
                CheckLimits(value, 0, 65535);
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.TStopDelayTime, "ForwardStopTime");
                if (tempParm != null)
                {
                    tempParm.DefaultValue = value;

                    // Goes through the ReverseStopTime setter, which writes the same
                    // TStopDelayTime parameter again and raises the same four notifications a
                    // second time.
                    ReverseStopTime = value;

                    // Tell the screen that the chart has changed and needs to do a repaint.
                    this.FirePropertyChanged("XMax");
                    this.FirePropertyChanged("XInterval");
                    this.FirePropertyChanged("ACoilSeries");
                    this.FirePropertyChanged("BCoilSeries");
                }
            }
        }

        /// <summary>
        /// Length of the full-speed segment in the A curve and part of the hold time in the B
        /// curve. In the estimate used by XMax, it is counted once.
        /// </summary>
        public decimal ReverseTime
        {
            get
            {
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.TReverseTime, "ReverseTime");
                if (tempParm != null)
                    return (decimal)(uint)tempParm.DefaultValue;
                else
                    return 0;
            }

            set
            {
                CheckLimits(value, 0, 65535);
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.TReverseTime, "ReverseTime");
                if (tempParm != null)
                {
                    tempParm.DefaultValue = value;

                    // Tell the screen that the chart has changed and needs to do a repaint.
                    this.FirePropertyChanged("XMax");
                    this.FirePropertyChanged("XInterval");
                    this.FirePropertyChanged("ACoilSeries");
                    this.FirePropertyChanged("BCoilSeries");
                }
            }
        }

        /// <summary>
        /// Shares TStopDelayTime with ForwardStopTime, so this setter also moves the forward stop
        /// segments in both curves.
        /// </summary>
        public decimal ReverseStopTime
        {
            get
            {
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.TStopDelayTime, "ReverseStopTime");
                if (tempParm != null)
                    return (decimal)(uint)tempParm.DefaultValue;
                else
                    return 0;
            }

            set
            {
                CheckLimits(value, 0, 65535);
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.TStopDelayTime, "ReverseStopTime");
                if (tempParm != null)
                {
                    tempParm.DefaultValue = value;

                    // Tell the screen that the chart has changed and needs to do a repaint.
                    this.FirePropertyChanged("XMax");
                    this.FirePropertyChanged("XInterval");
                    this.FirePropertyChanged("ACoilSeries");
                    this.FirePropertyChanged("BCoilSeries");
                }
            }
        }

        /// <summary>
        /// Used as the length of both final A segments and of the final B segment. With no ramps,
        /// raising it from 5 to 10 moves the A curve end from 80 to 90.
        /// </summary>
        public decimal ColdShotTime
        {
            get
            {
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.TColdShotTime, "ColdShotTime");
                if (tempParm != null)
                    return (decimal)(uint)tempParm.DefaultValue;
                else
                    return 0;
            }

            set
            {
                CheckLimits(value, 0, 65535);
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.TColdShotTime, "ColdShotTime");
                if (tempParm != null)
                {
                    tempParm.DefaultValue = value;

                    // Tell the screen that the chart has changed and needs to do a repaint.
                    this.FirePropertyChanged("XMax");
                    this.FirePropertyChanged("XInterval");
                    this.FirePropertyChanged("ACoilSeries");
                    this.FirePropertyChanged("BCoilSeries");
                }
            }
        }

        /// <summary>
        /// Not used by either chart series, so its setter raises no notifications.
        /// </summary>
        public decimal ReverseLockout
        {
            get
            {
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.ReverseLockoutTime, "ReverseLockout");
                if (tempParm != null)
                    return (decimal)(uint)tempParm.DefaultValue;
                else
                    return 0;
            }

            set
            {
                CheckLimits(value, 0, 65535);
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.ReverseLockoutTime, "ReverseLockout");
                if (tempParm != null)
                {
                    tempParm.DefaultValue = value;
                }
            }
        }

        public decimal AStopCurrent
        {
            get
            {
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.AFanStopCurrent, "AStopCurrent");
                if (tempParm != null)
                    return (decimal)(uint)tempParm.DefaultValue;
                else
                    return 0;
            }

            set
            {
                // Currents are limited to 0..2000, which leaves room under the fixed YMax of 2300.
                CheckLimits(value, 0, 2000);
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.AFanStopCurrent, "AStopCurrent");
                if (tempParm != null)
                {
                    tempParm.DefaultValue = value;

                    // Tell the screen that the chart has changed and needs to do a repaint.
                    this.FirePropertyChanged("XMax");
                    this.FirePropertyChanged("XInterval");
                    this.FirePropertyChanged("ACoilSeries");
                    this.FirePropertyChanged("BCoilSeries");
                }
            }

        }

        public decimal AFanFullSpeedCurrent
        {
            get
            {
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.AFanFullSpeedCurrent, "AFanFullSpeedCurrent");
                if (tempParm != null)
                    return (decimal)(uint)tempParm.DefaultValue;
                else
                    return 0;
            }

            set
            {
                CheckLimits(value, 0, 2000);
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.AFanFullSpeedCurrent, "AFanFullSpeedCurrent");
                if (tempParm != null)
                {
                    tempParm.DefaultValue = value;

                    // Tell the screen that the chart has changed and needs to do a repaint.
                    this.FirePropertyChanged("XMax");
                    this.FirePropertyChanged("XInterval");
                    this.FirePropertyChanged("ACoilSeries");
                    this.FirePropertyChanged("BCoilSeries");
                }
            }

        }

        public decimal AColdShotCurrent
        {
            get
            {
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.AColdShotCurrent, "AColdShotCurrent");
                if (tempParm != null)
                    return (decimal)(uint)tempParm.DefaultValue;
                else
                    return 0;
            }

            set
            {
                CheckLimits(value, 0, 2000);
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.AColdShotCurrent, "AColdShotCurrent");
                if (tempParm != null)
                {
                    tempParm.DefaultValue = value;

                    // Tell the screen that the chart has changed and needs to do a repaint.
                    this.FirePropertyChanged("XMax");
                    this.FirePropertyChanged("XInterval");
                    this.FirePropertyChanged("ACoilSeries");
                    this.FirePropertyChanged("BCoilSeries");
                }
            }

        }

        public decimal BHotShotCurrent
        {
            get
            {
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.BHotShotCurrent, "BHotShotCurrent");
                if (tempParm != null)
                    return (decimal)(uint)tempParm.DefaultValue;
                else
                    return 0;
            }

            set
            {
                CheckLimits(value, 0, 2000);
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.BHotShotCurrent, "BHotShotCurrent");
                if (tempParm != null)
                {
                    tempParm.DefaultValue = value;

                    // Tell the screen that the chart has changed and needs to do a repaint.
                    this.FirePropertyChanged("XMax");
                    this.FirePropertyChanged("XInterval");
                    this.FirePropertyChanged("ACoilSeries");
                    this.FirePropertyChanged("BCoilSeries");
                }
            }

        }

        public decimal BHoldCurrent
        {
            get
            {
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.BHoldCurrent, "BHoldCurrent");
                if (tempParm != null)
                    return (decimal)(uint)tempParm.DefaultValue;
                else
                    return 0;
            }

            set
            {
                CheckLimits(value, 0, 2000);
                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.BHoldCurrent, "BHoldCurrent");
                if (tempParm != null)
                {
                    tempParm.DefaultValue = value;

                    // Tell the screen that the chart has changed and needs to do a repaint.
                    this.FirePropertyChanged("XMax");
                    this.FirePropertyChanged("XInterval");
                    this.FirePropertyChanged("ACoilSeries");
                    this.FirePropertyChanged("BCoilSeries");
                }
            }

        }

        /// <summary>
        /// The Y axis range is fixed at 0..2300 and does not depend on the current settings.
        /// </summary>
        public decimal YMin
        {
            get
            {
                return 0;
            }
        }

        public decimal YMax
        {
            get
            {
                return 2300;
            }
        }

        public decimal XMin
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Chart X extent. With no ramps, the true A curve end is 2×ForwardStopTime + ReverseTime +
        /// 2×ColdShotTime; the fallback below counts the stop time twice but ColdShotTime only
        /// once.
        /// </summary>
        public decimal XMax
        {
            get
            {
                // _XMax changes only when ACoilSeries is read, so after a setting changes this
                // value lags until that series has been rebuilt.
                if (_XMax == 0)
                {
                    // The estimate plus a 10% margin: ReverseTime 100, stop time 50 and
                    // ColdShotTime 20 give 220 + 22 = 242.
                    return ReverseTime + ReverseStopTime + ReverseStopTime + ColdShotTime + (ReverseTime + ReverseStopTime + ReverseStopTime + ColdShotTime)/10 ;
                }
                else
                {
                    // The computed end time plus a fixed margin of 2: an end of 80 gives 82.
                    return _XMax + 2;
                }
            }
            // Written by ACoilSeries. Setting it to 0 switches the getter back to the estimate.
            set
            {
                _XMax = value;
            }
        }

        public decimal XInterval
        {
            get
            {
                // One tenth of XMax, so 242 gives an interval of 24.2.
                return  XMax / 10 ;
            }
        }

        /// <summary>
        /// A coil current curve made of five chained plot segments, each starting at the previous
        /// segment's end point. The segments are: ForwardStopTime at AStopCurrent, ReverseTime at
        /// AFanFullSpeedCurrent, ForwardStopTime back at AStopCurrent, ColdShotTime at
        /// AColdShotCurrent, then ColdShotTime down to 0.
        /// </summary>
        public RadObservableCollection<ReverseSequenceDataPoint> ACoilSeries
        {
            get
            {
                decimal x1 = 0;
                decimal x2 = 0;
                decimal x3 = 0;
                decimal x4 = 0;
                decimal x5 = 0;
                decimal x6 = 0;
                decimal x7 = 0;
                decimal x8 = 0;
                decimal x9 = 0;
                decimal x10 = 0;
                decimal x11 = 0;
                decimal x12 = 0;
                decimal x13 = 0;
                decimal x14 = 0;
                decimal x15 = 0;
                decimal x16 = 0;
                decimal x17 = 0;
                decimal x25 = 0;
                decimal x26 = 0;
                decimal x27 = 0;
                decimal rampUp = 0;
                decimal rampDown = 0;

                XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.AOutputRampUp, "ACoilSeries");
                if (tempParm != null)
                {
                    rampUp = tempParm.DefaultValue;
                }
                tempParm = GetAndMonitorParameter(SPN.AOutputRampDown, "ACoilSeries");
                if (tempParm != null)
                {
                    rampDown = tempParm.DefaultValue;
                }
                

                // Each call's first out pair is where the ramp stops and the second is where the
                // segment ends. The second pair is the start of the next call.
                this.plot(0, 0, ForwardStopTime, AStopCurrent, out x7, out x15, out x1, out x9);
                this.plot(x1, x9, ReverseTime, AFanFullSpeedCurrent, out x2, out x10, out x3, out x11);
                this.plot(x3, x11, ForwardStopTime, AStopCurrent, out x4, out x12, out x5, out x13);
                this.plot(x5, x13, ColdShotTime, AColdShotCurrent, out x6, out x14, out x8, out x16);
                // The end X of this last segment becomes _XMax below, so reading this series also
                // changes XMax.
                this.plot(x8, x16, ColdShotTime, 0, out x17, out x25, out x27, out x26);
                 
                // Calculated XMax
                XMax = x27;
                
                
                 //Update the datapoint collection.
                _ACoilSeries.Clear();
                // Example with both ramp rates 0, ForwardStopTime 10, ReverseTime 50, ColdShotTime
                // 5 and currents 300, 1500 and 800. The points are (0,0) (0,300) (10,300)
                // (10,1500) (60,1500) (60,300) (70,300) (70,800) (75,800) (75,0) (80,0), and XMax
                // then reads 82.
                _ACoilSeries.Add(new ReverseSequenceDataPoint(0, 0));
                _ACoilSeries.Add(new ReverseSequenceDataPoint(x7, x15));
                _ACoilSeries.Add(new ReverseSequenceDataPoint(x1, x9));
                _ACoilSeries.Add(new ReverseSequenceDataPoint(x2, x10));
               
                _ACoilSeries.Add(new ReverseSequenceDataPoint(x3, x11));
                _ACoilSeries.Add(new ReverseSequenceDataPoint(x4, x12));
                _ACoilSeries.Add(new ReverseSequenceDataPoint(x5, x13));
                _ACoilSeries.Add(new ReverseSequenceDataPoint(x6, x14));
               
                _ACoilSeries.Add(new ReverseSequenceDataPoint(x8, x16));
                _ACoilSeries.Add(new ReverseSequenceDataPoint(x17, x25));
                _ACoilSeries.Add(new ReverseSequenceDataPoint(x27, x26));

                return _ACoilSeries;
            }
        }

        /// <summary>
        /// B coil curve built from absolute times with no ramp rates. It is zero during the first
        /// stop, spikes to BHotShotCurrent for one time unit, then holds BHoldCurrent until the end
        /// of the reverse and the second stop, then stays zero for ColdShotTime. It does not touch
        /// _XMax.
        /// </summary>
        public RadObservableCollection<ReverseSequenceDataPoint> BCoilSeries
        {
            get
            {
                _BCoilSeries.Clear();
                _BCoilSeries.Add(new ReverseSequenceDataPoint(0, 0));
                _BCoilSeries.Add(new ReverseSequenceDataPoint(ForwardStopTime, 0));
                // With stop 10, reverse 50 and cold shot 5, the points are (0,0) (10,0) (10,hot)
                // (11,hot) (11,hold) (70,hold) (70,0) (75,0).
                _BCoilSeries.Add(new ReverseSequenceDataPoint(ForwardStopTime, BHotShotCurrent));
                _BCoilSeries.Add(new ReverseSequenceDataPoint(ForwardStopTime + 1, BHotShotCurrent));

                _BCoilSeries.Add(new ReverseSequenceDataPoint(ForwardStopTime + 1, BHoldCurrent));
                _BCoilSeries.Add(new ReverseSequenceDataPoint(ForwardStopTime + ReverseTime + ForwardStopTime, BHoldCurrent));

                _BCoilSeries.Add(new ReverseSequenceDataPoint(ForwardStopTime + ReverseTime + ForwardStopTime, 0));
                _BCoilSeries.Add(new ReverseSequenceDataPoint(ForwardStopTime + ReverseTime + ForwardStopTime + ColdShotTime, 0));

                return _BCoilSeries;
            }
        }

        /// <summary>
        /// Parameterless; the MEF Export on the class lets the container create instances through
        /// this constructor.
        /// </summary>
        public ReverseSequenceViewModel()
        {
        }

        /// <summary>
        /// Inclusive range check that throws ArgumentException with both bounds in the message.
        /// Callers use it so that a rejected value is never written.
        /// </summary>
        private void CheckLimits(decimal value, decimal low, decimal high)
		{
			if ((value < low) || (value > high))
                throw new ArgumentException(string.Format("Value must be between {0} and {1}.", low, high));
		}

        /// <summary>
        /// Computes one segment starting at (Xstart, Ystart). Xend is a duration, not an absolute
        /// end. Over that duration the current moves toward Yend at the AOutputRampUp rate when
        /// rising or the AOutputRampDown rate when falling. Point1 is where the ramp stops and
        /// point2 is where the segment ends.
        /// </summary>
        private void plot(decimal Xstart, decimal Ystart, decimal Xend, decimal Yend, out decimal Xpoint1, out decimal Ypoint1, out decimal Xpoint2, out decimal Ypoint2 )
        {
            // Ramp rates in current per time unit. A zero rate for the direction of travel draws
            // the change as an instant step.
            decimal x1 = 0;
            decimal x2 = 0;
            XmlSerializer.Parm tempParm = GetAndMonitorParameter(SPN.AOutputRampUp, "plot");
            if (tempParm != null)
            {
                x1 = tempParm.DefaultValue;
            }
            tempParm = GetAndMonitorParameter(SPN.AOutputRampDown, "plot");
            if (tempParm != null)
            {
                x2 = tempParm.DefaultValue;
            }

            // No ramps at all: jump straight to Yend at the segment start.
            if (x1 == 0 && x2 == 0)
            {
                Xpoint1 = Xstart;
            Ypoint1 = Yend;
            }
            else if (x1 != 0 && Ystart < Yend)
            {
                // Rise time is (Yend - Ystart) / x1, so 0 to 500 at rate 10 takes 50. If the
                // segment lasts at least that long (say 100), point1 is (Xstart+50, 500). If it
                // lasts only 20, the ramp is cut off at (Xstart+20, 200).
                if (Xend >= (Yend - Ystart) / x1)
                {
                    Xpoint1 = Xstart + (Yend - Ystart) / x1;
                    Ypoint1 = Yend;
                }

                else
                {
                    Xpoint1 = Xstart + Xend;
                    Ypoint1 = Ystart + x1 * Xend;
                }
            }

            else if (x2 != 0 && Ystart > Yend)
            {
                // Mirrors the rising case, except that a zero-length segment still draws the full
                // fall. From 800 to 0 at rate 40 with Xend 0, point1 is (Xstart+20, 0).
                if(Xend >= (Ystart - Yend) / x2 || Xend == 0)
                {
                    Xpoint1 = Xstart + (Ystart - Yend) / x2;
                    Ypoint1 = Yend;
                }

                else
                {
                    Xpoint1 = Xstart + Xend;
                    Ypoint1 = Ystart - x2 * Xend;
                }
            }
            else
            {
                // Reached when Ystart equals Yend or the rate for this direction is 0. The change
                // is drawn as a step at Xstart.
                Xpoint1 = Xstart;
                Ypoint1 = Yend;
            }

            // Without ramps, Yend is held until Xstart + Xend.
            if (x1 == 0 && x2 == 0)
            {
                Xpoint2 = Xstart + Xend;
                Ypoint2 = Yend;
            }
            else if (Ypoint1 < Yend && Ystart < Yend)
            {
                // The ramp was cut short before reaching Yend, so there is no flat part. Point2
                // repeats point1, and the next segment starts from the partial value, e.g.
                // (20,200).
                Xpoint2 = Xpoint1;
                Ypoint2 = Ypoint1;
            }

            else if (Ypoint1 > Yend && Ystart > Yend)
            {
                Xpoint2 = Xpoint1;
                Ypoint2 = Ypoint1;
            }
            else if (Xend == 0)
            {
                // A zero-length segment has nothing to hold after its ramp, so the segment ends
                // where the ramp ends.
                Xpoint2 = Xpoint1;
                Ypoint2 = Ypoint1;
            }

            else
            {
                // The ramp reached Yend in time, so Yend is held flat until the segment end, e.g.
                // (100,500) in the rise example.
                Xpoint2 = Xstart + Xend;
                Ypoint2 = Yend;
            }

        }

    }
}
