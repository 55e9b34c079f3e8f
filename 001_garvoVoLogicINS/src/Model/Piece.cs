/*
 * Precomputes, for one piece, the bitboard of its cells and of its hole cells at every offset on a
 * 9 by 8 board, in four unflipped and four mirrored orientations. The shape constructor fills
 * sixteen lookup tables and records, per orientation, the box of offsets that fit. It also works
 * out how many leading turns and whether the mirror give new placements, and flattens those into
 * allConfigurations. getBB and getHoleBB read the tables for any orientation, while currentBB,
 * currentHoleBB, MinX to MaxY and CountHoleBorders use the piece's own Orientation and Flipped.
 * ValueCopy clones the tables into another Piece.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.INS.Controller;

namespace garvoVo.Logic.INS.Model
{
    [Serializable]
    public class Piece
    {
        public int ID { get; set; }
        public int Orientation { get; set; } // O = neutral, 1 = clockwise from original, 2 = 180, 3 = 270
        public bool Flipped { get; set; }

        /// <summary>
        /// Named BitBoard{o}x{f}, where o is the orientation 0 to 3 and f is 1 for the mirrored
        /// set. Each table is indexed [offsetX, offsetY] and holds the piece's cells placed at that
        /// offset. An offset that would push the piece off the board keeps the new BB9x8() value
        /// that the constructor puts there.
        /// </summary>
        public BB9x8[,] BitBoard0x0 = new BB9x8[9, 8];
        public BB9x8[,] BitBoard1x0 = new BB9x8[9, 8];
        public BB9x8[,] BitBoard2x0 = new BB9x8[9, 8];
        public BB9x8[,] BitBoard3x0 = new BB9x8[9, 8];

        /// <summary>
        /// The mirrored set is built after FlipShapeCoordinates, and each later orientation is
        /// reached by a counterclockwise call rather than a clockwise one.
        /// </summary>
        public BB9x8[,] BitBoard0x1 = new BB9x8[9, 8];
        public BB9x8[,] BitBoard1x1 = new BB9x8[9, 8];
        public BB9x8[,] BitBoard2x1 = new BB9x8[9, 8];
        public BB9x8[,] BitBoard3x1 = new BB9x8[9, 8];

        /// <summary>
        /// Same layout as the piece tables, built from the hole coordinates at the same offset, so
        /// a piece entry and a hole entry with equal indexes describe one placement.
        /// </summary>
        public BB9x8[,] HoleBitBoard0x0 = new BB9x8[9, 8];
        public BB9x8[,] HoleBitBoard1x0 = new BB9x8[9, 8];
        public BB9x8[,] HoleBitBoard2x0 = new BB9x8[9, 8];
        public BB9x8[,] HoleBitBoard3x0 = new BB9x8[9, 8];

        public BB9x8[,] HoleBitBoard0x1 = new BB9x8[9, 8];
        public BB9x8[,] HoleBitBoard1x1 = new BB9x8[9, 8];
        public BB9x8[,] HoleBitBoard2x1 = new BB9x8[9, 8];
        public BB9x8[,] HoleBitBoard3x1 = new BB9x8[9, 8];

        /// <summary>
        /// Indexed [orientation, flip], these hold the smallest and largest offset X and Y that
        /// fit. Fitting is a separate interval test on X and on Y, so every offset inside that box
        /// fits. If no offset fits, Min stays at 99 and Max at -99.
        /// </summary>
        public int[,] MaxXByOrientation = new int[4, 2];
        public int[,] MaxYByOrientation = new int[4, 2];
        public int[,] MinXByOrientation = new int[4, 2];
        public int[,] MinYByOrientation = new int[4, 2];

        /// <summary>
        /// Holds the unflipped orientations 0 to maxRotations-1, then the same for the mirror if
        /// flippable, each over its offset box in X-outer, Y-inner order. It is null after the
        /// empty constructor, and ValueCopy does not copy it.
        /// </summary>
        public List<pieceBBdetails> allConfigurations;

        /// <summary>
        /// Set true by the shape constructor only when the mirrored piece at offset (5, 4) matches
        /// no stored unflipped placement.
        /// </summary>
        public bool flippable = false;
        /// <summary>
        /// The number of leading orientations, 1 to 4, that allConfigurations covers; the tables
        /// still hold all four.
        /// </summary>
        public int maxRotations;

        public Piece(List<Coordinate> ShapeCoordinates, List<Coordinate> HoleCoordinates)
        {
            // Every slot of all sixteen tables gets a new BB9x8 first, so offsets that never fit
            // still hold a value.
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    BitBoard0x0[i, j] = new BB9x8();
                    BitBoard1x0[i, j] = new BB9x8();
                    BitBoard2x0[i, j] = new BB9x8();
                    BitBoard3x0[i, j] = new BB9x8();

                    BitBoard0x1[i, j] = new BB9x8();
                    BitBoard1x1[i, j] = new BB9x8();
                    BitBoard2x1[i, j] = new BB9x8();
                    BitBoard3x1[i, j] = new BB9x8();

                    HoleBitBoard0x0[i, j] = new BB9x8();
                    HoleBitBoard1x0[i, j] = new BB9x8();
                    HoleBitBoard2x0[i, j] = new BB9x8();
                    HoleBitBoard3x0[i, j] = new BB9x8();

                    HoleBitBoard0x1[i, j] = new BB9x8();
                    HoleBitBoard1x1[i, j] = new BB9x8();
                    HoleBitBoard2x1[i, j] = new BB9x8();
                    HoleBitBoard3x1[i, j] = new BB9x8();
                }
            }

            // Once set, repeated stays true, and no later orientation is counted even if its
            // placements are new.
            bool repeated = false;
            maxRotations = 1;

            // Orientation k is the shape after k calls to TurnShapeCoordinatesClockwise, which run
            // at the end of each pass.
            for (int k =0; k < 4; k ++)
            {
                // Resets both flip slots of this orientation to sentinels, so the first fitting
                // offset replaces them; the mirrored pass relies on this reset of slot 1.
                MaxXByOrientation[k, 0] = MaxYByOrientation[k, 0] = MaxXByOrientation[k, 1] = MaxYByOrientation[k, 1] = -99;
                MinXByOrientation[k, 0] = MinYByOrientation[k, 0] = MinXByOrientation[k, 1] = MinYByOrientation[k, 1] = 99;

                // Only non-negative offsets are tried, so a shape with negative coordinates needs
                // a positive offset to fit.
                for (int xCoord = 0; xCoord < 9; xCoord++)
                {
                    for (int yCoord = 0; yCoord < 8; yCoord++)
                    {
                        Coordinate Offset = new Coordinate();
                        Offset.X = xCoord;
                        Offset.Y = yCoord;

                        if(fitsOnEmptyBoard(ShapeCoordinates, Offset))
                        {
                            //track max and min values
                            if (xCoord < MinXByOrientation[k, 0])
                                MinXByOrientation[k, 0] = xCoord;
                            if (xCoord > MaxXByOrientation[k, 0])
                                MaxXByOrientation[k, 0] = xCoord;
                            if (yCoord < MinYByOrientation[k, 0])
                                MinYByOrientation[k, 0] = yCoord;
                            if (yCoord > MaxYByOrientation[k, 0])
                                MaxYByOrientation[k, 0] = yCoord;

                            // The hole board uses the same offset as the piece board, and an empty
                            // hole list gives an empty board.
                            BB9x8 thisPiece = createPieceBB(ShapeCoordinates, Offset);
                            BB9x8 thisHole = createPieceBB(HoleCoordinates, Offset);

                            // Only the first fitting offset of each orientation is checked.
                            // maxRotations starts at 1, so k = 0 never checks. If k = 1's first
                            // placement is new, maxRotations becomes 2, and k < maxRotations skips
                            // the rest of that pass. For example, if k = 1 is new but k = 2's
                            // first placement matches a stored one, repeated latches and
                            // maxRotations stays at 2.
                            if(k >= maxRotations && !repeated)
                            {
                                // A placement counts as repeated when == holds for both its piece
                                // board and its hole board against one entry of any of the sixteen
                                // tables; entries not yet filled still hold their initial value.
                                for (int i = 0; i < 9 && !repeated; i++)
                                {
                                    for (int j = 0; j < 8 && !repeated; j++)
                                    {
                                        if (thisPiece == BitBoard0x0[i, j] && thisHole == HoleBitBoard0x0[i, j])
                                            repeated = true;
                                        else if (thisPiece == BitBoard1x0[i, j] && thisHole == HoleBitBoard1x0[i, j])
                                            repeated = true;
                                        else if (thisPiece == BitBoard2x0[i, j] && thisHole == HoleBitBoard2x0[i, j])
                                            repeated = true;
                                        else if (thisPiece == BitBoard3x0[i, j] && thisHole == HoleBitBoard3x0[i, j])
                                            repeated = true;
                                        else if (thisPiece == BitBoard0x1[i, j] && thisHole == HoleBitBoard0x1[i, j])
                                            repeated = true;
                                        else if (thisPiece == BitBoard1x1[i, j] && thisHole == HoleBitBoard1x1[i, j])
                                            repeated = true;
                                        else if (thisPiece == BitBoard2x1[i, j] && thisHole == HoleBitBoard2x1[i, j])
                                            repeated = true;
                                        else if (thisPiece == BitBoard3x1[i, j] && thisHole == HoleBitBoard3x1[i, j])
                                            repeated = true;
                                    }
                                }
                                if (!repeated)
                                    maxRotations += 1;
                            }

                            // All four orientations are stored whatever maxRotations ends at, so
                            // getBB works for every orientation from 0 to 3.
                            switch(k)
                            {
                                case 0:
                                    BitBoard0x0[xCoord, yCoord] = thisPiece;
                                    HoleBitBoard0x0[xCoord, yCoord] = thisHole;
                                    break;
                                case 1:
                                    BitBoard1x0[xCoord, yCoord] = thisPiece;
                                    HoleBitBoard1x0[xCoord, yCoord] = thisHole;
                                    break;
                                case 2:
                                    BitBoard2x0[xCoord, yCoord] = thisPiece;
                                    HoleBitBoard2x0[xCoord, yCoord] = thisHole;
                                    break;
                                case 3:
                                    BitBoard3x0[xCoord, yCoord] = thisPiece;
                                    HoleBitBoard3x0[xCoord, yCoord] = thisHole;
                                    break;
                            }
                        }
                    }
                }

                // Shape and holes turn together, so hole cells stay aligned with the shape for the
                // next pass.
                PieceController.TurnShapeCoordinatesClockwise(ShapeCoordinates);
                PieceController.TurnShapeCoordinatesClockwise(HoleCoordinates);
            }

            // The mirror is taken after the four clockwise calls, and the mirrored pass starts
            // from the lists as these calls leave them.
            PieceController.FlipShapeCoordinates(ShapeCoordinates);
            PieceController.FlipShapeCoordinates(HoleCoordinates);

            // The mirror test uses the single fixed offset (5, 4); if the mirrored shape does not
            // fit there, construction throws.
            Coordinate CenterOffset = new Coordinate();
            CenterOffset.X = 5;
            CenterOffset.Y = 4;
            if (!fitsOnEmptyBoard(ShapeCoordinates, CenterOffset))
                throw new Exception("Center piece goes off board???");

            BB9x8 centerPieceBB = createPieceBB(ShapeCoordinates, CenterOffset);
            BB9x8 centerHoleBB = createPieceBB(HoleCoordinates, CenterOffset);
            // The mirror is new unless its board pair at (5, 4) matches some stored entry under
            // the same == test used for turns; at this point the x1 tables still hold their
            // initial values.
            flippable = true;
            for (int i = 0; i < 9 && flippable; i++)
            {
                for (int j = 0; j < 8 && flippable; j++)
                {
                    if (centerPieceBB == BitBoard0x0[i, j] && centerHoleBB == HoleBitBoard0x0[i, j])
                        flippable = false;
                    else if (centerPieceBB == BitBoard1x0[i, j] && centerHoleBB == HoleBitBoard1x0[i, j])
                        flippable = false;
                    else if (centerPieceBB == BitBoard2x0[i, j] && centerHoleBB == HoleBitBoard2x0[i, j])
                        flippable = false;
                    else if (centerPieceBB == BitBoard3x0[i, j] && centerHoleBB == HoleBitBoard3x0[i, j])
                        flippable = false;
                    else if (centerPieceBB == BitBoard0x1[i, j] && centerHoleBB == HoleBitBoard0x1[i, j])
                        flippable = false;
                    else if (centerPieceBB == BitBoard1x1[i, j] && centerHoleBB == HoleBitBoard1x1[i, j])
                        flippable = false;
                    else if (centerPieceBB == BitBoard2x1[i, j] && centerHoleBB == HoleBitBoard2x1[i, j])
                        flippable = false;
                    else if (centerPieceBB == BitBoard3x1[i, j] && centerHoleBB == HoleBitBoard3x1[i, j])
                        flippable = false;
                }
            }



            //now for the flipped (ugh)...
            for (int k = 0; k < 4; k ++)
            {
                // Uses the same offset scan as the unflipped pass, filling slot 1 of the bounds
                // and the x1 tables, but without a repeat check; maxRotations from the unflipped
                // pass also limits the mirrored entries later.
                for (int xCoord = 0; xCoord < 9; xCoord++)
                {
                    for (int yCoord = 0; yCoord < 8; yCoord++)
                    {
                        Coordinate Offset = new Coordinate();
                        Offset.X = xCoord;
                        Offset.Y = yCoord;

                        if(fitsOnEmptyBoard(ShapeCoordinates, Offset))
                        {
                            //track max and min values
                            if (xCoord < MinXByOrientation[k, 1])
                                MinXByOrientation[k, 1] = xCoord;
                            if (xCoord > MaxXByOrientation[k, 1])
                                MaxXByOrientation[k, 1] = xCoord;
                            if (yCoord < MinYByOrientation[k, 1])
                                MinYByOrientation[k, 1] = yCoord;
                            if (yCoord > MaxYByOrientation[k, 1])
                                MaxYByOrientation[k, 1] = yCoord;

                            BB9x8 thisPiece = createPieceBB(ShapeCoordinates, Offset);
                            BB9x8 thisHole = createPieceBB(HoleCoordinates, Offset);

                            switch(k)
                            {
                                case 0:
                                    BitBoard0x1[xCoord, yCoord] = thisPiece;
                                    HoleBitBoard0x1[xCoord, yCoord] = thisHole;
                                    break;
                                case 1:
                                    BitBoard1x1[xCoord, yCoord] = thisPiece;
                                    HoleBitBoard1x1[xCoord, yCoord] = thisHole;
                                    break;
                                case 2:
                                    BitBoard2x1[xCoord, yCoord] = thisPiece;
                                    HoleBitBoard2x1[xCoord, yCoord] = thisHole;
                                    break;
                                case 3:
                                    BitBoard3x1[xCoord, yCoord] = thisPiece;
                                    HoleBitBoard3x1[xCoord, yCoord] = thisHole;
                                    break;
                            }
                        }
                    }
                }

                PieceController.TurnShapeCoordinatesCounterClockwise(ShapeCoordinates);
                PieceController.TurnShapeCoordinatesCounterClockwise(HoleCoordinates);
            }

            //finally flat the all getters
            allConfigurations = new List<pieceBBdetails>();
            // k is the flip slot, first 0 and then 1, and slot 1 is skipped unless flippable is
            // true.
            for(int k = 0; k < 2; k ++)
            {
                if (flippable || k != 1)
                {
                    for (int o = 0; o < maxRotations; o++)
                    {
                        // An orientation with no fitting offset has Min 99 and Max -99, so this
                        // loop runs zero times. For example, a 2 by 2 square at cells (0,0) to
                        // (1,1) fits X 0..7 and Y 0..6, which gives 8 * 7 = 56 entries per
                        // orientation.
                        for (int xCoord = MinXByOrientation[o, k]; xCoord <= MaxXByOrientation[o, k]; xCoord++)
                        {
                            for (int yCoord = MinYByOrientation[o, k]; yCoord <= MaxYByOrientation[o, k]; yCoord++)
                            {
                                Coordinate Offset = new Coordinate(xCoord, yCoord);
                                pieceBBdetails td = new pieceBBdetails();
                                td.flipped = (k == 1);
                                td.bb = getBB(o, (k == 1), Offset);
                                td.coordinate = Offset;
                                td.orientation = o;
                                // Uses the row-major index of the bitboard squares: offset (3, 2)
                                // gives 3 + 9 * 2 = 21.
                                td.location = xCoord + 9 * yCoord;

                                allConfigurations.Add(td);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Field initializers still allocate the tables and bound arrays, but their entries stay
        /// unset, maxRotations is 0 and allConfigurations is null.
        /// </summary>
        public Piece()
        {
            
        }

        /// <summary>
        /// Calls ValueCopy on other with this as the target, so other must not be null.
        /// </summary>
        public Piece(Piece other)
        {
            other.ValueCopy(this);
        }

        /// <summary>
        /// Writes this piece's values into pieceCopy with fresh outer arrays, so later writes to
        /// one piece's table slots do not show in the other. Each BB9x8 element is assigned as it
        /// is.
        /// </summary>
        public void ValueCopy(Piece pieceCopy)
        {
            pieceCopy.ID = this.ID;
            pieceCopy.Orientation = this.Orientation;
            pieceCopy.Flipped = this.Flipped;

            pieceCopy.BitBoard0x0 = new BB9x8[9, 8];
            pieceCopy.BitBoard1x0 = new BB9x8[9, 8];
            pieceCopy.BitBoard2x0 = new BB9x8[9, 8];
            pieceCopy.BitBoard3x0 = new BB9x8[9, 8];

            pieceCopy.BitBoard0x1 = new BB9x8[9, 8];
            pieceCopy.BitBoard1x1 = new BB9x8[9, 8];
            pieceCopy.BitBoard2x1 = new BB9x8[9, 8];
            pieceCopy.BitBoard3x1 = new BB9x8[9, 8];

            pieceCopy.HoleBitBoard0x0 = new BB9x8[9, 8];
            pieceCopy.HoleBitBoard1x0 = new BB9x8[9, 8];
            pieceCopy.HoleBitBoard2x0 = new BB9x8[9, 8];
            pieceCopy.HoleBitBoard3x0 = new BB9x8[9, 8];

            pieceCopy.HoleBitBoard0x1 = new BB9x8[9, 8];
            pieceCopy.HoleBitBoard1x1 = new BB9x8[9, 8];
            pieceCopy.HoleBitBoard2x1 = new BB9x8[9, 8];
            pieceCopy.HoleBitBoard3x1 = new BB9x8[9, 8];

            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    pieceCopy.BitBoard0x0[i, j] = BitBoard0x0[i, j];
                    pieceCopy.BitBoard1x0[i, j] = BitBoard1x0[i, j];
                    pieceCopy.BitBoard2x0[i, j] = BitBoard2x0[i, j];
                    pieceCopy.BitBoard3x0[i, j] = BitBoard3x0[i, j];

                    pieceCopy.BitBoard0x1[i, j] = BitBoard0x1[i, j];
                    pieceCopy.BitBoard1x1[i, j] = BitBoard1x1[i, j];
                    pieceCopy.BitBoard2x1[i, j] = BitBoard2x1[i, j];
                    pieceCopy.BitBoard3x1[i, j] = BitBoard3x1[i, j];

                    pieceCopy.HoleBitBoard0x0[i, j] = HoleBitBoard0x0[i, j];
                    pieceCopy.HoleBitBoard1x0[i, j] = HoleBitBoard1x0[i, j];
                    pieceCopy.HoleBitBoard2x0[i, j] = HoleBitBoard2x0[i, j];
                    pieceCopy.HoleBitBoard3x0[i, j] = HoleBitBoard3x0[i, j];

                    pieceCopy.HoleBitBoard0x1[i, j] = HoleBitBoard0x1[i, j];
                    pieceCopy.HoleBitBoard1x1[i, j] = HoleBitBoard1x1[i, j];
                    pieceCopy.HoleBitBoard2x1[i, j] = HoleBitBoard2x1[i, j];
                    pieceCopy.HoleBitBoard3x1[i, j] = HoleBitBoard3x1[i, j];
                }
            }

            pieceCopy.MaxXByOrientation = new int[4, 2];
            pieceCopy.MaxYByOrientation = new int[4, 2];
            pieceCopy.MinXByOrientation = new int[4, 2];
            pieceCopy.MinYByOrientation = new int[4, 2];
            for(int k =0; k < 4; k ++)
            {
                for (int h = 0; h < 2; h++)
                {
                    pieceCopy.MaxXByOrientation[k, h] = MaxXByOrientation[k, h];
                    pieceCopy.MaxYByOrientation[k, h] = MaxYByOrientation[k, h];
                    pieceCopy.MinXByOrientation[k, h] = MinXByOrientation[k, h];
                    pieceCopy.MinYByOrientation[k, h] = MinYByOrientation[k, h];
                }
            }

            pieceCopy.flippable = flippable;
            pieceCopy.maxRotations = maxRotations;
        }

        public BB9x8 currentBB(Coordinate Offset)
        {
            return getBB(Orientation, Flipped, Offset);
        }

        /// <summary>
        /// The offset is used as a raw table index. An offset that does not fit returns the
        /// constructor's initial value, one outside 0..8 by 0..7 throws from the array, and an
        /// orientation outside 0 to 3 reaches the final throw.
        /// </summary>
        public BB9x8 getBB(int orientation, bool flipped, Coordinate offset)
        {
            if (flipped)
            {
                switch (orientation)
                {
                    case 0: return BitBoard0x1[offset.X, offset.Y];
                    case 1: return BitBoard1x1[offset.X, offset.Y];
                    case 2: return BitBoard2x1[offset.X, offset.Y];
                    case 3: return BitBoard3x1[offset.X, offset.Y];
                }
            }
            else
            {
                switch (orientation)
                {
                    case 0: return BitBoard0x0[offset.X, offset.Y];
                    case 1: return BitBoard1x0[offset.X, offset.Y];
                    case 2: return BitBoard2x0[offset.X, offset.Y];
                    case 3: return BitBoard3x0[offset.X, offset.Y];
                }
            }

            throw new Exception("Shouldn't reach here");
        }

        public BB9x8 currentHoleBB(Coordinate Offset)
        {
            return getHoleBB(Orientation, Flipped, Offset);
        }

        public BB9x8 getHoleBB(int orientation, bool flipped, Coordinate offset)
        {
            if (flipped)
            {
                switch (orientation)
                {
                    case 0: return HoleBitBoard0x1[offset.X, offset.Y];
                    case 1: return HoleBitBoard1x1[offset.X, offset.Y];
                    case 2: return HoleBitBoard2x1[offset.X, offset.Y];
                    case 3: return HoleBitBoard3x1[offset.X, offset.Y];
                }
            }
            else
            {
                switch (orientation)
                {
                    case 0: return HoleBitBoard0x0[offset.X, offset.Y];
                    case 1: return HoleBitBoard1x0[offset.X, offset.Y];
                    case 2: return HoleBitBoard2x0[offset.X, offset.Y];
                    case 3: return HoleBitBoard3x0[offset.X, offset.Y];
                }
            }

            throw new Exception("Shouldn't reach here");
        }

        //these functions are needed to build OptionMoveList for Players. They are not (should not be) used anywhere else in INS
        public int MaxX()
        {
            // Slot 1 is used when Flipped and slot 0 otherwise; the sentinel 99 or -99 comes back
            // if no offset fits that orientation.
            return MaxXByOrientation[Orientation, (Flipped ? 1 : 0)];
        }

        public int MaxY()
        {
            return MaxYByOrientation[Orientation, (Flipped ? 1 : 0)];
        }

        public int MinX()
        {
            return MinXByOrientation[Orientation, (Flipped ? 1 : 0)];
        }

        public int MinY()
        {
            return MinYByOrientation[Orientation, (Flipped ? 1 : 0)];
        }

        /// <summary>
        /// Returns true only when every shifted cell lies in X 0..8 and Y 0..7, and an empty list
        /// fits anywhere.
        /// </summary>
        private bool fitsOnEmptyBoard(List<Coordinate> ShapeCoordinates, Coordinate Offset)
        {
            foreach (Coordinate c in ShapeCoordinates)
            {
                if(c.X + Offset.X < 0)
                    return false;
                if(c.X + Offset.X >= 9)
                    return false;
                if(c.Y + Offset.Y < 0)
                    return false;
                if(c.Y + Offset.Y >= 8)
                    return false;
            }
            return true;
        }

        public BB9x8 createPieceBB(List<Coordinate> ShapeCoordinates, Coordinate Offset)
        {
            // ORs in one square per cell at index 9 * (Offset.Y + c.Y) + (Offset.X + c.X); for
            // example, offset (2, 1) and cell (1, 0) give 9 + 3 = 12. No bounds check happens
            // here, so the constructor tests fitsOnEmptyBoard first.
            BB9x8 ret = new BB9x8(); 

            foreach (Coordinate c in ShapeCoordinates)
                ret = ret | BB9x8.SINGLE_SQUARE[9 * (Offset.Y + c.Y) + (Offset.X + c.X)];

            return ret;
        }

        /// <summary>
        /// Counts squares beside a hole cell, up, down, left or right, that the piece does not
        /// cover, at the fixed offset (4, 4) in the current orientation. The four shifts are ORed
        /// first, so a square next to two hole cells counts once.
        /// </summary>
        public int CountHoleBorders()
        {
            Coordinate offset = new Coordinate{X = 4, Y = 4};
            BB9x8 bb9X8 = currentHoleBB(offset);
            BB9x8 nb9X8 = ~currentBB(offset);
            return BB9x8.bitcount((BB9x8.ShiftDown(bb9X8) | BB9x8.ShiftLeft(bb9X8) | BB9x8.ShiftRight(bb9X8) | BB9x8.ShiftUp(bb9X8)) & nb9X8);
        }

        /// <summary>
        /// One flattened placement, with its board, orientation, flip flag and offset.
        /// </summary>
        public struct pieceBBdetails
        {
            public BB9x8 bb;
            public int orientation;
            public bool flipped;
            public Coordinate coordinate;
            public int location; //for sorting list
        }
    }
}
