/*
 * Kinds of project layout by output count, slope count and state count, with Unknown last; members
 * take the implicit values 0 to 8.
 */
namespace AlmeTro.Modules.Evdr0201
{
    public enum Evdr0201ProjectTypes 
    {
        SingleOutputSingleSlope,
        SingleOutputDualSlope,
        DualOutputSingleSlope,
        DualOutputDualSlope,
        TwoStateSingleOutput,
        ThreeStateSingleOutput,
        TwoStateDualOutput,
        ThreeStateDualOutput,
        Unknown
    }

}
