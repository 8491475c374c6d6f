using System;
using System.Collections.Generic;
using System.Linq;
using AlmeTro.CanCommunication;
using AlmeTro.Infrastructure;
using canlibCLSNET;
using Xunit;

// The Kvaser stand-in keeps its bus in static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlmeTro.Tests
{
    /// <summary>
    /// Gives each test the library connected as the program connects it (default Kvaser adapter,
    /// 250 kbit/s) and disconnects it afterwards. Every frame the library writes is recorded in
    /// Sent and handed to Device, which the test sets to play the ECU.
    /// </summary>
    public abstract class CanTestBase : IDisposable
    {
        protected const byte Node = 5;      // CANopen node id of the device
        protected const byte Ecu = 0x21;    // J1939 source address of the device

        protected readonly IModuleCommunicationInfo Can = new CANInterfaceFunctions();
        protected readonly List<(int Id, byte[] Data, int Flag)> Sent = new List<(int, byte[], int)>();
        protected Action<int, byte[]> Device;

        protected CanTestBase()
        {
            Canlib.Responder = (id, data, dlc, flag) =>
            {
                Sent.Add((id, data, flag));
                Device?.Invoke(id, data);
            };
            Can.Device = Can.SupportedDevices[0];
            Can.BaudRate = 250;
            Can.CanNodeId = Node;
            Can.J1939Address = Ecu;
            Assert.True(Can.Enable());
        }

        /// <summary>A frame from the device: extended (flag 4) when the id does not fit in 11 bits.</summary>
        protected static void Reply(int id, params byte[] data)
        {
            Canlib.Receive(id, data, data.Length, id > 0x7FF ? 4 : 2);
        }

        /// <summary>Polls until the condition holds, for at most 15 s (a loaded machine runs the workers late).</summary>
        protected static bool WaitFor(Func<bool> condition)
        {
            for (var end = DateTime.UtcNow.AddSeconds(15); !condition() && DateTime.UtcNow < end; )
                System.Threading.Thread.Sleep(10);
            return condition();
        }

        /// <summary>One line of an Intel-HEX firmware file.</summary>
        protected static string HexRecord(int type, int address, params byte[] data)
        {
            var bytes = new[] { (byte)data.Length, (byte)(address >> 8), (byte)address, (byte)type }.Concat(data).ToArray();
            return ":" + BitConverter.ToString(bytes).Replace("-", "") + ((-bytes.Sum(b => b)) & 0xFF).ToString("X2") + "\r\n";
        }

        public void Dispose()
        {
            Can.Disable();
            Canlib.Responder = null;
        }
    }
}
