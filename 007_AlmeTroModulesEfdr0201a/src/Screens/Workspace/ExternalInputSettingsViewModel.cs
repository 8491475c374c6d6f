/*
 * Presents an input channel's configuration for editing and charting: its signal mode, pull-up and
 * pull-down selection, input error thresholds, five input-signal scale points, temperature points,
 * and a chart series built from them. Every property reads or writes a device parameter through
 * GetAndMonitorParameter or GetAndMonitorInputConfigurationMode, passing its own property name
 * with each lookup. Stored values are fractions out of 10000, scaled by the current mode's full
 * scale for signals or by 150 for temperatures. Setters check the value with CheckLimits before
 * storing it, and the scale-point setters raise an AnalogSeries change so the chart rebuilds from
 * the current getters.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;

namespace AlmeTro.Modules.Efdr0201a.Screens.Workspace
{
    using Enums;

    using Telerik.Windows.Data;


    /// <summary>
    /// View model exported for composition. It holds no parameter values of its own: each getter
    /// reads the live parameter, so a change made by one setter shows up in every dependent getter
    /// the next time it is read.
    /// </summary>
    [Export]
    public class ExternalInputSettingsViewModel : Efdr0201aWorkspaceBaseViewModel
    {
        private Visibility _BiasVisibility;

        /// <summary>
        /// Reads the stored InputConfigurationMode, maps it to the coarser InputType with ToUiType,
        /// and returns it as an int. The setter maps back the other way and picks the sourcing or
        /// sinking variant from the mode that is stored at that moment. An InputType the switch
        /// does not list, or a missing parameter, leaves the stored mode as it was.
        /// </summary>
        public int InputMode {
            get {
                InputConfigurationMode mode = GetAndMonitorInputConfigurationMode("InputMode");
                return (int)mode.ToUiType();
            }
            set {
                var mode = GetAndMonitorParameter(Enums.SPN.InputConfigurationMode, "InputMode");
                if (mode != null)
                {
                    switch ((InputType)value)
                    {
                        case InputType.ZeroToFiveVolts:
                            mode.DefaultValue = (int)InputConfigurationMode.ZeroToFiveVolts;
                            break;
                        case InputType.ZeroToTenVolts:
                            mode.DefaultValue = (int)InputConfigurationMode.ZeroToTenVolts;
                            break;
                        case InputType.ZeroToTwentyMilliamps:
                            mode.DefaultValue = (int)InputConfigurationMode.ZeroToTwentyMilliamps;
                            break;
                        case InputType.ZeroToSixKOhms:
                            mode.DefaultValue = (int)InputConfigurationMode.ZeroToSixKOhms;
                            break;
                        case InputType.ERT120Input:
                            mode.DefaultValue = (int)InputConfigurationMode.ERT120Input;
                            break;
                        case InputType.PwmInput:
                            // PullDownChecked reads the mode stored before this write. Going from
                            // PwmInputSourcing to FrequencyInput therefore gives
                            // FrequencyInputSourcing, while going from ZeroToFiveVolts to PwmInput
                            // gives PwmInputSinking, because no sourcing mode was stored.
                            if (PullDownChecked)
                            {
                                mode.DefaultValue = (int)InputConfigurationMode.PwmInputSourcing;
                            }
                            else
                            {
                                mode.DefaultValue = (int)InputConfigurationMode.PwmInputSinking;
                            }

                            break;
                        case InputType.FrequencyInput:
                            if (PullDownChecked)
                            {
                                mode.DefaultValue = (int)InputConfigurationMode.FrequencyInputSourcing;
                            }
                            else
                            {
                                mode.DefaultValue = (int)InputConfigurationMode.FrequencyInputSinking;
                            }

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// True only while the mode maps to FrequencyInput or PwmInput, the two types whose modes
        /// come in sourcing and sinking variants.
        /// </summary>
        public bool PullUpEnabled
        {
            get
            {
                InputType type = this.GetAndMonitorInputConfigurationMode("PullUpEnabled").ToUiType();
                return type == InputType.FrequencyInput || type == InputType.PwmInput;

            }
        }

        /// <summary>
        /// Pull-up checked corresponds to a sinking mode, and pull-down checked to a sourcing mode.
        /// Each stored mode therefore checks at most one of the two boxes.
        /// </summary>
        public bool PullUpChecked {
            get
            {
                InputConfigurationMode mode = GetAndMonitorInputConfigurationMode("PullUpChecked");
                return mode == InputConfigurationMode.FrequencyInputSinking || mode == InputConfigurationMode.PwmInputSinking;
            }
            set
            {
                // Writing false does nothing. The box is cleared only when PullDownChecked is set
                // to true and the stored mode changes to the sourcing variant, so the two boxes
                // behave like a radio pair.
                if (value)
                {
                    var parm = GetAndMonitorParameter(Enums.SPN.InputConfigurationMode, "PullUpChecked");

                    if (parm != null)
                    {
                        InputType type = ((InputConfigurationMode)(int)parm.DefaultValue).ToUiType();

                        // Other input types have no sinking variant, so the stored mode is left
                        // alone for them.
                        if (type == InputType.FrequencyInput)
                            parm.DefaultValue = (int)InputConfigurationMode.FrequencyInputSinking;
                        else if (type == InputType.PwmInput)
                            parm.DefaultValue = (int)InputConfigurationMode.PwmInputSinking;
                    }
                }
            }
        }

        /// <summary>
        /// Shown for the same two input types that enable the pull-up and pull-down choices.
        /// </summary>
        public Visibility BiasVisibility
        {
            get
            {
                InputType type = this.GetAndMonitorInputConfigurationMode("BiasVisibility").ToUiType();
                return type == InputType.PwmInput || type == InputType.FrequencyInput ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool PullDownEnabled
        {
            get
            {
                InputType type = this.GetAndMonitorInputConfigurationMode("PullDownEnabled").ToUiType();
                return type == InputType.FrequencyInput || type == InputType.PwmInput;

            }
        }

        /// <summary>
        /// Mirrors PullUpChecked: true for the sourcing variants, and only a true write changes the
        /// stored mode. Setting false has no effect.
        /// </summary>
        public bool PullDownChecked
        {
            get
            {
                InputConfigurationMode mode = GetAndMonitorInputConfigurationMode("PullDownChecked");
                return mode == InputConfigurationMode.FrequencyInputSourcing || mode == InputConfigurationMode.PwmInputSourcing;
            }
            set
            {
                if (!value) return;

                var parm = GetAndMonitorParameter(Enums.SPN.InputConfigurationMode, "PullDownChecked");

                if (parm == null) return;

                InputType type = ((InputConfigurationMode)(int)parm.DefaultValue).ToUiType();

                if (type == InputType.FrequencyInput)
                    parm.DefaultValue = (int)InputConfigurationMode.FrequencyInputSourcing;
                else if (type == InputType.PwmInput)
                    parm.DefaultValue = (int)InputConfigurationMode.PwmInputSourcing;
            }
        }

        /// <summary>
        /// The stored value is a fraction out of 10000 of the mode's full scale. For example, with
        /// a stored value of 9500 and a full scale of 10, the getter returns 9.5, rounded to
        /// DecimalPlaces. With no parameter it returns 0.
        /// </summary>
        public decimal InputErrorMaximum {
            get
            {
                var maxScale = (decimal)GetAndMonitorInputConfigurationMode("InputErrorMaximum").GetMaxScale();
                var scale = GetAndMonitorParameter(SPN.InputErrorMax, "InputErrorMaximum");
                return scale != null
                    ? Math.Round(scale.DefaultValue / (decimal)10000 * maxScale, DecimalPlaces)
                    : 0;
            }
            set {

                var scale = GetAndMonitorParameter(SPN.InputErrorMax, "InputErrorMaximum");

                if (scale != null)
                {
                    var maxScale = (decimal)GetAndMonitorInputConfigurationMode("InputErrorMaximum").GetMaxScale();

                    // The lower bound is the parameter's low limit converted to input units. It is
                    // then raised to the current minimum, so the maximum cannot be set below the
                    // minimum.
                    var minimum = scale.LowLimit * maxScale / 10000;

                    if (minimum < InputErrorMinimum) minimum = InputErrorMinimum;

                    CheckLimits(value, minimum, scale.HighLimit * maxScale / 10000);
                    // Converts back to the stored fraction. With a full scale of 10, an entered
                    // 4.5 is stored as 4500.
                    scale.DefaultValue = value * 10000 / maxScale;
                }
            }
        }

        /// <summary>
        /// Same storage and scaling as InputErrorMaximum, read from the separate InputErrorMin
        /// parameter.
        /// </summary>
        public decimal InputErrorMinimum
        {
            get {
                var maxScale = (decimal)GetAndMonitorInputConfigurationMode("InputErrorMinimum").GetMaxScale();
                var scale = GetAndMonitorParameter(SPN.InputErrorMin, "InputErrorMinimum");
                return scale != null
                    ? Math.Round(scale.DefaultValue / (decimal)10000 * maxScale, DecimalPlaces)
                    : 0;
            }
            set {

                var scale = GetAndMonitorParameter(SPN.InputErrorMin, "InputErrorMinimum");

                if (scale != null)
                {
                    var maxScale = (decimal)GetAndMonitorInputConfigurationMode("InputErrorMinimum").GetMaxScale();

                    var maximum = scale.HighLimit / (decimal)10000 * maxScale;

                    // The upper bound is capped at the current maximum, which keeps minimum no
                    // greater than maximum from either side.
                    if (maximum > InputErrorMaximum) maximum = InputErrorMaximum;

                    CheckLimits(value, scale.LowLimit / 10000 * maxScale, maximum);
                    scale.DefaultValue = value * 10000 / maxScale;
                }
            }
        }

        /// <summary>
        /// Full scale of the current mode in input units. The signal points use it to convert to
        /// and from the stored fractions, and the chart uses it for the right end of the x axis.
        /// </summary>
        public int MaxScale {
            get {
                return this.GetAndMonitorInputConfigurationMode(string.Empty).GetMaxScale();
            }
        }

        /// <summary>
        /// Hidden only when InputMode returns 5 in InputType numbering, and visible for every other
        /// input type.
        /// </summary>
        public Visibility ConversionVisible {
            get
            {
                return InputMode == 5 ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        //Create scaling parameters, InputScalePoint1 to InputScalePoint5

        public decimal InputSignalPt1 {

            // For example, a stored value of 2000 with a MaxScale of 10 gives 2.0, rounded to
            // DecimalPlaces. With no parameter the getter returns 0.
            get {
                var scale = GetAndMonitorParameter(SPN.InputScalePoint1, "InputSignalPt1");
                return Math.Round(scale != null ? (((decimal)scale.DefaultValue / 10000) * MaxScale) : 0, DecimalPlaces);
            }
            set {
                var scale = GetAndMonitorParameter(SPN.InputScalePoint1, "InputSignalPt1");
                if (scale != null)
                {
                    // Each signal point is bounded by its neighbours, here from 0 up to point 2.
                    // This keeps the five points in ascending order along the chart's x axis.
                    CheckLimits(value, 0, InputSignalPt2);
                    // The uint cast drops the fractional part. With a MaxScale of 10, an entry of
                    // 2.5678 becomes 2567.8 and is stored as 2567.
                    scale.DefaultValue = (uint)(value * 10000 / MaxScale);
                }
                // Raised even when the parameter is missing, so the chart is always rebuilt after
                // a write attempt.
                FirePropertyChanged("AnalogSeries");
            }
        }

        public decimal InputSignalPt2 {
            get {
                var scale = GetAndMonitorParameter(SPN.InputScalePoint2, "InputSignalPt2");
                return Math.Round(scale != null ? (((decimal)scale.DefaultValue / 10000) * MaxScale) : 0, DecimalPlaces);
            }
            set {
                var scale = GetAndMonitorParameter(SPN.InputScalePoint2, "InputSignalPt2");
                if (scale != null)
                {
                    // Bounded between points 1 and 3. If a point is moved past a neighbour, that
                    // neighbour's setter must be used first to make room.
                    CheckLimits(value, InputSignalPt1, InputSignalPt3);
                    scale.DefaultValue = (uint)(value * 10000 / MaxScale);
                }
                FirePropertyChanged("AnalogSeries");
            }
        }

        public decimal InputSignalPt3 {
            get {
                var scale = GetAndMonitorParameter(SPN.InputScalePoint3, "InputSignalPt3");
                return Math.Round(scale != null ? (((decimal)scale.DefaultValue / 10000) * MaxScale) : 0, DecimalPlaces);
            }
            set {
                var scale = GetAndMonitorParameter(SPN.InputScalePoint3, "InputSignalPt3");
                if (scale != null)
                {
                    CheckLimits(value, InputSignalPt2, InputSignalPt4);
                    scale.DefaultValue = (uint)(value * 10000 / MaxScale);
                }
                FirePropertyChanged("AnalogSeries");
            }
        }

        public decimal InputSignalPt4 {
            get {
                var scale = GetAndMonitorParameter(SPN.InputScalePoint4, "InputSignalPt4");
                return Math.Round(scale != null ? (((decimal)scale.DefaultValue / 10000) * MaxScale) : 0, DecimalPlaces);
            }
            set {
                var scale = GetAndMonitorParameter(SPN.InputScalePoint4, "InputSignalPt4");
                if (scale != null)
                {
                    CheckLimits(value, InputSignalPt3, InputSignalPt5);
                    scale.DefaultValue = (uint)(value * 10000 / MaxScale);
                }
                FirePropertyChanged("AnalogSeries");
            }
        }

        public decimal InputSignalPt5 {
            get {

                var scale = GetAndMonitorParameter(SPN.InputScalePoint5, "InputSignalPt5");
                return Math.Round(scale != null ? (((decimal)scale.DefaultValue / 10000) * MaxScale) : 0, DecimalPlaces);
            }
            set {
                var scale = GetAndMonitorParameter(SPN.InputScalePoint5, "InputSignalPt5");
                if (scale != null)
                {
                    // The last point has no upper neighbour, so it is bounded by the parameter's
                    // own high limit converted to input units.
                    CheckLimits(value, InputSignalPt4, scale.HighLimit / 10000 * MaxScale);
                    scale.DefaultValue = (uint)(value * 10000 / MaxScale);
                }
                FirePropertyChanged("AnalogSeries");
            }
        }

        /// <summary>
        /// Temperatures use a fixed scale of 150 and are rounded to whole numbers. A stored value
        /// of 5000 reads as 75, and writing 75 stores 5000.
        /// </summary>
        public decimal TemperatureStart {
            get {

                var scale = GetAndMonitorParameter(SPN.TemperatureScaleStart, "TemperatureStart");
                return Math.Round(scale != null ? (((decimal)scale.DefaultValue / 10000) * 150) : 0, 0);
            }
            set {
                var scale = GetAndMonitorParameter(SPN.TemperatureScaleStart, "TemperatureStart");
                if (scale != null)
                {
                    // Unlike the signal points, each temperature point is checked only against 0
                    // and its own high limit. The code does not enforce any order between
                    // temperature points.
                    CheckLimits(value, 0, scale.HighLimit / 10000 * 150);
                    scale.DefaultValue = (uint)(value * 10000 / 150);
                }
                FirePropertyChanged("AnalogSeries");
            }
        }

        public decimal TemperaturePt1 {
            get {

                var scale = GetAndMonitorParameter(SPN.TemperatureScalePoint1, "TemperaturePt1");
                return Math.Round(scale != null ? (((decimal)scale.DefaultValue / 10000) * 150) : 0, 0);
            }
            set {
                var scale = GetAndMonitorParameter(SPN.TemperatureScalePoint1, "TemperaturePt1");
                if (scale != null)
                {
                    CheckLimits(value, 0, scale.HighLimit / 10000 * 150);
                    scale.DefaultValue = (uint)(value * 10000 / 150);
                }
                FirePropertyChanged("AnalogSeries");
            }
        }

        public decimal TemperaturePt2 {
            get {

                var scale = GetAndMonitorParameter(SPN.TemperatureScalePoint2, "TemperaturePt2");
                return Math.Round(scale != null ? (((decimal)scale.DefaultValue / 10000) * 150) : 0, 0);
            }
            set {
                var scale = GetAndMonitorParameter(SPN.TemperatureScalePoint2, "TemperaturePt2");
                if (scale != null)
                {
                    CheckLimits(value, 0, scale.HighLimit / 10000 * 150);
                    scale.DefaultValue = (uint)(value * 10000 / 150);
                }
                FirePropertyChanged("AnalogSeries");
            }
        }

        public decimal TemperaturePt3 {
            get {

                var scale = GetAndMonitorParameter(SPN.TemperatureScalePoint3, "TemperaturePt3");
                return Math.Round(scale != null ? (((decimal)scale.DefaultValue / 10000) * 150) : 0, 0);
            }
            set {
                var scale = GetAndMonitorParameter(SPN.TemperatureScalePoint3, "TemperaturePt3");
                if (scale != null)
                {
                    CheckLimits(value, 0, scale.HighLimit / 10000 * 150);
                    scale.DefaultValue = (uint)(value * 10000 / 150);
                }
                FirePropertyChanged("AnalogSeries");
            }
        }

        public decimal TemperaturePt4 {
            get {

                var scale = GetAndMonitorParameter(SPN.TemperatureScalePoint4, "TemperaturePt4");
                return Math.Round(scale != null ? (((decimal)scale.DefaultValue / 10000) * 150) : 0, 0);
            }
            set {
                var scale = GetAndMonitorParameter(SPN.TemperatureScalePoint4, "TemperaturePt4");
                if (scale != null)
                {
                    CheckLimits(value, 0, scale.HighLimit / 10000 * 150);
                    scale.DefaultValue = (uint)(value * 10000 / 150);
                }
                FirePropertyChanged("AnalogSeries");
            }
        }

        public decimal TemperaturePt5 {
            get {

                var scale = GetAndMonitorParameter(SPN.TemperatureScalePoint5, "TemperaturePt5");
                return Math.Round(scale != null ? (((decimal)scale.DefaultValue / 10000) * 150) : 0, 0);
            }
            set {
                var scale = GetAndMonitorParameter(SPN.TemperatureScalePoint5, "TemperaturePt5");
                if (scale != null)
                {
                    CheckLimits(value, 0, scale.HighLimit / 10000 * 150);
                    scale.DefaultValue = (uint)(value * 10000 / 150);
                }
                FirePropertyChanged("AnalogSeries");
            }
        }

        public decimal TemperatureEnd {
            get {

                var scale = GetAndMonitorParameter(SPN.TemperatureScaleEnd, "TemperatureEnd");
                return Math.Round(scale != null ? (((decimal)scale.DefaultValue / 10000) * 150) : 0, 0);
            }
            set {
                var scale = GetAndMonitorParameter(SPN.TemperatureScaleEnd, "TemperatureEnd");
                if (scale != null)
                {
                    CheckLimits(value, 0, scale.HighLimit / 10000 * 150);
                    scale.DefaultValue = (uint)(value * 10000 / 150);
                }
                FirePropertyChanged("AnalogSeries");
            }
        }

        /// <summary>
        /// Number of decimal places used when rounding the input error and signal values for the
        /// current mode.
        /// </summary>
        public int DecimalPlaces {
            get
            {

                return this.GetAndMonitorInputConfigurationMode(string.Empty).GetDecimalPlaces();
            }
        }

        /// <summary>
        /// Wraps the mode's unit text in parentheses, so units X come back as "(X)".
        /// </summary>
        public string InputUnits {
            get {
                var units = (this.GetAndMonitorInputConfigurationMode("InputUnits")).GetUnits();
                return "(" + String.Format(units) + ")";
            }
        }

        public decimal YMin {
            get {
                return 0;
            }
        }

        /// <summary>
        /// Fixed upper bound of the chart's temperature axis, independent of the mode.
        /// </summary>
        public decimal YMax {
            get {
                return 2300;
            }
        }

        public decimal XMin {
            get {
                return 0;
            }
        }

        /// <summary>
        /// The x axis spans the full signal range of the current mode, matching the last point of
        /// AnalogSeries.
        /// </summary>
        public decimal XMax {
            get {
                return MaxScale;
            }
        }


        /// <summary>
        /// Splits the full scale into five intervals. A full scale of 10 gives a tick every 2.
        /// </summary>
        public decimal XInterval {
            get {
                var mode = GetAndMonitorInputConfigurationMode("XInterval");
                return (decimal)mode.GetMaxScale() / 5.0m;
            }
        }

        public string XAxisTitle {
            get
            {
                var units = GetAndMonitorInputConfigurationMode("XAxisTitle").GetUnits();
                // Falls back to a title without units when the mode reports empty or null units.
                return !string.IsNullOrEmpty(units) ? string.Format("Input Signal ({0})", units) : "Input Signal";
            }
        }

        /// <summary>
        /// A single collection instance is kept, so anything bound to it keeps the same object
        /// while the getter refills it.
        /// </summary>
        private readonly RadObservableCollection<ScaleSettingsDataPoint> _AnalogSeries = new RadObservableCollection<ScaleSettingsDataPoint>();

        /// <summary>
        /// Rebuilt on every read: the collection is cleared and refilled with seven points. The
        /// first sits at x 0 with the start temperature, the next five are the signal and
        /// temperature pairs, and the last sits at MaxScale with the end temperature. The setters
        /// fire the AnalogSeries change, bindings read this getter again, and that re-read is what
        /// refreshes the chart.
        /// </summary>
        public RadObservableCollection<ScaleSettingsDataPoint> AnalogSeries {
            get
            {
                if (_AnalogSeries != null)
                    _AnalogSeries.Clear();
                _AnalogSeries.Add(new ScaleSettingsDataPoint(0, this.TemperatureStart));
                _AnalogSeries.Add(new ScaleSettingsDataPoint(InputSignalPt1, TemperaturePt1)); // point 1
                _AnalogSeries.Add(new ScaleSettingsDataPoint(InputSignalPt2, TemperaturePt2)); // point 2
                _AnalogSeries.Add(new ScaleSettingsDataPoint(InputSignalPt3, TemperaturePt3)); // point 3
                _AnalogSeries.Add(new ScaleSettingsDataPoint(InputSignalPt4, TemperaturePt4)); // point 4
                _AnalogSeries.Add(new ScaleSettingsDataPoint(InputSignalPt5, TemperaturePt5)); // point 5
                _AnalogSeries.Add(new ScaleSettingsDataPoint(MaxScale, this.TemperatureEnd));
                return _AnalogSeries;
            }
        }
    }
}
