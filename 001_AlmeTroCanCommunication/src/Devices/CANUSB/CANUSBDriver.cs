/*
 * Declarations of the CANUSB adapter driver (canusbdrv.dll) as this library calls it. The handle
 * returned by canusb_Open is non-zero on success; canusb_Read returns 1 when a frame was read and
 * canusb_Write returns 1 when the frame was sent.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace AlmeTro.CanCommunication.Devices.CANUSB
{
    public static class CANUSBDriver
    {
        private const string Driver = "canusbdrv.dll";

        [DllImport(Driver)]
        public static extern int canusb_getFirstAdapter(StringBuilder szAdapter, int size);

        [DllImport(Driver)]
        public static extern int canusb_Open(string szID, string szBitrate, int acceptance_code, int acceptance_mask, int flags);

        [DllImport(Driver)]
        public static extern int canusb_Close(int h);

        [DllImport(Driver)]
        public static extern int canusb_Flush(int h, int flags);

        [DllImport(Driver)]
        public static extern int canusb_Read(int h, ref canmsg msg);

        [DllImport(Driver)]
        public static extern short canusb_Write(int h, ref canmsg msg);
    }
}
