/*
 * Reads a four-byte production ID through a J1939 proprietary read and returns it as decimal text.
 * It returns an empty string when the module is missing, disconnected, silent, or returns
 * all-ones.
 */
using System;
using AlmeTro.Infrastructure.Utilities;
using AlmeTro.Infrastructure;
using AlmeTro.Infrastructure.Enums;

namespace AlmeTro.Modules.Evdr0201a.Firmware
{
    public class Production_ID
    {
        public static string ReadID(IModuleCommunicationInfo moduleCommunication)
        {
            UInt32 id = 0xffffffff;
            byte[] buffer = new byte[4];
            if (moduleCommunication != null && moduleCommunication.IsConnected())
            {
                int size = moduleCommunication.J1939ProprietaryRead(0x7EFB8, ref buffer, 200, 4);
                if (size > 0)
                {
                    id = (UInt32)DataConverter.ConvertFromNetworkData(DataType.type_UDINT, buffer);
                }
                else
                {
                    return "";
                }
            }
            // A disconnected or null module leaves id at all-ones, so it also yields an empty
            // string.
            if (id == 0xffffffff)
            {
                return "";
            }
            else
            {
                return id.ToString();
            }
        }
    }
}
