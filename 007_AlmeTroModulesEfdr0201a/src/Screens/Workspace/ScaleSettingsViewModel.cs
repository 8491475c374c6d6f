/*
 * Edits an input-to-current curve made of parameter records and rebuilds it as chart points.
 * InputType (0, 1 or 2) selects the mode, which drives the units, MaxScale, the axis range and the
 * title; in mode 0 every signal and current getter returns 0. Signal points are stored as
 * ten-thousandths of MaxScale and shown rounded to whole numbers. Current points are stored
 * unscaled and limited to 0..2000. Each setter checks its value against its neighbours before
 * writing, so SignalMin ≤ SignalStart ≤ SignalBreakpoint1 ≤ SignalBreakpoint2 ≤ SignalEnd ≤
 * MaxScale, and SignalMax lies between SignalEnd and MaxScale. A successful write raises a change
 * notification for AnalogSeries, whose getter rebuilds the eight chart points.
 */
using DmcLib;
using DmcLib.Events;
using AlmeTro.Modules.Efdr0201a.Enums;
using AlmeTro.Modules.Efdr0201a.XmlSerializer;
using System;
using System.ComponentModel.Composition;
using Telerik.Windows.Data;

namespace AlmeTro.Modules.Efdr0201a.Screens.Workspace
{
    [Export]
    public class ScaleSettingsViewModel : Efdr0201aWorkspaceBaseViewModel
    {
        #region Parameters

        /// <summary>
        /// One collection instance is reused, so a bound chart keeps the same object and sees Clear
        /// and Add notifications instead of a new reference.
        /// </summary>
        private RadObservableCollection<ScaleSettingsDataPoint> _AnalogSeries = new RadObservableCollection<ScaleSettingsDataPoint>();

        public int InputType
        {
            get 
            {
                // Returns 0 when the mode record is missing, which every mode-dependent property
                // then treats as mode 0.
                Parm parm = GetAndMonitorParameter(SPN.AInputMode, "InputType");
                if (parm != null)
                {
                    return (int)parm.DefaultValue;
                }
                else
                    return 0;
            }
            set 
            {
                Parm parm = GetAndMonitorParameter(SPN.AInputMode, "InputType");
                if (parm != null)
                {
                    CheckLimits(value, parm.LowLimit, parm.HighLimit);
                    parm.DefaultValue = value;
                }
                // These notifications run even when no record was found, so bindings always
                // re-read every value that depends on the mode.
                FirePropertyChanged("InputUnits");
                FirePropertyChanged("SignalMin");
                FirePropertyChanged("SignalStart");
                FirePropertyChanged("SignalBreakpoint1");
                FirePropertyChanged("SignalBreakpoint2");
                FirePropertyChanged("SignalEnd");
                FirePropertyChanged("SignalMax");
                FirePropertyChanged("CurrentStart");
                FirePropertyChanged("CurrentBreakpoint1");
                FirePropertyChanged("CurrentBreakpoint2");
                FirePropertyChanged("CurrentEnd");
                FirePropertyChanged("XMax");
                FirePropertyChanged("XInterval");
                FirePropertyChanged("XAxisTitle");
                FirePropertyChanged("AnalogSeries");
            }
        }

