/*
 * Keeps a fixed-size table of search results indexed by key modulo size, plus a separate
 * 32768-slot table of moves from exact results. record decides whether a new result may replace
 * the one in its slot. probe reports the stored bound type only for a matching key that was stored
 * at least as deep as requested.
 */
using System;

namespace garvoVo.Logic.INS.Model
{
    [Serializable()]
    public class Hash
    {
        public uint[] sugg;
        public short[] value;

        private ushort[] old_depth_flag;
        private ulong[] lockValues;

        public UInt32 size;

        public ulong[] PV_lock;
        public uint[] PV_move;

        public Hash()
        {
            set_dimension(128);
            PV_lock = new ulong[PV_size];
            PV_move = new uint[PV_size];
        }

        private void set_dimension(uint size_in_mb)
        {
            // Each entry takes 16 bytes across the four arrays (8 + 4 + 2 + 2). So 128 MB gives
            // 134217728 / 16 = 8388608 entries.
            size = (UInt32)((1048576 * size_in_mb) / 16);
            lockValues = new ulong[size];
            sugg = new UInt32[size];
            old_depth_flag = new ushort[size];
            value = new Int16[size];
            for (UInt64 i = 0; i < size; i++)
            {
                lockValues[i] = 0;
                old_depth_flag[i] = 0;
            }
        }

        public void clear_table()
        {
            for (int i = 0; i < size; i++)
            {
                lockValues[i] = 0;
                old_depth_flag[i] = 0;
            }
            for (int i = 0; i < PV_size; i++)
            {
                PV_lock[i] = 0;
            }
        }

        public void record(ulong key, uint suggestion, ushort depth, ushort flag, short score)
        {
            if (suggestion == 7) return; //Cannot make sense of this !!
            ulong generatedHash = (key % this.size);

            // The new result replaces the stored one when the slot is marked old, when the new
            // flag ranks higher (EXACT 3, BETA 2, ALPHA 1), or when the flags are equal and the
            // new depth is at least the stored depth. Keys are not compared here. Example: stored
            // BETA at depth 5, new ALPHA at depth 9: the new result is rejected, but the slot is
            // marked old, so the next record there wins.
            if ((old_depth_flag[generatedHash] & HASH_OLD) != 0 ||
                 ((flag > (old_depth_flag[generatedHash] & HASH_FLAG)) ||
                 (flag == (old_depth_flag[generatedHash] & HASH_FLAG) && depth >= ((old_depth_flag[generatedHash]) & HASH_DEPTH) >> 2)))
            {
                lockValues[generatedHash] = key;
                sugg[generatedHash] = suggestion;
                value[generatedHash] = score;
                // The flag sits in bits 0 and 1 and the depth from bit 2 up. Depth must stay below
                // 8192, or it reaches the HASH_OLD bit.
                old_depth_flag[generatedHash] = (ushort)(flag | (depth << 2));
            }
            else
            {
                old_depth_flag[generatedHash] |= HASH_OLD;
            }
            if (flag == HASH_EXACT)
            { //Only PV nodes, and not ALL or CUT nodes!

                PV_lock[(UInt32)(key % PV_size)] = key;
                PV_move[(UInt32)(key % PV_size)] = suggestion;
            }
        }

        public UInt16 probe(UInt64 key, int depth)
        {
            ulong generatedHash = (key % this.size);
            // The full key must match and the stored depth must cover the request. For example, a
            // stored depth of 6 answers a probe at depth 6 but not at 7. A miss returns 0, which
            // no flag constant uses.
            if ((key) == lockValues[generatedHash] && depth <= ((old_depth_flag[generatedHash]) & HASH_DEPTH) >> 2)
            {
                return (UInt16)((old_depth_flag[generatedHash] & HASH_FLAG));
            }
            else
            {
                return 0;
            }
        }

        public void delete_entry(ulong key)
        {
            old_depth_flag[(key % this.size)] = 0;
            lockValues[(key % this.size)] = 0;
            PV_lock[(UInt32)(key % PV_size)] = 0;
        }

        public const UInt16 HASH_EXACT = 3;
        public const UInt16 HASH_BETA = 2;
        public const UInt16 HASH_ALPHA = 1;
        private const UInt16 MASK_POP_COUNT = 0xFFFF;

        private const UInt16 HASH_FLAG = 3;
        private const UInt16 HASH_DEPTH = 0x7FFC;
        private const UInt16 HASH_OLD = 0x8000;

        public const UInt16 PV_size = 0x8000;

    }
}
