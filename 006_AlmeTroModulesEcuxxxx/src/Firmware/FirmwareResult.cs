/*
 * Result codes for firmware operations: OK is 1, InProcess is 0, and every failure is negative, so
 * the sign alone separates success, pending and error.
 */
namespace AlmeTro.Modules.Ecuxxxx.Firmware
{
    public enum FirmwareResult
    {
        Unknown_Error = -100,
        CANError = -101,
        DataTransferError = -10,
        TimeoutError = -11,
        Security_Error = -3,
        Address_Error = -4,
        CheckSum_Error = -5,
        Flash_Error = -6,
        Hardware_ID_Error = -2,
        EVDR_Timeout_Reported = -1,
        OK = 1,
        InProcess = 0
    }
}
