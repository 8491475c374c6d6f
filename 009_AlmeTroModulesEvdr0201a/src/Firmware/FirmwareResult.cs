/*
 * Declares a record of address, byte count, data bytes and type byte, and a result code where 1
 * means success, 0 means in progress and negative values are errors.
 */
namespace AlmeTro.Modules.Evdr0201a.Firmware
{
    public struct DataRecord
    {
        public int Address;
        public int Bytes;
        public byte[] Data;
        public byte Type;
    }

    public enum FirmwareResult
    {
        OK = 1,
        /// <summary>
        /// Because InProcess is 0, default(FirmwareResult) is InProcess.
        /// </summary>
        InProcess = 0,
        EVDR_Timeout_Reported = -1,
        Hardware_ID_Error = -2,
        Security_Error = -3,
        Address_Error = -4,
        CheckSum_Error = -5,
        Flash_Error = -6,
        DataTransferError = -10,
        TimeoutError = -11,
        Unknown_Error = -100,
        CANError = -101
    }
}
