/*
 * Stores a set of squares on a 9 by 8 board as 72 bits, with square (x, y) at bit 9*y + x. Bits 0
 * to 63 live in part1 and bits 64 to 71 in the low 8 bits of part2. The static masks and tables
 * are built once, first by field initializers in declaration order and then by the static
 * constructor. The shift, neighbour and counting helpers all work on both halves together.
 * Operators return new boards, but removeLastBit changes the board it is given.
 */
using garvoVo.Logic.INS.Model;
using System;
using System.Collections.Generic;

namespace garvoVo.Logic.INS
{
    [Serializable()]
    public class BB9x8 //On a 9x8 Board
    {
        /// <summary>
        /// part1 holds squares 0 to 63. part2 holds squares 64 to 71 and must keep its higher bits
        /// clear; ~ and &lt;&lt; enforce this with ALL_MASK.part2.
        /// </summary>
        public ulong part1 = 0;
        public ulong part2 = 0;
        public static readonly BB9x8 ALL_MASK = new BB9x8(0xFFFFFFFFFFFFFFFFUL, 0xFFUL);
        public static readonly BB9x8 EMPTY = new BB9x8(0UL, 0UL);

        public static readonly BB9x8 BOTTOM_ROW = new BB9x8(0x0000000000000001FFUL, 0x000000000000000000UL);
        public static readonly BB9x8 TOP_ROW = new BB9x8(0x8000000000000000UL, 0X00000000000000FFUL);
        public static readonly BB9x8 LEFT_SIDE = new BB9x8(0x8040201008040201UL, 0x00000000000000UL);
        public static readonly BB9x8 RIGHT_SIDE = new BB9x8(0x4020100804020100UL, 0x000000000000000080UL);

        /// <summary>
        /// These complements call ~, which reads ALL_MASK.part2. Static fields initialize in
        /// declaration order, so ALL_MASK must stay declared above them.
        /// </summary>
        public static readonly BB9x8 NOT_RIGHT = new BB9x8(~RIGHT_SIDE);
        public static readonly BB9x8 NOT_LEFT = new BB9x8(~LEFT_SIDE);
        public static readonly BB9x8 NOT_TOP = new BB9x8(~TOP_ROW);
        public static readonly BB9x8 NOT_BOTTOM = new BB9x8(~BOTTOM_ROW);

        /// <summary>
        /// Six block masks, filled in the static constructor. PrintPlayerBoardAndStats indexes this
        /// array with a floor's block number.
        /// </summary>
        public static readonly BB9x8[] ALL3x6BLOCKS = new BB9x8[6];//Should be final. Fast access.
        public static readonly BB9x8[] SINGLE_SQUARE = new BB9x8[9 * 8];

        /// <summary>
        /// For each square, its orthogonal neighbours on the board. They are filled from
        /// SINGLE_SQUARE in the static constructor.
        /// </summary>
        public static readonly BB9x8[] WITHIN_ONE = new BB9x8[9 * 8];

        //Found at http://chessprogramming.wikispaces.com/Bitboards
        public static readonly UInt64 m1 = 0x5555555555555555;  //binary: 0101...
        public static readonly UInt64 m2 = 0x3333333333333333;  //binary: 00110011..
        public static readonly UInt64 m4 = 0x0f0f0f0f0f0f0f0f;  //binary:  4 zeros,  4 ones ...
        public static readonly UInt64 h01 = 0x0101010101010101;  //the sum of 256 to the power of 0,1,2,3...

        public static readonly int[] index64 = new int[64] {
            0, 47,  1, 56, 48, 27,  2, 60,
        57, 49, 41, 37, 28, 16,  3, 61,
        54, 58, 35, 52, 50, 42, 21, 44,
        38, 32, 29, 23, 17, 11,  4, 62,
        46, 55, 26, 59, 40, 36, 15, 53,
        34, 51, 20, 43, 31, 22, 10, 45,
        25, 39, 14, 33, 19, 30,  9, 24,
        13, 18,  8, 12,  7,  6,  5, 63
        };






