/*
 * Static helpers that exchange J1939 frames with the device through IModuleCommunicationInfo.
 * InputSignal polls one PGN addressed with J1939Address and pulls a field out of its 8 data bytes.
 * The transmit overloads pack one or two values into 8 bytes and send them under a frame ID built
 * from the PGN and InternalJ1939Address. The feedback methods read 16-bit values through
 * J1939ProprietaryRead, and no state is kept between calls.
 */
using System;
using System.Threading;
using AlmeTro.Infrastructure;

namespace AlmeTro.Modules.Evdr0201.Device
{
    public class OnlineData
    {
        #region Input Information

        public static decimal InputSignal(IModuleCommunicationInfo moduleCommunication, int pgn, byte StartBit)
        {
            int DataLen = 8;
            int iResult;
            byte[] data = new byte[DataLen];
            ulong[] A = new ulong[5] { 0, 0, 0, 0, 0 };
            // The PGN goes in bits 8 and up and the address in the low byte; e.g. PGN 0xFF20 with
            // address 0x80 gives 0xFF2080.
            var tPGN = (pgn << 8) + moduleCommunication.J1939Address;
            decimal Result = 0;
            var start = DateTime.Now;

            // Polls every 10 ms until readExt returns 1 or 200 ms have passed since start.
            while (1 != (iResult = moduleCommunication.readExt(tPGN, ref data, ref DataLen, 16777215)) && DateTime.Now < start.AddMilliseconds(200))
            {
                Thread.Sleep(10);
            }

            if (iResult == 1)
            {
                // Builds one 64-bit value with data[0] as the lowest byte and data[7] as the
                // highest; A[0] is always 0, so A[1] is just the current byte.
                for (byte i = 0; i <= 7; i++)
                {
                    var M = Convert.ToByte(7 - i);
                    A[1] = (A[0] | data[M]);
                    var B = Convert.ToByte(M * 8);
                    A[2] = A[1] << B;
                    A[3] = (A[3] | A[2]);
                }
                // StartBit counts from 1 and the bits above the field are not masked off; e.g.
                // data 34 12 00 00 00 00 00 00 with StartBit 9 gives 0x1234 >> 8 = 0x12.
                A[4] = A[3] >> (StartBit - 1);
                Result = A[4];
            }
            // A timeout returns 0, which cannot be told apart from a field that reads zero.
            return Result;
        }
        #endregion

        #region Output Information
        private const int PDUFrame = 0x18000000;   //18 00 00 00  基础帧头

        /// <summary>
        /// 单一信号 写命令
        /// </summary>
        /// <param name="PGN">参数组编号</param>
        /// <param name="bit">信号起始位</param>
        /// <param name="command">要写的命令</param>
        /// <param name="moduleCommunication">实体类IModuleCommunicationInfo，CAN通讯方式接口</param>
        public static void transmit(int PGN, decimal bit, ulong command, IModuleCommunicationInfo moduleCommunication)             // 发送指令
        {
            byte[] Data = new byte[9];
            byte[] Temp = new byte[11];
            int[] A = new int[4];

            Array.Clear(Temp, 0, 10);                                // 数据发送缓存器              
            Array.Clear(Data, 0, 8);
            // GetBytes returns a new 8-byte array in machine byte order that replaces Data; e.g.
            // command 3 at bit 9 becomes 0x300, sent low byte first as 00 03 00 00 00 00 00 00.
            Data = BitConverter.GetBytes(command << (int)(bit - 1)); // 左移数据段 待发数值

            A[1] = PGN;
            A[2] = (A[1] << 8);
            // E.g. PGN 0xFF10 with internal address 0x05 gives 0x18FF1005; sends use
            // InternalJ1939Address while InputSignal reads with J1939Address.
            var PDU = PDUFrame | A[2] | moduleCommunication.InternalJ1939Address;

            moduleCommunication.writeExt(PDU, ref Data, 8);                // 发送指令到模块上
        }

        /// <summary>
        /// 发送2个信号的指令
        /// </summary>
        /// <param name="PGN">参数组编号</param>
        /// <param name="bit1">给出字段编号代表信号1</param>
        /// <param name="command1">信号1</param>
        /// <param name="bit2">给出字段编号代表信号2</param>
        /// <param name="command2">信号2</param>
        /// <param name="moduleCommunication">接口IModuleCommunicationInfo</param>
        public static void transmit(int PGN, decimal bit1, ulong command1, decimal bit2, ulong command2, IModuleCommunicationInfo moduleCommunication)             // 发送指令
        {
            byte[] Data = new byte[9];
            byte[] Temp = new byte[11];
            int[] A = new int[4];

            Array.Clear(Temp, 0, 10);                                // 数据发送缓存器
            Array.Clear(Data, 0, 8);                                 // 数据发送缓存器

            // The shifted values are added, not ORed, so overlapping fields carry into each other;
            // e.g. 1 at bit 1 plus 3 at bit 9 gives 0x0301.
            var t = (command1 << (int)(bit1 - 1)) + (command2 << (int)(bit2 - 1));
            Data = BitConverter.GetBytes(t);

            A[1] = PGN;
            A[2] = (A[1] << 8);
            var PDU = PDUFrame | A[2] | moduleCommunication.InternalJ1939Address;

            moduleCommunication.writeExt(PDU, ref Data, 8);                // 发送指令到模块上
        }



        #endregion

        #region Feedback Information
        public static int FeedbackCurrentA(IModuleCommunicationInfo moduleCommunication, ref int value)             // A路反馈电流值
        {
            int Result;
            var Data = new byte[255];
            const uint C = 0x0007F01B;
            Result = moduleCommunication.J1939ProprietaryRead(C, ref Data, 200, 4);
            // A positive Result counts as success, and the first two bytes are then read as a
            // signed 16-bit value, so FF FF gives -1; on failure value is left unchanged and -1 is
            // returned.
            if (Result > 0)
            {
                value = BitConverter.ToInt16(Data, 0);
                return 1;
            }
            return -1;

        }

        public static int FeedbackCurrentB(IModuleCommunicationInfo moduleCommunication, ref int value)             // B路反馈电流值
        {
            int Result;
            var Data = new byte[255];
            const uint C = 0x0007F02D;
            Result = moduleCommunication.J1939ProprietaryRead(C, ref Data, 200, 4);
            if (Result > 0)
            {
                value = BitConverter.ToInt16(Data, 0);
                return 1;
            }
            return -1;
        }

        public static int ExternalInput(IModuleCommunicationInfo moduleCommunication, ref uint value)             // 输入信号
        {
            int Result;
            var Data = new byte[255];
            const uint C = 0x0007F089;
            Result = moduleCommunication.J1939ProprietaryRead(C, ref Data, 200, 4);
            if (Result > 0)
            {
                // Read unsigned, unlike the two current feedbacks, so FF FF gives 65535.
                value = BitConverter.ToUInt16(Data, 0);
                return 1;
            }
            return -1;
        }

        #endregion



    }
}
