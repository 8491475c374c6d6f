/*
 * A mutable struct grouping a record's type byte, address, byte count and payload.
 */
namespace AlmeTro.Modules.Ecuxxxx.Firmware
{
    public struct DataRecord
    {
        public byte Type;
        public int Address;
        public int Bytes;
        public byte[] Data;
    }
}
