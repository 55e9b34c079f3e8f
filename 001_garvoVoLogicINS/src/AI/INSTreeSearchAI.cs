/*
 * Picks a move for one player by iterative-deepening alpha-beta search on a copy of the game,
 * scoring positions with weighted board, hand, bag and turn-state features. TreeSearch has two
 * roles chosen by game.Copy. On the live game it copies the state and runs depths from MIN_DEPTH
 * towards MAX_DEPTH, then plays the first entry of bestMoveChain. On the copy it acts as one
 * search node: it probes the hash, evaluates leaves or hands the ordered moves to
 * SearchThroughMoves, which plays, scores and undoes each one. The nested calls share window,
 * depth, score, killer, hash and limiter state in instance fields, so each node must restore them
 * before it returns. Weights come from three static parameter sets that every evaluation blends
 * into aiParameterMixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.AI;
using garvoVo.Logic.INS.Model;
using garvoVo.Logic.INS.Controller;
using garvovo.Logic.INS.AI;
using System.IO;
using System.Reflection;
using System.Globalization;
using garvoVo.BaseLogic.Helpers;

namespace garvoVo.Logic.INS.AI
{
    /// <summary>
    /// Both turn entry points run the same search. The killer tables, hash, limiter and
    /// continuationTurn persist between calls, so earlier turns affect the move ordering and
    /// thinking budget of later ones.
    /// </summary>
    public class INSTreeSearchAI : IINSAI
    {
        /// <summary>
        /// Indexes into every parameter array, and NUM_AI_PARAMETERS (38) is their length;
        /// loadParameters and saveParameters use this order. Loops add a TreasureType index to
        /// IN_HAND_BERRY, NO_BERRY, ONE_BERRY and ON_BOARD_BERRY, so each of those four groups must
        /// stay adjacent and in TreasureType order.
        /// </summary>
        public enum AI_PARAMETER
        {
            INTERCEPT, SQUARE_VAL, EDGE_PENALTY, SMALL_SPACE_PENALTY,
            IN_HAND_BERRY, IN_HAND_NUT, IN_HAND_MUSHROOM, IN_HAND_FEATHER,
            NO_BERRY, NO_NUT, NO_MUSHROOM, NO_FEATHER,
            ONE_BERRY, ONE_NUT, ONE_MUSHROOM, ONE_FEATHER,
            ON_BOARD_BERRY, ON_BOARD_NUT, ON_BOARD_MUSHROOM, ON_BOARD_FEATHER,
            BLOCK_FRACTION_INT, BLOCK_FRACTION_X, BLOCK_FRACTION_X2,
            ANIMAL_INT, ANIMAL_NEIGHBOR_HOLE, ANIMAL_NEIGHBOR_EMPTY,
            IN_HAND_GREEN, IN_HAND_YELLOW, IN_HAND_RED,
            HOLE_2_SIDES_FREE, HOLE_3_SIDES_FREE,
            NO_PIECE,
            SPOT_0_MULT, SPOT_1_MULT,
            HAVENT_TAKEN_MAIN, HAVENT_FINISHED, IN_MUSHROOM, COULD_FEATHER,
            NUM_AI_PARAMETERS
        }
        /// <summary>
        /// Message manager for actions replayed on gameCopy, created at the start of each searched
        /// root call; printMove and debug output need it, so it is null until the first call that
        /// does not skip thinking.
        /// </summary>
        private AIMessageManager aimm;

        /// <summary>
        /// Static, so all instances read one shared set and any loadParameters or TreeStrap call
        /// changes it for every instance. Early counts fully in round 0 and fades linearly to
        /// nothing by round 10, while Late grows in its place.
        /// </summary>
        public static double[] aiParameterEarly = new double[(int)AI_PARAMETER.NUM_AI_PARAMETERS];
        public static double[] aiParameterLate = new double[(int)AI_PARAMETER.NUM_AI_PARAMETERS];
        /// <summary>
        /// Blended in only once a floor has more than 62 covered squares; see EvaluatePlayer.
        /// </summary>
        public static double[] aiParameterTight= new double[(int)AI_PARAMETER.NUM_AI_PARAMETERS];
        /// <summary>
        /// One divisor per parameter, 38 entries in enum order, read only by TreeStrap to scale
        /// each weight update; a very large divisor makes that parameter's update vanish.
        /// </summary>
        public static double[] scaleFact = new double[] { 0.03, 3.779170842, 3.737215693, 0.898245574, 0.545588155, 0.492169089, 0.627977353, 0.186166789,
                                                   0.239914518, 0.26037776, 0.190823236, 0.108271841, 0.17096353, 0.196513164, 0.237667395, 0.053688014, 0.116929943,
                                                    0.080989142, 0.019352604, 0.002498422, 1e99, 1e99,
                                                     1e99, 1.3717700769999999e101,
                                                      1.4995331149999998e99, 6.33836658e98, 0.453916526, 0.530984823,
                                                      0.490331555, 0.567540024, 0.661108901, 0.792189922, 1.16125763e99, 1.549897893e99,
                                                      0.269833136, 0.292854757, 0.002307856, 0.016185357};

        /// <summary>
        /// Working blend rebuilt by EvaluatePlayer and createSortScores before use;
        /// ConnectedHoleBonus, sortScore and TreeStrap read whichever blend was built last.
        /// </summary>
        private double[] aiParameterMixed = new double[(int)AI_PARAMETER.NUM_AI_PARAMETERS];
        /// <summary>
        /// When set, each finished depth and the final choice are reported through the message
        /// manager with time and node rate.
        /// </summary>
        public bool display = false;
        /// <summary>
        /// Prints one line per searched move with score, window and depth, plus hash hits and
        /// fail-low or fail-high notes.
        /// </summary>
        public bool debugMode = false;
        /// <summary>
        /// Writes every move, board and undo to the console and makes aimm verbose.
        /// </summary>
        public bool superDebug = false;
        private bool fullSearch = false;
        public bool variantStyle = false;
        /// <summary>
        /// gameOriginal is a snapshot of the live game; gameCopy is the board the search plays on
        /// and restores through undo. Evaluation, move generation and zobrist keys all read
        /// gameCopy.
        /// </summary>
        private Game gameCopy, gameOriginal;
        /// <summary>
        /// The player the search runs for; all scores and windows are kept from this player's side,
        /// and thinkingIndex is its seat in PlayerGuidsSorted.
        /// </summary>
        private Guid thinkingPlayer;
        private int thinkingIndex;
        /// <summary>
        /// Set at each searched root call: timeEnd stops nodes in the middle of an iteration, while
        /// thresholdTime stops new iterations from starting.
        /// </summary>
        DateTime timeStart, timeEnd, thresholdTime;
        /// <summary>
        /// Example: with a 2 second budget no new depth starts after 1.2 seconds; with 10000 nodes
        /// none starts after 6000.
        /// </summary>
        private double thresholdFraction = 0.6;

        private double secondsThinkingTime;

        /// <summary>
        /// useTime picks a seconds or node budget; training enables TreeStrap and file-based
        /// parameters; continuationTurn records that the last chosen move did not end the turn,
        /// which halves the next budget.
        /// </summary>
        private bool useTime, training, continuationTurn;

        /// <summary>
        /// Node budget when useTime is false; scaled for the round-0 and continuation cases during
        /// a root search and scaled back afterwards.
        /// </summary>
        public int nodesToThink;

        /// <summary>
        /// Search window and result, always from thinkingPlayer's side. Nested nodes leave their
        /// score in thinkingPlayerScore; currDepth counts plies from the root and depthLeft counts
        /// plies still to search.
        /// </summary>
        int alpha, beta, thinkingPlayerScore, currDepth, depthLeft;


        /// <summary>
        /// Raised when the budget runs out or the root has a single move; loops and nodes check it
        /// and unwind without storing partial results in the hash.
        /// </summary>
        bool timeDone;


        /// <summary>
        /// nodeCount counts moves tried across the whole root search; deepest is the last depth
        /// that finished inside its window.
        /// </summary>
        int nodeCount, deepest;

        /// <summary>
        /// Principal variation by ply; entry 0 is the move finally played, and 0 means no move was
        /// found.
        /// </summary>
        uint[] bestMoveChain;

        /// <summary>
        /// Copy of bestMoveChain from the last depth that succeeded, restored when a depth falls
        /// outside its window.
        /// </summary>
        uint[] priorMoveChain;

        /// <summary>
        /// Transposition table indexed by zobristKey modulo its size, with separate PV_lock and
        /// PV_move arrays used for move ordering.
        /// </summary>
        Hash hash;

        /// <summary>
        /// Two killer moves and their hit counts per ply for up to 32 plies; each node clears the
        /// row for the next ply before searching its moves.
        /// </summary>
        uint[,] killerMove = new uint[2, 32];
        int[,] killerCounter = new int[2, 32];

        /// <summary>
        /// Hash suggestion and PV move for the node being ordered, set by sortedPlayerTurnMoves and
        /// matched in sortScore.
        /// </summary>
        uint sortSuggMove, sortPVMove;
        /// <summary>
        /// Ordering tiers: PV 29000 above suggestion 27000 above killers at 25000 plus their hit
        /// count, all far above heuristic scores. A killer with 2000 or more hits would outrank the
        /// suggestion.
        /// </summary>
        public const int SORT_KILLER = 25000;
        public const int SORT_PV = 29000;
        public const int SORT_SUGG = 27000;
        /// <summary>
        /// Iterative deepening range; MAX_DEPTH also caps search extensions, and bestMoveChain has
        /// MAX_DEPTH + 1 slots.
        /// </summary>
        public const int MIN_DEPTH = 1;
        public const int MAX_DEPTH = 20;
        /// <summary>
        /// INF bounds the search window; WIN bounds every evaluation, which EvaluateGame enforces
        /// by throwing.
        /// </summary>
        public const int INF = 31000;
        public const int WIN = 30000;
        /// <summary>
        /// Feature differences and baseline scores gathered by TreeStrap, one entry per call that
        /// gets past its early return.
        /// </summary>
        public List<double[]> treeStrapVariablesEarly, treeStrapVariablesLate;
        public List<int> treeStrapCurrentScores;

        /// <summary>
        /// Rows of raw features sampled by recordStatistics.
        /// </summary>
        public List<List<double>> gameStatistics;
        /// <summary>
        /// Counters for reduced searches, results that then beat the window, and re-searches that
        /// fell back inside it.
        /// </summary>
        int reducedTimes, reducedFail, reducedRecover;

        /// <summary>
        /// Action history passed to move generation; copied and restored around each searched move,
        /// and replaced with a fresh one when code 7 comes out on top.
        /// </summary>
        ActionLimiter limiter;

        /// <summary>
        /// Parameters come from the embedded resource normally, or from a relative file path when
        /// evolving. They load into the static arrays, so building any instance overwrites the
        /// weights all others use. Only one of the two budgets is set; the other stays 0.
        /// </summary>
        public INSTreeSearchAI(bool evolving, bool useT, double secThinking, int nodeThinking)
        {
            string path = "garvoVo.Logic.INS.AI.aiParams.csv";
            if (evolving)
                path = "..\\..\\..\\..\\Logic\\Games\\garvoVo.Logic.INS\\AI\\aiParams.csv";
            loadParameters(path, !evolving);

            useTime = useT;
            training = evolving;

            if (useTime)
                this.secondsThinkingTime = secThinking;
            else
                this.nodesToThink = nodeThinking;

            limiter = new ActionLimiter();

            hash = new Hash();

            treeStrapVariablesEarly = new List<double[]>();
            treeStrapVariablesLate = new List<double[]>();
            treeStrapCurrentScores = new List<int>();
            gameStatistics = new List<List<double>>();
        }

        /// <summary>
        /// Ending a turn and acting within it both run the same search.
        /// </summary>
        public void DoEndTurn(Game game, IINSMessageManager messageManager, Guid playerId)
        {
            TreeSearch(game, messageManager, playerId);
        }

        public void DoPlayerTurn(Game game, IINSMessageManager messageManager, Guid playerId)
        {
            TreeSearch(game, messageManager, playerId);
        }

        /// <summary>
        /// Reads every comma-separated number in order into one flat list, then fills Early, Late
        /// and Tight with NUM_AI_PARAMETERS values each. Line breaks do not matter, but the source
        /// needs at least 114 numbers: extra values are ignored, fewer throw from the list indexer,
        /// and an empty line or field fails to parse.
        /// </summary>
        public void loadParameters(string path, bool loadFromEmbedded)
        {
            List<double> parameters = new List<double>();
            if (loadFromEmbedded)
            {
                Assembly insAssembly = typeof(IINSAI).Assembly;
                string[] lines = EmbeddedRessourceReader.ReadAllLinesFromEmbeddedRessource(path, insAssembly);
                foreach (string line in lines)
                {
                    string[] values = line.Split(',');
                    foreach (string value in values)
                    {
                        // Embedded values keep full double precision.
                        parameters.Add(Double.Parse(value, CultureInfo.InvariantCulture));
                    }
                }
            }
            else
            {
                string[] lines = File.ReadAllLines(path);
                foreach (string line in lines)
                {
                    string[] values = line.Split(',');
                    foreach (string value in values)
                    {
                        // File values pass through float, so each weight is rounded to single
                        // precision before being widened back to double.
                        parameters.Add((double)float.Parse(value, CultureInfo.InvariantCulture));
                    }
                }
            }

            // counter runs on across the three loops, so Late starts at value 38 and Tight at
            // value 76.
            int counter = 0;
            for (int i = (int)AI_PARAMETER.INTERCEPT; i < (int)AI_PARAMETER.NUM_AI_PARAMETERS; i++)
                aiParameterEarly[i] = (parameters[counter++]);
            for (int i = (int)AI_PARAMETER.INTERCEPT; i < (int)AI_PARAMETER.NUM_AI_PARAMETERS; i++)
                aiParameterLate[i] = ((parameters[counter++]));
            for (int i = (int)AI_PARAMETER.INTERCEPT; i < (int)AI_PARAMETER.NUM_AI_PARAMETERS; i++)
                aiParameterTight[i] = ((parameters[counter++]));
        }

        /// <summary>
        /// Writes one line per set in the order loadParameters reads. ToString uses the invariant
        /// culture, which loadParameters parses back.
        /// </summary>
        public void saveParameters(string path)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            for (int i = (int)AI_PARAMETER.INTERCEPT; i < (int)AI_PARAMETER.NUM_AI_PARAMETERS; i++)
                builder.Append(string.Format("{0},", aiParameterEarly[i].ToString(CultureInfo.InvariantCulture)));
            // Drops the trailing comma of the line just written.
            builder.Remove(builder.Length - 1, 1);
            builder.AppendLine();
            for (int i = (int)AI_PARAMETER.INTERCEPT; i < (int)AI_PARAMETER.NUM_AI_PARAMETERS; i++)
                builder.Append(string.Format("{0},", aiParameterLate[i].ToString(CultureInfo.InvariantCulture)));
            builder.Remove(builder.Length - 1, 1);
            builder.AppendLine();
            for (int i = (int)AI_PARAMETER.INTERCEPT; i < (int)AI_PARAMETER.NUM_AI_PARAMETERS; i++)
                builder.Append(string.Format("{0},", aiParameterTight[i].ToString(CultureInfo.InvariantCulture)));
            builder.Remove(builder.Length - 1, 1);
            // No final newline is written, and loadParameters does not need one.
            File.WriteAllText(path, builder.ToString());
        }

        /// <summary>
        /// Scores gameCopy for thinkingPlayer as its own EvaluatePlayer value minus a weighted
        /// share of the opponents' values, with the strongest opponent weighted most. The weights
        /// sum to 1 for each opponent count: 1; 0.7/0.3; 0.5/0.3/0.2; 0.4/0.3/0.2/0.1. Example with
        /// three opponents at 500, 300 and 100 and own 400: 400 - 250 - 90 - 20 = 40.
        /// </summary>
        private int EvaluateGame()
        {
            int scorePlayer = 0;
            List<int> scoreOpponent = new List<int>();
            for (int i = 0; i < gameCopy.PlayerGuidsSorted.Count; i++)
            {
                if (thinkingIndex == i)
                    scorePlayer = EvaluatePlayer(gameCopy.Players[thinkingPlayer]);
                else
                    scoreOpponent.Add(EvaluatePlayer(gameCopy.Players[gameCopy.PlayerGuidsSorted[i]]));
            }
            // Descending, so index 0 holds the strongest opponent.
            scoreOpponent.Sort(delegate (int s1, int s2)
           { return s2.CompareTo(s1); });
            switch (scoreOpponent.Count)
            {
                case 1:
                    {
                        scorePlayer -= scoreOpponent[0];
                        break;
                    }
                case 2:
                    {
                        // Each weighted term is truncated toward zero on its own before it is
                        // subtracted.
                        scorePlayer -= (int)(0.7 * scoreOpponent[0]);
                        scorePlayer -= (int)(0.3 * scoreOpponent[1]);
                        break;
                    }
                case 3:
                    {
                        scorePlayer -= (int)(0.5 * scoreOpponent[0]);
                        scorePlayer -= (int)(0.3 * scoreOpponent[1]);
                        scorePlayer -= (int)(0.2 * scoreOpponent[2]);
                        break;
                    }
                case 4:
                    {
                        scorePlayer -= (int)(0.4 * scoreOpponent[0]);
                        scorePlayer -= (int)(0.3 * scoreOpponent[1]);
                        scorePlayer -= (int)(0.2 * scoreOpponent[2]);
                        scorePlayer -= (int)(0.1 * scoreOpponent[3]);
                        break;
                    }
                default: throw new Exception("Wrong number of opponents");
            }
            // A result beyond ±WIN would clash with the win range used by the search, so it throws
            // instead.
            if (scorePlayer > WIN || scorePlayer < -WIN)
                throw new Exception("Evaluation?");
            return scorePlayer;
        }


        /// <summary>
        /// Linear evaluation of one player's floor, hand, bag and turn state using a blend of the
        /// three parameter sets. A finished game or a full floor of 72 squares skips the model and
        /// uses a fixed tally.
        /// </summary>
        private int EvaluatePlayer(Player player)
        {
            ForestFloor ff = gameCopy.AllForestFloors[player.BoardId];

            int coveredSquares = BB9x8.bitcount(ff.OccupiedBB);
            if (gameCopy.MetaGameInfos.GameEnded || coveredSquares == 72)
            {
                // Example: 60 covered squares, 3 nuts and 2 berries give (60 + 3) * 100 + 2 * 50 =
                // 6400.
                return (coveredSquares + player.Treasures[(int)TreasureType.Nut]) * 100 + player.Treasures[(int)TreasureType.Berry] * 50;
            }
            // Weight given to Late: round 4 gives 0.4, so each mixed weight is 0.6 * Early + 0.4 *
            // Late; round 10 and later use Late alone.
            double intermediateValue = Math.Min(10, gameCopy.CurrentRoundIndex) / 10.0;

            // The seat of this player relative to the current player drives the turn-state terms
            // at the end.
            int playerIndex = gameCopy.PlayerGuidsSorted.IndexOf(player.Id);
            int currentIndex = gameCopy.PlayerGuidsSorted.IndexOf(gameCopy.CurrentPlayer);

            // Squares in small groups, used as a penalty count and to exclude treasures from the
            // on-board terms below.
            BB9x8 smallGroups = BB9x8.SmallGroups(ff.OccupiedBB);

            for (int i = 0; i < (int)AI_PARAMETER.NUM_AI_PARAMETERS; i++)
                aiParameterMixed[i] = (1.0 - intermediateValue) * aiParameterEarly[i] + intermediateValue * aiParameterLate[i];

            // Above 62 covered squares the blend slides toward Tight: at 66 covered it is (6 *
            // mixed + 4 * tight) * 0.1, a 60/40 split, and at 72 it would be Tight alone.
            if (coveredSquares > 62) //tight
            {
                for (int i = 0; i < (int)AI_PARAMETER.NUM_AI_PARAMETERS; i++)
                    aiParameterMixed[i] = ((72.0 - coveredSquares) * aiParameterMixed[i] + (coveredSquares - 62.0) * aiParameterTight[i]) * 0.1;
            }
            // Mushroom weights shift by player count after blending: +80 with four players, -25
            // with three, none with two. aiParameterMixed is rebuilt on every call, so the shifts
            // do not pile up.
            if (gameCopy.PlayerGuidsSorted.Count == 4)
            {
                aiParameterMixed[(int)AI_PARAMETER.IN_HAND_MUSHROOM] += 80;
                aiParameterMixed[(int)AI_PARAMETER.ON_BOARD_MUSHROOM] += 80;
            }
            else if (gameCopy.PlayerGuidsSorted.Count == 3)
            {
                aiParameterMixed[(int)AI_PARAMETER.IN_HAND_MUSHROOM] -= 25;
                aiParameterMixed[(int)AI_PARAMETER.ON_BOARD_MUSHROOM] -= 25;
            }
            // Intercept plus per-square value, edge count and small-group squares, each times its
            // weight.
            double value = aiParameterMixed[(int)AI_PARAMETER.INTERCEPT];
            value += aiParameterMixed[(int)AI_PARAMETER.SQUARE_VAL] * coveredSquares;
            value += aiParameterMixed[(int)AI_PARAMETER.EDGE_PENALTY] * ff.CountSpaceEdges();
            value += aiParameterMixed[(int)AI_PARAMETER.SMALL_SPACE_PENALTY] * BB9x8.bitcount(smallGroups);
            // Per treasure type, a value per item held plus a one-time term for holding none or
            // exactly one.
            for (int i = (int)TreasureType.Berry; i < (int)TreasureType.COUNT; i++)
            {
                value += aiParameterMixed[(int)AI_PARAMETER.IN_HAND_BERRY + i] * player.Treasures[i];
                if (player.Treasures[i] == 0)
                    value += aiParameterMixed[(int)AI_PARAMETER.NO_BERRY + i];
                else if (player.Treasures[i] == 1)
                    value += aiParameterMixed[(int)AI_PARAMETER.ONE_BERRY + i];
            }
            // Each of six 3x6 blocks is scored by its visible treasures, priced at in-hand
            // weights, and its uncovered treasures outside small groups, then scaled by a
            // quadratic in the block's filled fraction.
            for (int i = 0; i < 6; i++)
            {
                double partialFilledF = ff.PercentBlockFilled(i);
                if (partialFilledF > 0.99)//Just skip (2/9) full blocks
                    continue;

                double blockValue = 0;
                blockValue += aiParameterMixed[(int)AI_PARAMETER.IN_HAND_BERRY] * BB9x8.bitcount(ff.BerriesBB & ff.VisibleTreasuresBB & BB9x8.ALL3x6BLOCKS[i]);
                blockValue += aiParameterMixed[(int)AI_PARAMETER.IN_HAND_NUT] * BB9x8.bitcount(ff.NutsBB & ff.VisibleTreasuresBB & BB9x8.ALL3x6BLOCKS[i]);
                blockValue += aiParameterMixed[(int)AI_PARAMETER.IN_HAND_MUSHROOM] * BB9x8.bitcount(ff.MushroomsBB & ff.VisibleTreasuresBB & BB9x8.ALL3x6BLOCKS[i]);
                blockValue += aiParameterMixed[(int)AI_PARAMETER.IN_HAND_FEATHER] * BB9x8.bitcount(ff.FeathersBB & ff.VisibleTreasuresBB & BB9x8.ALL3x6BLOCKS[i]);
                blockValue += aiParameterMixed[(int)AI_PARAMETER.ON_BOARD_BERRY] * BB9x8.bitcount(ff.BerriesBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i] & ~smallGroups);
                blockValue += aiParameterMixed[(int)AI_PARAMETER.ON_BOARD_NUT] * BB9x8.bitcount(ff.NutsBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i] & ~smallGroups);
                blockValue += aiParameterMixed[(int)AI_PARAMETER.ON_BOARD_MUSHROOM] * BB9x8.bitcount(ff.MushroomsBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i] & ~smallGroups);
                blockValue += aiParameterMixed[(int)AI_PARAMETER.ON_BOARD_FEATHER] * BB9x8.bitcount(ff.FeathersBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i] & ~smallGroups);

                // Example: intercept 0.2, linear 0.5, square 1.0 and a half-filled block give 0.2
                // + 0.25 + 0.25 = 0.7 times the block's treasure value.
                double holeValue = aiParameterMixed[(int)AI_PARAMETER.BLOCK_FRACTION_INT] + aiParameterMixed[(int)AI_PARAMETER.BLOCK_FRACTION_X] * partialFilledF + aiParameterMixed[(int)AI_PARAMETER.BLOCK_FRACTION_X2] * partialFilledF * partialFilledF;
                value += holeValue * blockValue;
            }
            // Each treasure lying in an open hole adds its in-hand weight times a factor from its
            // four neighbours.
            for (int i = (int)TreasureType.Berry; i < (int)TreasureType.COUNT; i++)
            {
                BB9x8 bb = ff.OpenholesBB;
                double treasureValue = 0;
                switch ((TreasureType)i)
                {
                    case TreasureType.Berry:
                        bb &= ff.BerriesBB;
                        treasureValue = aiParameterMixed[(int)AI_PARAMETER.IN_HAND_BERRY];
                        break;
                    case TreasureType.Nut:
                        bb &= ff.NutsBB;
                        treasureValue = aiParameterMixed[(int)AI_PARAMETER.IN_HAND_NUT];
                        break;
                    case TreasureType.Mushroom:
                        bb &= ff.MushroomsBB;
                        treasureValue = aiParameterMixed[(int)AI_PARAMETER.IN_HAND_MUSHROOM];
                        break;
                    case TreasureType.Feather:
                        bb &= ff.FeathersBB;
                        treasureValue = aiParameterMixed[(int)AI_PARAMETER.IN_HAND_FEATHER];
                        break;
                    default:
                        throw new Exception("Unknown treasure");
                }
                while (bb != BB9x8.EMPTY)
                {
                    int firstIndex = BB9x8.bitscan(bb);
                    int nHoles = 0;
                    int nSpaces = 0;
                    // A neighbour counts as a hole if it is an open hole, otherwise as a space if
                    // it is uncovered; a covered neighbour counts as neither.
                    BB9x8 neigh = BB9x8.ShiftUp(BB9x8.SINGLE_SQUARE[firstIndex]);
                    if ((neigh & ff.OpenholesBB) != BB9x8.EMPTY)
                        nHoles++;
                    else if ((neigh & ~ff.OccupiedBB) != BB9x8.EMPTY)
                        nSpaces++;

                    neigh = BB9x8.ShiftDown(BB9x8.SINGLE_SQUARE[firstIndex]);
                    if ((neigh & ff.OpenholesBB) != BB9x8.EMPTY)
                        nHoles++;
                    else if ((neigh & ~ff.OccupiedBB) != BB9x8.EMPTY)
                        nSpaces++;

                    neigh = BB9x8.ShiftLeft(BB9x8.SINGLE_SQUARE[firstIndex]);
                    if ((neigh & ff.OpenholesBB) != BB9x8.EMPTY)
                        nHoles++;
                    else if ((neigh & ~ff.OccupiedBB) != BB9x8.EMPTY)
                        nSpaces++;

                    neigh = BB9x8.ShiftRight(BB9x8.SINGLE_SQUARE[firstIndex]);
                    if ((neigh & ff.OpenholesBB) != BB9x8.EMPTY)
                        nHoles++;
                    else if ((neigh & ~ff.OccupiedBB) != BB9x8.EMPTY)
                        nSpaces++;

                    // Example: intercept -10, hole weight 4, space weight 3, one hole and two
                    // spaces give -10 + 4 + 6 = 0, so this treasure adds nothing; the factor is
                    // never negative.
                    value += treasureValue * Math.Max(0, aiParameterMixed[(int)AI_PARAMETER.ANIMAL_INT] + aiParameterMixed[(int)AI_PARAMETER.ANIMAL_NEIGHBOR_HOLE] * nHoles + aiParameterMixed[(int)AI_PARAMETER.ANIMAL_NEIGHBOR_EMPTY] * nSpaces);//Cap at 0

                    BB9x8.removeLastBit(bb);
                }
            }
            // Six bag slots: a present piece is valued by its square count, with 3, 4 and 5
            // accepted and anything else throwing, plus a bonus when its hole has 2 or 3 free
            // borders. An empty slot takes NO_PIECE. Slots 0 and 1 are scaled by their multipliers
            // and the rest count once.
            for (int i = 0; i < 6; i++)
            {
                double pieceValue = 0;
                if (i < player.PiecesInBag.Count)
                {
                    Piece p = gameCopy.GetAllPieces()[player.PiecesInBag[i]];
                    // Counts the piece's squares with it placed at (4,4) in its current
                    // orientation.
                    int pieceSize = BB9x8.bitcount(p.currentBB(new Coordinate { X = 4, Y = 4 }));
                    switch (pieceSize)
                    {
                        case 3:
                            {
                                pieceValue += aiParameterMixed[(int)AI_PARAMETER.IN_HAND_GREEN];
                                break;
                            }
                        case 4:
                            {
                                pieceValue += aiParameterMixed[(int)AI_PARAMETER.IN_HAND_YELLOW];
                                break;
                            }
                        case 5:
                            {
                                pieceValue += aiParameterMixed[(int)AI_PARAMETER.IN_HAND_RED];
                                break;
                            }
                        default: throw new Exception("Unknown piece size");
                    }
                    int nHoleDirections = p.CountHoleBorders();
                    if (nHoleDirections == 3)
                        pieceValue += aiParameterMixed[(int)AI_PARAMETER.HOLE_3_SIDES_FREE];
                    else if (nHoleDirections == 2)
                        pieceValue += aiParameterMixed[(int)AI_PARAMETER.HOLE_2_SIDES_FREE];
                }
                else
                {
                    pieceValue = aiParameterMixed[(int)AI_PARAMETER.NO_PIECE];
                }
                if (i == 0)
                    value += pieceValue * aiParameterMixed[(int)AI_PARAMETER.SPOT_0_MULT];
                else if (i == 1)
                    value += pieceValue * aiParameterMixed[(int)AI_PARAMETER.SPOT_1_MULT];
                else
                    value += pieceValue;
            }
            // Seats after the current player get both the main-action and the unfinished term. The
            // current player gets the unfinished term plus at most one phase term chosen from
            // Placed, Squirrel and MushroomUsed. Seats before the current player get none.
            if (playerIndex > currentIndex)
            {
                value += aiParameterMixed[(int)AI_PARAMETER.HAVENT_TAKEN_MAIN] + aiParameterMixed[(int)AI_PARAMETER.HAVENT_FINISHED];
            }
            else if (playerIndex == currentIndex)
            {
                value += aiParameterMixed[(int)AI_PARAMETER.HAVENT_FINISHED];
                if (gameCopy.Placed == 0 && gameCopy.Squirrel == false)
                {
                    value += aiParameterMixed[(int)AI_PARAMETER.HAVENT_TAKEN_MAIN];
                }
                else if (gameCopy.MushroomUsed && gameCopy.Placed == 1)
                {
                    value += aiParameterMixed[(int)AI_PARAMETER.IN_MUSHROOM];
                }
                else if (gameCopy.Placed == 1 && player.Treasures[(int)TreasureType.Feather] > 0)
                {
                    value += aiParameterMixed[(int)AI_PARAMETER.COULD_FEATHER];
                }
            }
            // Truncated toward zero.
            return (int)value;
        }

        /// <summary>
        /// Values treasures on open holes by how easily they can be reached. Holes in big groups
        /// count at full in-hand weight; small-group clusters and isolated holes are scaled by the
        /// number of uncovered squares within one step. Each uncovered mushroom or feather square
        /// within one of an open hole adds 40. Reads aiParameterMixed as last built, so a blend
        /// must be computed first.
        /// </summary>
        private double ConnectedHoleBonus(ForestFloor ff)
        {
            //Separate Openholes into small groups, and singletons.
            BB9x8 openholesSmallGroups = BB9x8.SmallGroups(~ff.OpenholesBB);//Get all empty spaces as "holes".
            BB9x8 singletons = BB9x8.Singletons(~ff.OpenholesBB);
            // Small groups without their singletons: groups of two or more that are still small.
            BB9x8 smallGroupHoles = openholesSmallGroups ^ singletons;
            // Open holes outside any small group.
            BB9x8 bigGroupHoles = (ff.OpenholesBB ^ openholesSmallGroups);
            // Uncovered mushroom and feather squares.
            BB9x8 easytoFill = (ff.FeathersBB | ff.MushroomsBB) & ~ff.OccupiedBB;
            BB9x8 available = ff.BerriesBB | ff.NutsBB | ff.MushroomsBB | ff.FeathersBB;
            double connectedValue = 0;
            //Add holes in big groups with treasure
            if (bigGroupHoles != BB9x8.EMPTY)
            {
                connectedValue += BB9x8.bitcount(bigGroupHoles & ff.BerriesBB) * aiParameterMixed[(int)AI_PARAMETER.IN_HAND_BERRY];
                connectedValue += BB9x8.bitcount(bigGroupHoles & ff.NutsBB) * aiParameterMixed[(int)AI_PARAMETER.IN_HAND_NUT];
                connectedValue += BB9x8.bitcount(bigGroupHoles & ff.MushroomsBB) * aiParameterMixed[(int)AI_PARAMETER.IN_HAND_MUSHROOM];
                connectedValue += BB9x8.bitcount(bigGroupHoles & ff.FeathersBB) * aiParameterMixed[(int)AI_PARAMETER.IN_HAND_FEATHER];
            }
            // Takes the lowest remaining square and the group squares within one of it as a
            // cluster, scores that cluster once, then removes it.
            while (smallGroupHoles != BB9x8.EMPTY) //for each hole in a small hole group
            {
                int firstIndex = BB9x8.bitscan(smallGroupHoles);
                BB9x8 hole = smallGroupHoles & BB9x8.WITHIN_ONE[firstIndex];
                if ((hole & available) != BB9x8.EMPTY)
                {
                    double holeValue = BB9x8.bitcount(hole & ff.BerriesBB) * aiParameterMixed[(int)AI_PARAMETER.IN_HAND_BERRY];
                    holeValue += BB9x8.bitcount(hole & ff.NutsBB) * aiParameterMixed[(int)AI_PARAMETER.IN_HAND_NUT];
                    holeValue += BB9x8.bitcount(hole & ff.MushroomsBB) * aiParameterMixed[(int)AI_PARAMETER.IN_HAND_MUSHROOM];
                    holeValue += BB9x8.bitcount(hole & ff.FeathersBB) * aiParameterMixed[(int)AI_PARAMETER.IN_HAND_FEATHER];
                    int availableSpaces = BB9x8.bitcount(BB9x8.WithinOne(hole) & ~ff.OccupiedBB);
                    if (availableSpaces > 0)
                        connectedValue += holeValue * Math.Min(1, availableSpaces * 0.4 - 0.1);
                }
                smallGroupHoles ^= hole;
            }
            while (singletons != BB9x8.EMPTY)
            {
                int firstIndex = BB9x8.bitscan(singletons);
                BB9x8 single = BB9x8.SINGLE_SQUARE[firstIndex];
                if ((single & available) != BB9x8.EMPTY)
                {
                    double singleValue = BB9x8.bitcount(single & ff.BerriesBB) * aiParameterMixed[(int)AI_PARAMETER.IN_HAND_BERRY];
                    singleValue += BB9x8.bitcount(single & ff.NutsBB) * aiParameterMixed[(int)AI_PARAMETER.IN_HAND_NUT];
                    singleValue += BB9x8.bitcount(single & ff.MushroomsBB) * aiParameterMixed[(int)AI_PARAMETER.IN_HAND_MUSHROOM];
                    singleValue += BB9x8.bitcount(single & ff.FeathersBB) * aiParameterMixed[(int)AI_PARAMETER.IN_HAND_FEATHER];
                    int availableSpaces = BB9x8.bitcount(BB9x8.WithinOne(single) & ~ff.OccupiedBB);
                    if (availableSpaces > 0)
                        connectedValue += singleValue * Math.Min(1, 0.22 * availableSpaces - 0.17);
                }
                singletons ^= single;
            }
            connectedValue += 40 * BB9x8.bitcount(BB9x8.WithinOne(ff.OpenholesBB) & easytoFill);
            return connectedValue;
        }

        /// <summary>
        /// Builds the same Early/Late/Tight blend as EvaluatePlayer for the mover's floor, then
        /// appends one ordering score per move. sortList must start empty so that it lines up index
        /// for index with moveList.
        /// </summary>
        private void createSortScores(Game game, Player player, ref List<uint> moveList, ref List<double> sortList)
        {
            ForestFloor ff = gameCopy.AllForestFloors[player.BoardId];

            int coveredSquares = BB9x8.bitcount(ff.OccupiedBB);
            double intermediateValue = Math.Min(10, game.CurrentRoundIndex) / 10.0;
            int currentSmallHoles = 0;
            for (int i = 0; i < (int)AI_PARAMETER.NUM_AI_PARAMETERS; i++)
                aiParameterMixed[i] = (1.0 - intermediateValue) * aiParameterEarly[i] + intermediateValue * aiParameterLate[i];
            if (coveredSquares > 62) //tight
            {
                for (int i = 0; i < (int)AI_PARAMETER.NUM_AI_PARAMETERS; i++)
                    aiParameterMixed[i] = ((72.0 - coveredSquares) * aiParameterMixed[i] + (coveredSquares - 62.0) * aiParameterTight[i]) * 0.1;
            }
            if (game.PlayerGuidsSorted.Count == 4)
            {
                aiParameterMixed[(int)AI_PARAMETER.IN_HAND_MUSHROOM] += 80;
                aiParameterMixed[(int)AI_PARAMETER.ON_BOARD_MUSHROOM] += 80;
            }
            for (int i = 0; i < moveList.Count; i++)
            {
                sortList.Add(sortScore(game, player, moveList[i], currentSmallHoles));
            }
        }

        /// <summary>
        /// Ordering estimate for one encoded move, higher searched first. PV, hash suggestion and
        /// this ply's killers are recognised first; any other move gets a heuristic by the action
        /// type in its low three bits. Unknown types throw.
        /// </summary>
        private double sortScore(Game game, Player player, uint code, int currentSmallHoles)
        {
            double sortValue = 0;
            if (code == sortPVMove)
            {
                return SORT_PV;
            }
            else if (code == sortSuggMove)
            {
                return SORT_SUGG;
            }
            else if (code == killerMove[0, currDepth])
            {
                return SORT_KILLER + killerCounter[0, currDepth];
            }
            else if (code == killerMove[1, currDepth])
            {
                return SORT_KILLER + killerCounter[1, currDepth];
            }

            // Types 1 and 4 get fixed priorities of 70 and 1000; type 1 is the only type whose
            // choice clears continuationTurn in TreeSearch.
            uint type = code & 7;
            switch (type)
            {
                case 1:
                    {
                        sortValue = 70;
                        break;
                    }
                case 2:
                    {
                        int bagCount = player.PiecesInBag.Count;
                        // Favoured when the bag is low: 2 pieces give max(1, 3) * 15 = 45 and 4 or
                        // more give 15, minus the berry weight.
                        sortValue = Math.Max(1, 5 - bagCount) * 15 - aiParameterMixed[(int)AI_PARAMETER.IN_HAND_BERRY];
                        break;
                    }
                case 3:
                    {
                        // From and to treasure sit in bits 3-4 and 5-6. Trading up costs the
                        // from-weight times 2, 4 or 8 for a step of 1, 2 or 3, so berry (0) to
                        // mushroom (2) scores mushroom weight - 4 * berry weight; trading down
                        // costs the from-weight once.
                        int[] multipliers = { 0, 2, 4, 8 };
                        uint from = (code >> 3) & 3;
                        uint to = (code >> 5) & 3;
                        if (from < to)
                        {
                            int mult = multipliers[(int)to - (int)from];
                            sortValue = aiParameterMixed[(int)AI_PARAMETER.IN_HAND_BERRY + (int)to] - mult * aiParameterMixed[(int)AI_PARAMETER.IN_HAND_BERRY + (int)from];
                        }
                        else
                        {
                            sortValue = aiParameterMixed[(int)AI_PARAMETER.IN_HAND_BERRY + (int)to] - aiParameterMixed[(int)AI_PARAMETER.IN_HAND_BERRY + (int)from];
                        }
                        break;
                    }
                case 4:
                    {
                        sortValue = 1000;
                        break;
                    }
                case 5:
                    {
                        // With bit 11 set the score is 100 minus the nut weight and the
                        // main-action term; with it clear the score stays 0.
                        bool useNut = (code >> 11 & 1) == 1;
                        if (useNut)
                            sortValue = 100 - aiParameterMixed[(int)AI_PARAMETER.IN_HAND_NUT] - aiParameterMixed[(int)AI_PARAMETER.HAVENT_TAKEN_MAIN];
                        break;
                    }
                case 6:
                    {
                        ForestFloor ff = game.AllForestFloors[player.BoardId];
                        // Placement code layout: bits 3-8 piece index, bits 9-10
                        // orientation, bit 11 flip, bits 12-18 board square, bits 22-24 board
                        // owner index.
                        int pieceIndex = (int)(code >> 3) & 0x3F;
                        Piece p = game.GetAllPieces()[game.GetZobrist().indexToPieceId[pieceIndex]];
                        p.Orientation = (int)(code >> 9) & 3;
                        p.Flipped = (code >> 11 & 1) == 1;
                        int ownerIndex = (int)(code >> 22) & 7;
                        // Placing on another player's floor before any mushroom was used counts as
                        // a mushroom placement. A second placement with no squirrel or mushroom
                        // used counts as a feather placement. Anything else spends the main
                        // action.
                        bool isMushroom = (game.MushroomUsed == false && game.PlayerGuidsSorted[ownerIndex] != player.Id);
                        bool isFeather = (game.Squirrel == false && !game.MushroomUsed && game.Placed == 1);
                        BB9x8 currently = p.currentBB(BB9x8.coordinateFromIndex((int)(code >> 12) & 0x7F));
                        BB9x8 currentHole = p.currentHoleBB(BB9x8.coordinateFromIndex((int)(code >> 12) & 0x7F));

                        int touches = ff.OwnPieceTouches(currently);
                        int borderTouches = ff.BorderTouches(currently);

                        int nSq = BB9x8.bitcount(currently);
                        int nSmallGroups = 0;
                        // Each covered square earns SQUARE_VAL plus two edge penalties; the edge
                        // terms are taken back per contact with own pieces or the border further
                        // down.
                        sortValue = ((aiParameterMixed[(int)AI_PARAMETER.SQUARE_VAL] + 2 * aiParameterMixed[(int)AI_PARAMETER.EDGE_PENALTY]) * nSq);
                        if (isMushroom)
                        {
                            // A mushroom placement gives up the mushroom's weight but gets
                            // IN_MUSHROOM back.
                            sortValue -= aiParameterMixed[(int)AI_PARAMETER.IN_HAND_MUSHROOM] - aiParameterMixed[(int)AI_PARAMETER.IN_MUSHROOM];
                        }
                        else if (isFeather)
                        {
                            sortValue -= aiParameterMixed[(int)AI_PARAMETER.IN_HAND_FEATHER];
                        }
                        else
                        {
                            sortValue -= aiParameterMixed[(int)AI_PARAMETER.HAVENT_TAKEN_MAIN];
                        }

                        // currently ^ currentHole is the piece's solid squares. Mushrooms and
                        // feathers under them lose half their weight; any treasure under the hole
                        // gains half its weight.
                        BB9x8 withTreasure = ff.MushroomsBB & (currently ^ currentHole);
                        sortValue -= 0.5 * aiParameterMixed[(int)AI_PARAMETER.IN_HAND_MUSHROOM] * BB9x8.bitcount(withTreasure);
                        withTreasure = ff.FeathersBB & (currently ^ currentHole);
                        sortValue -= 0.5 * aiParameterMixed[(int)AI_PARAMETER.IN_HAND_FEATHER] * BB9x8.bitcount(withTreasure);
                        withTreasure = ff.BerriesBB & currentHole;
                        sortValue += 0.5 * aiParameterMixed[(int)AI_PARAMETER.IN_HAND_BERRY] * BB9x8.bitcount(withTreasure);
                        withTreasure = ff.NutsBB & currentHole;
                        sortValue += 0.5 * aiParameterMixed[(int)AI_PARAMETER.IN_HAND_NUT] * BB9x8.bitcount(withTreasure);
                        withTreasure = ff.MushroomsBB & currentHole;
                        sortValue += 0.5 * aiParameterMixed[(int)AI_PARAMETER.IN_HAND_MUSHROOM] * BB9x8.bitcount(withTreasure);
                        withTreasure = ff.FeathersBB & currentHole;
                        sortValue += 0.5 * aiParameterMixed[(int)AI_PARAMETER.IN_HAND_FEATHER] * BB9x8.bitcount(withTreasure);

                        sortValue -= 2 * aiParameterMixed[(int)AI_PARAMETER.EDGE_PENALTY] * (touches + borderTouches);

                        // On an empty floor the piece must touch the border, otherwise an own
                        // piece. Failing that it drops by 1000, which also puts it below the -100
                        // mark where SearchThroughMoves reduces it by 3 plies.
                        if (ff.OccupiedBB == BB9x8.EMPTY)
                        {
                            if (borderTouches == 0)
                            {
                                sortValue -= 1000;
                            }
                        }
                        else
                        {
                            if (touches == 0)
                            {
                                sortValue -= 1000;
                            }
                        }

                        sortValue += nSmallGroups * aiParameterMixed[(int)AI_PARAMETER.SMALL_SPACE_PENALTY];
                        break;
                    }
                default:
                    throw new Exception("Unknown identifier");
            }
            return sortValue;
        }

        /// <summary>
        /// Example: nodesToThink 100000 with fraction 0.6 stops new depths after 60000 nodes.
        /// </summary>
        private bool beyondThreshold(DateTime thresholdTime)
        {
            if (useTime)
                return DateTime.UtcNow > thresholdTime;
            else
                return this.nodeCount > this.nodesToThink * thresholdFraction;
        }

        /// <summary>
        /// Needs aimm, which exists only once a searched root call has started.
        /// </summary>
        private void printMove(AIActionHolder move)
        {
            aimm.DisplayAIThinking(moveString(move));
        }

        /// <summary>
        /// Short text for a decoded action. Treasure indices print as b, n, m and f; placements
        /// show the piece, coordinates and orientation, plus "f" when flipped. Unknown identifiers
        /// throw.
        /// </summary>
        private string moveString(AIActionHolder move)
        {
            char[] treasures = new char[] { 'b', 'n', 'm', 'f' };
            string ret = "";
            switch (move.ActionIdentifier)
            {
                case "EndTurn":
                case "RefillBag":
                case "Resign":
                    {
                        return move.ActionIdentifier;

                    }
                case "ExchangeTreasure":
                    {
                        return "Exh " + treasures[(int)((object[])move.Arguments)[0]] + "->" + treasures[(int)((object[])move.Arguments)[1]];
                    }
                case "PlaceAnimal":
                    {
                        ret = "place " + ((object[])move.Arguments)[0] + " @" + ((Coordinate)((object[])move.Arguments)[3]).X + "," + ((Coordinate)((object[])move.Arguments)[3]).Y + " o" + ((object[])move.Arguments)[1];
                        if ((bool)((object[])move.Arguments)[2])
                            ret += "f";
                        return ret;
                    }
                case "PlaceSquirrel":
                    {
                        ret = "sqr @" + ((Coordinate)((object[])move.Arguments)[0]).X + "," + ((Coordinate)((object[])move.Arguments)[0]).Y;
                        if ((bool)((object[])move.Arguments)[1])
                            ret += " -nut";
                        return ret;
                    }
                case "PlacePiece":
                    {
                        ret = "place " + ((object[])move.Arguments)[0] + " @" + ((Coordinate)((object[])move.Arguments)[4]).X + "," + ((Coordinate)((object[])move.Arguments)[4]).Y + " o" + ((object[])move.Arguments)[2];
                        if ((bool)((object[])move.Arguments)[3])
                            ret += "f";
                        // Argument 5 is the board owner: a placement on the thinking player's
                        // floor after one placement is tagged feather, and one on another floor
                        // before any placement is tagged mush.
                        if ((Guid)((object[])move.Arguments)[5] == thinkingPlayer)
                        {
                            if (gameCopy.Placed == 1)
                                ret += " feather";
                        }
                        else
                        {
                            if (gameCopy.Placed == 0)
                                ret += " mush";
                        }
                        return ret;
                    }
                default:
                    throw new Exception("Unknown identifier");

            }
        }

        /// <summary>
        /// Decodes chain entries 0 to depth against gameCopy's current state; the callers pass
        /// depth 0, so only the first move is printed.
        /// </summary>
        private string moveChainString(int score, uint[] moveChain, int depth)
        {
            string s = "Move evaluation: " + score + "  ";
            for (int i = 0; i <= depth && i < MAX_DEPTH; i++)
                s += moveString(gameCopy.GetZobrist().CodeToAction(gameCopy, moveChain[i])) + "  ";
            return s;
        }

        /// <summary>
        /// Two killer slots per ply, the newest in slot 1. A repeat only increments its counter. A
        /// new move shifts slot 1 into slot 0 and restarts at count 1, and slot 0 keeps its old
        /// count. The no-action marker (7) is never stored.
        /// </summary>
        private void updateKillers(uint move)
        {
            if (move == 7)
                return;
            if (move == killerMove[1, currDepth])
            {
                killerCounter[1, currDepth]++;
                return;
            }
            if (move == killerMove[0, currDepth])
            {
                killerCounter[0, currDepth]++;
                return;
            }
            killerMove[0, currDepth] = killerMove[1, currDepth];
            killerMove[1, currDepth] = move;
            killerCounter[1, currDepth] = 1;
        }

        /// <summary>
        /// Negates and swaps the window so the opponent's move is judged in the same terms: (-100,
        /// 50) becomes (-50, 100). Two calls restore the window, so SearchThroughMoves always uses
        /// it in pairs.
        /// </summary>
        private void switchAlphaBeta()
        {
            int tempAlpha = alpha;
            alpha = -beta;
            beta = -tempAlpha;
            thinkingPlayerScore = -thinkingPlayerScore;
        }

        /*          Zobrist stuffs          */

        private List<uint> sortedPlayerTurnMoves(Guid playerId, ref List<double> sortList)
        {
            //Check for suggestion move from Hash.
            if (hash.probe(gameCopy.GetZobrist().zobristKey, 0) >= MIN_DEPTH)
            {
                // Any non-zero probe result at depth 0 supplies the stored move as the hash
                // suggestion.
                sortSuggMove = hash.sugg[gameCopy.GetZobrist().zobristKey % hash.size];
            }
            // The PV move is used only when the stored lock equals the full key, which rejects
            // other positions sharing the slot.
            if (hash.PV_lock[gameCopy.GetZobrist().zobristKey % Hash.PV_size] == gameCopy.GetZobrist().zobristKey)
            {
                sortPVMove = hash.PV_move[gameCopy.GetZobrist().zobristKey % Hash.PV_size];
            }
            // Moves arrive as encoded uints; depthLeft and the limiter are passed to the
            // generator.
            List<uint> moveList = BaseINSAI.GetAllPlayerTurnActions(playerId, gameCopy, this.depthLeft, limiter);
            // A lone move is not scored; -99 keeps sortList the same length as moveList.
            if (moveList.Count > 1)
            {
                createSortScores(gameCopy, gameCopy.Players[playerId], ref moveList, ref sortList);
                DualListSort(ref moveList, ref sortList);
            }
            else
            {
                sortList.Add(-99);
            }
            return moveList;
        }

        /// <summary>
        /// Shell sort of both lists by descending sortList with fixed gaps ending at 1, so the
        /// result is fully ordered for any length and each move stays paired with its score. Equal
        /// scores may change order.
        /// </summary>
        private void DualListSort(ref List<uint> moveList, ref List<double> sortList)
        {
            int n = moveList.Count;
            int[] gaps = { 301, 132, 57, 23, 10, 4, 1 };

            for (int k = 0; k < 7; k++)
            {
                int gap = gaps[k];
                for (int i = gap; i < n; i++)
                {
                    uint temp = moveList[i];
                    double tempS = sortList[i];
                    int j = i;
                    // Strict < stops the shift at equal scores.
                    while (j >= gap && sortList[j - gap] < tempS)
                    {
                        moveList[j] = moveList[j - gap];
                        sortList[j] = sortList[j - gap];
                        j -= gap;
                    }
                    moveList[j] = temp;
                    sortList[j] = tempS;
                }
            }
        }

        /// <summary>
        /// Samples about one call in ten, drawing from gameCopy's random generator, and appends one
        /// row. The row holds the round, then per player: covered squares, edge count, small-group
        /// squares, four treasure counts, nine values for each of six blocks, a (type, holes,
        /// spaces) triple per treasure on an open hole, -99, two values per bag slot and four turn
        /// flags.
        /// </summary>
        private void recordStatistics()
        {
            if (gameCopy.RandGenerator.NextDouble() < 0.9)
                return;
            List<double> data = new List<double>();
            data.Add(gameCopy.CurrentRoundIndex);
            foreach (Player player in gameCopy.Players.Values)
            {
                ForestFloor ff = gameCopy.AllForestFloors[player.BoardId];

                int coveredSquares = BB9x8.bitcount(ff.OccupiedBB);
                int playerIndex = gameCopy.PlayerGuidsSorted.IndexOf(player.Id);
                int currentIndex = gameCopy.PlayerGuidsSorted.IndexOf(gameCopy.CurrentPlayer);
                BB9x8 smallGroups = BB9x8.SmallGroups(ff.OccupiedBB);
                data.Add(coveredSquares);
                data.Add(ff.CountSpaceEdges());
                data.Add(BB9x8.bitcount(smallGroups));
                for (int i = (int)TreasureType.Berry; i < (int)TreasureType.COUNT; i++)
                {
                    data.Add(player.Treasures[i]);
                }
                for (int i = 0; i < 6; i++)
                {
                    data.Add(ff.PercentBlockFilled(i));
                    data.Add(BB9x8.bitcount(ff.BerriesBB & ff.VisibleTreasuresBB & BB9x8.ALL3x6BLOCKS[i]));
                    data.Add(BB9x8.bitcount(ff.NutsBB & ff.VisibleTreasuresBB & BB9x8.ALL3x6BLOCKS[i]));
                    data.Add(BB9x8.bitcount(ff.MushroomsBB & ff.VisibleTreasuresBB & BB9x8.ALL3x6BLOCKS[i]));
                    data.Add(BB9x8.bitcount(ff.FeathersBB & ff.VisibleTreasuresBB & BB9x8.ALL3x6BLOCKS[i]));
                    data.Add(BB9x8.bitcount(ff.BerriesBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i] & ~smallGroups));
                    data.Add(BB9x8.bitcount(ff.NutsBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i] & ~smallGroups));
                    data.Add(BB9x8.bitcount(ff.MushroomsBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i] & ~smallGroups));
                    data.Add(BB9x8.bitcount(ff.FeathersBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i] & ~smallGroups));
                }
                for (int i = (int)TreasureType.Berry; i < (int)TreasureType.COUNT; i++)
                {
                    BB9x8 bb = ff.OpenholesBB;
                    switch ((TreasureType)i)
                    {
                        case TreasureType.Berry:
                            bb &= ff.BerriesBB;
                            break;
                        case TreasureType.Nut:
                            bb &= ff.NutsBB;
                            break;
                        case TreasureType.Mushroom:
                            bb &= ff.MushroomsBB;
                            break;
                        case TreasureType.Feather:
                            bb &= ff.FeathersBB;
                            break;
                        default:
                            throw new Exception("Unknown treasure");
                    }
                    while (bb != BB9x8.EMPTY)
                    {
                        int firstIndex = BB9x8.bitscan(bb);
                        int nHoles = 0;
                        int nSpaces = 0;
                        BB9x8 neigh = BB9x8.ShiftUp(BB9x8.SINGLE_SQUARE[firstIndex]);
                        if ((neigh & ff.OpenholesBB) != BB9x8.EMPTY)
                            nHoles++;
                        else if ((neigh & ~ff.OccupiedBB) != BB9x8.EMPTY)
                            nSpaces++;

                        neigh = BB9x8.ShiftDown(BB9x8.SINGLE_SQUARE[firstIndex]);
                        if ((neigh & ff.OpenholesBB) != BB9x8.EMPTY)
                            nHoles++;
                        else if ((neigh & ~ff.OccupiedBB) != BB9x8.EMPTY)
                            nSpaces++;

                        neigh = BB9x8.ShiftLeft(BB9x8.SINGLE_SQUARE[firstIndex]);
                        if ((neigh & ff.OpenholesBB) != BB9x8.EMPTY)
                            nHoles++;
                        else if ((neigh & ~ff.OccupiedBB) != BB9x8.EMPTY)
                            nSpaces++;

                        neigh = BB9x8.ShiftRight(BB9x8.SINGLE_SQUARE[firstIndex]);
                        if ((neigh & ff.OpenholesBB) != BB9x8.EMPTY)
                            nHoles++;
                        else if ((neigh & ~ff.OccupiedBB) != BB9x8.EMPTY)
                            nSpaces++;
                        data.Add(i);
                        data.Add(nHoles);
                        data.Add(nSpaces);

                        BB9x8.removeLastBit(bb);
                    }
                }
                // Ends the variable-length triples so that a reader can split the row.
                data.Add(-99);
                for (int i = 0; i < 6; i++)
                {
                    if (i < player.PiecesInBag.Count)
                    {
                        Piece p = gameCopy.GetAllPieces()[player.PiecesInBag[i]];
                        int pieceSize = BB9x8.bitcount(p.currentBB(new Coordinate { X = 4, Y = 4 }));
                        data.Add(pieceSize);
                        data.Add(p.CountHoleBorders());
                    }
                    else
                    {
                        // An empty bag slot records -1 for both size and hole borders.
                        data.Add(-1);
                        data.Add(-1);
                    }
                }
                // Flags in order: unfinished, main action not taken, in mushroom, could feather,
                // set by the same rules as EvaluatePlayer's turn-state terms.
                int[] currMove = new int[4];

                if (playerIndex > currentIndex)
                {
                    currMove[0] = 1;
                    currMove[1] = 1;
                }
                else if (playerIndex == currentIndex)
                {
                    currMove[0] = 1;
                    if (gameCopy.Placed == 0 && gameCopy.Squirrel == false)
                    {
                        currMove[1] = 1;
                    }
                    else if (gameCopy.MushroomUsed && gameCopy.Placed == 1)
                    {
                        currMove[2] = 1;
                    }
                    else if (gameCopy.Placed == 1 && player.Treasures[(int)TreasureType.Feather] > 0)
                    {
                        currMove[3] = 1;
                    }
                }
                for (int i = 0; i < 4; i++)
                    data.Add(currMove[i]);
            }
            gameStatistics.Add(data);
        }

        /// <summary>
        /// Records a statistics row; the rest computes per-seat feature totals and moves Early and
        /// Late by delta scaled with factor, the round blend and scaleFact.
        /// </summary>
        public void TreeStrap(int delta, int currentScore)
        {
            double factor = 0;

            // With factor at 0 the call records statistics and returns here.
            if (factor == 0)
            {
                recordStatistics();
                return;
            }
            // One feature vector per seat; indexing by playerIndex fits the two-player guard on
            // the call in TreeSearch.
            double[][] values = new double[2][];
            values[0] = new double[(int)AI_PARAMETER.NUM_AI_PARAMETERS];
            values[1] = new double[(int)AI_PARAMETER.NUM_AI_PARAMETERS];
            double intermediateValue = Math.Min(10, gameCopy.CurrentRoundIndex) / 10.0;

            foreach (Player player in gameCopy.Players.Values)
            {
                ForestFloor ff = gameCopy.AllForestFloors[player.BoardId];
                int coveredSquares = BB9x8.bitcount(ff.OccupiedBB);
                int playerIndex = gameCopy.PlayerGuidsSorted.IndexOf(player.Id);
                int currentIndex = gameCopy.PlayerGuidsSorted.IndexOf(gameCopy.CurrentPlayer);
                BB9x8 smallGroups = BB9x8.SmallGroups(ff.OccupiedBB);
                values[playerIndex][(int)AI_PARAMETER.INTERCEPT]= 1;
                values[playerIndex][(int)AI_PARAMETER.SQUARE_VAL] += coveredSquares;
                values[playerIndex][(int)AI_PARAMETER.EDGE_PENALTY] += ff.CountSpaceEdges();
                values[playerIndex][(int)AI_PARAMETER.SMALL_SPACE_PENALTY] += BB9x8.bitcount(smallGroups);
                for (int i = (int)TreasureType.Berry; i < (int)TreasureType.COUNT; i++)
                {
                    values[playerIndex][(int)AI_PARAMETER.IN_HAND_BERRY + i] += player.Treasures[i];
                    if (player.Treasures[i] == 0)
                        values[playerIndex][(int)AI_PARAMETER.NO_BERRY + i]++;
                    else if (player.Treasures[i] == 1)
                        values[playerIndex][(int)AI_PARAMETER.ONE_BERRY + i]++;
                }
                for (int i = 0; i < 6; i++)
                {
                    double partialFilledF = ff.PercentBlockFilled(i);
                    if (partialFilledF > 0.99)//Just skip (2/9) full blocks
                        continue;
                    double partialNotfilled = aiParameterMixed[(int)AI_PARAMETER.BLOCK_FRACTION_INT] + aiParameterMixed[(int)AI_PARAMETER.BLOCK_FRACTION_X] * partialFilledF + aiParameterMixed[(int)AI_PARAMETER.BLOCK_FRACTION_X2] * partialFilledF * partialFilledF;
                    double notfilled = 0;
                    notfilled += aiParameterMixed[(int)AI_PARAMETER.IN_HAND_BERRY] * BB9x8.bitcount(ff.BerriesBB & ff.VisibleTreasuresBB & BB9x8.ALL3x6BLOCKS[i]);
                    notfilled += aiParameterMixed[(int)AI_PARAMETER.IN_HAND_NUT] * BB9x8.bitcount(ff.NutsBB & ff.VisibleTreasuresBB & BB9x8.ALL3x6BLOCKS[i]);
                    notfilled += aiParameterMixed[(int)AI_PARAMETER.IN_HAND_MUSHROOM] * BB9x8.bitcount(ff.MushroomsBB & ff.VisibleTreasuresBB & BB9x8.ALL3x6BLOCKS[i]);
                    notfilled += aiParameterMixed[(int)AI_PARAMETER.IN_HAND_FEATHER] * BB9x8.bitcount(ff.FeathersBB & ff.VisibleTreasuresBB & BB9x8.ALL3x6BLOCKS[i]);
                    notfilled += aiParameterMixed[(int)AI_PARAMETER.ON_BOARD_BERRY] * BB9x8.bitcount(ff.BerriesBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i] & ~smallGroups);
                    notfilled += aiParameterMixed[(int)AI_PARAMETER.ON_BOARD_NUT] * BB9x8.bitcount(ff.NutsBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i] & ~smallGroups);
                    notfilled += aiParameterMixed[(int)AI_PARAMETER.ON_BOARD_MUSHROOM] * BB9x8.bitcount(ff.MushroomsBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i] & ~smallGroups);
                    notfilled += aiParameterMixed[(int)AI_PARAMETER.ON_BOARD_FEATHER] * BB9x8.bitcount(ff.FeathersBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i] & ~smallGroups);

                    values[playerIndex][(int)AI_PARAMETER.BLOCK_FRACTION_INT] = notfilled;
                    values[playerIndex][(int)AI_PARAMETER.BLOCK_FRACTION_X] = notfilled * partialFilledF;
                    values[playerIndex][(int)AI_PARAMETER.BLOCK_FRACTION_X2] = notfilled * partialFilledF * partialFilledF;

                    double intvalue = partialNotfilled * (BB9x8.bitcount(ff.BerriesBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i]));
                    values[playerIndex][(int)AI_PARAMETER.IN_HAND_BERRY] += intvalue;
                    intvalue = partialNotfilled * (BB9x8.bitcount(ff.NutsBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i]));
                    values[playerIndex][(int)AI_PARAMETER.IN_HAND_NUT] += intvalue;
                    intvalue = partialNotfilled * (BB9x8.bitcount(ff.MushroomsBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i]));
                    values[playerIndex][(int)AI_PARAMETER.IN_HAND_MUSHROOM] += intvalue;
                    intvalue = partialNotfilled * (BB9x8.bitcount(ff.FeathersBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i]));
                    values[playerIndex][(int)AI_PARAMETER.IN_HAND_FEATHER] += intvalue;
                    intvalue = partialNotfilled * (BB9x8.bitcount(ff.BerriesBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i] & ~smallGroups));
                    values[playerIndex][(int)AI_PARAMETER.ON_BOARD_BERRY] += intvalue;
                    intvalue = partialNotfilled * (BB9x8.bitcount(ff.NutsBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i] & ~smallGroups));
                    values[playerIndex][(int)AI_PARAMETER.ON_BOARD_NUT] += intvalue;
                    intvalue = partialNotfilled * (BB9x8.bitcount(ff.MushroomsBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i] & ~smallGroups));
                    values[playerIndex][(int)AI_PARAMETER.ON_BOARD_MUSHROOM] += intvalue;
                    intvalue = partialNotfilled * (BB9x8.bitcount(ff.FeathersBB & ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[i] & ~smallGroups));
                    values[playerIndex][(int)AI_PARAMETER.ON_BOARD_FEATHER] += intvalue;
                }
                for (int i = (int)TreasureType.Berry; i < (int)TreasureType.COUNT; i++)
                {
                    BB9x8 bb = ff.OpenholesBB;
                    double treasureValue = 0;
                    switch ((TreasureType)i)
                    {
                        case TreasureType.Berry:
                            bb &= ff.BerriesBB;
                            treasureValue = aiParameterMixed[(int)AI_PARAMETER.IN_HAND_BERRY];
                            break;
                        case TreasureType.Nut:
                            bb &= ff.NutsBB;
                            treasureValue = aiParameterMixed[(int)AI_PARAMETER.IN_HAND_NUT];
                            break;
                        case TreasureType.Mushroom:
                            bb &= ff.MushroomsBB;
                            treasureValue = aiParameterMixed[(int)AI_PARAMETER.IN_HAND_MUSHROOM];
                            break;
                        case TreasureType.Feather:
                            bb &= ff.FeathersBB;
                            treasureValue = aiParameterMixed[(int)AI_PARAMETER.IN_HAND_FEATHER];
                            break;
                        default:
                            throw new Exception("Unknown treasure");
                    }
                    while (bb != BB9x8.EMPTY)
                    {
                        int firstIndex = BB9x8.bitscan(bb);
                        int nHoles = 0;
                        int nSpaces = 0;
                        BB9x8 neigh = BB9x8.ShiftUp(BB9x8.SINGLE_SQUARE[firstIndex]);
                        if ((neigh & ff.OpenholesBB) != BB9x8.EMPTY)
                            nHoles++;
                        else if ((neigh & ~ff.OccupiedBB) != BB9x8.EMPTY)
                            nSpaces++;

                        neigh = BB9x8.ShiftDown(BB9x8.SINGLE_SQUARE[firstIndex]);
                        if ((neigh & ff.OpenholesBB) != BB9x8.EMPTY)
                            nHoles++;
                        else if ((neigh & ~ff.OccupiedBB) != BB9x8.EMPTY)
                            nSpaces++;

                        neigh = BB9x8.ShiftLeft(BB9x8.SINGLE_SQUARE[firstIndex]);
                        if ((neigh & ff.OpenholesBB) != BB9x8.EMPTY)
                            nHoles++;
                        else if ((neigh & ~ff.OccupiedBB) != BB9x8.EMPTY)
                            nSpaces++;

                        neigh = BB9x8.ShiftRight(BB9x8.SINGLE_SQUARE[firstIndex]);
                        if ((neigh & ff.OpenholesBB) != BB9x8.EMPTY)
                            nHoles++;
                        else if ((neigh & ~ff.OccupiedBB) != BB9x8.EMPTY)
                            nSpaces++;

                        double constantBonus = aiParameterMixed[(int)AI_PARAMETER.ANIMAL_INT] + aiParameterMixed[(int)AI_PARAMETER.ANIMAL_NEIGHBOR_HOLE] * nHoles + aiParameterMixed[(int)AI_PARAMETER.ANIMAL_NEIGHBOR_EMPTY] * nSpaces;
                        if (constantBonus > 0)
                        {
                            values[playerIndex][(int)AI_PARAMETER.ANIMAL_INT] += treasureValue;
                            values[playerIndex][(int)AI_PARAMETER.ANIMAL_NEIGHBOR_HOLE] += nHoles;
                            values[playerIndex][(int)AI_PARAMETER.ANIMAL_NEIGHBOR_EMPTY] += nSpaces;
                            values[playerIndex][(int)AI_PARAMETER.IN_HAND_BERRY + i] += constantBonus;
                        }
                        BB9x8.removeLastBit(bb);
                    }
                }
                for (int i = 0; i < 6; i++)
                {
                    double pieceValue = 0;
                    double spotMultiplier = 1;
                    if (i == 0)
                        spotMultiplier = aiParameterMixed[(int)AI_PARAMETER.SPOT_0_MULT];
                    else if (i == 1)
                        spotMultiplier = aiParameterMixed[(int)AI_PARAMETER.SPOT_1_MULT];
                    if (i < player.PiecesInBag.Count)
                    {
                        Piece p = gameCopy.GetAllPieces()[player.PiecesInBag[i]];
                        int pieceSize = BB9x8.bitcount(p.currentBB(new Coordinate { X = 4, Y = 4 }));
                        switch (pieceSize)
                        {
                            case 3:
                                {
                                    pieceValue += aiParameterMixed[(int)AI_PARAMETER.IN_HAND_GREEN];
                                    values[playerIndex][(int)AI_PARAMETER.IN_HAND_GREEN] += spotMultiplier;
                                    break;
                                }
                            case 4:
                                {
                                    pieceValue += aiParameterMixed[(int)AI_PARAMETER.IN_HAND_YELLOW];
                                    values[playerIndex][(int)AI_PARAMETER.IN_HAND_YELLOW] += spotMultiplier;
                                    break;
                                }
                            case 5:
                                {
                                    pieceValue += aiParameterMixed[(int)AI_PARAMETER.IN_HAND_RED];
                                    values[playerIndex][(int)AI_PARAMETER.IN_HAND_RED] += spotMultiplier;
                                    break;
                                }
                            default: throw new Exception("Unknown piece size");
                        }
                        int nHoleDirections = p.CountHoleBorders();
                        if (nHoleDirections == 3)
                        {
                            pieceValue += aiParameterMixed[(int)AI_PARAMETER.HOLE_3_SIDES_FREE];
                            values[playerIndex][(int)AI_PARAMETER.HOLE_3_SIDES_FREE] += spotMultiplier;
                        }
                        else if (nHoleDirections == 2)
                        {
                            pieceValue += aiParameterMixed[(int)AI_PARAMETER.HOLE_2_SIDES_FREE];
                            values[playerIndex][(int)AI_PARAMETER.HOLE_2_SIDES_FREE] += spotMultiplier;
                        }
                    }
                    else
                    {
                        pieceValue = aiParameterMixed[(int)AI_PARAMETER.NO_PIECE];
                        values[playerIndex][(int)AI_PARAMETER.NO_PIECE] += spotMultiplier;
                    }
                    if (i == 0)
                        values[playerIndex][(int)AI_PARAMETER.SPOT_0_MULT] += pieceValue;
                    else if (i == 1)
                        values[playerIndex][(int)AI_PARAMETER.SPOT_1_MULT] += pieceValue;
                }
                if (playerIndex > currentIndex)
                {
                    values[playerIndex][(int)AI_PARAMETER.HAVENT_TAKEN_MAIN]++;
                    values[playerIndex][(int)AI_PARAMETER.HAVENT_FINISHED]++;
                }
                else if (playerIndex == currentIndex)
                {
                    values[playerIndex][(int)AI_PARAMETER.HAVENT_FINISHED]++;
                    if (gameCopy.Placed == 0 && gameCopy.Squirrel == false)
                    {
                        values[playerIndex][(int)AI_PARAMETER.HAVENT_TAKEN_MAIN]++;
                    }
                    else if (gameCopy.MushroomUsed && gameCopy.Placed == 1)
                    {
                        values[playerIndex][(int)AI_PARAMETER.IN_MUSHROOM]++;
                    }
                    else if (gameCopy.Placed == 1 && player.Treasures[(int)TreasureType.Feather] > 0)
                    {
                        values[playerIndex][(int)AI_PARAMETER.COULD_FEATHER]++;
                    }
                }
            }
            int myHoles = BB9x8.bitcount(gameCopy.AllForestFloors[gameCopy.Players[gameCopy.PlayerGuidsSorted[thinkingIndex]].BoardId].OccupiedBB);
            int eHoles = BB9x8.bitcount(gameCopy.AllForestFloors[gameCopy.Players[gameCopy.PlayerGuidsSorted[(1 - thinkingIndex)]].BoardId].OccupiedBB);
            treeStrapVariablesEarly.Add(new double[(int)AI_PARAMETER.NUM_AI_PARAMETERS]);
            treeStrapVariablesLate.Add(new double[(int)AI_PARAMETER.NUM_AI_PARAMETERS]);
            treeStrapCurrentScores.Add(currentScore);
            for (int i = (int)AI_PARAMETER.INTERCEPT; i < (int)AI_PARAMETER.NUM_AI_PARAMETERS; i++)
            {
                // Example: delta 50, round 4 (blend 0.4), feature difference 3 and scaleFact 0.5
                // give Early += 50 * factor * 0.6 * 3 / 0.5 = 180 * factor and Late += 120 *
                // factor.
                aiParameterEarly[i] += (delta * factor * ((1.0 - intermediateValue) * values[thinkingIndex][i] - (1.0 - intermediateValue) * values[1 - thinkingIndex][i])) / scaleFact[i];
                aiParameterLate[i] += (delta * factor * (intermediateValue * values[thinkingIndex][i] - intermediateValue * values[1 - thinkingIndex][i])) / scaleFact[i];
                treeStrapVariablesEarly.Last()[i] = ((1.0 - intermediateValue) * values[thinkingIndex][i] - (1.0 - intermediateValue) * values[1 - thinkingIndex][i]);
                treeStrapVariablesLate.Last()[i] = (intermediateValue * values[thinkingIndex][i] - intermediateValue * values[1 - thinkingIndex][i]);
            }
        }

        /// <summary>
        /// A call on the live game ends with the chosen move sent through messageManager; a call on
        /// the copy only leaves its result in thinkingPlayerScore and bestMoveChain.
        /// </summary>
        public void TreeSearch(Game game, IINSMessageManager messageManager, Guid playerId)
        {
            if (!game.Copy)
            {
                /*          Initialize          */
                this.gameOriginal = new Game(game);
                // The search plays and undoes moves on gameCopy; gameOriginal is only read for the
                // round index.
                this.gameCopy = new Game(gameOriginal);
                this.thinkingPlayer = game.CurrentPlayer;
                this.thinkingIndex = game.PlayerGuidsSorted.IndexOf(thinkingPlayer);
                /*          Skip thinking cases     */
                if (((useTime && secondsThinkingTime == 0) || (!useTime && nodesToThink == 0)))
                {
                    // Zero budget: play the top-ordered move without searching. Ply-0 killers are
                    // cleared first so that killers kept from an earlier call cannot lift a move.
                    killerMove[0, 0] = 0;
                    killerMove[1, 0] = 0;
                    killerCounter[1, 0] = killerCounter[0, 0] = 0;
                    List<double> sortList = new List<double>();
                    List<uint> moveList = sortedPlayerTurnMoves(playerId, ref sortList);
                    // Code 7 is the no-action marker. If the limiter's history makes it sort
                    // first, the limiter is reset and the moves are regenerated so a real action
                    // is picked.
                    if (moveList[0] == 7)
                    {
                        limiter = new ActionLimiter();
                        sortList.Clear();
                        moveList = sortedPlayerTurnMoves(playerId, ref sortList);
                    }
                    AIActionHolder nextMove = gameCopy.GetZobrist().CodeToAction(gameCopy, moveList[0]);
                    // A move other than EndTurn means the turn goes on, which halves the budget at
                    // the next searched call.
                    continuationTurn = (nextMove.ActionIdentifier == "EndTurn" ? false : true);
                    limiter.Update(game, moveList[0], playerId);
                    BaseINSAI.CallActualAction(playerId, nextMove, messageManager);
                    return;
                }

                /*              Preset              */
                aimm = new AIMessageManager();
                // The manager handed to actions replayed on gameCopy; it refers back to this AI
                // and to the copy.
                aimm.Ai = this;
                aimm.game = gameCopy;
                aimm.Verbose = superDebug;

                // Round 0 doubles the budget and a continuing turn halves it; both are undone
                // after the search in reverse order. Example: 2 seconds on a round-0 continuation
                // stays 2 seconds.
                if (gameOriginal.CurrentRoundIndex == 0)
                {
                    this.secondsThinkingTime *= 2;
                    this.nodesToThink *= 2;
                }
                if (continuationTurn)
                {
                    this.secondsThinkingTime *= 0.5;
                    this.nodesToThink /= 2;
                }

                this.timeStart = DateTime.UtcNow;
                this.timeEnd = timeStart.AddSeconds(secondsThinkingTime);
                thresholdTime = timeStart.AddSeconds(secondsThinkingTime * thresholdFraction);
                // Static score before searching, the baseline passed to TreeStrap.
                int previousScore = EvaluateGame();
                int evalScore = -INF;
                int storedScore = -INF;
                deepest = 0;
                // Half-width of the aspiration window; while it is INF, each successful depth
                // resets to the full window.
                int bestWindowExpansion = INF;



                /*              MAIN ITERATION              */

                this.bestMoveChain = new uint[MAX_DEPTH + 1];
                this.priorMoveChain = new uint[MAX_DEPTH + 1];

                // Ply-0 killers are cleared here; deeper plies are cleared by SearchThroughMoves
                // as it descends.
                killerMove[0, 0] = 0;
                killerMove[1, 0] = 0;
                killerCounter[1, 0] = killerCounter[0, 0] = 0;

                alpha = -INF;
                beta = INF;




                nodeCount = 0;
                reducedFail = reducedRecover = reducedTimes = 0;
                // Depth MIN_DEPTH always runs. Deeper iterations start only while no stop is
                // raised, MAX_DEPTH is not passed and the threshold has not been crossed. The body
                // may step ite back to repeat a depth.
                for (int ite = MIN_DEPTH; ite <= MIN_DEPTH || (ite <= MAX_DEPTH && !timeDone && !beyondThreshold(thresholdTime)); ite++)
                {
                    int presetAlpha = alpha;
                    int presetBeta = beta;

                    currDepth = 0;
                    timeDone = false;
                    depthLeft = ite;

                    // gameCopy with its Copy flag set takes the per-node branch; the results come
                    // back in thinkingPlayerScore and bestMoveChain.
                    TreeSearch(gameCopy, aimm, playerId);

                    // An interrupted depth is dropped; bestMoveChain keeps what earlier iterations
                    // left, and deepest is forced to at least 1.
                    if (timeDone)
                    {
                        if (deepest == 0)
                            deepest = 1;
                        break;
                    }
                    if (Math.Abs(thinkingPlayerScore) >= INF)
                        throw new Exception("Something went wrong with search");

                    evalScore = thinkingPlayerScore;
                    alpha = presetAlpha;
                    beta = presetBeta;

                    aimm.RequestAIResumeContinuing();
                    // Outside the window: restore the previous depth's chain and score, open that
                    // side of the window to INF, and step ite back so the same depth is searched
                    // again.
                    if (evalScore <= alpha)
                    {
                        if (debugMode)
                            messageManager.DisplayAIThinking("fail low"); //Uh-oh, downgrade this one level.
                        evalScore = storedScore;
                        alpha = -INF; //All pass
                        for (int i = 0; i < ite; i++) //Also revert to the old bestMoveChain.
                            this.bestMoveChain[i] = this.priorMoveChain[i];
                        ite--;
                    }
                    else if (evalScore >= beta)
                    {
                        if (debugMode)
                            messageManager.DisplayAIThinking("fail high"); //Uh-oh, downgrade this one level.
                        evalScore = storedScore;
                        beta = INF; //All pass
                        for (int i = 0; i < ite; i++) //Also revert to the old bestMoveChain.
                            this.bestMoveChain[i] = this.priorMoveChain[i];
                        ite--;
                    }
                    else // Ok
                    {
                        deepest = ite;
                        if (display)
                        {
                            if (bestMoveChain[0] == 0)
                                throw new Exception("No move found!");
                            double deltaT = (DateTime.UtcNow - timeStart).TotalSeconds;
                            string displayString = "Depth " + ite + ": " + deltaT + " sec " + this.nodeCount + " nodes (" + this.nodeCount / deltaT + " node/sec) ";
                            displayString += moveChainString(evalScore, bestMoveChain, 0);
                            messageManager.DisplayAIThinking(displayString);
                        }
                        storedScore = evalScore;
                        if (bestWindowExpansion == INF) // first time
                        {
                            alpha = -INF;
                            beta = INF;
                        }
                        else
                        {
                            // Later depths would search evalScore ± bestWindowExpansion, clamped
                            // to ±INF.
                            alpha = Math.Max(-INF, evalScore - bestWindowExpansion);
                            beta = Math.Min(INF, evalScore + bestWindowExpansion);
                        }
                        for (int i = 0; i < Math.Min(MAX_DEPTH, ite); i++) //Only copy to the end of what we reached.
                            this.priorMoveChain[i] = this.bestMoveChain[i];
                    }
                }
                if (bestMoveChain[0] == 0)
                    throw new Exception("No move found!");
                // The no-action marker chosen as the best move is replaced by the top sorted
                // real action, after the limiter is reset.
                if (bestMoveChain[0] == 7)
                {
                    limiter = new ActionLimiter();
                    List<double> sortList = new List<double>();
                    List<uint> moveList = sortedPlayerTurnMoves(playerId, ref sortList);
                    bestMoveChain[0] = moveList[0];
                }
                if (display)
                {
                    double deltaT = (DateTime.UtcNow - timeStart).TotalSeconds;
                    messageManager.DisplayAIThinking(" Final: " + this.nodeCount + " nodes (" + this.nodeCount / deltaT + " node/sec) " + moveChainString(evalScore, bestMoveChain, 0));
                }
                // Undoes the budget scaling applied before the search.
                if (gameOriginal.CurrentRoundIndex == 0)
                {
                    this.secondsThinkingTime *= 0.5;
                    this.nodesToThink /= 2;
                }
                if (continuationTurn)
                {
                    this.secondsThinkingTime *= 2;
                    this.nodesToThink *= 2;
                }
                // TreeStrap runs only when training, in two-player games, and after a depth beyond
                // the first has finished.
                if (deepest > 1 && training && gameCopy.PlayerGuidsSorted.Count == 2)
                    TreeStrap(evalScore - previousScore, previousScore);
                limiter.Update(game, bestMoveChain[0], playerId);
                // Any chosen move other than type 1 marks the turn as continuing.
                this.continuationTurn = ((bestMoveChain[0] & 7) != 1 ? true : false);
                // Decoded against gameCopy, which the undo loops have returned to the root
                // position; SearchThroughMoves checks this by key.
                AIActionHolder endMove = gameCopy.GetZobrist().CodeToAction(gameCopy, bestMoveChain[0]);
                BaseINSAI.CallActualAction(playerId, endMove, messageManager);
                return;
            }
            else
            {
                /*          Note
                 * As a hash score that is lowerbound represents a beta cutoff, 
                 * and a hash score that is upperbound a failure to find a move that 
                 * improves the position (sometimes called an all-node), 
                 * only hash scores that are exact can be returned when near the 
                 * root of the tree (where a move must be returned, not just a score); 
                 * at other nodes where a move from a beta cutoff or all-node will not be played anyway, 
                 * upperbounds and lowerbounds scores can still be used to return an early score from the Quiesce function. */
                /*          Check Hash          */
                ushort probeScore = hash.probe(gameCopy.GetZobrist().zobristKey, depthLeft);
                // probe reports the kind of entry stored for this key at depthLeft or deeper. The
                // sign flips below mirror the negation applied when storing for nodes where
                // another player moves.
                switch (probeScore)
                {
                    // Lower bound at or above beta: the node cuts off at once.
                    case Hash.HASH_BETA:
                        {
                            short value = hash.value[gameCopy.GetZobrist().zobristKey % hash.size];
                            if (thinkingPlayer != gameCopy.CurrentPlayer)
                                value *= -1;
                            if (value >= beta)
                            {
                                if (debugMode)
                                    aimm.DisplayAIThinking("Hash Beta\n");
                                thinkingPlayerScore = value;
                                return;
                            }
                            break;
                        }
                    // Upper bound at or below alpha: this node cannot raise alpha.
                    case Hash.HASH_ALPHA:
                        {
                            short value = hash.value[gameCopy.GetZobrist().zobristKey % hash.size];
                            if (thinkingPlayer != gameCopy.CurrentPlayer)
                                value *= -1;
                            if (value <= alpha)
                            {
                                if (debugMode)
                                    aimm.DisplayAIThinking("Hash Alpha\n");
                                thinkingPlayerScore = value;
                                return;
                            }
                            break;
                        }
                    // An exact entry is accepted whatever the window, and its move becomes this
                    // ply's chain entry.
                    case Hash.HASH_EXACT:
                        {
                            short value = hash.value[gameCopy.GetZobrist().zobristKey % hash.size];
                            if (thinkingPlayer != gameCopy.CurrentPlayer)
                                value *= -1;
                            if (debugMode)
                                aimm.DisplayAIThinking("Hash Exact\n");
                            alpha = thinkingPlayerScore = value;
                            bestMoveChain[currDepth] = hash.sugg[gameCopy.GetZobrist().zobristKey % hash.size];
                            return;
                        }
                }
                /*          End of game or depth boundary check          */
                if (timeDone || depthLeft <= 0)
                {
                    // At a leaf the static evaluation is the score; after a timeout
                    // thinkingPlayerScore is left as it is.
                    if (!timeDone)
                        thinkingPlayerScore = EvaluateGame();
                    aimm.RequestAIStopContinuing();
                    return;
                }
                // Start from the worst value so any searched move improves it.
                thinkingPlayerScore = -INF;

                // With one ply left and a narrowed window, a static score more than 600 outside
                // the window returns the bound at once. Example: alpha 1000 and static 300 give
                // 900 < 1000, so the node reports 1000 without generating moves.
                const int fMargin = 600; // futility margin
                /* Static Evaluation Futility Pruning - depth 1 case */
                if (depthLeft == 1)
                {
                    if (alpha > -INF || beta < INF)
                    {
                        int staticEval = EvaluateGame();
                        if (staticEval + fMargin < alpha)
                        {
                            thinkingPlayerScore = alpha;
                            return;
                        }
                        else if (staticEval - fMargin > beta)
                        {
                            thinkingPlayerScore = beta;
                            return;
                        }
                    }
                }

                List<uint> moveList = new List<uint>();
                List<double> sortList = new List<double>();
                // Moves are generated for the player to move in the copy, not for thinkingPlayer.
                moveList = sortedPlayerTurnMoves(game.CurrentPlayer, ref sortList);
                bool extended = false;
                // A single root move needs no search: it is taken, and timeDone ends iterative
                // deepening.
                if (moveList.Count == 1 && currDepth == 0)
                {
                    timeDone = true;
                    bestMoveChain[0] = moveList[0];
                    return;
                }
                else if (moveList.Count < 8 && currDepth + depthLeft < MAX_DEPTH)
                {
                    depthLeft++;
                    extended = true;
                }
                SearchThroughMoves(moveList, sortList);
                if (extended)
                    depthLeft--;
                aimm.RequestAIStopContinuing();
                // A timeout at the root before any move was recorded falls back to the first
                // ordered move.
                if (bestMoveChain[0] == 0 && timeDone && currDepth == 0)
                {
                    thinkingPlayerScore = -9999;
                    bestMoveChain[0] = moveList[0];
                }
                // Clamps the result to the window from the side of the player who moves here.
                if (gameCopy.CurrentPlayer == thinkingPlayer)
                {
                    thinkingPlayerScore = Math.Max(alpha, thinkingPlayerScore);
                }
                else
                {
                    thinkingPlayerScore = Math.Min(beta, thinkingPlayerScore);
                }
            }
        }

        /// <summary>
        /// Plays each ordered move on gameCopy, reads its score from the nested search, undoes it
        /// and updates the window, killers and hash. The node's result is left in
        /// thinkingPlayerScore. depthLeft, the limiter and the zobrist key must match their entry
        /// values after each move, and the method throws if the depth or key does not.
        /// </summary>
        private void SearchThroughMoves(List<uint> moveList, List<double> sortList)
        {
            // Stays HASH_ALPHA, an upper bound, until a move raises alpha, then becomes
            // HASH_EXACT; it also gates late-move reductions.
            ushort hashscore = Hash.HASH_ALPHA;
            //Clear killers next depth.
            killerMove[0, currDepth + 1] = 0;
            killerMove[1, currDepth + 1] = 0;
            killerCounter[0, currDepth + 1] = 0;
            killerCounter[1, currDepth + 1] = 0;
            // Saved because playing a move changes gameCopy.CurrentPlayer.
            Guid movingPlayer = gameCopy.CurrentPlayer;
            // Limiter snapshot restored after each move, so every sibling sees the same action
            // history.
            ActionLimiter tempLimit = new ActionLimiter();
            tempLimit.ValueCopy(limiter);
            ulong startKey = gameCopy.GetZobrist().zobristKey;
            int startDepthLeft = depthLeft;
            uint bestMove = 0;
            int bestScore = -INF;
            bool alphaImproved = false;
            // A window wider than one point marks a PV node; other nodes search their children
            // with a null window.
            bool isPVcandidate = (this.beta > this.alpha + 1);


            /*              FOR EACH MOVE               */
            for (int i = 0; i < moveList.Count && !timeDone; i++)
            {
                nodeCount++;

                // Checks come at nodeCount 2048, 4096 and so on, and none stop the search before
                // the first depth has finished unless more than 20000 nodes have been tried.
                if ((nodeCount & 2047) == 0) //check time every 2048 nodes
                {
                    if (deepest >= 1 || nodeCount > 20000)
                    {
                        if (useTime)
                        {
                            if (DateTime.UtcNow > this.timeEnd)
                            {
                                this.timeDone = true;
                                // The score left here is a window bound, not a searched value; the
                                // root sees timeDone and discards it.
                                this.thinkingPlayerScore = this.thinkingPlayer == movingPlayer ? alpha : -beta;
                                aimm.RequestAIStopContinuing();
                                return;
                            }
                        }
                        else
                        {
                            if (this.nodeCount > this.nodesToThink)
                            {
                                this.timeDone = true;
                                this.thinkingPlayerScore = this.thinkingPlayer == movingPlayer ? alpha : -beta;
                                aimm.RequestAIStopContinuing();
                                return;
                            }
                        }
                    }
                }
                uint currentAction = moveList[i];
                int reduction = 0;

                // Late moves at a node that has not raised alpha are searched shallower. Example:
                // move 7 scoring 20 loses 1 ply, move 12 loses 2, and any move from index 6 on
                // scored below -100 loses 3.
                if (!alphaImproved && this.alpha > -INF && depthLeft >= 2 && i >= 6 && hashscore == Hash.HASH_ALPHA)
                {
                    reduction = (sortList[i] < -100) ? 3 : i > 10 ? 2 : 1;
                    reducedTimes++;
                }
                //Print each move
                if (this.superDebug)
                {
                    for (int j = 0; j < (currDepth); j++)
                        Console.Write(" ");
                    Console.Write("doing move ");
                    printMove(gameCopy.GetZobrist().CodeToAction(gameCopy, currentAction));
                    Console.WriteLine(" at depth {0}, ({1} of {2})", currDepth, i, moveList.Count);
                }

                // Undo point: every action recorded after this count belongs to this move,
                // follow-ups included.
                int actionsBeforeMove = gameCopy.UndoActionsBase.Count;

                int presetAlpha = this.alpha;
                int presetBeta = this.beta;

                //Do the move!
                if (currentAction == 7)
                {
                    // Code 7 is not played. It scores as a loss for whoever moves (±30000, ±WIN
                    // from the thinking player's side), so it wins only when nothing scores
                    // better.
                    if (this.thinkingPlayer == movingPlayer)
                    {
                        this.thinkingPlayerScore = -30000; //Initial negative score.
                    }
                    else
                    {
                        this.thinkingPlayerScore = 30000; //Initial positive score.
                    }
                }
                else
                {
                    // Update the limiter, go one ply deeper and apply any reduction before
                    // playing.
                    limiter.Update(gameCopy, currentAction, movingPlayer);
                    this.currDepth++;
                    this.depthLeft--;
                    this.depthLeft -= reduction;
                    // Non-PV nodes search the child with the null window (alpha, alpha + 1).
                    if (!isPVcandidate)
                        beta = alpha + 1;
                    // The move's score is read from thinkingPlayerScore right after this call
                    // returns.
                    BaseINSAI.CallActualActionCode(movingPlayer, currentAction, aimm, gameCopy);
                    if (this.superDebug)
                        aimm.PrintPlayerBoardAndStats(gameCopy, gameCopy.Players[gameCopy.CurrentPlayer]);

                    // A finished game is scored directly.
                    if (gameCopy.MetaGameInfos.GameEnded)
                    {
                        thinkingPlayerScore = EvaluateGame();
                    }
                    else
                    {
                        // The child may have changed the window, so it is restored before the
                        // comparison below.
                        alpha = presetAlpha;
                        beta = presetBeta;
                        // A score past the mover's bound may be unreliable when it came from a
                        // reduced or null-window search.
                        if ((this.thinkingPlayer == movingPlayer ? thinkingPlayerScore > alpha : thinkingPlayerScore < -beta))
                        {
                            //Fail-high... need to do another search with full depth!
                            if (isPVcandidate && reduction <= 0)
                            {
                                //this is an important move
                            }
                            else
                            {
                                reducedFail++;
                                // Re-search: undo the move, restore the full window and the
                                // unreduced depth, and play it again. depthLeft is lowered by the
                                // reduction again afterwards so that the shared undo path below
                                // adds it back once.
                                if (reduction > 0 || beta > alpha + 1)
                                {
                                    //Undo the currentAction
                                    depthLeft += reduction;
                                    while (gameCopy.UndoActionsBase.Count > actionsBeforeMove)
                                    {
                                        ActionController.DoFollowupUndo(this.gameCopy, this.gameCopy.Players[this.gameCopy.CurrentPlayer], this.aimm);
                                    }
                                    aimm.RequestAIResumeContinuing();
                                    alpha = presetAlpha;
                                    beta = presetBeta;
                                    BaseINSAI.CallActualActionCode(movingPlayer, currentAction, aimm, gameCopy);
                                    //Reaquire desired aBwindow and depthLeft
                                    alpha = presetAlpha;
                                    beta = presetBeta;
                                    depthLeft -= reduction;
                                    if (!(this.thinkingPlayer == movingPlayer ? thinkingPlayerScore > alpha : thinkingPlayerScore < -beta))
                                        reducedRecover++;
                                }
                            }
                        }
                    }

                    if (this.superDebug)
                    {
                        Console.Write("Undoing move ");
                        printMove(gameCopy.GetZobrist().CodeToAction(gameCopy, currentAction));
                        Console.WriteLine(" at depth {0}, ({1} of {2})", currDepth - 1, i, moveList.Count);
                    }
                    //Undo first move: Begin turn
                    while (gameCopy.UndoActionsBase.Count > actionsBeforeMove)
                    {
                        ActionController.DoFollowupUndo(this.gameCopy, this.gameCopy.Players[this.gameCopy.CurrentPlayer], this.aimm);
                    }
                    aimm.RequestAIResumeContinuing();
                    // Reverses the ply and reduction taken before playing; the check below throws
                    // if depthLeft has not returned to its start.
                    depthLeft++;
                    depthLeft += reduction;
                    // Restore the limiter snapshot and the ply counter.
                    limiter.ValueCopy(tempLimit);
                    this.currDepth--;


                }
                if (depthLeft != startDepthLeft)
                    throw new Exception("What?");
                //Validity Check
                if (gameCopy.GetZobrist().zobristKey != startKey)
                {
                    // A key that differs from the start exactly by the zobristLastRound term
                    // throws "Last turn"; any other difference means the undo did not return to
                    // this position.
                    if ((gameCopy.GetZobrist().zobristKey ^ gameCopy.GetZobrist().zobristLastRound) == startKey)
                        throw new Exception("Last turn");
                    throw new Exception("Wasn't end turn");
                }

                if (this.superDebug)
                    aimm.PrintPlayerBoardAndStats(gameCopy, gameCopy.Players[gameCopy.CurrentPlayer]);

                if (debugMode)
                {
                    string s = "";
                    for (int j = 0; j < currDepth; j++)
                        s += "   ";
                    s += i + " " + moveString(gameCopy.GetZobrist().CodeToAction(gameCopy, currentAction)) + " " + thinkingPlayerScore;
                    if (movingPlayer != this.thinkingPlayer)
                        s += "*";
                    s += " " + alpha + " " + beta + "  DL: " + depthLeft;
                    aimm.DisplayAIThinking(s);
                }
                /*              Update alpha beta window              */
                if (this.thinkingPlayer != movingPlayer)
                    switchAlphaBeta();

                // bestScore tracks the top move even when alpha is never raised, for the final
                // hash entry.
                if (thinkingPlayerScore > bestScore)
                {
                    bestScore = thinkingPlayerScore;
                    bestMove = currentAction;
                }


                // Beta cutoff: the move becomes a killer, the score is clamped to beta and stored
                // as a lower bound, and the window is switched back before returning so the caller
                // sees its own orientation.
                if (thinkingPlayerScore >= this.beta && !timeDone)
                {
                    updateKillers(moveList[i]);
                    thinkingPlayerScore = this.beta;
                    if (superDebug)
                        Console.WriteLine("beta cutoff");
                    //Store alpha/beta cutoff type move!
                    hash.record(gameCopy.GetZobrist().zobristKey, moveList[i], (ushort)depthLeft, Hash.HASH_BETA, (short)thinkingPlayerScore);
                    if (this.thinkingPlayer != movingPlayer)
                        switchAlphaBeta();
                    return; //Cutoffs yo
                }

                else if (thinkingPlayerScore > alpha && !timeDone) //greater than, or greater than or equal to? who cares.
                {   //SAVE PV MOVE
                    // New best inside the window: extend the PV at this ply, raise alpha and treat
                    // the node as PV so that later children get a full window.
                    bestMoveChain[currDepth] = currentAction;
                    alpha = thinkingPlayerScore;
                    isPVcandidate = true;
                    hashscore = Hash.HASH_EXACT;


                    // For a later move with more than one ply left, the entry is replaced by this
                    // move stored as a lower bound.
                    if (depthLeft > 1 && i > 0)
                    {
                        hash.delete_entry(gameCopy.GetZobrist().zobristKey);

                        hash.record(gameCopy.GetZobrist().zobristKey, moveList[i], (ushort)depthLeft, Hash.HASH_BETA, (short)thinkingPlayerScore);
                    }
                }

                //Switch it back, folks!
                if (this.thinkingPlayer != movingPlayer)
                    switchAlphaBeta();
            }
            //Hash store stuffs!
            if (depthLeft > 0 && !timeDone)
            {
                // Final entry: the best move with alpha for the thinking player's node or -beta
                // otherwise, as an upper bound or exact. Leaf depths and timeouts store nothing.
                short store = this.thinkingPlayer == movingPlayer ? (short)alpha : (short)-beta;
                //Hash store stuffs!
                hash.record(gameCopy.GetZobrist().zobristKey, bestMove, (ushort)depthLeft, hashscore, store);
            }
        }
    }
}
