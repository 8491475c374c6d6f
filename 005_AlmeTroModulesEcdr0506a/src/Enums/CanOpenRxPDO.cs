/*
 * Gives the four receive PDOs as CANopen base identifiers 0x200, 0x300, 0x400 and 0x500, labelled
 * PDO 1 to 4.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.Ecdr0506a.Enums
{
    public enum CanOpenRxPDO
    {
        [DescriptionAttribute("PDO 1")]rxPDO1 = 512,
        [DescriptionAttribute("PDO 2")]rxPDO2 = 768,
        [DescriptionAttribute("PDO 3")]rxPDO3 = 1024,
        [DescriptionAttribute("PDO 4")]rxPDO4 = 1280,    
    }
}
