/*
 * Lists the three sources a coil input can take, numbered 0 to 2 in declaration order.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.Efdr0201a.Enums
{
    public enum CoilInputType
    {
        [Description("Not Used")]
        Disabled,
        [Description("External Input")]
        SignalIn,
        [Description("J1939 Message")]
        J1939
    }
}