        static BB9x8()
        {
            ALL3x6BLOCKS[0] = new BB9x8(0x00000000381C0E07UL,
            0x000000000000000000UL);
            ALL3x6BLOCKS[1] = new BB9x8(0x00000001C0E07038UL,
            0x000000000000000000UL);
            ALL3x6BLOCKS[2] = new BB9x8(0x0000000E070381C0UL,
            0x000000000000000000UL);
            ALL3x6BLOCKS[3] = new BB9x8(0x81C0E07000000000UL,
            0x000000000000000003UL);
            ALL3x6BLOCKS[4] = new BB9x8(0x0E07038000000000UL,
            0x000000000000000001CUL);
            ALL3x6BLOCKS[5] = new BB9x8(0x70381C0000000000UL,
            0x0000000000000000000E0UL);




            SINGLE_SQUARE[0] = new BB9x8(0x00000000000000000000000000000000000000000000000000000001UL, 0x00000000000000000000UL);
            // Each single-square mask is bit 0 shifted left by its index. This loop must finish
            // before WITHIN_ONE is filled, because WithinOne reads SINGLE_SQUARE through the
            // shifts.
            for (int i = 1; i < 72; i++)
            {
                SINGLE_SQUARE[i] = SINGLE_SQUARE[0] << i;
            }

            for (int i = 0; i < 72; i++)
            {
                WITHIN_ONE[i] = WithinOne(SINGLE_SQUARE[i]);
            }
        }

        public BB9x8(BB9x8 other)
        {
            this.part1 = other.part1;
            this.part2 = other.part2;
        }

        public BB9x8(ulong p1, ulong p2)
        {
            this.part1 = p1;
            this.part2 = p2;
        }

        public BB9x8()
        {
            this.part1 = 0UL;
            this.part2 = 0UL;
        }

        public BB9x8(Coordinate coord)
        {
            this.part1 = BB9x8.SINGLE_SQUARE[9 * coord.Y + coord.X].part1;
            this.part2 = BB9x8.SINGLE_SQUARE[9 * coord.Y + coord.X].part2;
        }

        public static int location(Coordinate coord)
        {
			// Example: (4, 2) gives 9*2 + 4 = 22, and coordinateFromIndex(22) gives back X = 4, Y
			// = 2.
			return 9 * coord.Y + coord.X;
        }

        public static int blockNumber(Coordinate coord)
        {
            // Splits the board into 3 columns of width 3 and 2 bands of rows (y 0 to 3 and y 4 to
            // 7), giving numbers 0 to 5. Example: (7, 5) gives 7/3 + 3 = 5, and (1, 3) gives 0.
            return coord.X / 3 + (coord.Y > 3 ? 3 : 0);
        }

        public static int blockNumber(int location)
        {
            int x = location % 9;
            int y = location / 9;
            return x / 3 + (y > 3 ? 3 : 0);
        }

        public static Coordinate coordinateFromIndex(int index)
        {
            Coordinate x = new Model.Coordinate();
            x.X = index % 9;
            x.Y = index / 9;
            return x;
        }

        public BB9x8(List<Coordinate> coordinates)
        {
            this.part1 = 0UL;
            this.part2 = 0UL;

            // Duplicate coordinates are harmless since bits are ORed. An empty list gives an empty
            // board.
            foreach (Coordinate coord in coordinates)
            {
                this.part1 |= BB9x8.SINGLE_SQUARE[9 * coord.Y + coord.X].part1;
                this.part2 |= BB9x8.SINGLE_SQUARE[9 * coord.Y + coord.X].part2;
            }
        }

        //Overload operators
        public static BB9x8 operator |(BB9x8 bb1, BB9x8 bb2)
        {
            return new BB9x8(bb1.part1 | bb2.part1, bb1.part2 | bb2.part2);
        }

        public static bool operator ==(BB9x8 bb1, BB9x8 bb2)
        {
            return bb1.part1 == bb2.part1 && bb1.part2 == bb2.part2;
        }

        public static bool operator !=(BB9x8 bb1, BB9x8 bb2)
        {
            return !(bb1.part1 == bb2.part1 && bb1.part2 == bb2.part2);
        }

        public static BB9x8 operator &(BB9x8 bb1, BB9x8 bb2)
        {
            return new BB9x8(bb1.part1 & bb2.part1, bb1.part2 & bb2.part2);
        }

        public static BB9x8 operator ^(BB9x8 bb1, BB9x8 bb2)
        {
            return new BB9x8(bb1.part1 ^ bb2.part1, bb1.part2 ^ bb2.part2);
        }

        public static BB9x8 operator ~(BB9x8 bb)

        {
            // The complement of part2 is masked back to bits 64 to 71, so bits above the board
            // never turn on. Without the mask, ~EMPTY would count 128 squares instead of 72 and
            // would compare unequal to ALL_MASK.
            return new BB9x8(~bb.part1, (~bb.part2) & ALL_MASK.part2);
        }

