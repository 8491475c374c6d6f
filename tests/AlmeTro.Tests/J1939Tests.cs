/*
 * Drives the adapter's J1939 layer against a scripted ECU. Each test sets Device to answer frames
 * the adapter sends and uses Reply to inject frames from the ECU. It then checks the returned
 * status, the data and the frames recorded in Sent. Covered are single-frame and multi-packet
 * receive, multi-packet send through RTS/CTS, proprietary read and write, a PGN request, and DM1
 * decoding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace AlmeTro.Tests
{
    /// <summary>
    /// The tool's own source address is 0xF9; the device (Ecu) answers frames addressed to it.
    /// TP.CM is PGN 0xEC00, TP.DT 0xEB00, the proprietary read/write PGN 0xEF00.
    /// </summary>
    public class J1939Tests : CanTestBase
    {
        /// <summary>
        /// Identifiers are priority 6 (0x18), PDU format, destination, source; ToEcu frames go from
        /// 0xF9 to Ecu, and FromEcu frames go the other way.
        /// </summary>
        private const int ToEcuCm = 0x18EC00F9 | Ecu << 8, FromEcuCm = 0x18ECF900 | Ecu;
        private const int ToEcuDt = 0x18EB00F9 | Ecu << 8, FromEcuDt = 0x18EBF900 | Ecu;

        private static byte[] Bytes(int count) => Enumerable.Range(0x30, count).Select(i => (byte)i).ToArray();

        [Fact]
        public void ReceiveSingleFrame()
        {
            byte[] dm1 = { 0x04, 0xFF, 0x12, 0xEF, 0xEC, 0x01, 0xFF, 0xFF };
            Reply(0x18FECA00 | Ecu, dm1);
            // 1785 bytes is the largest transport-protocol payload: 255 packets of 7 bytes.
            byte[] buffer = new byte[1785];
            int size = 0;

            // A single-frame message returns 1, and a multi-packet one returns 2, as the next test
            // shows.
            Assert.Equal(1, Can.J1939Receive(65226, 255, ref buffer, ref size));
            Assert.Equal(8, size);
            Assert.Equal(dm1, buffer.Take(8));
        }

        [Fact]
        public void ReceiveMultiPacketAcknowledgesAllPackets()
        {
            byte[] message = Bytes(17);                 // 3 packets
            // Answers the tool's CTS with the packets it asks for, each carrying its sequence
            // number and 7 bytes. Packet p therefore starts at (p-1)*7, and packet 3 holds bytes
            // 14-16 followed by four 0xFF.
            Device = (id, d) =>
            {
                if (id != ToEcuCm || d[0] != 0x11) return;  // CTS: d[1] packets from d[2]
                for (int p = d[2]; p < d[2] + d[1]; p++)
                {
                    var dt = Enumerable.Repeat((byte)0xFF, 8).ToArray();
                    dt[0] = (byte)p;
                    int from = (p - 1) * 7;
                    Array.Copy(message, from, dt, 1, Math.Min(7, message.Length - from));
                    Reply(FromEcuDt, dt);
                }
            };
            Reply(FromEcuCm, 0x10, 17, 0, 3, 0xFF, 0xDA, 0xFE, 0x00);   // RTS for PGN 0xFEDA
            byte[] buffer = new byte[1785];
            int size = 0;

            Assert.Equal(2, Can.J1939Receive(0xFEDA, ref buffer, ref size));
            Assert.Equal(17, size);
            Assert.Equal(message, buffer.Take(17));
            // After the last packet, the receiver sends the end-of-message acknowledgement,
            // echoing size, packet count and PGN.
            var eom = Sent.Last();
            Assert.Equal(ToEcuCm, eom.Id);
            Assert.Equal(new byte[] { 0x13, 17, 0, 3, 0xFF, 0xDA, 0xFE, 0x00 }, eom.Data);
        }

        [Fact]
        public void SendMultiPacketThroughRtsCts()
        {
            byte[] message = Bytes(20);                 // 3 packets, the last with 6 bytes
            var received = new List<byte>();
            int packets = 0;
            Device = (id, d) =>
            {
                if (id == ToEcuCm && d[0] == 0x10)      // RTS: clear all packets to send
                    Reply(FromEcuCm, 0x11, d[3], 1, 0xFF, 0xFF, d[5], d[6], d[7]);
                else if (id == ToEcuDt)
                {
                    // Payload of each data packet; Take(20) below trims the padding of the last
                    // one.
                    received.AddRange(d.Skip(1));
                    if (++packets == 3)
                        Reply(FromEcuCm, 0x13, 20, 0, 3, 0xFF, 0x00, 0xD7, 0x00);
                }
            };

            Assert.True(Can.J1939Send(0xD700, message) > 0);
            Assert.Equal(message, received.Take(20));
            // The first frame sent is the RTS: size 20 little-endian, 3 packets, 0xFF, then PGN
            // 0xD700 as 00 D7 00.
            Assert.Equal(new byte[] { 0x10, 20, 0, 3, 0xFF, 0x00, 0xD7, 0x00 }, Sent[0].Data);
        }

        [Fact]
        public void ProprietaryReadReturnsTheValue()
        {
            Device = (id, d) =>
            {
                if (id == (0x18EF00F9 | Ecu << 8) && d[0] == 0x00)      // request [0, spn LSB first]
                    Reply(0x18EFF900 | Ecu, 0x03, d[1], d[2], d[3], 0x78, 0x56, 0x34, 0x12);
            };
            byte[] data = new byte[4];

            // SPN 0x7F08A goes out as 8A F0 07 after the read command 0x00, and the four value
            // bytes of the reply are copied in the order they came.
            Assert.Equal(1, Can.J1939ProprietaryRead(0x7F08A, ref data, 200, 4));
            Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12 }, data);
            Assert.Equal(new byte[] { 0x00, 0x8A, 0xF0, 0x07 }, Sent.Single().Data.Take(4));
        }

        [Fact]
        public void ProprietaryWriteRamIsAcknowledged()
        {
            Device = (id, d) =>
            {
                if (id == (0x18EF00F9 | Ecu << 8) && d[0] == 0x01)
                    Reply(0x18EFF900 | Ecu, 0x03, d[1], d[2], d[3], 0, 0, 0, 0);
            };

            // 520336 is 0x7F090, sent as 90 F0 07 after the write command 0x01 and followed by the
            // four data bytes in one frame.
            Assert.Equal(1, Can.J1939ProprietaryWriteRam(520336, new byte[] { 1, 2, 3, 4 }, 200, 4));
            Assert.Equal(new byte[] { 0x01, 0x90, 0xF0, 0x07, 1, 2, 3, 4 }, Sent.Single().Data);

            // A write whose data is too short throws; a later write from another thread still runs.
            Assert.Throws<ArgumentException>(() => Can.J1939ProprietaryWriteRam(520336, new byte[] { 1, 2 }, 200, 4));
            var next = System.Threading.Tasks.Task.Run(() => Can.J1939ProprietaryWriteRam(520336, new byte[] { 1, 2, 3, 4 }, 200, 4));
            // The five-second limit makes a write that stays blocked fail the test instead of
            // hanging it.
            Assert.True(next.Wait(5000));
            Assert.Equal(1, next.Result);
        }

        [Fact]
        public void RequestPgnReturnsTheAnswer()
        {
            byte[] name = { 1, 2, 3, 4, 5, 6, 7, 8 };
            Device = (id, d) =>
            {
                // 60928 is 0xEE00, the address-claim PGN, which the request carries as three
                // little-endian bytes 00 EE 00.
                if (id == (0x18EA00F9 | Ecu << 8) && d.SequenceEqual(new byte[] { 0x00, 0xEE, 0x00 }))
                    Reply(0x18EEFF00 | Ecu, name);      // address claim
            };
            byte[] data = new byte[8];

            Assert.Equal(1, Can.J1939Request59904(60928, ref data, Ecu, 50, 0xFF00FF));
            Assert.Equal(name, data);
        }

        [Fact]
        public void GetDtcInfoDecodesTheFirstDtcOfDm1()
        {
            byte[] dm1 = new byte[1785];
            // After two lamp bytes come the SPN's low and middle bytes, then a byte whose top 3
            // bits are SPN bits 16-18 and whose low 5 bits are the FMI. 0xEC is 111 01100, so SPN
            // = 0x12 | 0xEF << 8 | 7 << 16 and FMI = 12.
            new byte[] { 0x04, 0xFF, 0x12, 0xEF, 0xEC, 0x01 }.CopyTo(dm1, 0);   // SPN 0x7EF12, FMI 12
            uint spn = 0;
            byte fmi = 0;

            Can.GetDtcInfo(dm1, ref spn, ref fmi);
            Assert.Equal(0x7EF12u, spn);
            Assert.Equal(12, fmi);
        }
    }
}
