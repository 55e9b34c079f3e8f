/*
 * Holds a 9 by 8 board as BB9x8 bitboards: one for occupied cells and one each for berries, nuts,
 * mushrooms, feathers, open holes, covered holes and visible treasures. It also keeps lists of the
 * placed pieces and animals with their coordinates. ValueCopy and the copy constructor duplicate
 * it for copied games. The other methods measure the occupancy board: how full it is overall or
 * per block, how many empty-cell edges face a filled cell or the border, what BB9x8.SmallGroups
 * reports after a trial placement, and how many cells of a candidate piece touch filled cells or
 * the border.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.Tools;
using garvoVo.Logic.INS.Controller;

namespace garvoVo.Logic.INS.Model
{
    [Serializable]
    public class ForestFloor
    {
        public int Id { get; set; }
        public List<PieceCoordinateTuple> PieceTuples = new List<PieceCoordinateTuple>();
        public List<PieceCoordinateTuple> AnimalTuples = new List<PieceCoordinateTuple>();

        public BB9x8 OccupiedBB { get; set; }
        public BB9x8 BerriesBB { get; set; }
        public BB9x8 NutsBB { get; set; }
        public BB9x8 MushroomsBB { get; set; }
        public BB9x8 FeathersBB { get; set; }
        public BB9x8 OpenholesBB { get; set; }
        public BB9x8 CoveredholesBB { get; set; }
        public BB9x8 VisibleTreasuresBB { get; set; }

        public ForestFloor()
        {
        }
        public ForestFloor(ForestFloor other)
        {
            other.ValueCopy(this);
        }

        public void ValueCopy(ForestFloor bedCopy)
        {
            bedCopy.Id = Id;
            bedCopy.OccupiedBB = OccupiedBB;
            // New lists, so adding or removing tuples on the copy leaves this floor's lists
            // untouched; the tuples inside them are shared.
            bedCopy.PieceTuples = new List<PieceCoordinateTuple>(PieceTuples);
            bedCopy.AnimalTuples = new List<PieceCoordinateTuple>(AnimalTuples);
            bedCopy.BerriesBB = BerriesBB; bedCopy.NutsBB = NutsBB;
            bedCopy.MushroomsBB = MushroomsBB;
            bedCopy.FeathersBB = FeathersBB; bedCopy.OpenholesBB = OpenholesBB;
            bedCopy.CoveredholesBB = CoveredholesBB;
            bedCopy.VisibleTreasuresBB = VisibleTreasuresBB;
        }

        public int BlockNumber(int x, int y)
        {
            // Blocks are 3 columns wide and 4 rows tall, three per row of blocks, giving indices 0
            // to 5; for example x 7, y 5 gives 3 * 1 + 2 = 5.
            return 3 * (y / 4) + x / 3;
        }

        public double PercentFilled()
        {
            return BB9x8.bitcount(OccupiedBB) / 72.0;
        }

        public double PercentBlockFilled(int block)
        {
            // Each block holds 12 cells, so a block with 6 occupied cells returns 0.5.
            return BB9x8.bitcount(OccupiedBB & BB9x8.ALL3x6BLOCKS[block]) / 12.0;
        }

        public int CountSpaceEdges()
        {
            // For each of the four shift directions, counts empty cells whose neighbour on that
            // side is occupied, with the matching border row or side counting as occupied, so one
            // empty cell can count up to four times.
            return BB9x8.bitcount(~OccupiedBB & (BB9x8.ShiftDown(OccupiedBB) | BB9x8.TOP_ROW)) +
                BB9x8.bitcount(~OccupiedBB & (BB9x8.ShiftUp(OccupiedBB) | BB9x8.BOTTOM_ROW)) +
                BB9x8.bitcount(~OccupiedBB & (BB9x8.ShiftLeft(OccupiedBB) | BB9x8.RIGHT_SIDE)) +
                BB9x8.bitcount(~OccupiedBB & (BB9x8.ShiftRight(OccupiedBB) | BB9x8.LEFT_SIDE));
        }

        public int CountSmallHolesWithPiece(BB9x8 piece)
        {
            // The first XOR toggles the piece in for the measurement and the second toggles it
            // back, restoring OccupiedBB; any piece cell already occupied is cleared rather than
            // added while counting.
            OccupiedBB ^= piece;
            int count = BB9x8.bitcount(BB9x8.SmallGroups(OccupiedBB));
            OccupiedBB ^= piece;
            return count;
        }

        public int OwnPieceTouches(BB9x8 piece)
        {
            int count = 0;
            // Sums over the four directions, so a piece cell with two occupied neighbours adds 2.
            count += BB9x8.bitcount(piece & BB9x8.ShiftDown(OccupiedBB));
            count += BB9x8.bitcount(piece & BB9x8.ShiftUp(OccupiedBB));
            count += BB9x8.bitcount(piece & BB9x8.ShiftLeft(OccupiedBB));
            count += BB9x8.bitcount(piece & BB9x8.ShiftRight(OccupiedBB));
            return count;
        }

        public int BorderTouches(BB9x8 piece)
        {
            int count = 0;
            // A corner cell lies on both a row and a side and so adds 2.
            count += BB9x8.bitcount(piece & BB9x8.TOP_ROW);
            count += BB9x8.bitcount(piece & BB9x8.BOTTOM_ROW);
            count += BB9x8.bitcount(piece & BB9x8.RIGHT_SIDE);
            count += BB9x8.bitcount(piece & BB9x8.LEFT_SIDE);
            return count;
        }
    }
}
