/*
 * Keeps the state of a 9x8 forest floor as bitboards: occupied cells, open holes left by placed
 * pieces, holes covered by animals, visible treasures, and one mask for each treasure type.
 * Placement checks AND a piece's board mask with these bitboards; placing ORs the masks in and
 * records a coordinate tuple, and removing XORs the same masks out and swaps in the caller's tuple
 * list. Scoring helpers use bitcount to count treasures per 3x6 section or under an animal, and
 * return four-slot arrays.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.INS.Model;

namespace garvoVo.Logic.INS.Controller
{
    public static class ForestFloorController
    {
        public static bool PlacePiece(ForestFloor forestfloor, Piece piece, Coordinate startCoordinate, bool testonly)
        {
            // X must be 0..8 and Y 0..7; a start outside that range throws even when testonly is
            // set.
            if (startCoordinate.X >= 9 || startCoordinate.Y >= 8 || startCoordinate.X < 0 || startCoordinate.Y < 0)
            {
                throw new Exception("Start coordinate of piece is outside of board");
            }

            var possible = true;
            // A start outside the piece's own Min/Max range for its current orientation is
            // reported as not possible instead of throwing.
            if (startCoordinate.X > piece.MaxX() || startCoordinate.X < piece.MinX() || startCoordinate.Y > piece.MaxY() ||
                startCoordinate.Y < piece.MinY())
            {
                possible = false;
            }
            else
            {
                // The piece fits only if neither 64-bit half of the AND has a set bit, meaning no
                // occupied cell is shared.
                var overlap = forestfloor.OccupiedBB & piece.currentBB(startCoordinate);


                possible = overlap.part1 == 0 && overlap.part2 == 0;
            }

            // In test mode the verdict is returned before any bitboard is touched, which
            // CheckIfPieceIsPlaceable relies on.
            if (testonly) return possible;
            if (!possible)
            {
                // Both boards are printed before throwing.
                BB9x8.printBitBoard(forestfloor.OccupiedBB);
                BB9x8.printBitBoard(piece.currentBB(startCoordinate));
                throw new Exception("Cant place the piece");
            }
            forestfloor.OccupiedBB |= piece.currentBB(startCoordinate);
            forestfloor.OpenholesBB |= piece.currentHoleBB(startCoordinate);

            // A new hole that lies over a treasure of any of the four types makes that treasure
            // visible. For example, a hole cell above a berry cell sets that cell's bit in
            // VisibleTreasuresBB.
            forestfloor.VisibleTreasuresBB |= piece.currentHoleBB(startCoordinate) & forestfloor.BerriesBB;
            forestfloor.VisibleTreasuresBB |= piece.currentHoleBB(startCoordinate) & forestfloor.MushroomsBB;
            forestfloor.VisibleTreasuresBB |= piece.currentHoleBB(startCoordinate) & forestfloor.FeathersBB;
            forestfloor.VisibleTreasuresBB |= piece.currentHoleBB(startCoordinate) & forestfloor.NutsBB;

            forestfloor.PieceTuples.Add(new PieceCoordinateTuple {
                Coordinate = startCoordinate,Flipped =piece.Flipped,Orientation=piece.Orientation,PieceId = piece.ID
            });

            return true;
        }

        public static bool RemovePiece(ForestFloor forestfloor, Piece piece, Coordinate startCoordinate,List<PieceCoordinateTuple> piecetuples)
        {
            if (startCoordinate.X >= 9 || startCoordinate.Y >= 8 || startCoordinate.X < 0 || startCoordinate.Y < 0)
            {
                throw new Exception("Start coordinate of piece is outside of board");
            }
            // XOR clears exactly the bits PlacePiece set only if the piece sits at this coordinate
            // with the same orientation and flip it had when placed, so the caller must restore
            // that state first.
            forestfloor.OccupiedBB ^= piece.currentBB(startCoordinate);
            forestfloor.OpenholesBB ^= piece.currentHoleBB(startCoordinate);

            forestfloor.VisibleTreasuresBB ^= piece.currentHoleBB(startCoordinate) & forestfloor.BerriesBB;
            forestfloor.VisibleTreasuresBB ^= piece.currentHoleBB(startCoordinate) & forestfloor.MushroomsBB;
            forestfloor.VisibleTreasuresBB ^= piece.currentHoleBB(startCoordinate) & forestfloor.FeathersBB;
            forestfloor.VisibleTreasuresBB ^= piece.currentHoleBB(startCoordinate) & forestfloor.NutsBB;

            // The tuple list is replaced wholesale by the caller's list instead of having one
            // entry removed.
            forestfloor.PieceTuples = piecetuples;

            return true;
        }

        public static bool PlaceAnimalPiece(ForestFloor forestfloor, Piece piece, Coordinate startCoordinate, bool testonly)
        {
            if (startCoordinate.X >= 9 || startCoordinate.Y >= 8 || startCoordinate.X < 0 || startCoordinate.Y < 0)
            {
                throw new Exception("Start coordinate of piece is outside of board");
            }

            var possible = true;
            if (startCoordinate.X > piece.MaxX() || startCoordinate.X < piece.MinX() || startCoordinate.Y > piece.MaxY() ||
                startCoordinate.Y < piece.MinY())
            {
                possible = false;
            }
            else
            {
                // An animal fits only if every one of its cells is an open hole (the AND must
                // equal its whole mask), no cell shows a visible treasure, and no cell is already
                // covered. For example, a 3-cell animal with 2 cells on holes gives a 2-bit
                // overlap, which is not equal to its mask, so it is rejected.
                var overlaphole = forestfloor.OpenholesBB & piece.currentBB(startCoordinate);
                possible = overlaphole == piece.currentBB(startCoordinate);
                if(possible)
                {
                    var overlaptreasure = forestfloor.VisibleTreasuresBB & piece.currentBB(startCoordinate);
                    possible = overlaptreasure.part1 == 0 && overlaptreasure.part2 == 0;
                    if (possible)
                    {
                        var overlapcoveredtoles = forestfloor.CoveredholesBB & piece.currentBB(startCoordinate);
                        possible = overlapcoveredtoles.part1 == 0 && overlapcoveredtoles.part2 == 0;
                    }
                }
            }

            if (testonly) return possible;
            if (!possible)
            {
                throw new Exception("Cant place the piece");
            }

            // Covering the holes stops later animals from using these cells.
            forestfloor.CoveredholesBB |= piece.currentBB(startCoordinate);

            forestfloor.AnimalTuples.Add(new PieceCoordinateTuple
            {
                Coordinate = startCoordinate,
                Flipped = piece.Flipped,
                Orientation = piece.Orientation,
                PieceId = piece.ID
            });

            return true;
        }

        public static bool RemoveAnimalPiece(ForestFloor forestfloor, Piece piece, Coordinate startCoordinate, List<PieceCoordinateTuple> animaltuples)
        {
            // Unlike RemovePiece there is no bounds check here, and the XOR only undoes the
            // placement at the same coordinate and orientation.
            forestfloor.CoveredholesBB ^= piece.currentBB(startCoordinate);

            forestfloor.AnimalTuples = animaltuples;

            return true;
        }

        public static bool CheckIfForestFloorIsFilled(ForestFloor forestfloor)
        {
            // The floor counts as filled only when OccupiedBB equals the full-board mask.
            return forestfloor.OccupiedBB == BB9x8.ALL_MASK;
        }

        public static List<int> CheckIfSectionIsFilled(ForestFloor forestfloor, Piece piece, Coordinate pieceCoordinate)
        {
            var sectionlist = new List<int>();
            // Only the first six entries of ALL3x6BLOCKS are checked. A section is reported when
            // the piece touches it and every bit of the section is occupied, so the piece must
            // already be placed for its own cells to count.
            for (var i = 0; i < 6; i++)
            {
                var part1 = BB9x8.ALL3x6BLOCKS[i].part1;
                var part2 = BB9x8.ALL3x6BLOCKS[i].part2;
                // The piece touches a section if either half of its mask shares a bit with the
                // section.
                if ((piece.currentBB(pieceCoordinate).part1 & part1) != 0 || (piece.currentBB(pieceCoordinate).part2 & part2) != 0)
                {
                    if ((forestfloor.OccupiedBB.part1 & part1) == part1 && (forestfloor.OccupiedBB.part2 & part2) == part2)
                    {
                        sectionlist.Add(i);
                    }
                }
            }

            return sectionlist;
        }

        public static bool CheckIfPieceIsPlaceable(ForestFloor forestFloor, Piece piece)
        {
            // Every flip (2) and rotation (4) is tried at every start inside the piece's Min/Max
            // range in test mode, and the search stops at the first fit. The range is read again
            // after each turn because it depends on orientation. The orientation is reset on both
            // exits, so the piece is left as it was after reset.
            PieceController.ResetOrientation(piece);
            for (var flip = 0; flip < 2; flip++)
            {
                for (var so = 0; so < 4; so++)
                {
                    for (var xc = piece.MinX(); xc <= piece.MaxX(); xc++)
                    {
                        for (var yc = piece.MinY(); yc <= piece.MaxY(); yc++)
                        {
                            if (PlacePiece(forestFloor, piece, new Coordinate(xc, yc), true))
                            {
                                PieceController.ResetOrientation(piece);
                                return true;
                            }
                        }
                    }
                    PieceController.TurnClockwise(piece);
                }
                PieceController.Flip(piece);
            }
            PieceController.ResetOrientation(piece);
            return false;
        }

        //Treasures in the following order: Berries, Nuts, Mushrooms, Feathers
        public static int[] GetSectionTreasures(ForestFloor forestFloor, int sectionId, bool remove)
        {
            // Only treasures that are both inside the section and currently visible are counted.
            // With remove set, every visible bit in the section is cleared afterwards, so a second
            // call for the same section returns all zeros.
            int[] scoreArray = new int[4];

            BB9x8 mask1 = BB9x8.ALL3x6BLOCKS[sectionId] & forestFloor.BerriesBB  & forestFloor.VisibleTreasuresBB;
            scoreArray[0] = BB9x8.bitcount(mask1);

            BB9x8 mask2 = BB9x8.ALL3x6BLOCKS[sectionId] & forestFloor.MushroomsBB  & forestFloor.VisibleTreasuresBB;
            scoreArray[2] = BB9x8.bitcount(mask2);

            BB9x8 mask3 = BB9x8.ALL3x6BLOCKS[sectionId] & forestFloor.NutsBB  & forestFloor.VisibleTreasuresBB;
            scoreArray[1] = BB9x8.bitcount(mask3);


            BB9x8 mask4 = BB9x8.ALL3x6BLOCKS[sectionId] & forestFloor.FeathersBB & forestFloor.VisibleTreasuresBB;
            scoreArray[3] = BB9x8.bitcount(mask4);

            if (remove)
            {
                forestFloor.VisibleTreasuresBB = forestFloor.VisibleTreasuresBB & ~BB9x8.ALL3x6BLOCKS[sectionId];
            }

            return scoreArray;
        }

        //Treasures in the following order: Berries, Nuts, Mushrooms, Feathers
        public static int[] GetAnimalTreasures(ForestFloor forestFloor, Piece piece, Coordinate startCoordinate)
        {
            int[] scoreArray = new int[4];

            // VisibleTreasuresBB is ignored here. Since PlaceAnimalPiece rejects cells with a
            // visible treasure, an animal placed successfully at this spot only covers treasures
            // that are not marked visible.
            BB9x8 mask1 = forestFloor.BerriesBB & piece.currentBB(startCoordinate);
            scoreArray[0] = BB9x8.bitcount(mask1);

            BB9x8 mask2 = forestFloor.MushroomsBB & piece.currentBB(startCoordinate);
            scoreArray[2] = BB9x8.bitcount(mask2);

            BB9x8 mask3 = forestFloor.NutsBB & piece.currentBB(startCoordinate);
            scoreArray[1] = BB9x8.bitcount(mask3);


            BB9x8 mask4 = forestFloor.FeathersBB & piece.currentBB(startCoordinate);
            scoreArray[3] = BB9x8.bitcount(mask4);

            return scoreArray;
        }
    }
}
