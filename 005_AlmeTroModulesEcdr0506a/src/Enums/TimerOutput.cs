/*
 * Two timer values: Q output coded 0, elapsed time coded 1.
 */
using System.ComponentModel;


namespace AlmeTro.Modules.Ecdr0506a.Enums
{
    public enum TimerOutput
    {
        [Description("Q Output")]Q      = 0,
        [Description("Elapsed Time")]ET = 1
    }
}
