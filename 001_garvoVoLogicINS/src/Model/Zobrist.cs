/*
 * Builds tables of random 64-bit values from the game's generator and XORs entries into one key
 * that identifies a position. The key covers each player's placed pieces and animals by piece,
 * cell, orientation and flip, bag contents by slot, the four treasure counts, whose turn it is,
 * the MushroomUsed flag and the last-round phase. Because the values come from RandGenerator, the
 * tables depend on its state when the constructor runs. ActionToCode and CodeToAction pack AI
 * actions into a uint and back, using the bit-field constants at the end. ValueCopy copies tables
 * and key into an instance of the same shape.
 */
using System;
using garvoVo.BaseLogic.AI;
using garvoVo.Logic.INS.Model;
using garvoVo.Logic.INS.Model.Actions;

namespace garvoVo.Logic.INS.Model
{
    [Serializable]
    public class Zobrist
    {
        /// <summary>
        /// Set by refreshZobrist, ValueCopy or Game.SetZobristKey; nothing in this class updates it
        /// move by move.
        /// </summary>
        public ulong zobristKey;
        /// <summary>
        /// Maps a piece id to a dense index starting at 1, where 0 marks an id that is not a piece;
        /// indexToPieceId is the reverse map used when decoding action codes.
        /// </summary>
        public int[] pieceIdToIndex;
        public int[] indexToPieceId;

        /// <summary>
        /// Indexed by player position in PlayerGuidsSorted, piece index, cell X + 9 * Y (0 to 71),
        /// orientation 0 to 3 and flipped 0 or 1; piece index 0 has no tables.
        /// </summary>
        public ulong[][][][][] zobristPieceOnBoard;
        /// <summary>
        /// Indexed by player, piece index and bag slot 0 to 5.
        /// </summary>
        public ulong[][][] zobristPieceInBag;
        /// <summary>
        /// Indexed by player, treasure type 0 to 3 and treasure count modulo 16.
        /// </summary>
        public ulong[][][] zobristTreasures;
        public ulong[] zobristPlayerTurn;
        public ulong zobristInMushroom;
        public ulong zobristLastRound;

        public Zobrist(Game game)
        {
            int numPlayers = game.PlayerGuidsSorted.Count;
            int highestIndex = 0;
            // Returns the number of piece indices including the unused index 0; highestIndex comes
            // back as the highest piece id plus one.
            int numPieceTypes = CreatePieceIndicies(game, ref highestIndex);

            zobristPieceOnBoard = new ulong[numPlayers][][][][];
            zobristPieceInBag = new ulong[numPlayers][][];
            zobristTreasures = new ulong[numPlayers][][];
            zobristPlayerTurn = new ulong[numPlayers];
            // The order of Random64Bits calls decides which value lands in which table: these two
            // come first, then for each player the turn value, the board and bag values by piece,
            // then the treasures. Two constructions from generators in the same state give
            // identical tables.
            zobristInMushroom = Random64Bits(game);
            zobristLastRound = Random64Bits(game);

            for (int player = 0; player < numPlayers; ++player)
            {
                zobristPieceOnBoard[player] = new ulong[numPieceTypes][][][];
                zobristPieceInBag[player] = new ulong[numPieceTypes][];
                // Sized by piece count, but only entries 0 to 3 are filled below.
                zobristTreasures[player] = new ulong[numPieceTypes][];

                zobristPlayerTurn[player] = Random64Bits(game);

                // Walks piece ids, not indices, and skips ids with index 0; for ids 3 and 5,
                // highestIndex is 6 and tables are built for indices 1 and 2.
                for (int i = 1; i < highestIndex; ++i)
                {
                    int index = pieceIdToIndex[i];
                    if (index == 0)
                        continue;
                    // Each piece gets 72 cells times 4 orientations times 2 flip states, 576
                    // values per player.
                    zobristPieceOnBoard[player][index] = new ulong[72][][];
                    for (int pos = 0; pos < 72; ++pos)
                    {
                        zobristPieceOnBoard[player][index][pos] = new ulong[4][];
                        for (int orientation = 0; orientation < 4; ++orientation)
                        {
                            zobristPieceOnBoard[player][index][pos][orientation] = new ulong[2] { Random64Bits(game), Random64Bits(game) };
                        }
                    }
                    zobristPieceInBag[player][index] = new ulong[6];
                    for (int i2 = 0; i2 < 6; ++i2)
                    {
                        zobristPieceInBag[player][index][i2] = Random64Bits(game);
                    }
                }

                for (int i = 0; i < 4; ++i)
                {
                    // Sixteen values per treasure type match the & 15 in refreshZobrist.
                    zobristTreasures[player][i] = new ulong[16];
                    for (int i2 = 0; i2 < 16; ++i2)
                    {
                        zobristTreasures[player][i][i2] = Random64Bits(game);
                    }
                }

            }
        }

