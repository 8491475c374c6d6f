/*
 * A value type holding one record; copies of it share the same Data array.
 */
namespace AlmeTro.Modules.Efdr0201a.Firmware
{
    public struct DataRecord
    {
        public int Address;
        public int Bytes;
        public byte[] Data;
        public byte Type;
    }
}
