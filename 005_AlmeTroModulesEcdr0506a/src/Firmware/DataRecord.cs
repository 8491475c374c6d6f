/*
 * Groups an address, byte count, data bytes and type byte as one record.
 */
namespace AlmeTro.Modules.Ecdr0506a.Firmware
{
    public struct DataRecord
    {
        public uint Address;
        public int Bytes;
        public byte[] Data;
        public byte Type;
    }
}
