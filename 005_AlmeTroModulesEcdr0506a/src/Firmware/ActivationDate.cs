/*
 * Reads a two-byte packed date from the module and formats it for display, returning "--------"
 * when there is no connection or the bytes fail the check, and "Reading Error" when the read
 * returns nothing.
 */
using DmcLib.Logging;
using AlmeTro.Infrastructure;
using System;

namespace AlmeTro.Modules.Ecdr0506a.Firmware
{
    public class ActivationDate
    {
        public static string ReadDate(IModuleCommunicationInfo moduleCommunication)
        {
            string date = "--------";
            byte[] rxData = new byte[4];

            if (moduleCommunication != null)
            {
                if (moduleCommunication.IsConnected())
                {
                    var params_read = moduleCommunication.J1939ProprietaryRead(0x7F013, ref rxData, 200, 2);
                    if (params_read > 0)
                    {
                        if (rxData[1] != 0xFF && rxData[0] != 0x00)
                        {
                            int year, month, day, century, yr;

                            yr = DateTime.Today.Year;
                            century = (yr / 100) * 100;
                            yr = yr % 100;

                            // Bits 7-1 of byte 1 hold a two-digit year, bit 0 of byte 1 with bits
                            // 7-5 of byte 0 the month, and bits 4-0 of byte 0 the day: bytes 0x8F,
                            // 0x30 give year 24, month 4, day 15.
                            year = ((rxData[1] >> 1) & 0x7F);
                            month = ((rxData[1] & 0x01) << 3) | ((rxData[0] >> 5) & 0x07);
                            day = (rxData[0] & 0x1F);

                            // Years up to the current two-digit year stay in this century and
                            // later ones move back one: if the current year ends in 25, a stored
                            // 24 stays while 30 moves back.
                            year = (year <= yr) ? year + century : (year + century) - 100;

                            DateTime val = new DateTime(year, month, day);
                            date = val.ToString("MMM. dd, yyyy");
                        }
                    }
                    else
                    {
                        return "Reading Error";
                    }
                }
            }

            return date;
        }
    }
}
