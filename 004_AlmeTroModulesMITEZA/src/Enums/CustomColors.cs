/*
 * Lists the custom LED colours Yellow 3, Magenta 5, Cyan 6 and White 7, each labelled by its
 * Description.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.MITEZA.Enums
{
    public enum CustomColors
    {
         [Description("Yellow")]
        Yellow = 3,
         [Description("Magenta")]
        Magenta = 5,
         [Description("Cyan")]
        Cyan = 6,
         [Description("White")]
        White = 7,
    }//end of ENUM CustomColors
}
