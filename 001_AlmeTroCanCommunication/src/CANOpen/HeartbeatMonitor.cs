/*
 * Polls a CANopen node's liveness by advancing a small state machine once per HeartbeatCheck call.
 * Each call first drives a DelayOnTimer with a preset of 500, whose enable is true only while the
 * machine sits in HeartbeatDetect. A frame on the node's heartbeat identifier reports Connected on
 * the next call. If Run_Check becomes set first, the machine instead probes the node with an SDO
 * read through the owned READSDO, then reports Connected or CommunicationFault and restarts.
 * State, timer and buffers persist between calls, so the caller must keep calling and read the
 * outcome from Response.
 */
namespace AlmeTro.CanCommunication.CANOpen
{
    using System;


    public class HeartbeatMonitor : System.IDisposable
    {
        private bool Run_Check;

        private int status;
        private int DataSize;
        private byte[] Data = new byte[9];
        private State HeartbeatState;
        private READSDO ReadConfig = new READSDO();
        private DelayOnTimer Check_Time = new DelayOnTimer();
        private int flag;
        private long time;

        private bool disposedValue; // To detect redundant calls  

        public HeartbeatMonitor()
        {

        }

        #region " Heartbeat Check "
        /// <summary>
        /// Steps of the polling cycle; the field starts at Init because that is the enum's default
        /// value.
        /// </summary>
        public enum State
        {
            Init,
            HeartbeatDetect,
            HeartbeatMonitor,
            MessageCheck
        }
        public enum Result
        {
            Connected = (1),
            InProcess = (0),
            CommunicationFault = -1
        }

        /// <summary>
        /// Performs one step per call. Response is written only in Init, HeartbeatMonitor and
        /// MessageCheck, so on a HeartbeatDetect step it keeps whatever the caller passed in.
        /// </summary>
        public void HeartbeatCheck(ref CANInterfaceFunctions CANFunctions, int NodeId, bool Enable, ref int Response)
        {
            // Runs before the switch using the state left by the previous call. Leaving
            // HeartbeatDetect for even one call drops the enable passed to the timer.
            this.Check_Time.TIMER(this.HeartbeatState == State.HeartbeatDetect, 500, ref this.Run_Check);

            switch (this.HeartbeatState)
            {
                case State.Init:
                    Response = (int)Result.InProcess;
                    this.HeartbeatState = State.HeartbeatDetect;
                    break;

                case State.HeartbeatDetect:
                    // 1792 is 0x700, the CANopen heartbeat identifier base, so node 5 is read on
                    // 0x705.
                    bool Case295 = (1 == CANFunctions.readStd((1792 + NodeId), ref this.Data, ref this.DataSize, 16777215));
                    if (Case295)
                        this.HeartbeatState = State.HeartbeatMonitor;
                    // The expiry check comes after the receive check, so when both hold in one
                    // call, MessageCheck wins.
                    Case295 = this.Run_Check;
                    if (Case295)
                        this.HeartbeatState = State.MessageCheck;
                    break;

                case State.HeartbeatMonitor:
                    this.HeartbeatState = State.HeartbeatDetect;
                    Response = (int)Result.Connected;
                    break;

                case State.MessageCheck:
                    // Reads index 4096 (0x1000) subindex 0 with a timeout argument of 100; SDORead
                    // blocks until it ends, and any positive status counts as alive.
                    this.ReadConfig.SDORead(ref CANFunctions, NodeId, 4096, 0, 100, ref this.DataSize, ref this.Data, ref this.status);
                    if (this.status > 0)
                    {
                        this.HeartbeatState = State.Init;
                        Response = (int)Result.Connected;
                    }
                    else
                    {
                        this.HeartbeatState = State.Init;
                        Response = (int)Result.CommunicationFault;
                    }
                    break;
            }
        }

        #endregion " Heartbeat Check "

        #region " IDisposable Support "

        // IDisposable
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Releases the owned READSDO, which in turn disposes its Mutex.
                    ReadConfig.Dispose();
                }
            }
            this.disposedValue = true;
        }

        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(ByVal disposing As Boolean) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion



    }
}