        public static BB9x8 operator <<(BB9x8 bb, int n)
        {
            // Bits shifted out of the top of part1 are carried into part2, and the result is
            // masked so nothing goes past bit 71. Example with n = 9 (ShiftUp): square 63, which
            // is (0, 7), lands on bit 72 and is dropped, since the top row has nothing above it.
            if (n < 64)
            {
                ulong newpart2 = ((bb.part2 << n) | (bb.part1 >> (64 - n))) & ALL_MASK.part2;
                return new BB9x8(bb.part1 << n, newpart2);
            }
            else
            {
                ulong newpart2 = (bb.part1 << (n - 64)) & ALL_MASK.part2;
                return new BB9x8(0UL, newpart2);
            }
        }

        public static BB9x8 operator >>(BB9x8 bb, int n)
        {
            if (n < 64)
            {
                // The low n bits of part2 move down into the top of part1. Bits shifted below 0
                // are lost, which is how the bottom row disappears on ShiftDown.
                ulong newpart1 = (bb.part1 >> n) | (bb.part2 << (64 - n));
                ulong newpart2 = (bb.part2 >> n);
                return new BB9x8(newpart1, newpart2);
            }
            else
            {
                return new BB9x8(bb.part2 >> (n - 64), 0UL);
            }
        }


        //Bit operation functions
        public static BB9x8 ShiftUp(BB9x8 bb)
        {
            return bb << 9;
        }

        public static BB9x8 ShiftDown(BB9x8 bb)
        {
            return bb >> 9;
        }

        public static BB9x8 ShiftLeft(BB9x8 bb)
        {
            // Column 0 is cleared first, otherwise its squares would wrap to column 8 of the row
            // below. ShiftRight clears column 8 for the same reason before moving toward the row
            // above.
            return (bb & BB9x8.NOT_LEFT) >> 1;
        }

        public static BB9x8 ShiftRight(BB9x8 bb)
        {
            return (bb & BB9x8.NOT_RIGHT) << 1;
        }

        public static bool SquareOn(BB9x8 bb, int x, int y)
        {
            return ((bb & SINGLE_SQUARE[y * 9 + x]) != EMPTY);
        }


        //Extra functionality
        public static BB9x8 WithinTwo(BB9x8 bb)
        {
            // Applies WithinOne twice, marking the squares reached by exactly two orthogonal
            // steps. From (4, 4) that is (4, 4), (2, 4), (6, 4), (3, 5), (5, 5) and the rest at
            // that even distance.
            return (
            WithinOne(WithinOne(bb))
            );
        }

        public static BB9x8 WithinOne(BB9x8 bb)
        {
            // Marks the four orthogonal neighbours of every set square. An input square stays set
            // only where another input square lies next to it.
            return (ShiftDown(bb) | ShiftUp(bb) | ShiftRight(bb) | ShiftLeft(bb));
        }

        //Temp print function!
        public static void printBitBoard(BB9x8 bb)
        {
            // Prints y = 7 first so the top row appears at the top, one line per row, followed by
            // a blank line.
            for (int y = 7; y >= 0; y--)
            {
                for (int x = 0; x < 9; x++)
                {
                    if (BB9x8.SquareOn(bb, x, y))
                    {
                        Console.Write("1");
                    }
                    else
                    {
                        Console.Write("0");
                    }
                }
                Console.WriteLine("");
            }
            Console.WriteLine("");
        }

        public static void printLine(BB9x8 bb, int line)
        {
            for (int x = 0; x < 9; x++)
            {
                if (BB9x8.SquareOn(bb, x, line))
                {
                    Console.Write("1");
                }
                else
                {
                    Console.Write("0");
                }
            }
        }

        public static int bitscan(BB9x8 bb)
        {
            // When part1 is empty, the lowest square is in part2, so its bit index is offset by
            // 64. The method expects at least one square to be set.
            if (bb.part1 == 0UL)
            {
                return (bitscan64(bb.part2) + 64);
            }
            else
            {
                return bitscan64(bb.part1);
            }
        }

        public static int bitscan64(UInt64 x)
        {
            UInt64 debruijn64 = 0x03f79d71b4cb0a89;
            // x ^ (x - 1) keeps the lowest set bit and every bit below it. Multiplying by the
            // constant and keeping the top 6 bits gives a 0 to 63 hash, which index64 turns back
            // into the bit position.
            UInt64 hash = ((x ^ (x - 1)) * debruijn64) >> 58;
            return (index64[hash]);
        }


