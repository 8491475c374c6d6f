/*
 * Maps each module variant to a uint code with display text; two members share the EVDR-0201A
 * text.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.Efdr0201a.Enums
{
    public enum ExDR0201AType : uint
    {
        [Description("EVDR-0201A")]
        EVDR0201A = 4100110,
        [Description("EFDR-0201A")]
        Efdr0201a = 4100114,
        [Description("ETDR-0201A")]
        ETDR0201A = 4100139,
        [Description("EVDR-0201A")]
        EVDR0201A001 = 4100142
    }
}
