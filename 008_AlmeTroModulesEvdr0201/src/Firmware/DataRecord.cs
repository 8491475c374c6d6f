/*
 * One addressed data record: start address, byte count, payload bytes and a record type byte.
 */
using System;

namespace AlmeTro.Modules.Evdr0201.Firmware
{
  public struct DataRecord
  {
    public int Address;
    public int Bytes;
    public byte[] Data;
    public byte Type;
  }
}