        //http://chessprogramming.wikispaces.com/Population+Count
        public static int bitcount(BB9x8 bb)
        {
            return (bitcount64(bb.part1) + bitcount64(bb.part2));
        }

        public static int bitcount64(UInt64 x)
        {
            x -= (x >> 1) & m1;             //put count of each 2 bits into those 2 bits
            x = (x & m2) + ((x >> 2) & m2); //put count of each 4 bits into those 4 bits 
            x = (x + (x >> 4)) & m4;        //put count of each 8 bits into those 8 bits 
            return (int)((x * h01) >> 56);  //returns left 8 bits of x + (x<<8) + (x<<16) + (x<<24) + ... 
        }

        public static BB9x8 removeLastBit(BB9x8 bb)
        {
            // Clears the lowest set square, taking it from part2 only when part1 is empty. This
            // writes into the object passed in and returns that same object, so the caller's board
            // changes too.
            if (bb.part1 == 0UL)
            {
                bb.part2 &= bb.part2 - 1;
            }
            else
            {
                bb.part1 &= bb.part1 - 1;
            }
            return bb;
        }

        public static BB9x8 Singletons(BB9x8 OccupiedBB)
        {
            // Each of these four masks marks the squares whose neighbour on one side is occupied.
            // neighbourDown holds squares whose square above is taken, with TOP_ROW added so the
            // board edge counts as blocked. The others do the same for below, the right and the
            // left.
            BB9x8 neighbourDown = ShiftDown(OccupiedBB) | TOP_ROW;
            BB9x8 neighbourUp = ShiftUp(OccupiedBB) | BOTTOM_ROW;
            BB9x8 neighbourLeft = ShiftLeft(OccupiedBB) | RIGHT_SIDE;
            BB9x8 neighbourRight = ShiftRight(OccupiedBB) | LEFT_SIDE;
            // Returns the empty squares closed on all four sides. Example: with (1, 0) and (0, 1)
            // occupied, the empty corner (0, 0) is a singleton.
            return ~OccupiedBB & neighbourRight & neighbourUp & neighbourLeft & neighbourDown;
        }

        public static BB9x8 SmallGroups(BB9x8 OccupiedBB)
        {
            BB9x8 neighbourDown = ShiftDown(OccupiedBB) | TOP_ROW;
            BB9x8 neighbourUp = ShiftUp(OccupiedBB) | BOTTOM_ROW;
            BB9x8 neighbourLeft = ShiftLeft(OccupiedBB) | RIGHT_SIDE;
            BB9x8 neighbourRight = ShiftRight(OccupiedBB) | LEFT_SIDE;
            BB9x8 corners = neighbourRight & neighbourUp & neighbourLeft & neighbourDown;
            BB9x8 emptyTile = ~OccupiedBB;
            // Works on the raw halves: a square is set when exactly three of its four sides are
            // blocked. The unmasked ~ on part2 can set bits above 71, and the final AND with
            // emptyTile, whose part2 is masked, clears them.
            BB9x8 occupiedNearCornerNotEmpty = new BB9x8(~neighbourRight.part1 & neighbourUp.part1 & neighbourLeft.part1 & neighbourDown.part1 |
                                                         neighbourRight.part1 & ~neighbourUp.part1 & neighbourLeft.part1 & neighbourDown.part1 |
                                                         neighbourRight.part1 & neighbourUp.part1 & ~neighbourLeft.part1 & neighbourDown.part1 |
                                                         neighbourRight.part1 & neighbourUp.part1 & neighbourLeft.part1 & ~neighbourDown.part1
                                                         , ~neighbourRight.part2 & neighbourUp.part2 & neighbourLeft.part2 & neighbourDown.part2 |
                                                           neighbourRight.part2 & ~neighbourUp.part2 & neighbourLeft.part2 & neighbourDown.part2 |
                                                           neighbourRight.part2 & neighbourUp.part2 & ~neighbourLeft.part2 & neighbourDown.part2 |
                                                           neighbourRight.part2 & neighbourUp.part2 & neighbourLeft.part2 & ~neighbourDown.part2);
            // Returns empty squares with three or four blocked sides. Example: empty (4, 0) with
            // (3, 0) and (5, 0) occupied and (4, 1) empty has its left, right and bottom edge
            // blocked, so it is included.
            return (emptyTile & (corners | occupiedNearCornerNotEmpty));
        }


    }

}
