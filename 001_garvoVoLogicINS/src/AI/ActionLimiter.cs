/*
 * Keeps per-turn state that BaseINSAI.GetAllPlayerTurnActions reads to prune the actions it
 * generates. Update decodes one packed move code by its low three bits and clears or sets fields
 * to match. Those fields are the treasure exchanges made so far, a block that later squirrel
 * placements are confined to, and a bag position below which pieces are skipped. ValueCopy copies
 * state from one limiter into another that already exists.
 */
using System;
using garvoVo.Logic.INS.Model;

namespace garvoVo.Logic.INS.AI
{
    public class ActionLimiter
    {
        /// <summary>
        /// A value of -1 means no restriction. Otherwise the action generator offers squirrel
        /// placements only in this block and skips piece, animal, exchange and refill actions.
        /// </summary>
        public int onlySquirrelInBlock;
        public bool anyPriorConversions;
        /// <summary>
        /// Each source treasure has three slots, one for each other treasure, in B, N, M, F order,
        /// so no slot maps a treasure to itself.
        /// </summary>
        public bool[] priorConversions; // B->N, B->M, B->F, N->B, N->M, N->F, M->B, M->N, M->F, F->B, F->N, F->M
        /// <summary>
        /// Zero means unset. Piece placement generation starts its bag loop here, and the generator
        /// sets it to 2 when the floor is empty.
        /// </summary>
        public int startingBagIndex;
        public enum CONVERSIONS
        {
            B2N = 0,
            B2M = 1,
            B2F = 2,
            N2B = 3,
            N2M = 4,
            N2F = 5,
            M2B = 6,
            M2N = 7,
            M2F = 8,
            F2B = 9,
            F2N = 10,
            F2M = 11
        };
        public ActionLimiter()
        {
            onlySquirrelInBlock = -1;
            priorConversions = new bool[12];
        }
        /// <summary>
        /// Copies into this instance's existing array, so `other`'s array is never shared and both
        /// arrays need at least 12 slots.
        /// </summary>
        public void ValueCopy(ActionLimiter other)
        {
            this.onlySquirrelInBlock = other.onlySquirrelInBlock;
            this.anyPriorConversions = other.anyPriorConversions;
            for (int x = 0; x < 12; x++)
            {
                this.priorConversions[x] = other.priorConversions[x];
            }
            this.startingBagIndex = other.startingBagIndex;
        }
        public void Update(Game game, uint move, Guid playerId)
        {
            // The codes are 1 end turn, 2 refill, 3 exchange, 4 animal, 5 squirrel and 6 piece.
            // Code 7 is the generator's error action and, like 4, changes no state here.
            uint identifier = move & 0x07;
            switch (identifier)
            {
                // Ending a turn restores the state the constructor gives.
                case 1:
                    onlySquirrelInBlock = -1;
                    anyPriorConversions = false;
                    for (int x = 0; x < 12; x++)
                    {
                        priorConversions[x] = false;
                    }
                    startingBagIndex = 0;
                    break;
                case 6: // piece placement
                    onlySquirrelInBlock = -1;
                    startingBagIndex = 0;
                    // Bits 22-24 carry the piece owner's play-order index. A value of 7 marks a
                    // forest-path piece, so it never matches the player's index and takes this
                    // branch.
                    if (((move >> 22) & 0x07) != game.PlayerGuidsSorted.IndexOf(playerId))
                    { // piece taken from someone else
                        anyPriorConversions = priorConversions[(int)CONVERSIONS.F2M] =
                            priorConversions[(int)CONVERSIONS.N2M] =
                            priorConversions[(int)CONVERSIONS.B2M] = false;
                        break;
                    }
                    if (game.Placed > 0)
                    {
                        anyPriorConversions = priorConversions[(int)CONVERSIONS.M2F] =
                            priorConversions[(int)CONVERSIONS.N2F] =
                            priorConversions[(int)CONVERSIONS.B2F] = false;
                    }
                    break;
                case 2: // refill action

                    onlySquirrelInBlock = -1;
                    anyPriorConversions = priorConversions[(int)CONVERSIONS.F2B] =
                        priorConversions[(int)CONVERSIONS.M2B] =
                        priorConversions[(int)CONVERSIONS.N2B] = false;
                    // The bag count is recorded only when the index is unset or the floor is
                    // empty. Otherwise the earlier starting point is kept.
                    if (startingBagIndex == 0 || game.AllForestFloors[game.Players[playerId].BoardId].OccupiedBB == BB9x8.EMPTY)
                    {
                        startingBagIndex = game.Players[playerId].PiecesInBag.Count;
                    }
                    break;
                case 3: // treasure conversion
                    anyPriorConversions = true;
                    // Bits 3-4 hold the treasure given and bits 5-6 the treasure received. For
                    // example 59 = 3 | 3<<3 | 1<<5 gives a feather for a nut.
                    int fromTreasure = (int)((move >> 3) & 0x03);
                    int toTreasure = (int)((move >> 5) & 0x03);
                    // This maps a (from, to) pair onto the 12-slot priorConversions layout,
                    // skipping the diagonal. For example from N(1) to M(2) gives 1*3 + 2 - 1
                    // = 4, which is slot N2M.
                    int converter = fromTreasure * 3 + toTreasure - (toTreasure > fromTreasure ? 1 : 0);
                    priorConversions[converter] = true; // any possible actions that include this treasure conversion will be squat with
                    break;
                case 5: 
                        if (((move >> 11) & 0x01) == 1 && game.GamePhase != GamePhase.LastRoundPhase)
                        { // is next to last action of the turn 
                            // Bits 12-18 hold the square index.
                            int squirrelLocation = (int)((move >> 12) & 0x7F);
                            int blockNum = BB9x8.blockNumber(squirrelLocation);
                            anyPriorConversions = priorConversions[(int)CONVERSIONS.F2N] = 
                                priorConversions[(int)CONVERSIONS.M2N] = 
                                priorConversions[(int)CONVERSIONS.B2N] = false;
                            // If the squirrel's square plus the occupied squares fill the whole
                            // block, nothing stays confined. Otherwise later squirrel actions are
                            // held to this block.
                            if ((((game.AllForestFloors[game.Players[playerId].BoardId].OccupiedBB & BB9x8.ALL3x6BLOCKS[blockNum])
                                | BB9x8.SINGLE_SQUARE[squirrelLocation])) == BB9x8.ALL3x6BLOCKS[blockNum])
                            { // the squirrel is the thing that filled up this block
                                this.onlySquirrelInBlock = -1;
                            }
                            else
                            {
                                this.onlySquirrelInBlock = blockNum;
                            }
                        }

                        break;
                case 4:
                case 7:
                    break;
                // Code 0 is the only value the 3-bit mask can yield that reaches this branch.
                default:
                    throw (new Exception("Unknown identifier"));
            }


        }
    }
}
