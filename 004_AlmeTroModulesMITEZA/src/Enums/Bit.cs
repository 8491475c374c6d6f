/*
 * Names the 64 bit positions 0 through 63 so an editor can offer them as a list with readable
 * labels. Each member's value equals its position, and its Description repeats its name with two
 * digits, so Bit05 is 5 and Bit10 is 0x0A.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.MITEZA.Enums
{
    /// <summary>
    /// Backed by uint, matching the type of Parm.Bit, so a cast between them needs no sign change.
    /// </summary>
    public enum Bit : uint
    {
        /// <summary>
        /// Values start at zero, so the first position is Bit00, and the default of a fresh Bit
        /// field is Bit00.
        /// </summary>
        [Description("Bit00")]
        Bit00 = 0x00,
        [Description("Bit01")]
        Bit01 = 0x01,
        [Description("Bit02")]
        Bit02 = 0x02,
        [Description("Bit03")]
        Bit03 = 0x03,
        [Description("Bit04")]
        Bit04 = 0x04,
        [Description("Bit05")]
        Bit05 = 0x05,
        [Description("Bit06")]
        Bit06 = 0x06,
        [Description("Bit07")]
        Bit07 = 0x07,
        [Description("Bit08")]
        Bit08 = 0x08,
        [Description("Bit09")]
        Bit09 = 0x09,
        /// <summary>
        /// From here the values are hex literals: 0x0A is ten, so the names stay decimal while the
        /// values are written in hex.
        /// </summary>
        [Description("Bit10")]
        Bit10 = 0x0A,
        [Description("Bit11")]
        Bit11 = 0x0B,
        [Description("Bit12")]
        Bit12 = 0x0C,
        [Description("Bit13")]
        Bit13 = 0x0D,
        [Description("Bit14")]
        Bit14 = 0x0E,
        [Description("Bit15")]
        Bit15 = 0x0F,
        /// <summary>
        /// 0x10 is sixteen; each name's digits are the decimal form of its hex value, for example
        /// Bit31 is 0x1F = 1*16 + 15 = 31.
        /// </summary>
        [Description("Bit16")]
        Bit16 = 0x10,
        [Description("Bit17")]
        Bit17 = 0x11,
        [Description("Bit18")]
        Bit18 = 0x12,
        [Description("Bit19")]
        Bit19 = 0x13,
        [Description("Bit20")]
        Bit20 = 0x14,
        [Description("Bit21")]
        Bit21 = 0x15,
        [Description("Bit22")]
        Bit22 = 0x16,
        [Description("Bit23")]
        Bit23 = 0x17,
        [Description("Bit24")]
        Bit24 = 0x18,
        [Description("Bit25")]
        Bit25 = 0x19,
        [Description("Bit26")]
        Bit26 = 0x1A,
        [Description("Bit27")]
        Bit27 = 0x1B,
        [Description("Bit28")]
        Bit28 = 0x1C,
        [Description("Bit29")]
        Bit29 = 0x1D,
        [Description("Bit30")]
        Bit30 = 0x1E,
        [Description("Bit31")]
        Bit31 = 0x1F,
        /// <summary>
        /// From Bit32 onward a position lies beyond the bits of a single uint, though the enum
        /// value itself is still only the position number.
        /// </summary>
        [Description("Bit32")]
        Bit32 = 0x20,
        [Description("Bit33")]
        Bit33 = 0x21,
        [Description("Bit34")]
        Bit34 = 0x22,
        [Description("Bit35")]
        Bit35 = 0x23,
        [Description("Bit36")]
        Bit36 = 0x24,
        [Description("Bit37")]
        Bit37 = 0x25,
        [Description("Bit38")]
        Bit38 = 0x26,
        [Description("Bit39")]
        Bit39 = 0x27,
        [Description("Bit40")]
        Bit40 = 0x28,
        [Description("Bit41")]
        Bit41 = 0x29,
        [Description("Bit42")]
        Bit42 = 0x2A,
        [Description("Bit43")]
        Bit43 = 0x2B,
        [Description("Bit44")]
        Bit44 = 0x2C,
        [Description("Bit45")]
        Bit45 = 0x2D,
        [Description("Bit46")]
        Bit46 = 0x2E,
        [Description("Bit47")]
        Bit47 = 0x2F,
        [Description("Bit48")]
        Bit48 = 0x30,
        [Description("Bit49")]
        Bit49 = 0x31,
        [Description("Bit50")]
        Bit50 = 0x32,
        [Description("Bit51")]
        Bit51 = 0x33,
        [Description("Bit52")]
        Bit52 = 0x34,
        [Description("Bit53")]
        Bit53 = 0x35,
        [Description("Bit54")]
        Bit54 = 0x36,
        [Description("Bit55")]
        Bit55 = 0x37,
        [Description("Bit56")]
        Bit56 = 0x38,
        [Description("Bit57")]
        Bit57 = 0x39,
        [Description("Bit58")]
        Bit58 = 0x3A,
        [Description("Bit59")]
        Bit59 = 0x3B,
        [Description("Bit60")]
        Bit60 = 0x3C,
        [Description("Bit61")]
        Bit61 = 0x3D,
        [Description("Bit62")]
        Bit62 = 0x3E,
        /// <summary>
        /// Bit63 = 0x3F = 63 is the last, giving 64 positions from 0x00; C# allows the trailing
        /// comma.
        /// </summary>
        [Description("Bit63")]
        Bit63 = 0x3F,
    }//end of ENUM Bit
}
