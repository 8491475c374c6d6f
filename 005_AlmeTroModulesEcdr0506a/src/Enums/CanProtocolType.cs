/*
 * Selects the CAN message format, where 0 means not used.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.Ecdr0506a.Enums
{
    public enum CanProtocolType
    {
        [DescriptionAttribute("Not Used")]Disabled = 0,
        [DescriptionAttribute("J1939 Message")]J1939 = 1,
        [DescriptionAttribute("CANopen Message")]CANopen = 2,
        /// <summary>
        /// This member has no explicit value, so it follows CANopen and equals 3.
        /// </summary>
        [DescriptionAttribute("J1939 Message SA filtered")]J1939_SA,
    }
}