        /// <summary>
        /// Writes into zCopy's existing arrays, so zCopy must have the same players and piece
        /// indices, such as one built from the same game; the id-to-index maps are not copied.
        /// </summary>
        public void ValueCopy(Zobrist zCopy)
        {
            zCopy.zobristKey = zobristKey;
            for (int player = 0; player < zobristPieceOnBoard.Length; ++player)
            {
                // Starts at 1 because index 0 never has tables.
                for (int piece = 1; piece < zobristPieceOnBoard[player].Length; ++piece)
                {
                    if (zobristPieceOnBoard[player][piece] == null)
                        continue;
                    for (int pos = 0; pos < zobristPieceOnBoard[player][piece].Length; ++pos)
                    {
                        for (int orientation = 0; orientation < 4; ++orientation)
                        {
                            for (int flipped = 0; flipped < 2; ++flipped)
                            {
                                zCopy.zobristPieceOnBoard[player][piece][pos][orientation][flipped] = zobristPieceOnBoard[player][piece][pos][orientation][flipped];
                            }
                        }
                    }
                    for (int s = 0; s < 6; ++s)
                    {
                        zCopy.zobristPieceInBag[player][piece][s] = zobristPieceInBag[player][piece][s];
                    }
                }
                for (int t = 0; t < 4; ++t)
                {
                    for (int u = 0; u < 16; ++u)
                    {
                        zCopy.zobristTreasures[player][t][u] = zobristTreasures[player][t][u];
                    }

                }

                // The turn array is shared by reference rather than copied element by element.
                zCopy.zobristPlayerTurn = zobristPlayerTurn;
            }
            zCopy.zobristInMushroom = zobristInMushroom;
            zCopy.zobristLastRound = zobristLastRound;
        }

        private int CreatePieceIndicies(Game game, ref int highestPieceId)
        {
            highestPieceId = 0;
            foreach (int pieceId in game.GetAllPieces().Keys)
            {
                if (pieceId > highestPieceId)
                    highestPieceId = pieceId;
            }
            // Plus one, so the highest id is itself a valid index into pieceIdToIndex.
            ++highestPieceId;
            pieceIdToIndex = new int[highestPieceId];
            int nextIndex = 1;
            // Indices are handed out in the enumeration order of the piece dictionary.
            foreach (int pieceId in game.GetAllPieces().Keys)
            {
                if (pieceIdToIndex[pieceId] == 0)
                    pieceIdToIndex[pieceId] = nextIndex++;
            }
            indexToPieceId = new int[nextIndex];
            for (int i = 0; i < nextIndex; ++i)
            {
                // Array.IndexOf returns the first id holding index i; for ids 3 and 5 the map is
                // [0,0,0,1,0,2], so indexToPieceId becomes [0,3,5] and 3 is returned, with entry 0
                // the lowest id without an index.
                indexToPieceId[i] = Array.IndexOf(pieceIdToIndex, i);
            }
            return nextIndex;
        }

        private ulong Random64Bits(Game game)
        {
            // Each call draws eight bytes from the game's generator and reads them as a ulong in
            // the machine's byte order.
            byte[] bytes = new byte[8];
            game.RandGenerator.NextBytes(bytes);
            return BitConverter.ToUInt64(bytes, 0);
        }

