/*
 * Puts a connected module into demo mode after the user confirms it in a Yes/No dialog. Flash
 * enables the communication module and sends a fixed eight-byte frame on extended ID 0x1FFFFFFF.
 * It then waits for one reply, and only if that reply starts with 0x5A does it write a series of
 * 8-byte records through WriteEEPROM, stopping at the first record that is rejected. It then sends
 * a second fixed frame, disables the module and reports the result in a message box. WriteEEPROM
 * depends on Flash having stored the module in the static field first.
 */
using AlmeTro.Infrastructure;
using System.Windows;

namespace AlmeTro.Modules.MITEZA.Device
{
    public class DemoMode
    {
        /// <summary>
        /// Set by Flash and read by WriteEEPROM, so WriteEEPROM can only run inside a Flash call.
        /// </summary>
        static private IModuleCommunicationInfo ModuleCommunication;

        /// <summary>
        /// Reply buffer shared by every WriteEEPROM call; each read overwrites it.
        /// </summary>
        static byte[] dataReceive = new byte[8];

        public static void Flash(IModuleCommunicationInfo moduleCommunication)
        {
            ModuleCommunication = moduleCommunication;

            // If enabling fails, only the connection error is shown and Disable is never called.
            if (ModuleCommunication.Enable() == true)
            {
                MessageBoxResult rsTem;

                rsTem = MessageBox.Show("Set to Demo Mode?", "", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (rsTem != MessageBoxResult.Yes)
                {
                    ModuleCommunication.Disable();
                    return;
                }


                // Once a record is not acknowledged this becomes false and every later write stage
                // is skipped.
                bool blDemo = true;
                byte[] bd = new byte[8] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88 };
                int length = 8;
                ModuleCommunication.writeExt(0x1FFFFFFF, ref bd, length);

                // Polls until readExt returns a negative value or a non-empty frame arrives; the
                // reply lands in bd, so bd[0] below is the reply's first byte.
                while (ModuleCommunication.readExt(0x1FFFFFFF, ref bd, ref length, 0x1FFFFFFF) >= 0)
                {
                    if (length > 0)
                    {
                        break;
                    }
                }


                if (bd[0] == 0x5A)
                {
                    // Read data table #1
                    bd[1] = 0x00;
                    // Uses command byte 0x80 and steps bd[1] by 6 from 0x00 to 0xBA, which is 32
                    // writes and leaves bd[1] at 0xC0; a failed write ends the loop through its
                    // condition.
                    while (bd[1] <= 0xBA && blDemo == true)
                    {
                        bd[0] = 0x80;                        
                        bd[2] = bd[3] = bd[4] = bd[5] = bd[6] = bd[7] = 0xFF;
                        if (WriteEEPROM(bd, 8) == false)
                        {                            
                            blDemo = false;
                        }
                        bd[1] += 0x06;
                    }

                    if (blDemo == true)
                    {
                        // Read data table #2
                        while (true)
                        {
                            bd[0] = 0x90;
                            bd[2] = bd[3] = bd[4] = bd[5] = bd[6] = bd[7] = 0xFF;
                            if (WriteEEPROM(bd, 8) == false)
                            {
                                blDemo = false;
                                break;
                            }
                            bd[1] += 0x06;
                            if (bd[1] == 0x02)
                            {
                                break;
                            }
                        }

                        if (blDemo == true)
                        {
                            // Starts at 0x02, where the wrap left bd[1], and writes 0x91 records
                            // for 0x02, 0x08 … 0x38: 10 writes, leaving bd[1] at 0x3E.
                            for (; bd[1] <= 0x38 && blDemo == true; bd[1] += 0x06)
                            {
                                bd[0] = 0x91;
                                bd[2] = bd[3] = bd[4] = bd[5] = bd[6] = bd[7] = 0xFF;
                                if (WriteEEPROM(bd, 8) == false)
                                {
                                    blDemo = false;
                                    break;
                                }

                            }


                            if (blDemo == true)
                            {
                                // Last record at 0x3E, with bytes 4 to 7 set to 0x00 instead of
                                // 0xFF.
                                bd[0] = 0x91;
                                bd[2] = bd[3] = 0xFF;
                                bd[4] = bd[5] = bd[6] = bd[7] = 0x00;
                                if (WriteEEPROM(bd, 8) == false)
                                {
                                    blDemo = false;
                                }
                            }

                        }

                    }

                    // Sent whether or not the record writes succeeded; its reply is awaited but
                    // not checked.
                    bd = new byte[8] { 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88, 0x99 };
                    length = 8;

                    ModuleCommunication.writeExt(0x1FFFFFFF, ref bd, length);

                    while (ModuleCommunication.readExt(0x1FFFFFFF, ref bd, ref length, 0x1FFFFFFF) >= 0)
                    {
                        if (length > 0)
                        {
                            break;
                        }
                    }


                    ModuleCommunication.Disable();

                    if(blDemo==true)
                        MessageBox.Show(" Download succeeded.", "", MessageBoxButton.OK, MessageBoxImage.None);
                    else
                        MessageBox.Show(" Download failed.", "", MessageBoxButton.OK, MessageBoxImage.Hand);

                }
                else
                {
                    // Opening reply did not start with 0x5A, so nothing was written and the
                    // closing frame is skipped.
                    ModuleCommunication.Disable();
                    MessageBox.Show(" Download failed.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                }

            }
            else
            {
                MessageBox.Show(" Connection failed.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }


        }


        /// <summary>
        /// Returns true only if the first non-empty reply has 0x5A in byte 0 and echoes bytes 1 to
        /// 7 of the sent frame; the sent command byte is not compared. A negative readExt result
        /// before any reply, or a mismatch, gives false.
        /// </summary>
        private static bool WriteEEPROM(byte[] data, int datasize)
        {
            ModuleCommunication.writeExt(0x1FFFFFFF, ref data, datasize);

            while (ModuleCommunication.readExt(0x1FFFFFFF, ref dataReceive, ref datasize, 0x1FFFFFFF) >= 0)
            {
                if (datasize > 0)
                {
                    if (dataReceive[0] == 0x5A &&
                        dataReceive[1] == data[1] && dataReceive[2] == data[2] && dataReceive[3] == data[3] &&
                        dataReceive[4] == data[4] && dataReceive[5] == data[5] && dataReceive[6] == data[6] &&
                        dataReceive[7] == data[7])
                    {
                        return true;
                    }
                    return false;
                }
            }

            return false;

        }




    }
}
