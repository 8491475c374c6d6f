/*
 * Pairs one input signal value with one output current value, both mutable decimals set by the
 * constructor.
 */
using DmcLib.Events;

namespace AlmeTro.Modules.Evdr0201.Screens.Workspace
{
    public class ScaleSettingsDataPoint 
    {
        public decimal InputSignal { get; set; }
        public decimal OutputCurrent { get; set; }

        public ScaleSettingsDataPoint(decimal input, decimal output)
        {
            this.InputSignal = input;
            this.OutputCurrent = output;
        }
    }
}
