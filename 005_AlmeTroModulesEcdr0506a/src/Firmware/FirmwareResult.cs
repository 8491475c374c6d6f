/*
 * Result codes where OK is 1, InProcess is 0 and every error is negative, so the sign of a code
 * separates success, pending and failure.
 */
namespace AlmeTro.Modules.Ecdr0506a.Firmware
{
    public enum FirmwareResult
    {
        OK = 1,
        InProcess = 0,
        ECDR_Timeout_Reported = -1,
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
