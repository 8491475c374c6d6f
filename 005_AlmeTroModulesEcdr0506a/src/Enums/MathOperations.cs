/*
 * Numbers the arithmetic, min and max, bit shift and rotate, and power operations, each with a
 * display label.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.Ecdr0506a.Enums
{
    public enum MathOperations
    {
        /// <summary>
        /// The operator labels have a space on each side. The word labels such as Min and modulo do
        /// not.
        /// </summary>
        [DescriptionAttribute(" + ")]Add = 0,
        [DescriptionAttribute(" × ")]Multiply = 1,
        [DescriptionAttribute(" - ")]Subtract = 2,
        [DescriptionAttribute(" ÷ ")]Divide = 3,
        [DescriptionAttribute("modulo")]Modulo = 4,
        [DescriptionAttribute("Min")]Min = 5,
        [DescriptionAttribute("Max")]Max = 6,
        [DescriptionAttribute("bitwise Shift Left")]ShiftL = 7,
        [DescriptionAttribute("bitwise Shift Right")]ShiftR = 8,
        [DescriptionAttribute("bitwise Rotate Left")]RotateL = 9,
        [DescriptionAttribute("bitwise Rotate Right")]RotateR = 10,
        [DescriptionAttribute("Power")]Power  = 11
    }
}
