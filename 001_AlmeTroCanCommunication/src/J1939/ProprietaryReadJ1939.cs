/*
 * Reads one value by SPN from the ECU using proprietary-A frames (PGN 0xEF00). Read sends a frame
 * whose byte 0 is the Request code and whose bytes 1-3 hold the SPN, then polls for a reply that
 * echoes the same SPN bytes. The reply's byte 0 is an acknowledgement code. Success leads to the
 * Read state, which copies data bytes 4-7 into Data, and each failure code maps to a Result
 * written to Status. A timeout or a readExt result of -1 also ends the sequence, and the mutex
 * serialises calls on the same instance.
 */
using Microsoft.VisualBasic;
using System;
using System.Runtime.CompilerServices;
using System.Threading;


namespace AlmeTro.CanCommunication.J1939
{
    /// <summary>
    /// Supports reading and writing COE variables via CAN network.
    /// </summary>
    /// <remarks>Status & error codes these function will pass back an integer value to indicate success.
    /// </remarks>
    public class ProprietaryReadJ1939 : IDisposable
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
            /// Read can set each of these values in Status.
            /// </summary>
            OK = 1,
            InProcess = 0,
            FailureSPN = -1,
            FailureData = -2,
            RequestTimeout = -3,
            FailureUnknownResponse = -4,
            ErrorCondition = -5,
            ErrorSENTModule = -6
        }

        /// <summary>
        /// Codes in byte 0: Request goes out, and Read maps AckSuccess, AckFailure, AckFailureLimit
        /// and AckFailureSENT from the reply; any other code, including WriteRAM and WriteEEPROM,
        /// counts as an unknown response.
        /// </summary>
        public enum FunctionExtended : Byte
        {
            Request = 0x00,
            WriteRAM = 0x01,
            WriteEEPROM = 0x02,
            AckSuccess = 0x03,
            AckFailure = 0x04,
            AckFailureLimit = 0x05,
            AckFailureSENT = 0x07
        }

        public enum Condition
        {
            Initialize = 0,
            SendRequest = 1,
            Response = 2,
            Read = 3,
            EndSequence = 20
        }

        public ProprietaryReadJ1939()
        {
            mut = new Mutex(false);
            CommTimeout = new DelayOnTimer();
        }

        /// <summary>
        /// Processs any pending J1939 process data messages.
        /// </summary>
        /// <remarks>The function supports process data reading and writing via network.  It can read a single data point from any J1939 enabled controller</remarks>
        public void Read( ref CANInterfaceFunctions CANFunctions, uint SPN, ref Byte[] Data, Int32 timeout, ref Int32 Element, ref Int32 Status)
        {

            Int32 Size = 0, ReadResult;
            bool Timeout = false;
            Byte[] SData = new Byte[9];
            Byte[] SI = new Byte[4];
            Condition TestMessage;

            // The SPN is split low byte first into three bytes, and bits above 23 are dropped;
            // e.g. SPN 190 (0xBE) gives 0xBE, 0x00, 0x00.
            SI[0] = Convert.ToByte(SPN & 0xFF);
            SI[1] = Convert.ToByte((SPN & 0xFF00) >> 8);
            SI[2] = Convert.ToByte((SPN & 0xFF0000) >> 16);

            mut.WaitOne();
            try
            {

            CommTimeout.TIMER(false, timeout, ref Timeout);

            TestMessage = Condition.Initialize;
            while (TestMessage != Condition.EndSequence)
            {
                // The timer is fed true only while the state is Response, after a false call
                // before the loop.
                CommTimeout.TIMER(TestMessage == Condition.Response, timeout, ref Timeout);

                switch ( TestMessage )
                {
                    case Condition.Initialize:
                        Status = (Int32)Result.InProcess;
                        // Bytes 4-7 keep whatever SData holds; on the first pass they are zero
                        // because the array is new.
                        SData[0] = (Byte)FunctionExtended.Request;
                        SData[1] = SI[0];
                        SData[2] = SI[1];
                        SData[3] = SI[2];
                        TestMessage = Condition.SendRequest;
                        break;
                    case Condition.SendRequest:
                        // Sent from the internal address to the ECU; PF 0xEF is at most 239, so
                        // the ID carries the ECU as destination.
                        CANFunctions.writeExt(Functions.CreateIdOutgoing(0xEF00, CANFunctions), ref SData, 8);
                        TestMessage = Condition.Response;
                        break;
                    case Condition.Response:
                        ReadResult = CANFunctions.readExt(Functions.CreateIdIncoming(0xEF00, CANFunctions), ref SData, ref Size, 0xFFFFFF);

                        // A frame whose bytes 1-3 differ from the requested SPN counts as no
                        // frame, so a reply for another SPN leaves the loop waiting instead of
                        // ending it.
                        if (SData[1] != SI[0] || SData[2] != SI[1] || SData[3] != SI[2])
                            ReadResult = 0;
                        if (ReadResult == 1)
                        {
                            switch (SData[0])
                            {
                                case (Byte)FunctionExtended.AckSuccess:
                                    TestMessage = Condition.Read;
                                    break;
                                case (Byte)FunctionExtended.AckFailure:
                                    Status = (Int32)Result.FailureSPN;
                                    TestMessage = Condition.EndSequence;
                                    break;
                                case (Byte)FunctionExtended.AckFailureLimit:
                                    Status = (Int32)Result.FailureData;
                                    TestMessage = Condition.EndSequence;
                                    break;
                                case (Byte)FunctionExtended.AckFailureSENT:
                                    Status = (Int32)Result.ErrorSENTModule;
                                    TestMessage = Condition.EndSequence;
                                    break;
                                default:
                                    Status = (Int32)Result.FailureUnknownResponse;
                                    TestMessage = Condition.EndSequence;
                                    break;
                            }

                        }
                        else if (Timeout)
                        {
                            Status = (Int32)Result.RequestTimeout;
                            TestMessage = Condition.EndSequence;
                        }
                        else if (ReadResult == -1)
                        {
                            Status = (Int32)Result.ErrorCondition;
                            TestMessage = Condition.EndSequence;
                        }
                        break;
                    case Condition.Read:
                        // Data must hold at least 4 bytes; it receives reply bytes 4-7 in order.
                        Array.ConstrainedCopy(SData, 4, Data, 0, 4);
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

        #region "IDisposable Interface"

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


        #endregion "IDisposable Interface"
    }
}
