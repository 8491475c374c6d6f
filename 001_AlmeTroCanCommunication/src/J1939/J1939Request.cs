/*
 * Sends one J1939 request for a PGN and polls for the reply. Request59904 walks a small state
 * machine. Initialize builds the request and reply IDs, and SendRequest writes the three-byte
 * request. Response polls readExt until a frame arrives, the timer sets Timeout, or readExt
 * returns -1, and Read marks success. The outcome goes to Status as a Result value, and the reply
 * bytes are left in Data by readExt. A per-instance mutex keeps two threads from interleaving
 * sequences on the same object, and Dispose releases it.
 */
using Microsoft.VisualBasic;
using System;
using System.Threading;

namespace AlmeTro.CanCommunication.J1939
{

    public class J1939Request : IDisposable
    {

        /// <summary>
        /// Set mutex to false.
        /// </summary>
        private Mutex mut;
        private DelayOnTimer CommTimeout;



        /// <summary>
        /// Status of the function.
        /// </summary>
        public enum Result
        {
            /// <summary>
            /// Status holds these as Int32; Request59904 sets only OK, InProcess, RequestTimeout
            /// and ErrorCondition.
            /// </summary>
            OK = 1,
            InProcess = 0,
            FailureSPN = -1,
            FailureData = -2,
            RequestTimeout = -3,
            FailureUnknownResponse = -4,
            ErrorCondition = -5
        }

        public enum FunctionExtended : Byte
        {
            Request = 0x00,
            WriteRAM = 0x01,
            WriteEEPROM = 0x02,
            AckSuccess = 0x03,
            AckFailure = 0x04,
            AckFailureLimit = 0x05
        }

        /// <summary>
        /// States of the Request59904 loop; reaching EndSequence ends it.
        /// </summary>
        public enum Condition
        {
            Initialize = 0,
            SendRequest = 1,
            Response = 2,
            Read = 3,
            EndSequence = 20
        }

        public J1939Request()
        {

            mut = new Mutex(false);
            CommTimeout = new DelayOnTimer();
        }

        /// <summary>
        /// Processs any pending J1939 PGN request messages.
        /// </summary>
        /// <remarks>The function supports COE reading and writing via network.  It can read a single data point from any J1939 enabled controller</remarks>
        public void Request59904( ref CANInterfaceFunctions CANFunctions, Int32 RequestedPGN, ref Byte[] Data, Byte i_DA, Int32 timeout, ref Int32 Status, Int32 mask)
        {

            Int32 Size = 0, SId = 0, DId = 0;
            Int32[] UserString = new Int32[11];
            Array.Clear(UserString, 0, 10);

            Byte[] SData = new Byte[9];
            bool Timeout = false;
            Int32[] UserByte = new Int32[4];

            Int32 devResult;
            Condition TestMessage;

            // The finally block releases the mutex on every exit, including an exception from a
            // CAN call, so later calls are not left waiting.
            mut.WaitOne();
            try
            {

            CommTimeout.TIMER(false, timeout, ref Timeout);

            TestMessage = Condition.Initialize;
            while (TestMessage != Condition.EndSequence)
            {

                CommTimeout.TIMER(TestMessage == Condition.Response, timeout, ref Timeout);

                switch (TestMessage)
                {
                    case Condition.Initialize:
                        Status = (Int32)Result.InProcess;
                        UserString[1] = CANFunctions.InternalJ1939Address;
                        UserString[2] = i_DA;
                        // Request ID: priority 6 and PF 0xEA (PGN 59904), i_DA as destination in
                        // bits 8-15 and the internal address as source; e.g. destination 0x00 from
                        // 0x80 gives 0x18EA0080.
                        SId = 0x18EA0000 | UserString[1] | UserString[2] << 8;
                        SData[0] = Convert.ToByte(RequestedPGN & 0xFF);
                        SData[1] = Convert.ToByte((RequestedPGN & 0xFF00) >> 8);
                        SData[2] = Convert.ToByte((RequestedPGN & 0xFF0000) >> 16);
                        UserString[3] = RequestedPGN & 0xFFFF;
                        UserString[4] = CANFunctions.InternalJ1939Address;
                        UserString[5] = i_DA;
                        // Reply ID: priority 6 bits, with the PGN's low 16 bits and the internal
                        // address both ORed in at bit 8 and i_DA as source; the caller's mask goes
                        // to readExt with it.
                        DId = 0x18000000 | UserString[3] << 8 | UserString[4] << 8 | UserString[5];
                        TestMessage = Condition.SendRequest;
                        break;
                    case Condition.SendRequest:
                        CANFunctions.writeExt(SId, ref SData, 3);
                        TestMessage = Condition.Response;
                        break;
                    // There is no pause between polls; the loop keeps reading until one of the
                    // exits below is taken.
                    case Condition.Response:

                        devResult = CANFunctions.readExt(DId, ref Data, ref Size, (Int32)mask);

                        // A received frame wins over a timeout on the same pass; a result of 0
                        // with no timeout stays in Response and polls again.
                        if (devResult == 1)
                            TestMessage = Condition.Read;
                        else
                            if (Timeout)
                        {
                            Status = (Int32)Result.RequestTimeout;
                            TestMessage = Condition.EndSequence;
                        }
                        else
                                if (devResult == -1)
                        {
                            Status = (Int32)Result.ErrorCondition;
                            TestMessage = Condition.EndSequence;
                        }
                        break;
                    case Condition.Read:
                        Status = (Int32)Result.OK;
                        TestMessage = Condition.EndSequence;
                        break;
                    case Condition.EndSequence:
                        break;
                }

            }

            }
            finally
            {
                mut.ReleaseMutex();
            }

        }

        #region "Dispose Interface"

        /// <summary>
        /// Set once Dispose has run, so the mutex is disposed a single time.
        /// </summary>
        private bool disposedValue;

        // IDisposable
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    mut.Dispose();
                }
            }
            this.disposedValue = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion "Dispose Interface"
    }
}
