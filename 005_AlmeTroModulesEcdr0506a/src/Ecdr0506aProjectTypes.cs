/*
 * Numbers eight project layouts from 0 to 7, each combining one or two outputs with a slope or
 * state count, and puts Unknown at 8.
 */
namespace AlmeTro.Modules.Ecdr0506a
{
    public enum Ecdr0506aProjectTypes
    {
        SingleOutputSingleSlope = 0,
        SingleOutputDualSlope = 1,
        DualOutputSingleSlope = 2,
        DualOutputDualSlope = 3,
        TwoStateSingleOutput = 4,
        ThreeStateSingleOutput = 5,
        TwoStateDualOutput = 6,
        ThreeStateDualOutput = 7,
        Unknown = 8,
    }
}
