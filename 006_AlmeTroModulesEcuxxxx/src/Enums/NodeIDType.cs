/*
 * Two identifier kinds, each with a Description label for display.
 */
namespace AlmeTro.Modules.Ecuxxxx.Enums
{
    using System.ComponentModel;

    public enum NodeIDType
    {
        [Description("CAN Node ID")]
        NodeID,
        [Description("CoDeSys ID")]
        CoDeSysID
    }
}
