/*
 * Lists timer kinds coded 0 to 3, with Description texts; CLK's text differs from its name.
 */
using System.ComponentModel;


namespace AlmeTro.Modules.Ecdr0506a.Enums
{
    public enum TimerOperations
    {
        [Description("TON")]TON          = 0,
        [Description("TOF")]TOF          = 1,
        [Description("TP")]TP            = 2,
        [Description("CLOCK")]CLK        = 3
    }
}
