/*
 * Numbers the functions a bit can take, 0 through 10, each labelled by its Description for
 * display.
 */
using System.Diagnostics;
using System.ComponentModel;

namespace AlmeTro.Modules.MITEZA.Enums
{
    public enum Function : uint
    {
        [Description("False")]
        False = 0,
        [Description("True")]
        True = 1,
        [Description("Switch")]
        Switch = 2,
        [Description("LED")]
        LED = 3,
        [Description("Enable")]
        Enable = 4,
        [Description("Power")]
        Power = 5,
        [Description("Enable All")]
        EnableAll = 6,
        [Description("Power All")]
        PowerAll = 7,
        /// <summary>
        /// RedLED, GreenLED and BlueLED share the values 8, 9 and 10 with Red, Green and Blue in
        /// LEDColors.
        /// </summary>
        [Description("Red LED")]
        RedLED = 8,
        [Description("Green LED")]
        GreenLED = 9,
        [Description("Blue LED")]
        BlueLED = 10
    }//end of ENUM Function
}