        public void refreshZobrist(Game game)
        {
            // Rebuilds the key from scratch; XOR does not depend on order, so only the set of
            // features matters, and a feature XORed twice cancels out.
            zobristKey = 0;
            for (int player = 0; player < game.PlayerGuidsSorted.Count; ++player)
            {
                Player p = game.Players[game.PlayerGuidsSorted[player]];
                foreach (PieceCoordinateTuple tuple in game.AllForestFloors[p.BoardId].PieceTuples)
                {
                    // Cell index X + 9 * Y, for example X 4, Y 2 gives 22, the same layout as the
                    // board tables.
                    int pos = tuple.Coordinate.X + 9 * tuple.Coordinate.Y;
                    zobristKey ^= zobristPieceOnBoard[player][pieceIdToIndex[tuple.PieceId]][pos][tuple.Orientation][tuple.Flipped ? 1 : 0];
                }
                foreach (PieceCoordinateTuple tuple in game.AllForestFloors[p.BoardId].AnimalTuples)
                {
                    int pos = tuple.Coordinate.X + 9 * tuple.Coordinate.Y;
                    // Animals share the piece tables, so their ids must be keys of GetAllPieces;
                    // an id with index 0 has no table and this line throws.
                    zobristKey ^= zobristPieceOnBoard[player][pieceIdToIndex[tuple.PieceId]][pos][tuple.Orientation][tuple.Flipped ? 1 : 0];
                }
                for (int i = 0; i < p.PiecesInBag.Count; ++i)
                {
                    // Slot i selects the value, so the same piece in another bag position hashes
                    // differently; a bag may hold at most six pieces.
                    zobristKey ^= zobristPieceInBag[player][pieceIdToIndex[p.PiecesInBag[i]]][i];
                }
                for (int t = 0; t < 4; ++t)
                {
                    // Only the low four bits of the count are used, so counts 3 and 19 give the
                    // same value.
                    zobristKey ^= zobristTreasures[player][t][p.Treasures[t] & 15];
                }
                // Only the current player contributes a turn value.
                if (p.Id == game.CurrentPlayer)
                    zobristKey ^= zobristPlayerTurn[player];
            }
            if (game.MushroomUsed)
                zobristKey ^= zobristInMushroom;
            if (game.GamePhase == GamePhase.LastRoundPhase)
                zobristKey ^= zobristLastRound;
        }

