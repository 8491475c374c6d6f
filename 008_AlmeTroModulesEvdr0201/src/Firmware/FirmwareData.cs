/*
 * Loads a Motorola S-record firmware image into a list of address/data records and flashes it to a
 * module in three phases. ReadFromFile must run first. PrepareDownload then does the reprogramming
 * request and security exchange, and DoDownloadStep sends one block of up to 1024 bytes per call,
 * repeated until it reports OK. FinishDownload sends the two's-complement checksum and a closing
 * command. The phases share the record list, the index of the next record and a running byte sum,
 * gated by two flags, and most exchanges write to outgoing ID 0xD900 and poll incoming ID 0xD800
 * for the reply.
 */
using DmcLib.Logging;
using AlmeTro.Infrastructure;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace AlmeTro.Modules.Evdr0201.Firmware
{
    public class FirmwareData : DmcObject
    {
        /// <summary>
        /// Milliseconds each reply wait polls, at 10 ms intervals, before giving up with
        /// TimeoutError.
        /// </summary>
        private const int TIMEOUT = 1000;
        private IModuleCommunicationInfo _ModuleCommunication;
        /// <summary>
        /// Sum of every data byte put into a download block since PrepareDownload succeeded; it is
        /// unsigned and wraps, and FinishDownload uses only its low byte.
        /// </summary>
        private uint _Checksum;
        /// <summary>
        /// Index into _FirmwareData of the first record not yet put into a block; PrepareDownload
        /// resets it to 0.
        /// </summary>
        private int _CurrentPtr;
        private List<DataRecord> _FirmwareData = new List<DataRecord>();
        private byte[] _FullAddress = new byte[3];
        /// <summary>
        /// Set by ReadFromFile and required by PrepareDownload.
        /// </summary>
        private bool _FileLoaded = false;
        /// <summary>
        /// Set only when both PrepareDownload replies pass; DoDownloadStep refuses to run without
        /// it.
        /// </summary>
        private bool _DownloadPrepared = false;

        public FirmwareData(IModuleCommunicationInfo moduleCommunication)
        {
            _ModuleCommunication = moduleCommunication;
        }

        /// <summary>
        /// Reads the whole file and splits it on 'S', so each piece is one record without its
        /// leading 'S'; text before the first 'S' is skipped. It always returns true, so a
        /// malformed record or unreadable file surfaces as an exception from the parser or the
        /// reader instead.
        /// </summary>
        public bool ReadFromFile(string fileName)
        {
            DmcObject.Log.Trace("Reading firmware file {0}", fileName);

            using (StreamReader sr = new StreamReader(fileName))
            {
                string line = sr.ReadToEnd();

                string[] data = line.Split('S');
                // Replaced on each call, so a second load discards the records of the first.
                _FirmwareData = new List<DataRecord>();
                foreach (string rec in data.Skip(1))
                {
                    if (String.IsNullOrEmpty(rec))
                        continue;

                    String record = rec.ToString();
                    // Only CRLF pairs are removed, so the length and checksum arithmetic in
                    // ParseDataRecord sees just the hex characters.
                    record = record.Replace("\r\n", String.Empty);

                    DataRecord dr = ParseDataRecord(record);
                    // Type 9 termination records are dropped, and so is any record whose address
                    // is 0: this removes an S0 header at address 0, but also a data record at that
                    // address.
                    if ((dr.Type != 9) && (dr.Address != 0))
                        _FirmwareData.Add(dr);
                }
            }

            _FileLoaded = true;
            return true;


        }

        /// <summary>
        /// Two request/reply rounds: a reprogramming request whose reply is checked for an error
        /// code, then a second frame whose reply decides success. Either reply missing within
        /// TIMEOUT gives TimeoutError.
        /// </summary>
        public FirmwareResult PrepareDownload()
        {
            DmcObject.Log.Trace("Preparing firmware download");
            if (!_FileLoaded)
                return FirmwareResult.Unknown_Error;

            if (!_ModuleCommunication.IsConnected())
                return FirmwareResult.CANError;

            DmcObject.Log.Trace("Sending reprogramming request");
            // Send EVDR reprogramming request
            byte[] data = new byte[] { 0, 29, 0, 0, 0, 0, 35, 1 };
            _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0xD900), ref data, 8);
            Thread.Sleep(10);

            DmcObject.Log.Trace("Receiving security query");
            // Get reprogramming security query
            byte[] inframe = new byte[8];
            int len = 8;

            // Should get a reply
            DateTime start = DateTime.Now;
            int r;
            // Polls until readExt returns 1 or TIMEOUT passes; r keeps the last result, so the
            // test after the loop tells a received frame from a timeout.
            while ((1 != (r = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0xD800), ref inframe, ref len, 0x00FFFFFF))) &&
                (DateTime.Now < start.AddMilliseconds(TIMEOUT)))
                Thread.Sleep(10);

            if (r == 1)
            {
                // Bits 1 to 3 of the second byte carry the reply's control code, and the value 10
                // marks an error reply; any other value is taken as acceptance.
                int control = inframe[1] & 14;

                if (control == 10)
                {
                    // The error code is three bytes, least significant first: bytes 2, 3, 4 =
                    // 0x00, 0x10, 0x00 give 0x001000, which maps to Security_Error. The same
                    // mapping is repeated after every reply in this class.
                    uint error = (uint)(((uint)inframe[4] << 16) | ((uint)inframe[3] << 8) | (uint)inframe[2]);
                    switch (error)
                    {
                        case 0x000022:
                            return FirmwareResult.Flash_Error;
                        case 0x000101:
                            return FirmwareResult.Address_Error;
                        case 0x000100:
                            return FirmwareResult.CheckSum_Error;
                        case 0x010000:
                            return FirmwareResult.Hardware_ID_Error;
                        case 0x010002:
                            return FirmwareResult.EVDR_Timeout_Reported;
                        case 0x001000:
                            return FirmwareResult.Security_Error;
                        default:
                            return FirmwareResult.Unknown_Error;
                    }
                }

                Thread.Sleep(10);
                DmcObject.Log.Trace("Sending security response");
                // Send EVDR security request
                data = new byte[] { 0, 29, 0, 0, 0, 0, 74, 106 };
                _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0xD900), ref data, 8);

                DmcObject.Log.Trace("Receiving security assessment");
                // Check to see if security check passed
                inframe = new byte[8];
                len = 8;

                // Should get a reply
                start = DateTime.Now;
                while ((1 != (r = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0xD800), ref inframe, ref len, 0x00FFFFFF))) &&
                    (DateTime.Now < start.AddMilliseconds(TIMEOUT)))
                    Thread.Sleep(10);

                if (r == 1)
                {
                    control = inframe[1] & 14;
                    if (control == 10)
                    {
                        uint error = (uint)(((uint)inframe[4] << 16) | ((uint)inframe[3] << 8) | (uint)inframe[2]);
                        switch (error)
                        {
                            case 0x000022:
                                return FirmwareResult.Flash_Error;
                            case 0x000101:
                                return FirmwareResult.Address_Error;
                            case 0x000100:
                                return FirmwareResult.CheckSum_Error;
                            case 0x010000:
                                return FirmwareResult.Hardware_ID_Error;
                            case 0x010002:
                                return FirmwareResult.EVDR_Timeout_Reported;
                            case 0x001000:
                                return FirmwareResult.Security_Error;
                            default:
                                return FirmwareResult.Unknown_Error;
                        }
                    }

                    // Starting a new download restarts the record index and the running checksum,
                    // so a retry sends the image from its first record.
                    _DownloadPrepared = true;
                    _CurrentPtr = 0;
                    _Checksum = 0;
                    return FirmwareResult.OK;
                }

                return FirmwareResult.TimeoutError;
            }

            return FirmwareResult.TimeoutError;

        }

        /// <summary>
        /// Sends the next block and returns InProcess with a percentage, OK once every record has
        /// gone out, or an error. Each call announces the block's start address, waits for
        /// acceptance, sends the block with J1939Send to 0xD700 and waits for a second acceptance.
        /// </summary>
        public FirmwareResult DoDownloadStep(out int percentComplete)
        {
            percentComplete = 0;

            if (!_DownloadPrepared)
                return FirmwareResult.Unknown_Error;

            int startAdd = _FirmwareData[_CurrentPtr].Address;

            byte[] record = new byte[4];
            // The block's start address is packed least significant byte first into three bytes;
            // any bits above 24 are dropped.
            record[0] = (byte)(_FirmwareData[_CurrentPtr].Address & 0xFF);
            record[1] = (byte)((_FirmwareData[_CurrentPtr].Address >> 8) & 0xFF);
            record[2] = (byte)((_FirmwareData[_CurrentPtr].Address >> 16) & 0xFF);

            int datalen = 0;
            // Sums record lengths from the current record until the total reaches 1024 or the
            // records run out, capped at 1024; this sizes the buffer, and the copy loop below may
            // fill less of it.
            for (int i = _CurrentPtr; (i < _FirmwareData.Count) && (datalen < 1024); i++)
                datalen += _FirmwareData[i].Data.Length;
            if (datalen >= 1024)
                datalen = 1024;

            byte[] data = new byte[datalen + 1];
            // Byte 0 of the block is a fixed 0xFF prefix, which is why data_ptr starts at 1 and
            // has 1 subtracted when counting payload bytes.
            data[0] = 0xFF;
            int data_ptr = 1;
            // At least one record is copied. Further records join only while they fit within
            // datalen and start exactly where the copied data ends: records at 0x8000 and 0x8020,
            // each 32 bytes, merge because 0x8000 + 32 = 0x8020, while a gap leaves the next
            // record for the next call.
            do
            {
                Array.ConstrainedCopy(_FirmwareData[_CurrentPtr].Data, 0, data, data_ptr, _FirmwareData[_CurrentPtr].Data.Length);
                data_ptr += _FirmwareData[_CurrentPtr].Data.Length;
                foreach(byte b in _FirmwareData[_CurrentPtr].Data)
                    _Checksum += b;
                // The index and checksum advance before the module acknowledges anything, so an
                // error return leaves these records counted as sent.
                _CurrentPtr++;
            }
            while ((_CurrentPtr < _FirmwareData.Count) && (data_ptr - 1 + _FirmwareData[_CurrentPtr].Data.Length <= datalen) && (_FirmwareData[_CurrentPtr].Address == startAdd + data_ptr - 1));
            // Trims the buffer to the prefix plus the bytes actually copied.
            Array.Resize(ref data, data_ptr);

            // Size cluster
            byte[] outFrame = new byte[] { 0, 0x85, 0, 0, 0, 0, 0xFF, 0xFF };
            // Control byte 0x85 announces the block, and bytes 2 to 4 carry its start address.
            outFrame[2] = record[0];
            outFrame[3] = record[1];
            outFrame[4] = record[2];
            outFrame[5] = _FullAddress[0];

            
            _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0xD900), ref outFrame, 8);

            byte[] inFrame = new byte[8];
            int len = 8;

            // Should get a reply
            DateTime start = DateTime.Now;
            int r;
            while ((1 != (r = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0xD800), ref inFrame, ref len, 0x00FFFFFF))) && 
                (DateTime.Now < start.AddMilliseconds(TIMEOUT)))
                Thread.Sleep(10);

            if (r != 1)
                return FirmwareResult.TimeoutError;

            int control = inFrame[1] & 14;

            if (control == 10)
            {
                uint error = (uint)(((uint)inFrame[4] << 16) | ((uint)inFrame[3] << 8) | (uint)inFrame[2]);
                switch (error)
                {
                    case 0x000022:
                        return FirmwareResult.Flash_Error;
                    case 0x000101:
                        return FirmwareResult.Address_Error;
                    case 0x000100:
                        return FirmwareResult.CheckSum_Error;
                    case 0x010000:
                        return FirmwareResult.Hardware_ID_Error;
                    case 0x010002:
                        return FirmwareResult.EVDR_Timeout_Reported;
                    case 0x001000:
                        return FirmwareResult.Security_Error;
                    default:
                        return FirmwareResult.Unknown_Error;
                }
            }

            // Send data block
            int retval = _ModuleCommunication.J1939Send(0xD700, data);
            // A negative result from J1939Send means the block was not transferred.
            if (retval < 0)
                return FirmwareResult.DataTransferError;

            // Should get a reply
            inFrame = new byte[8];
            len = 8;

            start = DateTime.Now;
            while ((1 != (r = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0xD800), ref inFrame, ref len, 0x00FFFFFF))) &&
                (DateTime.Now < start.AddMilliseconds(TIMEOUT)))
                Thread.Sleep(10);

                        
            if (r != 1)
                return FirmwareResult.TimeoutError;

            control = inFrame[1] & 14;

            if (control == 10)
            {
                uint error =  (uint)(((uint)inFrame[4] << 16) | ((uint)inFrame[3] << 8) | (uint)inFrame[2]);
                switch (error)
                {
                    case 0x000022:
                        return FirmwareResult.Flash_Error;
                    case 0x000101:
                        return FirmwareResult.Address_Error;
                    case 0x000100:
                        return FirmwareResult.CheckSum_Error;
                    case 0x010000:
                        return FirmwareResult.Hardware_ID_Error;
                    case 0x010002:
                        return FirmwareResult.EVDR_Timeout_Reported;
                    case 0x001000:
                        return FirmwareResult.Security_Error;
                    default:
                        return FirmwareResult.Unknown_Error;
                }
            }



            // Completion is judged by records consumed, not by any end command; FinishDownload is
            // still needed afterwards.
            if (_CurrentPtr >= _FirmwareData.Count)
            {
                percentComplete = 100;
                return FirmwareResult.OK;
            }

            // Progress counts records, not bytes: 50 of 200 records gives 25.
            percentComplete = (100 * _CurrentPtr) / _FirmwareData.Count;
            return FirmwareResult.InProcess;

        }

        /// <summary>
        /// Sends the checksum frame and checks its reply for an error code, then sends a closing
        /// frame and waits for any frame on a different incoming ID. It does not check
        /// _DownloadPrepared, so it should follow a DoDownloadStep that returned OK for _Checksum
        /// to cover the whole image.
        /// </summary>
        public FirmwareResult FinishDownload()
        {
            byte[] outFrame = new byte[] { 0, 0x0E, 0, 0, 0, 0, 0xFF, 0xFF };
            // Two's complement of the low byte, so it and the sum add to 0 mod 256: a low byte of
            // 0x34 gives 0xCB + 1 = 0xCC, and 0x34 + 0xCC = 0x100. A low byte of 0 gives 0.
            outFrame[2] = (byte)(((~_Checksum & 0xFF)+1)&0xFF);

            _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0xD900), ref outFrame, 8);

            byte[] inFrame = new byte[8];
            int len = 8;

            // Should get a reply
            DateTime start = DateTime.Now;
            int r;
            while ((1 != (r = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0xD800), ref inFrame, ref len, 0x00FFFFFF))) &&
                (DateTime.Now < start.AddMilliseconds(TIMEOUT)))
                Thread.Sleep(10);

            if (r != 1)
                return FirmwareResult.TimeoutError;

            int control = inFrame[1] & 14;
            if (control == 10)
            {
                uint error = (uint)(((uint)inFrame[4] << 16) | ((uint)inFrame[3] << 8) | (uint)inFrame[2]);
                switch (error)
                {
                    case 0x000022:
                        return FirmwareResult.Flash_Error;
                    case 0x000101:
                        return FirmwareResult.Address_Error;
                    case 0x000100:
                        return FirmwareResult.CheckSum_Error;
                    case 0x010000:
                        return FirmwareResult.Hardware_ID_Error;
                    case 0x010002:
                        return FirmwareResult.EVDR_Timeout_Reported;
                    case 0x001000:
                        return FirmwareResult.Security_Error;
                    default:
                        return FirmwareResult.Unknown_Error;
                }
            }

            outFrame = new byte[] { 0, 0x08, 0, 0, 0, 0, 0xFF, 0xFF };

            _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0xD900), ref outFrame, 8);

            // Should get a reply
            start = DateTime.Now;
            // This reply is awaited on 0xEE00 rather than 0xD800, and its contents are not
            // inspected; only its arrival within TIMEOUT matters.
            while ((1 != (r = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0xEE00, 0xFF), ref inFrame, ref len, 0x00FFFFFF))) &&
                (DateTime.Now < start.AddMilliseconds(TIMEOUT)))
                Thread.Sleep(10);

            if (r != 1)
                return FirmwareResult.TimeoutError;

            return FirmwareResult.OK;


        }

        /// <summary>
        /// Parses one S-record string that starts with the type digit ('S' already removed),
        /// followed by count, address, data and checksum as hex pairs. Types 0 and 1 have 2-byte
        /// addresses, type 2 has 3 and type 3 has 4. Type 9 returns a record carrying only Type 9,
        /// and any other type throws.
        /// </summary>
        public DataRecord ParseDataRecord(string rec)
        {

            DataRecord dr = new DataRecord();
            dr = default(DataRecord);
            DataRecord endR = new DataRecord();
            endR = default(DataRecord);

            // Character index where the data starts after the address; each case sets it to 3 plus
            // the address width in characters.
            int endAdd = 5;    // Where the <End address> character exist
            string res;
            res = (rec.Substring(0, 1));
            int e_Type = int.Parse(res);
            string res1;
            res1 = rec.Substring(1, 2);
            int r_Length = int.Parse(res1, NumberStyles.HexNumber);
            switch (e_Type)
            {
                case 0:
                    {
                        dr.Address = int.Parse(rec.Substring(3, 4), NumberStyles.HexNumber);
                        endAdd = 7;
                        break;
                    }
                case 1:
                    {
                        dr.Address = int.Parse(rec.Substring(3, 4), NumberStyles.HexNumber);
                        endAdd = 7;
                        break;
                    }
                case 2:
                    {
                        dr.Address = int.Parse(rec.Substring(3, 6), NumberStyles.HexNumber);
                        endAdd = 9;
                        break;
                    }
                case 3:
                    {
                        dr.Address = int.Parse(rec.Substring(3, 8), NumberStyles.HexNumber);
                        endAdd = 11;
                        break;
                    }
                case 9:
                    {
                        endR.Type = 9;
                        return endR;
                    }
                default:
                    {
                        throw new ArgumentException("Invalid record type");
                    }
            }

            // The count covers address, data and checksum bytes. For type 1, endAdd 7 gives 7 / 2
            // = 3 by integer division, so a count of 0x13 = 19 yields 17 bytes: 16 data bytes plus
            // the checksum byte, which stays in Data until verified.
            dr.Bytes = r_Length - (endAdd / 2) + 1;
            dr.Data = new byte[dr.Bytes];
            int i;
            for (i = 0; (i <= (dr.Bytes - 1)); i++)
            {
                dr.Data[i] = byte.Parse(rec.Substring(endAdd, 2), NumberStyles.HexNumber);
                endAdd += 2;
            }

            // Verify record
            int last = dr.Data[dr.Data.Length - 1];
            int sum = 0;
            // Sums the byte pairs from index 1 up to, but not including, the checksum pair, which
            // covers count, address and data; the checksum must equal 255 minus that sum mod 256.
            for (i = 1; (i <= (rec.Length - 3)); i += 2)
            {
                sum += int.Parse(rec.Substring(i, 2), NumberStyles.HexNumber);
            }

            int csum = (255 - (sum % 256));
            if (last != csum)
            {
                throw new ArgumentException("Invalid checksum");
            }

            // Remove checksum from record struct
            endR.Data = new byte[dr.Bytes - 1];
            for (int j = 0; (j < (dr.Data.Length - 1)); j++)
            {
                endR.Data[j] = dr.Data[j];
            }

            endR.Address = dr.Address;
            endR.Bytes = dr.Bytes - 1;
            endR.Type = Convert.ToByte(e_Type);

            return endR;

        }

    }
}
