using System.Threading.Tasks;
using AlmeTro.CanCommunication;
using AlmeTro.Infrastructure;
using canlibCLSNET;
using Xunit;

namespace AlmeTro.Tests
{
    public class CanConnectionTests
    {
        [Fact]
        public void EnableConnectsAndDisableDisconnects()
        {
            Canlib.Responder = null;
            IModuleCommunicationInfo can = new CANInterfaceFunctions { Device = "Kvaser Leaf Lite HS", BaudRate = 250 };

            Assert.True(can.Enable());
            Assert.True(can.IsConnected());
            can.Disable();
            Assert.False(can.IsConnected());
        }

        [Fact]
        public void DisableWhenNeverConnectedReturns()
        {
            IModuleCommunicationInfo can = new CANInterfaceFunctions();
            // Disable runs on a worker task and must finish within 10 s, so a hang fails the test
            // instead of blocking the whole run.
            Assert.True(Task.Run(() => can.Disable()).Wait(10000), "Disable did not return");
        }

        [Fact]
        public void UnknownDeviceDoesNotConnectAndCanUsbIsListed()
        {
            IModuleCommunicationInfo can = new CANInterfaceFunctions { Device = "Some Adapter", BaudRate = 250 };

            // An unrecognised device name leaves Device null, and Enable then reports false.
            Assert.Null(can.Device);
            Assert.False(can.Enable());
            Assert.False(can.IsConnected());
            Assert.Contains("CAN-USB", can.SupportedDevices);
        }
    }

    public class RawFrameTests : CanTestBase
    {
        [Fact]
        public void WritesReachTheBusWithIdDataAndFrameType()
        {
            byte[] std = { 1, 2, 3 };
            byte[] ext = { 0, 0x45, 0x23, 0x01, 9, 8, 7, 6 };

            Assert.True(Can.writeStd(0x123, ref std, 3));
            Assert.True(Can.writeExt(0x18EF21F9, ref ext, 8));

            Assert.Equal(2, Sent.Count);
            // Flag 2 marks the 11-bit frame and flag 4 the 29-bit one, the same flags Reply picks
            // by testing id > 0x7FF.
            Assert.Equal((0x123, 2), (Sent[0].Id, Sent[0].Flag));
            Assert.Equal(std, Sent[0].Data);
            Assert.Equal((0x18EF21F9, 4), (Sent[1].Id, Sent[1].Flag));
            Assert.Equal(ext, Sent[1].Data);
        }

        [Fact]
        public void MaskedReadPicksTheMatchingFrameOnce()
        {
            Reply(0x0CFE0121, 0xA1, 0, 0, 0, 0, 0, 0, 0);
            Reply(0x18FE0221, 0xB2, 0, 0, 0, 0, 0, 0, 0);
            byte[] data = new byte[8];
            int size = 0;

            // The priority bits lie outside the mask, so 0x18... finds the frame sent as 0x0C...
            Assert.Equal(1, Can.readExt(0x18FE0221, ref data, ref size, 0xFFFFFF));
            Assert.Equal(0xB2, data[0]);
            Assert.Equal(8, size);
            // The B2 frame was already handed out, so the same read now gives 0.
            Assert.Equal(0, Can.readExt(0x18FE0221, ref data, ref size, 0xFFFFFF));
            Assert.Equal(1, Can.readExt(0x18FE0121, ref data, ref size, 0xFFFFFF));
            Assert.Equal(0xA1, data[0]);
            // Nothing was sent whose low 24 bits are 0xFE0321.
            Assert.Equal(0, Can.readExt(0x18FE0321, ref data, ref size, 0xFFFFFF));
        }

        [Fact]
        public void MaskedReadSkipsAFrameTwoSecondsOlderThanTheNewest()
        {
            Reply(0x18FE0121, 0xA1, 0, 0, 0, 0, 0, 0, 0);
            // Puts the first frame just over 2 s behind the second, so only B2 is read and A1
            // never comes back.
            System.Threading.Thread.Sleep(2100);
            Reply(0x18FE0121, 0xB2, 0, 0, 0, 0, 0, 0, 0);
            byte[] data = new byte[8];
            int size = 0;

            Assert.Equal(1, Can.readExt(0x18FE0121, ref data, ref size, 0xFFFFFF));
            Assert.Equal(0xB2, data[0]);
            Assert.Equal(0, Can.readExt(0x18FE0121, ref data, ref size, 0xFFFFFF));
        }
    }
}
