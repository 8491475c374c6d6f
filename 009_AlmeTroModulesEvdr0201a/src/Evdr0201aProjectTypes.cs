namespace AlmeTro.Modules.Evdr0201a
{
    /// <summary>
    /// Project types.
    /// </summary>
    public enum Evdr0201aProjectTypes
    {
        /// <summary>
        /// Single Output with Single Slope
        /// </summary>
        SingleOutputSingleSlope,

        /// <summary>
        /// Single Output with Dual Slope
        /// </summary>
        SingleOutputDualSlope,

        /// <summary>
        /// Dual Output with Single Slope
        /// </summary>
        DualOutputSingleSlope,

        /// <summary>
        /// Dual Output with dual Slope
        /// </summary>
        DualOutputDualSlope,

        /// <summary>
        /// Two state single output.
        /// </summary>
        TwoStateSingleOutput,

        /// <summary>
        /// Three State single output
        /// </summary>
        ThreeStateSingleOutput,

        /// <summary>
        /// Two state dual output
        /// </summary>
        TwoStateDualOutput,

        /// <summary>
        /// Three State Dual Output
        /// </summary>
        ThreeStateDualOutput,

        /// <summary>
        /// Unknown project
        /// </summary>
        Unknown
    }
}
