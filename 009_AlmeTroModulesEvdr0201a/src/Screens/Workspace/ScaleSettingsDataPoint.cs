/*
 * Holds one pair of values, an input signal and its output current, as mutable decimals with no
 * validation or change notification.
 */
namespace AlmeTro.Modules.Evdr0201a.Screens.Workspace
{
	public class ScaleSettingsDataPoint
	{

		decimal signal;
		decimal output;

		public decimal InputSignal
		{
			get { return signal; }
			set { signal = value; }
		}

		public decimal OutputCurrent
		{
			get { return output; }
			set { output = value; }
		}

		public ScaleSettingsDataPoint(decimal input, decimal output)
		{
			this.InputSignal = input;
			this.OutputCurrent = output;
		}
	}
}
