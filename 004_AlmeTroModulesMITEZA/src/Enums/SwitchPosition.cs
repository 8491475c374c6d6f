/*
 * Names the two switch positions, Top as 0 and Bottom as 1.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.MITEZA.Enums
{
    public enum SwitchPosition : uint
    {
        [Description("Top")]
        Top = 0,
        [Description("Bottom")]
        Bottom = 1
    }//end of ENUM SwitchPosition
}
