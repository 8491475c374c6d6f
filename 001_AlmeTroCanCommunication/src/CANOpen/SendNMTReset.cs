/*
 * Resets a CANopen node through NMT and then waits for its boot-up frame, reporting the result
 * through Response. The reset frame is written once. readStd is then polled until it returns a
 * non-zero status or CommTimeout reports done. CANData is reused as the receive buffer.
 */
using Microsoft.VisualBasic;

namespace AlmeTro.CanCommunication.CANOpen
{
    internal static class SendNMTReset {
        public class NMTReset
        {
            #region " Send CANopen NMT Reset "

            private int dlc;
            private int Datasize;
            private int flag;
            private long time;
            private byte[] CANData = new byte[9];
            private int status;
            private bool Timeout_Done;
            private DelayOnTimer CommTimeout = new DelayOnTimer();

            public void SendCANOpenNMTReset(ref CANInterfaceFunctions CANFunctions, int NewNode, int OldNode, ref int Response)
            {
                status = 0;
                CommTimeout.TIMER(false, 5000, ref Timeout_Done);
                // Byte 0 is the CANopen NMT command (129 = 0x81, Reset Node) and byte 1 the
                // addressed node; the checked cast throws OverflowException for an OldNode outside
                // 0..255.
                CANData[0] = 129;
                CANData[1] = checked((byte)OldNode);
                CANData[2] = 0;
                CANData[3] = 0;
                CANData[4] = 0;
                CANData[5] = 0;
                CANData[6] = 0;
                CANData[7] = 0;
                CANFunctions.writeStd(0, ref CANData, 8);         //reset 

                while (status == 0 && !Timeout_Done)
                {
                    CommTimeout.TIMER(status == 0, 5000, ref Timeout_Done);
                    // 1792 is 0x700, the CANopen error-control ID base on which a node sends its
                    // boot-up message, so NewNode 5 is awaited on ID 1797.
                    status = CANFunctions.readStd((1792 + NewNode), ref CANData, ref Datasize, 16777215);
                    if (status > 0)
                        Response = 1;
                    else if (status < 0)
                        Response = -1;
                    // Tested after the status, so a timeout on the same pass overrides a 1 or -1
                    // just set.
                    if (Timeout_Done)
                        Response = -2;
                }

            }

            #endregion " Send CANopen NMT Reset "
        }

    }
}
