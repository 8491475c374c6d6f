/*
 * Chooses where a coil takes its command from: unused, an external input signal, or a J1939
 * message.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.Evdr0201.Enums
{
    public enum CoilInputType
    {
        [Description("Not Used")]
        Disabled = 0, 
        [Description("External Input")]
        SignalIn = 1,
        [Description("J1939 Message")]
        J1939 = 2
    }
}