        /// <summary>
        /// Packs an action into a uint: type in bits 0 to 2, then fields for its kind. Arguments
        /// must be an object array of boxed values in the order read here, and field values are not
        /// masked, so one too wide for its field spills into the next.
        /// </summary>
        public uint ActionToCode(Game game, AIActionHolder action)
        {
            uint actionPart;
            switch (action.ActionIdentifier)
            {
                case "EndTurn":
                    return END_TURN;
                case "RefillBag":
                    return REFILL_BAG;
                case "ExchangeTreasure":
                    // Exchange: from treasure in bits 3 to 4, to treasure in bits 5 to 6.
                    actionPart = EXCHANGE |
                        (uint)(int)((object[])action.Arguments)[0] << FROM_TREASURE_SHIFT |
                        (uint)(int)((object[])action.Arguments)[1] << TO_TREASURE_SHIFT;
                    return actionPart;
                case "PlaceAnimal":
                    // Arguments are animal id, orientation, flipped and coordinate.
                    uint flipped = ((bool)((object[])action.Arguments)[2]) ? (uint)1 : (uint)0;
                    // BB9x8.location gives the cell index stored in the 7-bit location field.
                    uint location = (uint)BB9x8.location((Coordinate)((object[])action.Arguments)[3]);
                    uint pieceIndex = (uint)pieceIdToIndex[(int)((object[])action.Arguments)[0]];
                    actionPart = PLACE_ANIMAL |
                        pieceIndex << SHORT_PIECE_INDEX_SHIFT |
                        location << LOCATION_SHIFT | flipped << FLIPPED_SHIFT |
                        (uint)(int)((object[])action.Arguments)[1] << ORIENT_SHIFT;
                    return actionPart;
                case "PlaceSquirrel":
                    // Arguments are coordinate and useNut; useNut takes bit 11, the bit
                    // PlaceAnimal and PlacePiece use for flipped.
                    uint useNut = ((bool)((object[])action.Arguments)[1]) ? (uint)1 : (uint)0;
                    uint location2 = (uint)BB9x8.location((Coordinate)((object[])action.Arguments)[0]);
                    actionPart = PLACE_SQUIRREL |
                        location2 << LOCATION_SHIFT |
                        useNut << USE_NUT_SHIFT;
                    return actionPart;
                case "PlacePiece":
                    uint flipped2 = ((bool)((object[])action.Arguments)[3]) ? (uint)1 : (uint)0;
                    // Arguments are piece id, bag index, orientation, flipped, coordinate and
                    // source player.
                    uint location3 = (uint)BB9x8.location((Coordinate)((object[])action.Arguments)[4]);
                    uint pieceIndex2 = (uint)pieceIdToIndex[(int)((object[])action.Arguments)[0]];
                    Guid fromPlayerId = (Guid)((object[])action.Arguments)[5];
                    // An empty Guid means the piece comes from the forest path and is encoded as
                    // player 7; otherwise the player's position in PlayerGuidsSorted is stored.
                    uint playerIndex = fromPlayerId == Guid.Empty ? FORREST_PATH : (uint)game.PlayerGuidsSorted.IndexOf(fromPlayerId);
                    // Example: type 6, piece index 2, orientation 1, not flipped, cell 22, bag
                    // slot 3, forest path gives 6 + 16 + 512 + 90112 + 1572864 + 29360128 =
                    // 31023638.
                    actionPart = PLACE_PIECE |
                        pieceIndex2 << SHORT_PIECE_INDEX_SHIFT |
                        location3 << LOCATION_SHIFT | flipped2 << FLIPPED_SHIFT |
                        (uint)(int)((object[])action.Arguments)[2] << ORIENT_SHIFT |
                        (uint)(int)((object[])action.Arguments)[1] << BAG_INDEX_SHIFT |
                        playerIndex << PLAYER_INDEX_SHIFT;
                    return actionPart;
                case "Resign": return RESIGN;
                default:
                    // Any other identifier throws.
                    throw new Exception("Unknown identifier");
            }
        }

