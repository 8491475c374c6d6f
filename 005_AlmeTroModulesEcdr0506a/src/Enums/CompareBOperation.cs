/*
 * Lists the six comparison operators with short labels. The numbers 0 to 5 match the first six
 * members of CompareSelectBOperation.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.Ecdr0506a.Enums
{
    public enum CompareBOperation
    {
        [DescriptionAttribute("NE")]not_equal_o = 0,
        [DescriptionAttribute("EQ")]equal_o = 1,
        [DescriptionAttribute("GT")]greater_o = 2,
        [DescriptionAttribute("LT")]less_o = 3,
        [DescriptionAttribute("GE")]greater_or_equal_o = 4,
        [DescriptionAttribute("LE")]less_or_equal_o = 5,
    }
}
