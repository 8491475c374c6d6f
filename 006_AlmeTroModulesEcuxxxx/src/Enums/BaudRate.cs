/*
 * Lists the selectable baud rates; each member's number matches the figure in its Description
 * label, for example Baud250 = 250 with "250k".
 */
namespace AlmeTro.Modules.Ecuxxxx.Enums
{
    using System.ComponentModel;

    public enum BaudRate
    {
        [Description("50k")]
        Baud50 = 50,
        [Description("62k")]
        Baud62 = 62,
        [Description("83k")]
        Baud83 = 83,
        [Description("100k")]
        Baud100 = 100,
        [Description("125k")]
        Baud125 = 125,
        [Description("250k")]
        Baud250 = 250,
        [Description("500k")]
        Baud500 = 500,
        [Description("1000k")]
        Baud1000 = 1000
    }
}
