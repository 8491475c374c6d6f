/*
 * Queries connected modules with a three-byte J1939 request and reads the first four bytes of the
 * reply as a part number. ReadVersion also formats a version text and compares the part number to
 * one expected value. GetPartNumber addresses the request to a chosen source address.
 */
using System;
using System.Text;
using AlmeTro.Infrastructure.Utilities;
using AlmeTro.Infrastructure;
using AlmeTro.Infrastructure.Enums;

namespace AlmeTro.Modules.Evdr0201a.Firmware
{
    public class FirmwareVersion
    {
        /// <summary>
        /// Returns 1 for the expected part number, -1 when no reply arrives, and -2 otherwise. This
        /// includes a null or disconnected module, because part_number stays 0. firmwareText
        /// changes only when a reply arrives.
        /// </summary>
        public static int ReadVersion(IModuleCommunicationInfo moduleCommunication, ref string firmwareText)
        {
            string retValue = "--------";
            UInt32 Correct_FW_PGN = 4100110;
            UInt32 part_number = 0;
            if (moduleCommunication != null && moduleCommunication.IsConnected())
            {
                byte[] transmitData = { 0xda, 0xfe, 0 };
                moduleCommunication.writeExt(moduleCommunication.CreateIdOutgoing(0xea00), ref transmitData, 3);

                byte[] receiveData = new byte[8];
                int maxlength = 8;
                if (moduleCommunication.J1939Receive(0xfeda, ref receiveData, ref maxlength) > 0)
                {
                    byte[] ba = new byte[4];
                    byte[] partnumber = new byte[4];
                    Array.ConstrainedCopy(receiveData, 0, partnumber, 0, 4);
                    Array.ConstrainedCopy(receiveData, 4, ba, 0, 4);
                    part_number = BitConverter.ToUInt32(partnumber, 0);
                    // The text is the decimal part number followed by bytes 4 to 7 read as UTF-8,
                    // with trailing zero bytes removed.
                    retValue = part_number.ToString() + Encoding.UTF8.GetString(ba).TrimEnd('\0');
                    firmwareText = retValue;
                }
                else
                {
                    return -1;
                }
            }
            if (part_number == Correct_FW_PGN)
            {
                return 1;
            }
            return -2;
        }

        public static UInt32 GetPartNumber(IModuleCommunicationInfo moduleCommunication, UInt32 SA)
        {
            UInt32 part_number = 0;
            UInt32 base1 = SA << 8;
            // Example: SA 0x05 and an internal address of 0x20 give the identifier 0x18EA0520; a
            // null module contributes 0.
            int id = (int)((0x18EA0000 + base1) + (moduleCommunication != null ? moduleCommunication.InternalJ1939Address : 0));
            if (moduleCommunication != null && moduleCommunication.IsConnected())
            {
                byte[] transmitData = { 0xda, 0xfe, 0 };
                moduleCommunication.writeExt(id, ref transmitData, 3);

                byte[] receiveData = new byte[8];
                int maxlength = 8;
                if (moduleCommunication.J1939Receive(0xfeda, ref receiveData, ref maxlength) > 0)
                {
                    byte[] tmp_part_number = new byte[4];
                    byte[] part_number_bytes = new byte[4];
                    Array.ConstrainedCopy(receiveData, 0, part_number_bytes, 0, 4);
                    Array.ConstrainedCopy(receiveData, 4, tmp_part_number, 0, 4);
                    part_number = BitConverter.ToUInt32(part_number_bytes, 0);
                    return part_number;
                }
                else
                {
                    // 1 doubles as the failure value for no reply and for an unavailable module.
                    return 1;
                }
            }
            else
            {
                return 1;
            }
        }
    }
}
