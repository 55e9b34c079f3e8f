/*
 * Builds the fixed setup data of a game from hard-coded tables. It produces a dictionary of pieces
 * keyed by integer id, and three colour lists of ids in which a repeated id stands for one more
 * copy of that piece. It also produces a chosen subset of twelve forest-floor layouts. Every id in
 * the green, yellow and red lists is a key of the dictionary that CreateAllPieces returns, so a
 * list entry can be resolved to its Piece through that dictionary. CreateForestFloors decides
 * which layout ids take part, either at random or by keeping the lowest ones, and passes each id
 * to CreateFlowerbeds, which fills in that layout's berries, nuts, mushrooms and feather. No state
 * is kept between calls, and every call builds new objects.
 */
using garvoVo.Logic.INS.Model;
using garvoVo.BaseLogic.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace garvoVo.Logic.INS.Controller
{
    /// <summary>
    /// Holds no fields, so its methods can be called in any order and any number of times without
    /// affecting one another.
    /// </summary>
    public static class GameComponentsCreator
    {
        /// <summary>
        /// Creates the set of all pieces in the game. NOTE: Only one piece per ID. 
        /// </summary>
        public static Dictionary<int, Piece> CreateAllPieces()
        {
            // Entries are written with the indexer, so a key written twice would silently keep
            // only its last Piece; every key below is written once.
            Dictionary<int, Piece> result = new Dictionary<int, Piece>();

            // Each Piece gets two lists: the cells of its shape as offsets, always led by (0, 0),
            // and a second list holding exactly one of those cells, or nothing for ids 61 to 68.
            // Ids 31 and 32 share the same three-cell shape and differ only in that chosen cell,
            // and 33 and 34 do the same with another shape.
            result[31] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(-1, 0), new Coordinate(1, 0) }, new List<Coordinate>() { new Coordinate(-1, 0)} );
            result[32] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(-1, 0), new Coordinate(1, 0) }, new List<Coordinate>() { new Coordinate(0, 0) });
            result[33] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(-1, 0), new Coordinate(0, -1)}, new List<Coordinate>() { new Coordinate(0, -1) });
            result[34] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(-1, 0), new Coordinate(0, -1) }, new List<Coordinate>() { new Coordinate(0, 0) });

            // For ids 31 to 529 the leading digit equals the number of cells and the digits after
            // it count up within that size, so 410 is the tenth four-cell entry (41 to 49, then
            // 410) and 529 the twenty-ninth five-cell entry.
            result[41] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(-1, 0), new Coordinate(1, 0), new Coordinate(2, 0) }, new List<Coordinate>() { new Coordinate(-1, 0) });
            result[42] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(-1, 0), new Coordinate(1, 0), new Coordinate(2, 0) }, new List<Coordinate>() { new Coordinate(0, 0) });
            // 43 and 44 share one shape and differ only in their chosen cell, (-1, -1) against (0,
            // -1).
            result[43] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(-1, -1), new Coordinate(0, -1), new Coordinate(1, 0)}, new List<Coordinate>() { new Coordinate(-1, -1) });
            result[44] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(-1, -1), new Coordinate(0, -1), new Coordinate(1, 0) }, new List<Coordinate>() { new Coordinate(0, -1) });
            // 45 to 47 reuse one four-cell shape with three different chosen cells, and 49 to 412
            // below reuse another with four.
            result[45] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(0, 1), new Coordinate(-1, 0), new Coordinate(0, -1) }, new List<Coordinate>() { new Coordinate(0, -1) });
            result[46] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(0, 1), new Coordinate(-1, 0), new Coordinate(0, -1) }, new List<Coordinate>() { new Coordinate(-1, 0)});
            result[47] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(0, 1), new Coordinate(-1, 0), new Coordinate(0, -1) }, new List<Coordinate>() { new Coordinate(0, 0) });
            result[48] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(0, 1), new Coordinate(1, 0), new Coordinate(1, 1) }, new List<Coordinate>() { new Coordinate(0, 0) });
            result[49] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(-1, 0), new Coordinate(0, -1), new Coordinate(0, -2) }, new List<Coordinate>() { new Coordinate(0, -2) });
            result[410] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(-1, 0), new Coordinate(0, -1), new Coordinate(0, -2) }, new List<Coordinate>() { new Coordinate(-1, 0)});
            result[411] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(-1, 0), new Coordinate(0, -1), new Coordinate(0, -2) }, new List<Coordinate>() { new Coordinate(0, 0) });
            result[412] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(-1, 0), new Coordinate(0, -1), new Coordinate(0, -2) }, new List<Coordinate>() { new Coordinate(0, -1) });

            // 51 to 53 share one five-cell shape and 54 to 55 another; the two shapes differ only
            // in their last cell, (0, 1) against (0, -2).
            result[51] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(2, 0), new Coordinate(0, 1), new Coordinate(0, -1)}, new List<Coordinate>() { new Coordinate(2, 0) });
            result[52] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(2, 0), new Coordinate(0, 1), new Coordinate(0, -1) }, new List<Coordinate>() { new Coordinate(1, 0) });
            result[53] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(2, 0), new Coordinate(0, 1), new Coordinate(0, -1) }, new List<Coordinate>() { new Coordinate(0, 1) });
            result[54] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(2, 0), new Coordinate(0, -1), new Coordinate(0, -2) }, new List<Coordinate>() { new Coordinate(0, -2) });
            result[55] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(2, 0), new Coordinate(0, -1), new Coordinate(0, -2) }, new List<Coordinate>() { new Coordinate(0, -1) });

            // 56 to 59 keep one shape and pick each of its four non-origin cells in turn.
            result[56] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(-1, 0), new Coordinate(-2, 0), new Coordinate(0, 1) }, new List<Coordinate>() { new Coordinate(0, 1) });
            result[57] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(-1, 0), new Coordinate(-2, 0), new Coordinate(0, 1) }, new List<Coordinate>() { new Coordinate(-1, 0)});
            result[58] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(-1, 0), new Coordinate(-2, 0), new Coordinate(0, 1) }, new List<Coordinate>() { new Coordinate(-2, 0) });
            result[59] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(-1, 0), new Coordinate(-2, 0), new Coordinate(0, 1) }, new List<Coordinate>() { new Coordinate(1, 0) });

            // From 510 on, ids come in runs that share a shape: 511–513, 514–515, 516–518,
            // 519–521, 522–523, 524–525 and 526–529, with 510 alone. The runs 524–525 and 526–529
            // differ only in one cell, (-1, 1) against (-1, 0).
            result[510] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(-1, 0), new Coordinate(0, -1), new Coordinate(0, 1) }, new List<Coordinate>() { new Coordinate(0, -1) });
            result[511] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(2, 0), new Coordinate(0, 1), new Coordinate(-1, 1) }, new List<Coordinate>() { new Coordinate(0,1) });
            result[512] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(2, 0), new Coordinate(0, 1), new Coordinate(-1, 1) }, new List<Coordinate>() { new Coordinate(-1,1) });
            result[513] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(2, 0), new Coordinate(0, 1), new Coordinate(-1, 1) }, new List<Coordinate>() { new Coordinate(2,0) });
            result[514] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(-1, 0), new Coordinate(1, 1), new Coordinate(-1, 1) }, new List<Coordinate>() { new Coordinate(-1,1) });
            result[515] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(-1, 0), new Coordinate(1, 1), new Coordinate(-1, 1) }, new List<Coordinate>() { new Coordinate(-1,0) });
            result[516] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(-1, 0), new Coordinate(1, -1), new Coordinate(-1, 1) }, new List<Coordinate>() { new Coordinate(0,0) });
            result[517] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(-1, 0), new Coordinate(1, -1), new Coordinate(-1, 1) }, new List<Coordinate>() { new Coordinate(1,-1) });
            result[518] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(-1, 0), new Coordinate(1, -1), new Coordinate(-1, 1) }, new List<Coordinate>() { new Coordinate(-1,0) });
            result[519] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(-1, 0), new Coordinate(-2, 0), new Coordinate(-3, 0), new Coordinate(0, 1) }, new List<Coordinate>() { new Coordinate(-3,0) });
            result[520] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(-1, 0), new Coordinate(-2, 0), new Coordinate(-3, 0), new Coordinate(0, 1) }, new List<Coordinate>() { new Coordinate(-2,0) });
            result[521] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(-1, 0), new Coordinate(-2, 0), new Coordinate(-3, 0), new Coordinate(0, 1) }, new List<Coordinate>() { new Coordinate(0,1) });
            result[522] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(2, 0), new Coordinate(0, 1), new Coordinate(1, 1) }, new List<Coordinate>() { new Coordinate(1,1) });
            result[523] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(2, 0), new Coordinate(0, 1), new Coordinate(1, 1) }, new List<Coordinate>() { new Coordinate(2,0) });
            result[524] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(1, -1), new Coordinate(0, 1), new Coordinate(-1, 1)}, new List<Coordinate>() { new Coordinate(0,1) });
            result[525] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(1, -1), new Coordinate(0, 1), new Coordinate(-1, 1)}, new List<Coordinate>() { new Coordinate(-1,1) });
            result[526] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(1, -1), new Coordinate(0, 1), new Coordinate(-1, 0)}, new List<Coordinate>() { new Coordinate(1,-1) });
            result[527] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(1, -1), new Coordinate(0, 1), new Coordinate(-1, 0)}, new List<Coordinate>() { new Coordinate(0, 0) });
            result[528] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(1, -1), new Coordinate(0, 1), new Coordinate(-1, 0)}, new List<Coordinate>() { new Coordinate(0, 1) });
            result[529] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(1, -1), new Coordinate(0, 1), new Coordinate(-1, 0)}, new List<Coordinate>() { new Coordinate(-1,0) });


            // Ids 61 to 68 pass an empty second list, and their cell counts (three, four, or one
            // for 68) do not follow the leading-digit rule; none of them appears in the green,
            // yellow or red lists below.
            result[61] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(0, -1)}, new List<Coordinate>());
            result[62] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(-1, 0)}, new List<Coordinate>());
            result[63] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(-1, 0), new Coordinate(2,0)}, new List<Coordinate>());
            result[64] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(0, -1), new Coordinate(0, -2), new Coordinate(-1, 0)}, new List<Coordinate>());
            result[65] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(0, 1), new Coordinate(-1, 1)}, new List<Coordinate>());
            result[66] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(-1, 0), new Coordinate(1, 0), new Coordinate(0, -1)}, new List<Coordinate>());
            result[67] = new Piece(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(1, 0), new Coordinate(0, 1), new Coordinate(1, 1)}, new List<Coordinate>());
            result[68] = new Piece(new List<Coordinate>() { new Coordinate(0, 0) }, new List<Coordinate>());

            // Runs after all entries are in place so that each Piece's ID equals its dictionary
            // key, which means a new entry needs only its line above and no separate ID
            // assignment. Setting ID on the stored objects during enumeration is allowed because
            // no key is added or removed.
            foreach (var item in result)
	        {
		        item.Value.ID = item.Key;
	        }
            // Every call constructs new Piece and list objects, so two calls never hand out the
            // same Piece.
            return result;
        }

        /// <summary>
        /// Creates a list of ids for the green pieces to be used for the green teams pile.
        /// </summary>
        public static List<int> AllGreenPieces()
        {
            // Seventeen ids in all (5 + 3 + 5 + 4), each repeat standing for one more copy; only
            // the three-cell ids 31 to 34 appear.
            return new List<int>() {31, 31, 31, 31, 31, //5 times
                                    32, 32, 32, //3 times
                                    33, 33, 33, 33, 33, //5 times
                                    34, 34, 34, 34}; //4 times
        }

        /// <summary>
        /// Creates a list of ids for the yellow pieces to be used for the yellow teams pile.
        /// </summary>
        public static List<int> AllYellowPieces()
        {
            // Twenty-eight ids in all (3 + 2 + 4 + 3 + 2 + 2 + 2 + 4 + 2 + 2 + 1 + 1), drawn only
            // from the four-cell ids 41 to 412.
            return new List<int>() {41, 41, 41, //3 times
                                    42, 42, //2 times
                                    43, 43, 43, 43, //4 times
                                    44, 44, 44, //3 times
                                    45, 45, //2 times
                                    46, 46, //2 times
                                    47, 47, //2 times
                                    48, 48, 48, 48, //4 times
                                    49, 49, //2 times
                                    410, 410, //2 times
                                    411, //1 times
                                    412}; //1 times;
        }

        /// <summary>
        /// Returns the ids for the red team's pile in the same form as the green and yellow lists.
        /// </summary>
        public static List<int> AllRedPieces()
        {
            // Lists each of the twenty-nine five-cell ids 51 to 529 exactly once in ascending
            // order, so unlike the green and yellow lists it has no repeats.
            return new List<int>() {51, //1 time
                                    52, //1 times
                                    53, //1 times
                                    54, //1 times
                                    55, //1 times
                                    56, //1 times
                                    57, //1 times
                                    58, //1 times
                                    59, //1 times
                                    510, //1 times
                                    511, //1 times
                                    512, //1 times
                                    513, //1 times
                                    514, //1 times
                                    515, //1 times
                                    516, //1 times
                                    517, //1 times
                                    518, //1 times
                                    519, //1 times
                                    520, //1 times
                                    521, //1 times
                                    522, //1 times
                                    523, //1 times
                                    524, //1 times
                                    525, //1 times
                                    526, //1 times
                                    527, //1 times
                                    528, //1 times
                                    529}; //1 times;
        }

        /// <summary>
        /// Returns amount forest floors keyed by layout ids from 1 to 12. With a random source the
        /// kept ids are picked at random; without one the result holds ids 1 through amount. An
        /// amount of 12 or more gives all twelve floors, and zero gives an empty dictionary.
        /// </summary>
        public static Dictionary<int, ForestFloor> CreateForestFloors(int amount, CoreClrRandom random = null)
        {
            //Create all forestfloor ids in list.
            List<int> nIds = new List<int>() {1,2,3,4,5,6,7,8,9,10,11,12};
            // Number of ids to drop: for amount 5 this is 7, and for an amount above 12 it is
            // negative, so the random loop below does not run.
            int d = 12 - amount;
            // Choosing the branch by whether random is null makes a call without a random source
            // give the same floors every time.
            if (random != null)
            {
                // Each pass removes the entry at the index random.Next returns for the current
                // count, so the list shrinks by one per pass and the bound shrinks with it. For
                // amount 10, two passes run, the first over 12 entries and the second over 11.
                // RemoveAt keeps the rest in order, so the kept ids stay ascending.
                for (int i = 0; i < d; i++)
	            {
                    nIds.RemoveAt(random.Next(nIds.Count));
	            }
            }
            else
            {
                // Walks from the last index down to amount so that indices not yet visited stay
                // valid as items go; for amount 4 it removes indices 11 down to 4 and leaves [1,
                // 2, 3, 4]. An amount below zero drives the loop on to RemoveAt(-1), which List
                // rejects with an ArgumentOutOfRangeException.
                for (int i = nIds.Count - 1; i >= amount; i--)
                {
                    nIds.RemoveAt(i);
                }
            }

            // Keys are the surviving ids, so a floor can be looked up by its layout number; nIds
            // holds no duplicates, so no entry is overwritten.
            Dictionary<int, ForestFloor> result = new Dictionary<int, ForestFloor>();
            foreach (var item in nIds)
            {
                // nIds only ever holds values from 1 to 12, so each id passed here matches a case
                // of the switch in CreateFlowerbeds.
                result[item] = CreateFlowerbeds(item);
            }

            return result;
        }

        /// <summary>
        /// Builds the ForestFloor for one layout id. The occupied, hole and treasure boards start
        /// as parameterless BB9x8 objects, and the switch fills the four item boards from that
        /// layout's table. Every layout from 1 to 12 places ten berries, seven nuts, three
        /// mushrooms and one feather, with each Coordinate's first value between 0 and 8 and second
        /// value between 0 and 7. An id outside 1–12 matches no case, so the item boards keep
        /// ForestFloor's own initial values.
        /// </summary>
        private static ForestFloor CreateFlowerbeds(int id)
        {
            ForestFloor result = new ForestFloor();
            result.Id = id;

            // Both tuple lists start empty and belong to this floor alone, so later additions to
            // one floor never show up on another.
            result.AnimalTuples = new List<PieceCoordinateTuple>();
            result.PieceTuples = new List<PieceCoordinateTuple>();
            result.OccupiedBB = new BB9x8();


            // The open-hole, covered-hole and visible-treasure boards are built without
            // coordinates, while the item boards below get coordinate lists.
            result.OpenholesBB = new BB9x8();
            result.CoveredholesBB = new BB9x8();
            result.VisibleTreasuresBB = new BB9x8();
            // Each case sets the same four boards. A new layout needs a case that sets all four,
            // and the 1-to-12 id list in CreateForestFloors must also grow, since otherwise the
            // new id is never passed here.
            switch (id)
	        {
		        case 1:

                    // Ten berry positions here include a 2×2 block with first values 4–5 and
                    // second values 1–2.
                    result.BerriesBB = new BB9x8(new List<Coordinate>() { new Coordinate(4 ,1), new Coordinate(5, 1), new Coordinate(4, 2), new Coordinate(5, 2), new Coordinate(0, 4), new Coordinate(1, 4), new Coordinate(2, 6), new Coordinate(6, 6), new Coordinate(7, 6), new Coordinate(2, 7)});
                    result.NutsBB = new BB9x8(new List<Coordinate>() { new Coordinate(1, 0), new Coordinate(6, 1), new Coordinate(6, 2), new Coordinate(2, 5), new Coordinate(4, 5), new Coordinate(5, 7), new Coordinate(6, 7) });
                    result.MushroomsBB = new BB9x8(new List<Coordinate>() { new Coordinate(0, 0), new Coordinate(3, 4), new Coordinate(6, 4) });
                    // The feather board holds a single coordinate in every layout.
                    result.FeathersBB = new BB9x8(new List<Coordinate>() { new Coordinate(0, 3) });

			        break;
                case 2:
                    result.BerriesBB = new BB9x8(new List<Coordinate>() { new Coordinate(5, 1), new Coordinate(6, 1), new Coordinate(8, 2), new Coordinate(1, 3), new Coordinate(0, 4), new Coordinate(1, 4), new Coordinate(6, 4), new Coordinate(6, 5), new Coordinate(6, 6), new Coordinate(3, 7)});
                    result.NutsBB = new BB9x8(new List<Coordinate>() { new Coordinate(8, 0), new Coordinate(3, 1), new Coordinate(2, 2), new Coordinate(5, 5), new Coordinate(7, 5), new Coordinate(1, 6), new Coordinate(2 ,6)});
                    // Three mushrooms here as in every case; the item counts are equal across
                    // layouts, so whichever floors are chosen, each offers the same number of each
                    // item.
                    result.MushroomsBB = new BB9x8(new List<Coordinate>() { new Coordinate(1, 1), new Coordinate(4, 2), new Coordinate(3, 4)});
                    result.FeathersBB = new BB9x8(new List<Coordinate>() { new Coordinate(7, 2) });

                    break;
                case 3:
                    result.BerriesBB = new BB9x8(new List<Coordinate>() { new Coordinate(2, 2), new Coordinate(3, 2), new Coordinate(7, 2), new Coordinate(8, 2), new Coordinate(8, 3), new Coordinate(6, 5), new Coordinate(0, 6), new Coordinate(1, 6), new Coordinate(2, 6), new Coordinate(6, 6) });
                    result.NutsBB = new BB9x8(new List<Coordinate>() { new Coordinate(0, 2), new Coordinate(5, 2), new Coordinate(0, 3), new Coordinate(0, 4), new Coordinate(3, 5), new Coordinate(4, 5), new Coordinate(8, 7) });
                    result.MushroomsBB = new BB9x8(new List<Coordinate>() { new Coordinate(5, 0), new Coordinate(7, 0), new Coordinate(2, 4)});
                    result.FeathersBB = new BB9x8(new List<Coordinate>() { new Coordinate(8, 5) }); 

			        break;
                case 4:
                    result.BerriesBB = new BB9x8(new List<Coordinate>() { new Coordinate( 5, 1), new Coordinate( 6, 1), new Coordinate( 7, 1), new Coordinate( 1, 2), new Coordinate( 2, 4), new Coordinate( 3, 4), new Coordinate( 2, 6), new Coordinate( 7, 6), new Coordinate( 8, 6), new Coordinate( 7, 7) });
                    result.NutsBB = new BB9x8(new List<Coordinate>() { new Coordinate( 3, 0), new Coordinate( 3, 1), new Coordinate( 6, 3), new Coordinate( 8, 3), new Coordinate( 2, 5), new Coordinate( 1, 6), new Coordinate( 3, 6)});
                    result.MushroomsBB = new BB9x8(new List<Coordinate>() { new Coordinate(1, 1), new Coordinate(6, 4), new Coordinate(5, 6) });
                    result.FeathersBB = new BB9x8(new List<Coordinate>() { new Coordinate(4, 3) });

			        break;
                case 5:
                    result.BerriesBB = new BB9x8(new List<Coordinate>() { new Coordinate( 8, 0), new Coordinate( 4, 1), new Coordinate( 1, 3), new Coordinate( 2, 3), new Coordinate( 0, 5), new Coordinate( 2, 5), new Coordinate( 7, 6), new Coordinate( 8, 6), new Coordinate( 4, 7), new Coordinate( 7, 7) });
                    result.NutsBB = new BB9x8(new List<Coordinate>() { new Coordinate( 5, 0), new Coordinate( 6, 0), new Coordinate( 2, 2), new Coordinate( 3, 2), new Coordinate( 3, 3), new Coordinate( 7, 3), new Coordinate(1, 5) });
                    result.MushroomsBB = new BB9x8(new List<Coordinate>() { new Coordinate( 6, 2), new Coordinate( 6, 5), new Coordinate( 5, 7) });
                    result.FeathersBB = new BB9x8(new List<Coordinate>() { new Coordinate( 8 , 7) }); 

			        break;
                case 6:
                    result.BerriesBB = new BB9x8(new List<Coordinate>() { new Coordinate( 4, 0), new Coordinate( 5, 0), new Coordinate( 1, 1), new Coordinate( 2, 1), new Coordinate( 7, 2), new Coordinate( 3, 3), new Coordinate( 7, 3), new Coordinate( 2, 4), new Coordinate( 3, 6), new Coordinate( 4, 6) });
                    result.NutsBB = new BB9x8(new List<Coordinate>() { new Coordinate( 7, 0), new Coordinate( 6, 1), new Coordinate( 0, 5), new Coordinate( 1, 5), new Coordinate( 6, 6), new Coordinate( 7, 6), new Coordinate(3, 7) });
                    result.MushroomsBB = new BB9x8(new List<Coordinate>() { new Coordinate( 2, 3), new Coordinate( 3, 4), new Coordinate( 8, 4) });
                    result.FeathersBB = new BB9x8(new List<Coordinate>() { new Coordinate( 4, 2) }); 

			        break;
                case 7:
                    result.BerriesBB = new BB9x8(new List<Coordinate>() { new Coordinate( 0, 1), new Coordinate( 1, 1), new Coordinate( 2, 1), new Coordinate( 6, 1), new Coordinate( 5, 3), new Coordinate( 5, 4), new Coordinate( 6, 5), new Coordinate( 7, 5), new Coordinate( 1, 7), new Coordinate( 4, 7) });
                    result.NutsBB = new BB9x8(new List<Coordinate>() { new Coordinate( 1, 0), new Coordinate( 5, 1), new Coordinate( 8, 2), new Coordinate( 7, 3), new Coordinate( 8, 3), new Coordinate( 3, 5), new Coordinate(3, 6) });
                    result.MushroomsBB = new BB9x8(new List<Coordinate>() { new Coordinate( 3, 2), new Coordinate( 0, 3), new Coordinate( 8, 5) });
                    result.FeathersBB = new BB9x8(new List<Coordinate>() { new Coordinate( 2, 4) }); 

			        break;
                case 8:
                    // Five of the ten berries here form an unbroken run, with first values 4 to 8
                    // and second value 7.
                    result.BerriesBB = new BB9x8(new List<Coordinate>() { new Coordinate( 6, 1), new Coordinate( 7, 1), new Coordinate( 2, 2), new Coordinate( 2, 3), new Coordinate( 3, 3), new Coordinate( 4, 7), new Coordinate( 5, 7), new Coordinate( 6, 7), new Coordinate( 7, 7), new Coordinate( 8, 7) });
                    result.NutsBB = new BB9x8(new List<Coordinate>() { new Coordinate( 0, 0), new Coordinate( 5, 3), new Coordinate( 6, 3), new Coordinate( 1, 4), new Coordinate( 5, 4), new Coordinate( 6, 4), new Coordinate( 7 , 6) });
                    result.MushroomsBB = new BB9x8(new List<Coordinate>() { new Coordinate( 1, 0), new Coordinate( 3, 0), new Coordinate( 1, 6) });
                    result.FeathersBB = new BB9x8(new List<Coordinate>() { new Coordinate( 3, 5) }); 

			        break;
                case 9:
                    result.BerriesBB = new BB9x8(new List<Coordinate>() { new Coordinate( 6, 2), new Coordinate( 7, 2), new Coordinate( 2, 3), new Coordinate( 3, 3), new Coordinate( 3, 4), new Coordinate( 8, 5), new Coordinate( 5, 6), new Coordinate( 2, 7), new Coordinate( 5, 7), new Coordinate( 6, 7) });
                    // The first four nuts form a 2×2 block at first and second values 0 and 1.
                    result.NutsBB = new BB9x8(new List<Coordinate>() { new Coordinate( 0, 0), new Coordinate( 1, 0), new Coordinate( 0, 1), new Coordinate( 1, 1), new Coordinate( 7, 3), new Coordinate( 7 , 4), new Coordinate(1, 5) });
                    result.MushroomsBB = new BB9x8(new List<Coordinate>() { new Coordinate( 5, 1), new Coordinate( 5, 4), new Coordinate( 3, 6) });
                    result.FeathersBB = new BB9x8(new List<Coordinate>() { new Coordinate( 1, 7) }); 

			        break;
                case 10:
                    result.BerriesBB = new BB9x8(new List<Coordinate>() { new Coordinate( 1, 1), new Coordinate( 2, 1), new Coordinate( 1, 2), new Coordinate( 7, 2), new Coordinate( 8, 2), new Coordinate( 3, 3), new Coordinate( 8, 3), new Coordinate( 1, 6), new Coordinate( 5, 6), new Coordinate( 1, 7) });
                    result.NutsBB = new BB9x8(new List<Coordinate>() { new Coordinate( 7, 1), new Coordinate( 0, 2), new Coordinate( 4, 2), new Coordinate( 5, 3), new Coordinate( 2, 6), new Coordinate( 8, 6), new Coordinate(2, 7) });
                    result.MushroomsBB = new BB9x8(new List<Coordinate>() { new Coordinate( 2, 3), new Coordinate( 4, 4), new Coordinate( 6, 6) });
                    result.FeathersBB = new BB9x8(new List<Coordinate>() { new Coordinate( 8, 0) }); 

			        break;
                case 11:
                    result.BerriesBB = new BB9x8(new List<Coordinate>() { new Coordinate(8, 0), new Coordinate(1, 1), new Coordinate(4, 1), new Coordinate(1, 2), new Coordinate(4, 2), new Coordinate(3, 4), new Coordinate(6, 4), new Coordinate(6, 5), new Coordinate(1, 7), new Coordinate(4, 7)});
                    result.NutsBB = new BB9x8(new List<Coordinate>() { new Coordinate(3, 0), new Coordinate(3, 1), new Coordinate(8, 2), new Coordinate(7, 4), new Coordinate(2, 6), new Coordinate(3, 6), new Coordinate(7, 6) });
                    result.MushroomsBB = new BB9x8(new List<Coordinate>() { new Coordinate(6, 2), new Coordinate(0, 3), new Coordinate(5, 4)});
                    result.FeathersBB = new BB9x8(new List<Coordinate>() { new Coordinate(0, 5) }); 

			        break;
                case 12:
                    // Last layout; no default case follows, so any other id leaves the item boards
                    // untouched.
                    result.BerriesBB = new BB9x8(new List<Coordinate>() { new Coordinate( 0, 0), new Coordinate( 1, 0), new Coordinate( 8, 0), new Coordinate( 6, 2), new Coordinate( 3, 3), new Coordinate( 2, 4), new Coordinate( 1, 5), new Coordinate( 2, 5), new Coordinate( 6, 6), new Coordinate( 7, 6)});
                    result.NutsBB = new BB9x8(new List<Coordinate>() { new Coordinate( 6, 1), new Coordinate( 5, 2), new Coordinate( 6, 3), new Coordinate( 6, 5), new Coordinate( 7, 5), new Coordinate( 3, 7), new Coordinate( 4, 7) });
                    result.MushroomsBB = new BB9x8(new List<Coordinate>() { new Coordinate( 3, 1), new Coordinate( 1, 2), new Coordinate( 1, 7)});
                    result.FeathersBB = new BB9x8(new List<Coordinate>() { new Coordinate( 3, 4) }); 

			        break;
	        }            

            // Returns the floor built in this call; none of its boards or lists is shared with any
            // other floor, since each one is created here.
            return result;
        }
    }
}
