/*
 * Implements a polled on-delay: Q turns true only after Start stays true across repeated TIMER
 * calls for longer than Delay milliseconds, and falls back to false once Start is false. State
 * goes 0 idle, 1 arm, 2 timing, 3 elapsed.
 */
using System;
//Implements a simple timer, which waits for a defined period, if the input is true.

namespace AlmeTro.CanCommunication
{
    public class DelayOnTimer
    {
        private ulong timestamp;
        private ulong Currenttime;
        private uint State;

        public void TIMER(bool Start, int Delay, ref bool Q)
        {
            if ((State == 0UL) & Start)
                State = 1U;
            if (!Start)
                State = 0U;
            // Ticks are 100 ns units, so multiplying by 0.0001 gives milliseconds.
            Currenttime = Convert.ToUInt64(Math.Round((double)DateTime.Now.Ticks * 0.0001d));
            switch (State)
            {
                case 0U:
                    {
                        Q = false;
                        timestamp = 0UL;
                        break;
                    }

                case 1U:
                    {
                        timestamp = Convert.ToUInt64(Math.Round((double)DateTime.Now.Ticks * 0.0001d));
                        State = 2U;
                        Q = false;
                        break;
                    }

                case 2U:
                    {          
                        // With Delay 500, the first call after more than 500 ms moves to state 3
                        // but still outputs false; Q becomes true on the next call.
                        if ((decimal)(Currenttime - timestamp) > Delay)
                            State = 3U;
                        Q = false;
                        break;
                    }

                case 3U:
                    {
                        Q = true;
                        break;
                    }
            }
        }
    }
}
