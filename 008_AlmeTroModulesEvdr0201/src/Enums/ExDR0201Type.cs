/*
 * Names two module variants by uint code, each with a display label in its Description attribute.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.Evdr0201.Enums
{
    public enum ExDR0201Type : uint
    {
        [Description("EVDR-0201")]
        EVDR0201 = 9589,
        [Description("EGDR-0201")]
        EGDR0201 = 54
    }
}
