namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    /// <summary>
    /// The diagram's free-block table: a block ID holds the block type in its high byte and the
    /// instance in its low byte; each type has 256 bits, one per instance, set while it is in use.
    /// </summary>
    public class FreeBlockTable
    {
        private readonly uint[] _maxBlocks;

        public FreeBlockTable(uint[] maxBlocks)
        {
            _maxBlocks = maxBlocks;
            Bits = new uint[maxBlocks.Length, 8];
        }

        public uint[,] Bits { get; }

        public bool IsBlockFree(ushort blockID) => (Bits[blockID >> 8, (blockID & 0xFF) >> 5] & (1u << (blockID & 31))) == 0;

        public void SetUsedBlock(ushort blockID) => Bits[blockID >> 8, (blockID & 0xFF) >> 5] |= 1u << (blockID & 31);

        /// <summary>
        /// A comment box (0xFF00) holds no block: freeing it, as a macro's import does for every shape it clears, frees nothing.
        /// </summary>
        public void SetFreeBlock(ushort blockID)
        {
            if (blockID >> 8 < _maxBlocks.Length)
                Bits[blockID >> 8, (blockID & 0xFF) >> 5] &= ~(1u << (blockID & 31));
        }

        public int FindFreeBlock(ushort blockID)
        {
            int type = blockID >> 8;
            for (int i = 0; i < _maxBlocks[type]; i++)
            {
                if (IsBlockFree((ushort)(type << 8 | i)))
                {
                    SetUsedBlock((ushort)(type << 8 | i));
                    return i;
                }
            }
            return -1;
        }

        public int GetBlockCount(ushort typeBase)
        {
            int type = typeBase >> 8;
            for (int count = (int)_maxBlocks[type]; count > 0; count--)
            {
                if (!IsBlockFree((ushort)(type << 8 | (count - 1))))
                    return count;
            }
            return 0;
        }
    }
}
