/*
 * Lists the analog input modes with their Description labels for display. The values run from 1 to
 * 6, and DigitalInput has value 6, the same as in the other input enums.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.Ecdr0506a.Enums
{
    public enum AnalogInputType
    {
        [DescriptionAttribute("0 to 5 Volts")]ZeroToFiveVolts = 1,
        [DescriptionAttribute("0 to 10 Volts")]ZeroToTenVolts = 2,
        [DescriptionAttribute("0 to 20 milli amps")]ZeroToTwentyMilliamps = 3,
        [DescriptionAttribute("0 to 6,000 ohms")]ZeroToSixKOhms = 4,
        [DescriptionAttribute("ERT120 Input")]ERT120Input = 5,
        [DescriptionAttribute("Switch Input")]DigitalInput = 6,
    }
}