        public string InputUnits
        {
            get
            {
                if (InputType == 1)
                {
                    return "(celsius)";
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Mode 1 gives a fixed 150. Mode 2 gives 2^n − 1, where n comes from the data-length
        /// record; for example, n = 8 gives 255. Any other mode, or a missing record, gives 0.
        /// </summary>
        public int MaxScale
        {
            get
            {
                if (InputType == 1)
                {
                    return 150;
                }
                else if (InputType == 2)
                {
                    Parm parm = GetAndMonitorParameter(SPN.ADataLength, string.Empty);
                    if (parm != null)
                        return (1 << (int)parm.DefaultValue) - 1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Passed to Math.Round in the signal getters, so shown signal values are whole numbers.
        /// </summary>
        public int DecimalPlaces
        {
            get
            {
                return 0;
            }
        }

        public decimal SignalMin
        {
            get
            {
                if (InputType == 0)
                    return 0;

                Parm parm = GetAndMonitorParameter(SPN.ASignalMin, "SignalMin");
                if (parm != null)
                {
                    // Converts ten-thousandths of full scale to the shown value: in mode 1, a
                    // stored 5000 gives 5000 × 150 / 10000 = 75. Math.Round on a decimal rounds a
                    // midpoint to the even neighbour, so 1.5 becomes 2 and 2.5 becomes 2.
                    return Math.Round((parm.DefaultValue) * MaxScale / 10000, DecimalPlaces);
                }
                return 0;
            }
            set
            {
                // Unlike the other signal setters, this check runs before the record is fetched,
                // so an out-of-range value throws even when no record exists.
                CheckLimits(value, 0, SignalStart);
                Parm parm = GetAndMonitorParameter(SPN.ASignalMin, "SignalMin");
                if (parm != null)
                {
                    // Inverse of the getter: 75 with MaxScale 150 stores 750000 / 150 = 5000. When
                    // MaxScale is 0, decimal division throws DivideByZeroException.
                    parm.DefaultValue = value * 10000 / MaxScale;
                    FirePropertyChanged("AnalogSeries");
                }
            }
        }

        public decimal SignalStart
        {
            get
            {
                if (InputType == 0)
                    return 0;

                Parm parm = GetAndMonitorParameter(SPN.ASignalStart, "SignalStart");
                if (parm != null)
                    return Math.Round((parm.DefaultValue) * MaxScale / 10000, DecimalPlaces);
                return 0;
            }
            set
            {
                Parm parm = GetAndMonitorParameter(SPN.ASignalStart, "SignalStart");
                if (parm != null)
                {
                    CheckLimits(value, SignalMin, SignalBreakpoint1);
                    // Writes and notifies only when the stored value would change. The comparison
                    // uses the unrounded quotient: in mode 2 with MaxScale 255, setting 100 stores
                    // 3921.5686…, which reads back as 99.99… and rounds to 100.
                    if (parm.DefaultValue != value * 10000 / MaxScale)
                    {
                        parm.DefaultValue = value * 10000 / MaxScale;
                        FirePropertyChanged("AnalogSeries");
                    }
                }
            }
        }

        public decimal SignalBreakpoint1
        {
            get
            {
                if (InputType == 0)
                    return 0;

                Parm parm = GetAndMonitorParameter(SPN.ASignalBreakpoint1, "SignalBreakpoint1");
                if (parm != null)
                    return Math.Round(parm.DefaultValue * MaxScale / 10000, DecimalPlaces);
                return 0;
            }
            set
            {
                Parm parm = GetAndMonitorParameter(SPN.ASignalBreakpoint1, "SignalBreakpoint1");
                if (parm != null)
                {
                    // The bounds come from the neighbouring getters, so they are the rounded shown
                    // values and not the stored ones.
                    CheckLimits(value, SignalStart, SignalBreakpoint2);
                    if (parm.DefaultValue != value * 10000 / MaxScale)
                    {
                        parm.DefaultValue = value * 10000 / MaxScale;
                        FirePropertyChanged("AnalogSeries");
                    }
                }
            }
        }

        public decimal SignalBreakpoint2
        {
            get
            {
                if (InputType == 0)
                    return 0;

                Parm parm = GetAndMonitorParameter(SPN.ASignalBreakpoint2, "SignalBreakpoint2");
                if (parm != null)
                    return Math.Round(parm.DefaultValue * MaxScale / 10000, DecimalPlaces);
                return 0;
            }
            set
            {
                Parm parm = GetAndMonitorParameter(SPN.ASignalBreakpoint2, "SignalBreakpoint2");
                if (parm != null)
                {
                    CheckLimits(value, SignalBreakpoint1, SignalEnd);
                    if (parm.DefaultValue != value * 10000 / MaxScale)
                    {
                        parm.DefaultValue = value * 10000 / MaxScale;
                        FirePropertyChanged("AnalogSeries");
                    }
                }
            }
        }

        public decimal SignalEnd
        {
            get
            {
                if (InputType == 0)
                    return 0;

                Parm parm = GetAndMonitorParameter(SPN.ASignalEnd, "SignalEnd");
                if (parm != null)
                    return Math.Round(parm.DefaultValue * MaxScale / 10000, DecimalPlaces);
                return 0;
            }
            set
            {
                Parm parm = GetAndMonitorParameter(SPN.ASignalEnd, "SignalEnd");
                if (parm != null)
                {
                    // The upper bound is the whole scale itself, so the last breakpoint may reach
                    // the top of the input range.
                    CheckLimits(value, SignalBreakpoint2, MaxScale);
                    if (parm.DefaultValue != value * 10000 / MaxScale)
                    {
                        parm.DefaultValue = value * 10000 / MaxScale;
                        FirePropertyChanged("AnalogSeries");
                    }
                }
            }
        }

        public decimal SignalMax
        {
            get
            {
                if (InputType == 0)
                    return 0;

                Parm parm = GetAndMonitorParameter(SPN.ASignalMax, "SignalMax");
                if (parm != null)
                    return Math.Round(parm.DefaultValue * MaxScale / 10000, DecimalPlaces);
                return 0;
            }
            set
            {
                Parm parm = GetAndMonitorParameter(SPN.ASignalMax, "SignalMax");
                if (parm != null)
                {
                    // SignalMax sits between SignalEnd and full scale; the chart draws the flat
                    // top out to this point before dropping to 0.
                    CheckLimits(value, SignalEnd, MaxScale);
                    if (parm.DefaultValue != value * 10000 / MaxScale)
                    {
                        parm.DefaultValue = value * 10000 / MaxScale;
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
                {
                    return 0;
                }
                else
                {
                    Parm parm = GetAndMonitorParameter(SPN.ACurrentStart, "CurrentStart");
                    if (parm != null)
                        return (uint)parm.DefaultValue;
                }
                return 0;
            }
            set 
            {
                // Uses a fixed range of 0..2000 instead of the record's own limits; because the
                // value is a uint, only the upper bound can fail.
                CheckLimits(value, 0, 2000);
                Parm parm = GetAndMonitorParameter(SPN.ACurrentStart, "CurrentStart");
                if (parm != null)
                {
                    // Stored unscaled, unlike the signal points, and read back by a truncating
                    // uint cast.
                    parm.DefaultValue = value;
                    FirePropertyChanged("AnalogSeries");
                }
            }
        }

        public uint CurrentBreakpoint1
        {
            get
            {
                if (InputType == 0)
                {
                    return 0;
                }
                else
                {
                    Parm parm = GetAndMonitorParameter(SPN.ACurrentBreakpoint1, "CurrentBreakpoint1");
                    if (parm != null)
                        return (uint)parm.DefaultValue;
                }
                return 0;
            }
            set 
            {
                // Same fixed 0..2000 check and unscaled storage as CurrentStart; the two remaining
                // current setters repeat it.
                CheckLimits(value, 0, 2000);
                Parm parm = GetAndMonitorParameter(SPN.ACurrentBreakpoint1, "CurrentBreakpoint1");
                if (parm != null)
                {
                    parm.DefaultValue = value;
                    FirePropertyChanged("AnalogSeries");
                }
            }
        }

        public uint CurrentBreakpoint2
        {
            get
            {
                if (InputType == 0)
                {
                    return 0;
                }
                else
                {
                    Parm parm = GetAndMonitorParameter(SPN.ACurrentBreakpoint2, "CurrentBreakpoint2");
                    if (parm != null)
                        return (uint)parm.DefaultValue;
                }
                return 0;
            }
            set 
            {
                CheckLimits(value, 0, 2000);
                Parm parm = GetAndMonitorParameter(SPN.ACurrentBreakpoint2, "CurrentBreakpoint2");
                if (parm != null)
                {
                    parm.DefaultValue = value;
                    FirePropertyChanged("AnalogSeries");
                }
            }
        }

        public uint CurrentEnd
        {
            get 
            {
                if (InputType == 0)
                {
                    return 0;
                }
                else
                {
                    Parm parm = GetAndMonitorParameter(SPN.ACurrentEnd, "CurrentEnd");
                    if (parm != null)
                        return (uint)parm.DefaultValue;
                }
                return 0;
            }
            set
            {
                CheckLimits(value, 0, 2000);
                Parm parm = GetAndMonitorParameter(SPN.ACurrentEnd, "CurrentEnd");
                if (parm != null)
                {
                    parm.DefaultValue = value;
                    FirePropertyChanged("AnalogSeries");
                }
            }
        }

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
                // Fixed chart top at 2300, above the largest current the setters accept, 2000, so
                // the highest point is not drawn on the edge.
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
        /// Mode 1 uses MaxScale (150). Mode 2 recomputes the same 2^n − 1 from the data-length
        /// record under its own name. Other modes give 0.
        /// </summary>
        public decimal XMax
        {
            get
            {
                if (InputType == 1)
                {
                    return MaxScale;
                }
                else if (InputType == 2)
                {
                    Parm parm = GetAndMonitorParameter(SPN.ADataLength, "XMax");
                    if (parm != null)
                        return (1 << (int)parm.DefaultValue) - 1;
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
                    // 30 splits the mode-1 range of 150 into five intervals.
                    return 30;
                }
                else if (InputType == 2)
                {
                    Parm parm = GetAndMonitorParameter(SPN.ADataLength, "XInterval");
                    if (parm != null)
                        return ((1 << (int)parm.DefaultValue) - 1) / 5.0M;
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
                    return "Celsius";
                }
                else if (InputType == 2)
                {
                    return "Input Signal (J1939 Message)";
                }
                else
                    return " ";
            }
        }

        public RadObservableCollection<ScaleSettingsDataPoint> AnalogSeries
        {
            // Every read clears the collection and re-reads all parameters, so the returned points
            // always match the current records; in mode 0 all eight points are (0, 0).
            get
            {
                _AnalogSeries.Clear();
                // The outline rises at SignalMin, steps through the breakpoints, stays flat to
                // SignalMax and drops to 0. With signals 10, 20, 50, 100, 130, 140 and currents
                // 200, 800, 1200, 1800, the points are (10,0), (10,200), (20,200), (50,800),
                // (100,1200), (130,1800), (140,1800), (140,0).
                _AnalogSeries.Add(new ScaleSettingsDataPoint(this.SignalMin, 0));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(this.SignalMin, this.CurrentStart));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(this.SignalStart, this.CurrentStart));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(this.SignalBreakpoint1, this.CurrentBreakpoint1));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(this.SignalBreakpoint2, this.CurrentBreakpoint2));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(this.SignalEnd, this.CurrentEnd));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(this.SignalMax, this.CurrentEnd));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(this.SignalMax, 0));

                return _AnalogSeries;
            }
        }

        #endregion

        #region Checks

        /// <summary>
        /// Bounds are inclusive. Every setter calls this before writing, so a rejected value throws
        /// ArgumentException and leaves the stored parameter unchanged.
        /// </summary>
        private void CheckLimits(decimal value, decimal low, decimal high)
        {
            if (value < low || value > high)
                throw new ArgumentException(string.Format("Value must be between {0} and {1}.", low, high));
        }
        #endregion
    }
}
