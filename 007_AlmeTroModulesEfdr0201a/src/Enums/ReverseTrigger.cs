/*
 * Lists the five conditions that can start a reverse, numbered 0 to 4, where 0 means the feature
 * is not used.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.Efdr0201a.Enums
{
    public enum ReverseTrigger
    {
        [Description("Not Used")]
        Disabled = 0,
        [Description("Over Temperature Continuous")]
        Over_Temperature_Continuous = 1,
        [Description("Over Temperature Once")]
        Over_Temperature_Once = 2,
        [Description("J1939 Trigger Reverse")]
        J1939_Trigger = 3,
        [Description("Periodic Reverse")]
        Periodic_Reverse = 4,
    }
     
}
