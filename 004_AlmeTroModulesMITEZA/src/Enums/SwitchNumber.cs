/*
 * Numbers the switches 1 through 8, one per button of the largest panel, with None as 0; each
 * member carries a spaced display label.
 */
using System.Diagnostics;
using System.ComponentModel;

namespace AlmeTro.Modules.MITEZA.Enums
{
    public enum SwitchNumber : uint
    {
        /// <summary>
        /// This is zero, so an unset uint value converts to None.
        /// </summary>
        [Description("None")]
        None = 0,
        [Description("Switch 1")]
        Switch1 = 1,
        [Description("Switch 2")]
        Switch2 = 2,
        [Description("Switch 3")]
        Switch3 = 3,
        [Description("Switch 4")]
        Switch4 = 4,
        [Description("Switch 5")]
        Switch5 = 5,
        [Description("Switch 6")]
        Switch6 = 6,
        [Description("Switch 7")]
        Switch7 = 7,
        [Description("Switch 8")]
        Switch8 = 8
    }//end of ENUM SwitchNumber
}
