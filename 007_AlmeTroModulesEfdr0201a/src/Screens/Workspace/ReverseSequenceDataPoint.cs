/*
 * Pairs one input-signal value with one output-current value as decimals; the constructor sets
 * both, but the properties stay publicly writable.
 */
namespace AlmeTro.Modules.Efdr0201a.Screens.Workspace
{
    public class ReverseSequenceDataPoint
    {
        public decimal InputSignal { get; set; }
        public decimal OutputCurrent { get; set; }

        public ReverseSequenceDataPoint(decimal input, decimal output)
        {
            this.InputSignal = input;
            this.OutputCurrent = output;
        }
    }
}
