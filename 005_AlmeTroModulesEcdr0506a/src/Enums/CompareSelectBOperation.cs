/*
 * Merges the comparisons and the logic operations into one numbered list, so a single value can
 * select either kind of operation.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.Ecdr0506a.Enums
{
    public enum CompareSelectBOperation
    {
        /// <summary>
        /// Members 0 to 5 carry the same numbers and labels as CompareBOperation.
        /// </summary>
        [DescriptionAttribute("NE")]not_equal_o = 0,
        [DescriptionAttribute("EQ")]equal_o = 1,
        [DescriptionAttribute("GT")]greater_o = 2,
        [DescriptionAttribute("LT")]less_o = 3,
        [DescriptionAttribute("GE")]greater_or_equal_o = 4,
        [DescriptionAttribute("LE")]less_or_equal_o = 5,
        /// <summary>
        /// Members 6 to 19 carry the same numbers and labels as BooleanBOperation. A value of
        /// either enum can therefore be cast to this one and keep its label.
        /// </summary>
        [DescriptionAttribute("AND")]and_o = 6,
        [DescriptionAttribute("OR")]or_o = 7,
        [DescriptionAttribute("XOR")]xor_o = 8,
        [DescriptionAttribute("NAND")]nand_o = 9,
        [DescriptionAttribute("NOR")]nor_o = 10,
        [DescriptionAttribute("XNOR")]xnor_o = 11,
        [DescriptionAttribute("Bit AND")]bit_and_o = 12,
        [DescriptionAttribute("Bit OR")]bit_or_o = 13,
        [DescriptionAttribute("Bit XOR")]bit_xor_o = 14,
        [DescriptionAttribute("Bit NAND")]bit_nand_o = 15,
        [DescriptionAttribute("Bit NOR")]bit_nor_o = 16,
        [DescriptionAttribute("Bit XNOR")]bit_xnor_o = 17,
        [DescriptionAttribute("NOT")]not_o = 18,
        [DescriptionAttribute("Bit NOT")]bit_not_o = 19,
    }
}
