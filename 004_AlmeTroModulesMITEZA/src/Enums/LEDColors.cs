/*
 * Lists LED colour choices, Custom 3, Red 8, Green 9 and Blue 10, each with a display label.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.MITEZA.Enums
{
    public enum LEDColors
    {
        [Description("Custom")]
        Custom = 3,
        [Description("Red")]
        Red = 8,
        [Description("Green")]
        Green = 9,
        [Description("Blue")]
        Blue = 10
    }//end of ENUM LEDColors
}
