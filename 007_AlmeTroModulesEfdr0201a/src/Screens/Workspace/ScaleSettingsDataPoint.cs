/*
 * One point on the scale-settings chart, pairing an input-signal value with an output current;
 * ScaleSettingsViewModel builds AnalogSeries from eight of these.
 */
namespace AlmeTro.Modules.Efdr0201a.Screens.Workspace
{
    public class ScaleSettingsDataPoint
    {
        public decimal InputSignal { get; set; }
        public decimal OutputCurrent { get; set; }
    
        public ScaleSettingsDataPoint(decimal input, decimal output)
        {
            InputSignal = input;
            OutputCurrent = output;
        }
    }
}
