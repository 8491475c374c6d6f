/*
 * Maps named inputs, outputs and monitors to numeric codes, each carrying Description text that
 * code can read through reflection for display.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.Ecdr0506a.Enums
{
    public enum MonitorSPN
    {
        /// <summary>
        /// None is 0, outside the numeric block, and its dash text matches Unused15's, so the
        /// Description alone does not tell these two apart.
        /// </summary>
        [Description("--------")] None       = 0,
        /// <summary>
        /// Codes run without gaps from 520326 to 520356; Input N equals 520325 plus N, so Input 6
        /// is 520331.
        /// </summary>
        [Description("Input 1")] Input1      = 520326,
        [Description("Input 2")] Input2      = 520327,
        [Description("Input 3")] Input3      = 520328,
        [Description("Input 4")] Input4      = 520329,
        [Description("Input 5")] Input5      = 520330,
        [Description("Input 6")] Input6      = 520331,
        [Description("Output 1")] Output1    = 520332,
        [Description("Output 2")] Output2    = 520333,
        [Description("Output 3")] Output3    = 520334,
        [Description("Output 4")] Output4    = 520335,
        [Description("--------")] Unused15   = 520336,
        /// <summary>
        /// Monitor N equals 520336 plus N, so Monitor 20 is 520356, the highest value.
        /// </summary>
        [Description("Monitor 1")] Monitor1  = 520337,
        [Description("Monitor 2")] Monitor2  = 520338,
        [Description("Monitor 3")] Monitor3  = 520339,
        [Description("Monitor 4")] Monitor4  = 520340,
        [Description("Monitor 5")] Monitor5  = 520341,
        [Description("Monitor 6")] Monitor6  = 520342,
        [Description("Monitor 7")] Monitor7  = 520343,
        [Description("Monitor 8")] Monitor8  = 520344,
        [Description("Monitor 9")] Monitor9  = 520345,
        [Description("Monitor 10")] Monitor10 = 520346,
        [Description("Monitor 11")] Monitor11 = 520347,
        [Description("Monitor 12")] Monitor12 = 520348,
        [Description("Monitor 13")] Monitor13 = 520349,
        [Description("Monitor 14")] Monitor14 = 520350,
        [Description("Monitor 15")] Monitor15 = 520351,
        [Description("Monitor 16")] Monitor16 = 520352,
        [Description("Monitor 17")] Monitor17 = 520353,
        [Description("Monitor 18")] Monitor18 = 520354,
        [Description("Monitor 19")] Monitor19 = 520355,
        [Description("Monitor 20")] Monitor20 = 520356
    }
}
