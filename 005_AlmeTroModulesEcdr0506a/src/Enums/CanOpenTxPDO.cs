/*
 * Gives the four transmit PDOs as CANopen base identifiers 0x180, 0x280, 0x380 and 0x480, labelled
 * PDO 1 to 4.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.Ecdr0506a.Enums
{
    public enum CanOpenTxPDO
    {
        [DescriptionAttribute("PDO 1")]txPDO1 = 384,
        [DescriptionAttribute("PDO 2")]txPDO2 = 640,
        [DescriptionAttribute("PDO 3")]txPDO3 = 896,
        [DescriptionAttribute("PDO 4")]txPDO4 = 1152,
    }
}
