/*
 * Sends command values to a module as 8-byte frames and reads 16-bit values back, all through the
 * IModuleCommunicationInfo passed to each static method. Both transmit overloads shift values to
 * 1-based bit positions, build the identifier from the fixed PDUFrame bits, the PGN shifted left 8
 * bits and the module's InternalJ1939Address, and write 8 bytes with writeExt. Feedback and
 * ExternalInput use the same proprietary read and differ only in reading the first two bytes as
 * signed or unsigned.
 */
using System;
using System.Text;
using System.IO.Ports;
using AlmeTro.Infrastructure.Utilities;
using AlmeTro.Infrastructure.Enums;
using Telerik.Windows.Data;
using AlmeTro.Infrastructure;
using System.Windows;

namespace AlmeTro.Modules.Ecdr0506a.Device
{
    public class OnlineData
    {
        private const int PDUFrame = 0x18000000;

        public static void transmit(int PGN, decimal bit, ulong command, IModuleCommunicationInfo moduleCommunication)
        {
            Byte[] data = new Byte[9];
            Byte[] bytes = new Byte[11];
            int[] id = new int[4];

            Array.Clear(bytes, 0, 10);
            Array.Clear(data, 0, 8);

            // bit is a 1-based position: bit 1 leaves command unshifted, and command 1 at bit 3
            // gives 4, so the first byte is 0x04 and the rest are 0 on a little-endian machine.
            data = BitConverter.GetBytes(command << (int)(bit - 1));


            id[1] = PGN;
            id[2] = id[1] << 8;
            // For PGN 0xFF10 and address 0x80 this gives 0x18000000 | 0xFF1000 | 0x80 =
            // 0x18FF1080.
            int Id = PDUFrame | id[2] | moduleCommunication.InternalJ1939Address;
            moduleCommunication.writeExt(Id, ref data, 8);
        }

        public static void transmit(int PGN, decimal bit1, ulong command1, decimal bit2, ulong command2, IModuleCommunicationInfo moduleCommunication)
        {
            Byte[] data = new Byte[9];
            Byte[] bytes = new Byte[11];
            int[] id = new int[4];

            Array.Clear(bytes, 0, 10);
            Array.Clear(data, 0, 8);

            int Id;
            UInt64 value = (command1 << (int)(bit1 - 1));
            // The shifted fields are added, so they combine like a bitwise merge only when their
            // bit ranges do not overlap.
            value = value + (command2 << (int)(bit2 - 1));

            data = BitConverter.GetBytes(value);


            id[1] = PGN;
            id[2] = id[1] << 8;
            Id = PDUFrame | id[2] | moduleCommunication.InternalJ1939Address;
            moduleCommunication.writeExt(Id, ref data, 8);
        }

        public static int Feedback(IModuleCommunicationInfo moduleCommunication, uint in_spn, ref int value)
        {
            int params_read;
            Byte[] data = new Byte[255];

            params_read = moduleCommunication.J1939ProprietaryRead(in_spn, ref data, 200, 4);
            if (params_read > 0)
            {
                // On success value takes the first two bytes as a signed number and 1 is returned;
                // a failed read leaves value unchanged and returns -1. Bytes 0xFF 0xFF give -1
                // here but 65535 in ExternalInput.
                value = BitConverter.ToInt16(data, 0);
                return 1;
            }
            else
                return -1;
        }
        public static int ExternalInput(IModuleCommunicationInfo moduleCommunication, uint in_spn, ref int value)
        {
            int params_read;
            Byte[] data = new Byte[255];

            params_read = moduleCommunication.J1939ProprietaryRead(in_spn, ref data, 200, 4);
            if (params_read > 0)
            {
                value = BitConverter.ToUInt16(data, 0);
                return 1;
            }
            else
                return -1;
        }
    }
}
