/*
 * Unpacks J1939 trouble codes from a byte array: from byte 2 on, each four-byte group becomes one
 * DTC record, until a later group holding only 0x00 or 0xFF bytes ends the list.
 */
using Microsoft.VisualBasic.CompilerServices;
using System;

namespace AlmeTro.CanCommunication.J1939
{
    [StandardModule]
    sealed class Byte_to_DTC_FUN
    {

        public struct DTC
        {
            public Byte Occ;
            public Byte FMI;
            public UInt32 SPN;
        }

        public struct SettingsSPN
        {
            public Int32 PGN;
            public Int32 SPN;
        }

        public static void Byte_to_DTC(Byte[] ByteArray, DTC[] DTCArray, ref Int32 Count)
        {

            Count = 0;

            for (Int32 a = 2; a <= (1785); a += 4)
            {

                // Check for and trap padding byte (if found then exit for loop)
                if( (a > 2) && (ByteArray[a] == 0 | ByteArray[a] == 255) && (ByteArray[a+1] == 0 | ByteArray[a+1] == 255) && (ByteArray[a+2] == 0 | ByteArray[a+2] == 255) && (ByteArray[a+3] == 0 | ByteArray[a+3] == 255) )
                {

                    // Zeroes slots Count to 255, so DTCArray needs at least 256 entries.
                    for (Int32 b = Count; b <= (255); b++)
                    {
                        DTCArray[b].Occ = 0;
                        DTCArray[b].FMI = 0;
                        DTCArray[b].SPN = 0;
                    }

                    break;
                }

                Count = Count + 1;
                // The group at byte a fills slot (a-2)/4, e.g. a = 6 fills slot 1.
                Int32 j = (Int32)Math.Round((a-2)/(double)4);
                DTCArray[j].Occ = (Byte)((ByteArray[a + 3]) & 0x7F);
                DTCArray[j].FMI = (Byte)((ByteArray[a + 2]) & 0x1f);
                // Bytes 0x64, 0x00, 0xE3 give SPN 0x70064, because the top three bits of the third
                // byte become bits 16-18, and FMI 3; Occ is the low seven bits of the fourth byte.
                DTCArray[j].SPN = (UInt32)(ByteArray[a] + ((ByteArray[a + 1]) << 8) + ((UInt32)((ByteArray[a + 2] & 0xe0) >> 5) << 16));

            }

        }

    }
}