        /// <summary>
        /// Reverses ActionToCode, rebuilding the argument arrays in the same order; the piece index
        /// is mapped back through indexToPieceId, and the game must list players in the same
        /// PlayerGuidsSorted order as when encoding.
        /// </summary>
        public AIActionHolder CodeToAction(Game game, uint code)
        {
            uint actionCode = code & MOVE_TYPE_MASK;
            switch (actionCode)
            {
                case END_TURN: return new AIActionHolder { ActionIdentifier = "EndTurn" };
                case REFILL_BAG: return new AIActionHolder { ActionIdentifier = "RefillBag" };
                case EXCHANGE:
                    // Both treasure fields are two bits wide.
                    int toTreasure = (int)(code >> TO_TREASURE_SHIFT) & (int)TO_TREASURE_MASK;
                    int fromTreasure = (int)(code >> FROM_TREASURE_SHIFT) & (int)FROM_TREASURE_MASK;
                    return new AIActionHolder
                    {
                        ActionIdentifier = "ExchangeTreasure",
                        Arguments = new object[] { fromTreasure, toTreasure },
                    };
                case PLACE_ANIMAL:
                    bool flipped = (((code >> FLIPPED_SHIFT) & FLIPPED_MASK) == 1);
                    int indexInAll = (int)(code >> SHORT_PIECE_INDEX_SHIFT) & (int)SHORT_PIECE_INDEX_MASK;
                    int pieceId = indexToPieceId[indexInAll];
                    int orientation = (int)(code >> ORIENT_SHIFT) & (int)ORIENT_MASK;
                    int location = (int)(code >> LOCATION_SHIFT) & (int)LOCATION_MASK;
                    return new AIActionHolder
                    {
                        ActionIdentifier = "PlaceAnimal",
                        Arguments = new object[] { pieceId, orientation, flipped, BB9x8.coordinateFromIndex(location) },
                    };
                case PLACE_SQUIRREL:
                    bool useNut = (((code >> USE_NUT_SHIFT) & USE_NUT_MASK) == 1);
                    int location2 = (int)(code >> LOCATION_SHIFT) & (int)LOCATION_MASK;
                    return new AIActionHolder
                    {
                        ActionIdentifier = "PlaceSquirrel",
                        Arguments = new object[] { BB9x8.coordinateFromIndex(location2), useNut },
                    };
                case PLACE_PIECE:
                    bool flipped2 = (((code >> FLIPPED_SHIFT) & FLIPPED_MASK) == 1);
                    int indexInAll2 = (int)(code >> SHORT_PIECE_INDEX_SHIFT) & (int)SHORT_PIECE_INDEX_MASK;
                    int pieceId2 = indexToPieceId[indexInAll2];
                    int bagIndex = (int)(code >> BAG_INDEX_SHIFT) & (int)BAG_INDEX_MASK;
                    int orientation2 = (int)(code >> ORIENT_SHIFT) & (int)ORIENT_MASK;
                    int location3 = (int)(code >> LOCATION_SHIFT) & (int)LOCATION_MASK;
                    int pIndex = (int)(code >> PLAYER_INDEX_SHIFT) & (int)PLAYER_INDEX_MASK;
                    // Player field 7 maps back to Guid.Empty, the forest path.
                    Guid fromPlayer = pIndex == FORREST_PATH ? Guid.Empty : game.PlayerGuidsSorted[pIndex];
                    return new AIActionHolder
                    {
                        ActionIdentifier = "PlacePiece",
                        Arguments = new object[] { pieceId2, bagIndex, orientation2, flipped2, BB9x8.coordinateFromIndex(location3), fromPlayer },
                    };
                case RESIGN: return new AIActionHolder { ActionIdentifier = "Resign" };
                default:
                    throw new Exception("Unknown identifier");
            }
        }

        /// <summary>
        /// The low three bits give the action type; 0 is not a valid type and CodeToAction throws
        /// on it.
        /// </summary>
        public const uint END_TURN = 1; // 001
        public const uint REFILL_BAG = 2; // 010
        public const uint EXCHANGE = 3; // 011
        public const uint PLACE_ANIMAL = 4;     // 100
        public const uint PLACE_SQUIRREL = 5;   // 101
        public const uint PLACE_PIECE = 6;      // 110
        public const uint RESIGN = 7;           // 111
        public const uint MOVE_TYPE_MASK = 7;

        public const int FROM_TREASURE_SHIFT = 3;
        public const uint FROM_TREASURE_MASK = 3;
        public const int TO_TREASURE_SHIFT = 5;
        public const uint TO_TREASURE_MASK = 3;

        /// <summary>
        /// The piece index uses bits 3 to 8, overlapping the exchange fields, which works because
        /// each code has only one type.
        /// </summary>
        public const int SHORT_PIECE_INDEX_SHIFT = 3;
        public const uint SHORT_PIECE_INDEX_MASK = 63; // 111111 - piece index
        public const int ORIENT_SHIFT = 9;
        public const uint ORIENT_MASK = 3;
        public const int FLIPPED_SHIFT = 11;
        public const uint FLIPPED_MASK = 1;
        public const int USE_NUT_SHIFT = 11;
        public const uint USE_NUT_MASK = 1;
        public const int LOCATION_SHIFT = 12;
        /// <summary>
        /// Seven bits hold 0 to 127, enough for the 72 cells.
        /// </summary>
        public const uint LOCATION_MASK = 127; // 1111111 = 72 - 1 = index
        public const int BAG_INDEX_SHIFT = 19;
        public const uint BAG_INDEX_MASK = 7; // 111 - bag index
        public const int PLAYER_INDEX_SHIFT = 22;
        public const uint PLAYER_INDEX_MASK = 7; // 111 - player index
        /// <summary>
        /// Reserved player index for the forest path, so player positions 0 to 6 can be encoded.
        /// </summary>
        public const uint FORREST_PATH = 7; // 111 - forrest  player index

    }
}
