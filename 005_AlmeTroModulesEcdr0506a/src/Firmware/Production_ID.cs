/*
 * Builds the production ID from two 2-byte proprietary reads and formats it as nine digits. A null
 * or disconnected module yields "---------", and a failure of either read yields "Reading Error".
 */
using AlmeTro.Infrastructure;
using Data = AlmeTro.Infrastructure.Utilities.DataConverter;

namespace AlmeTro.Modules.Ecdr0506a.Firmware
{
    public class Production_ID
    {
        public static string ReadID(IModuleCommunicationInfo moduleCommunication)
        {
            uint productionID = 0xFFFFFFFF;
            byte[] rxData = new byte[4];
            byte[] txData = new byte[4];

            if (moduleCommunication != null)
            {
                if (moduleCommunication.IsConnected())
                {
                    // txData serves as the receive buffer for both reads; its first two bytes are
                    // copied each time, the first read into rxData[0-1] and the second into
                    // rxData[2-3].
                    var params_read = moduleCommunication.J1939ProprietaryRead(0x7EFB8, ref txData, 200, 2);
                    if (params_read > 0)
                    {
                        rxData[0] = txData[0];
                        rxData[1] = txData[1];

                        params_read = moduleCommunication.J1939ProprietaryRead(0x7EFB9, ref txData, 200, 2);
                        if (params_read > 0)
                        {
                            rxData[2] = txData[0];
                            rxData[3] = txData[1];

                            productionID = (uint)Data.ConvertFromNetworkData(AlmeTro.Infrastructure.Enums.DataType.type_UDINT, rxData);
                        }
                        else
                        {
                            return "Reading Error";
                        }
                    }
                    else
                    {
                        return "Reading Error";
                    }
                }
            }

            // 0xFFFFFFFF marks no value read, and a device returning it is shown the same way;
            // otherwise the number is zero-padded, so 1234 becomes "000001234".
            if (productionID == 0xFFFFFFFF)
            {
                return "---------";
            }
            else
                return productionID.ToString("000000000");
        }
    }
}
