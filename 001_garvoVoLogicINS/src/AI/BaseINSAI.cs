using garvoVo.Logic.INS.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.AI;

namespace garvoVo.Logic.INS.AI
{
    public class BaseINSAI
    {


        public static List<uint> GetAllEndTurnActions(Guid playerId, Game game, int depthLeft, ActionLimiter limiter = null)
        {
            return GetAllPlayerTurnActions(playerId, game, depthLeft, limiter);
        }

        public static List<uint> GetAllPlayerTurnActions(Guid playerId, Game game, int depthLeft, ActionLimiter limiter = null)
        {
            bool leaf = depthLeft <= 1;
            if (limiter == null) { limiter = new ActionLimiter(); }
            List<uint> actions = new List<uint>();
            Player player = game.Players[playerId];
            ForestFloor ff = game.AllForestFloors[player.BoardId];

            bool regularFound = false;
            bool treasureFound = false;
            bool fit2x2 = false;

            BB9x8 betweenTwo = ff.BerriesBB | ff.NutsBB | ff.MushroomsBB | ff.FeathersBB;

            // This counts occupied squares plus the free placements the treasures can still pay
            // for, with two berries counting as one. If the total reaches the 72 squares of the
            // floor, the forest can be finished this turn and the forced end turn is suppressed.
            bool last = BB9x8.bitcount(ff.OccupiedBB) + player.Treasures[3] + player.Treasures[2] + player.Treasures[1] + player.Treasures[0] / 2 >= 72;

            // Indices follow ActionLimiter.CONVERSIONS. This decides whether plain piece placement
            // is still worth listing after the exchanges already made this turn.
            bool regularPiecesCanPlace = (!limiter.priorConversions[11] && ( // if nut or mushroom cannot place, then cannot add for free
               (!limiter.priorConversions[1] && !limiter.priorConversions[4]) || // berry not converted, still can place if nut or mushroom used
               (limiter.priorConversions[8]))); // F->M, still can place regardless of prior use of berry or nut
            if (regularPiecesCanPlace)
            { // if there are still pieces that can be placed for free, it does not matter if mushroom or feather was converted
              // but only if the forest is not under last action phase
                regularPiecesCanPlace = !limiter.priorConversions[7] &&
                    !limiter.priorConversions[10] && // N->F -> no land free, M->F -> no land free
                    (!limiter.priorConversions[0] || // B->F, no land free and cannot convert
                    (limiter.priorConversions[4] || limiter.priorConversions[5])); // N->M or N->F, no land free
            }

            // playorder set
            uint pId = (uint)game.PlayerGuidsSorted.IndexOf(playerId);

            // add each possible regular piece move
            if (game.GamePhase == GamePhase.LastRoundPhase)
            {
                if (player.Treasures[1] > 0 && ff.OccupiedBB != BB9x8.ALL_MASK)
                {   // if player has nut and not full grid
                    for (int y = 0; y < 6; y++)
                    {
                        // ALL3x6BLOCKS has six entries, one per block. Only the lowest free square
                        // of each block is offered, so at most six nut moves are produced.
                        BB9x8 free = ~ff.OccupiedBB & BB9x8.ALL3x6BLOCKS[y];
                        if (free != BB9x8.EMPTY)
                        {
                            int nutLocation = BB9x8.bitscan(free);
                            // 2053 is action 5 (squirrel) with bit 11 (last_round) set, and bits
                            // 12 and up hold the square index.
                            actions.Add((2053) | ((uint)nutLocation << 12));
                        }
                    }

                    // While the player has a nut, the last round yields only squirrel moves and
                    // never an end turn.
                    return actions; // only have this action
                }

                // player could not use nut, so just cannot do anything
                actions.Add(1); // implemented as end turn action 
                return actions;
            }

            // can't convert anymore, so just add
            if (limiter.priorConversions[3] || limiter.priorConversions[6] || limiter.priorConversions[9])
            {
                actions.Add(2); // refill action
                return actions;

            }
            // cannot convert anymore, except for free coping

            BB9x8 oneTwo;

            if (ff.OccupiedBB == BB9x8.EMPTY)
            {
                // With an empty floor, the first piece has to touch the outer edge outside blocks
                // 1 and 4.
                oneTwo = (BB9x8.BOTTOM_ROW | BB9x8.TOP_ROW | BB9x8.LEFT_SIDE | BB9x8.RIGHT_SIDE) & ~BB9x8.ALL3x6BLOCKS[1] & ~BB9x8.ALL3x6BLOCKS[4];
                if (limiter.startingBagIndex == 0)
                {
                    // The first two bag entries are skipped on an empty floor. This is only set
                    // when no refill skip is already in place.
                    limiter.startingBagIndex = 2; // first two are useless
                }
            }
            else if (leaf)
            {
                // On the last search level, only squares within one of the occupied area are
                // tried, which keeps the branching down. Deeper levels allow two.
                oneTwo = BB9x8.WithinOne(ff.OccupiedBB);
            }
            else
            {
                oneTwo = BB9x8.WithinTwo(ff.OccupiedBB);
            }

            if (game.GamePhase == GamePhase.PlayerTurnPhase && limiter.onlySquirrelInBlock < 0)
            {
                if (!game.Squirrel && !game.MushroomUsed && game.Placed < 2) // regular piece placement
                {
                    if (game.Placed == 1 && player.Treasures[3] > 0 && game.FeatherUsable)
                    {// if has feather
                        for (int i = limiter.startingBagIndex; i < player.PiecesInBag.Count; i++)
                        {
                            Piece p = game.GetAllPieces()[player.PiecesInBag[i]];
                            AddLegalPieceActions(ff, p, pId, (uint)game.GetZobrist().pieceIdToIndex[p.ID], i, ref actions, oneTwo, ref regularFound, false, betweenTwo);
                        }
                    }
                    else if (game.Placed == 0)
                    {
                        // bonus moves for first piece
                        if (player.Treasures[2] > 0) // if has mushroom
                        {
                            foreach (Guid pOwner in game.PlayerGuidsSorted)
                            { // other players
                                if (pOwner == playerId)
                                    continue;
                                Player other = game.Players[pOwner];
                                uint oId = (uint)game.PlayerGuidsSorted.IndexOf(other.Id);

                                if (other.PiecesInBag.Count > 0)
                                { // can get bottom piece of bag
                                    Piece p = game.GetAllPieces()[other.PiecesInBag[0]];
                                    // With a mushroom, the first placement may use the bottom
                                    // piece (index 0) of each other player's bag, and the move
                                    // records that player's index as the owner.
                                    AddLegalPieceActions(ff, p, oId, (uint)game.GetZobrist().pieceIdToIndex[p.ID], 0, ref actions, oneTwo, ref treasureFound, false, betweenTwo);
                                }
                            }
                        }
                        else if (player.Treasures[3] + player.Treasures[1] * 0.5 + player.Treasures[0] * .25 > .99)
                        { // if can exchange for a mushroom
                            foreach (Guid pOwner in game.PlayerGuidsSorted)
                            { // other players
                                // This is only a yes/no probe: the search stops at the first piece
                                // from another bag that fits next to the occupied area. fit2x2
                                // then decides whether the mushroom exchange stays listed.
                                if (fit2x2)
                                { // if we have already found a piece that can fit in 2x2
                                    break;
                                }
                                if (pOwner == playerId)
                                    continue;
                                Player other = game.Players[pOwner];

                                if (other.PiecesInBag.Count > 0)
                                { // can get bottom piece of bag
                                    Piece p = game.GetAllPieces()[other.PiecesInBag[0]];
                                    for (int flips = 0; !fit2x2 && flips < 2; flips++)
                                    { // for both flips
                                        if (!p.flippable && flips == 1) // skip it
                                        {
                                            continue;
                                        }
                                        for (int x = 0; !fit2x2 && x < p.maxRotations; x++)
                                        { // for each roation
                                          // check the line 
                                            int maxX = p.MaxXByOrientation[x, flips];
                                            int minX = p.MinXByOrientation[x, flips];
                                            for (int i = minX; !fit2x2 && i <= maxX; i++)
                                            {
                                                // calculate starting offset
                                                int maxY = p.MaxYByOrientation[x, flips];
                                                int minY = p.MinYByOrientation[x, flips];
                                                for (int j = minY; !fit2x2 && j <= maxY; j++)
                                                {
                                                    Coordinate c = new Coordinate(i, j);
                                                    BB9x8 newMove = p.getBB(x, flips == 1, c);
                                                    if (((newMove & oneTwo) != BB9x8.EMPTY) && ((newMove & ff.OccupiedBB) == BB9x8.EMPTY))
                                                    {
                                                        // this is a fittable piece
                                                        fit2x2 = true;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        if (regularPiecesCanPlace)
                        { // can do regular placements on 1x1
                            for (int i = limiter.startingBagIndex; i < player.PiecesInBag.Count; i++)
                            {
                                Piece p = game.GetAllPieces()[player.PiecesInBag[i]];
                                AddLegalPieceActions(ff, p, pId, (uint)game.GetZobrist().pieceIdToIndex[p.ID], i, ref actions, oneTwo, ref regularFound, false, betweenTwo);
                            }
                        }
                    }
                }
                else if (game.Placed == 1 && game.MushroomUsed)
                { // bonus move for treasure from other players
                    if (game.Players.Count > 2)
                    {
                        foreach (Guid pOwner in game.PlayerGuidsSorted)
                        {// other players
                            if (pOwner == playerId)
                                continue;
                            // A player whose piece was already taken through the current mushroom
                            // is skipped.
                            if (game.MushroomPlayers.Contains(pOwner))
                            {
                                continue;
                            }
                            Player other = game.Players[pOwner];
                            uint oId = (uint)game.PlayerGuidsSorted.IndexOf(other.Id);

                            if (other.PiecesInBag.Count > 0)
                            { // can get bottom piece of bag
                                Piece p = game.GetAllPieces()[other.PiecesInBag[0]];
                                AddLegalPieceActions(ff, p, oId, (uint)game.GetZobrist().pieceIdToIndex[p.ID], 0, ref actions, oneTwo, ref treasureFound, false, betweenTwo);
                            }
                        }
                    }
                    else
                    { // for 2 players
                        if (game.ForestPath.Count > 0)
                        {
                            Piece p = game.GetAllPieces()[game.ForestPath[0]];
                            // With two players, the bonus piece comes from the forest path and
                            // uses owner marker 7.
                            AddLegalPieceActions(ff, p, 7, (uint)game.GetZobrist().pieceIdToIndex[p.ID], 0, ref actions, oneTwo, ref treasureFound, false, betweenTwo);
                        }
                    }
                }
            }

            bool foundNew = regularFound || treasureFound;

            // add each possible animal
            if (game.GamePhase == GamePhase.PlayerTurnPhase || (game.GamePhase == GamePhase.LastRoundPhase && player.Treasures[1] > 0))
            {
                if (!(game.MushroomUsed && game.Placed == 1 && !game.AwaitingEndTurnFromPlayers.Contains(playerId)))
                { // not last 2 turns where mushroom landed these can only place things on the forest floor

                    if (!foundNew)
                    { // cannot make piece
                        // The && binds tighter than ||, so having a nut alone is enough to reach
                        // this branch.
                        if (!game.Squirrel && game.Placed < 1 || player.Treasures[1] > 0)
                        { // has nut or mushroom
                            bool last_round = player.Treasures[1] > 0; // has nut
                            // squirrel placement
                            BB9x8 empty = ~ff.OccupiedBB;
                            if (limiter.onlySquirrelInBlock >= 0)
                            {
                                // only look at square spot on the floor
                                empty &= BB9x8.ALL3x6BLOCKS[limiter.onlySquirrelInBlock];
                            }
                            else if (foundNew || game.Placed > 0 || game.Squirrel)
                            {
                                // cannot place in spaces partially covered by a existing animal
                                for (int y = 0; y < 6; y++)
                                {
                                    // A block with more empty squares than the player has nuts
                                    // cannot be filled by the squirrel, so it is dropped.
                                    if (BB9x8.bitcount(empty & BB9x8.ALL3x6BLOCKS[y]) > player.Treasures[1])
                                    { // one of the blocks of three has more spaces than treasures
                                        empty &= ~BB9x8.ALL3x6BLOCKS[y]; // remove this block
                                    }
                                }
                            }
                            else
                            { // this is a possible action next turn as well as this turn 
                                // On the first move of a turn, the squirrel keeps its last_round
                                // flag only in the last round phase.
                                last_round = (game.GamePhase == GamePhase.LastRoundPhase); // nut will become valid otherwise
                            }
                            if (empty != BB9x8.EMPTY)
                            { // still can place squirrel
                                for (int y = 0; y < 6; y++)
                                {
                                    BB9x8 thisBlock = empty & BB9x8.ALL3x6BLOCKS[y];
                                    if (thisBlock != BB9x8.EMPTY)
                                    {
                                        uint location = (uint)BB9x8.bitscan(thisBlock);
                                        actions.Add((5) | ((last_round ? 1u : 0) << 11) | (location << 12));
                                    }
                                }
                            }
                        }
                    }
                }

            }

            // other animal placments
            if (game.GamePhase == GamePhase.PlayerTurnPhase && limiter.onlySquirrelInBlock < 0)
            {
                // bonus piece placement 
                for (int i = 61; i < 61 + 7; i++)
                {
                    // can place animals if they have existed at one point
                    if (game.AnimalTiles[i - 61] != 0)
                    { // if this piece was used this game somewhere on the gameboard
                        Piece p = game.GetAllPieces()[i];
                        AddLegalPieceActions(ff, p, 7, (uint)game.GetZobrist().pieceIdToIndex[p.ID], i, ref actions, oneTwo, ref treasureFound, true, betweenTwo);
                    }
                }
            }
            if (game.GamePhase == GamePhase.PlayerTurnPhase && limiter.onlySquirrelInBlock < 0)
            {
                if (game.AwaitingEndTurnFromPlayers.Contains(playerId) || !game.MushroomUsed || game.Placed != 1)
                {
                    bool[] toRemove = new bool[12];
                    if (limiter.anyPriorConversions)
                    { // if this turn or in the last 2 states leaves free spaces
                      // remove anything that would cause free spaces at this point
                      // can only remove it and put it back into the bag
                      // after the last action is consumed
                        for (int i = 0; i < 12; i++)
                        {
                            if (limiter.priorConversions[i])
                            {
                                // A slot decodes as from = i/3 and to = i%3, with to moved up by
                                // one when it is at or above from. This undoes the diagonal skip
                                // used in ActionLimiter.Update.
                                int fromIndex = i / 3;
                                int toIndex = i % 3;
                                if (toIndex >= fromIndex)
                                {
                                    toIndex += 1;
                                }
                                bool sourceIsNutOrMushroom = toIndex > fromIndex; // whether to return a nut or mushroom
                                                                                  // go through all of them we can convert to this type
                                for (int j = 0; j < 12; j++)
                                {
                                    if (toIndex == 0 || toIndex == 3)
                                    { // if this is berry, then only need any of the prior that place down pieces
                                        toRemove[j] = true; // not valid anymore 
                                        continue;
                                    }
                                    if (toIndex == 2 && fromIndex == 3)
                                    { // if this is a feather converted to a mushroom, cannot covert that
                                        toRemove[j] = true;
                                        continue;
                                    }
                                    int fromIndex2 = j / 3;
                                    int toIndex2 = j % 3;
                                    if (toIndex2 >= fromIndex2)
                                    {
                                        toIndex2 += 1;
                                    }
                                    if (toIndex != fromIndex2)
                                    { // Different piece if being converted to

                                        if (!sourceIsNutOrMushroom)
                                        {// if we are converting to nut or mushroom and prior conversions involved the same one, it is invalid, otherwise, we can only have a nut or mushroom
                                            toRemove[j] = true; // not valid anymore
                                        }
                                        else if (!(fromIndex2 > toIndex2) || fromIndex2 > toIndex)
                                        { // either conversion does not use the play

                                            toRemove[j] = true; // not valid anymore
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (game.Placed > 0 || game.Squirrel)
                    { // berry was used, or squirrel was used
                        for (int i = 0; i < 12; i++)
                        { // all actions involving berries are blacklisted too
                            if (i == 9 || i == 6 || i == 3)
                            { // converting to berry is allowed as result of squirrel or piece
                                if (player.Treasures[0] > 0)
                                { // player has to have berry
                                    toRemove[i] = true;
                                }
                            }
                            else switch (i)
                                {
                                    case 0:
                                    case 7:
                                    case 10: // N-B and M-B still valid action regardless of usage
                                             // also handled above toIndex == 0
                                        continue;
                                    default:

                                        toRemove[i] = true;
                                        break;
                                }

                        }
                    }

                    if (player.Treasures[3] > 0 || !regularFound)
                    { // if have feather, or cannot make regular piece placement, then can convert to feather regardless
                        toRemove[2] = true;
                        toRemove[5] = true;
                        toRemove[8] = true;
                    }
                    if (player.Treasures[2] > 0)
                    { // if have mushroom, can convert to it regardless
                        if (player.Treasures[3] > 0 || player.Treasures[2] > 1 || !regularFound)
                        { // if player has feather, or has more than 1 mushroom, or cannot find a piece, then taking this action is wasting one
                            toRemove[1] = true; // B to M
                            toRemove[4] = true; // N to M
                            toRemove[11] = true; // F to M
                        }
                    }
                    else if (!fit2x2)
                    {
                        if (player.Treasures[3] > 0 || player.Treasures[1] * 0.25 + player.Treasures[0] * 0.125 < .99)
                        { // if player has feather, or wouldn't make a berry exchange, then taking this wastes a conversion
                            toRemove[1] = true;
                            toRemove[4] = true;
                            toRemove[11] = true;
                        }
                    }
                    // if you are trading in for a nut (or mushroom) and there are factors that prevent this actually 
                    // being a good move to make a mushroom, free the spot up
                    bool tradeForNut = false;
                    if (player.Treasures[2] < 2 && player.Treasures[3] == 0 && regularFound && player.Treasures[2] * 0.5 + player.Treasures[1] * 0.25 + player.Treasures[0] * 0.125 > .99)
                    {
                        tradeForNut = true;
                    }
                    else if (fit2x2 && player.Treasures[1] * 0.5 + player.Treasures[0] * 0.25 > .99)
                    {
                        tradeForNut = true;
                    }
                    if (!tradeForNut)
                    {
                        // if there is no block on the board that this nut could fit into that would count as actually giving more berries, 
                        // then free this action up, as it is useless
                        bool canPlaceIntoBlock = false;
                        BB9x8 emptyBB = ~ff.OccupiedBB;
                        // Two berries pay for one free placement, while the other treasures pay
                        // for one each.
                        int totalFreeActions = player.Treasures[0] / 2 + player.Treasures[1] + player.Treasures[2] + player.Treasures[3];
                        for (int blockNum = 0; !canPlaceIntoBlock && blockNum < 6; blockNum++)
                        {
                            int maxBerryGet = BB9x8.bitcount(emptyBB & BB9x8.ALL3x6BLOCKS[blockNum]);
                            // A block is only worth a nut exchange if the nuts in hand cannot
                            // already cover it but all treasures combined can.
                            if (maxBerryGet > player.Treasures[1] && maxBerryGet <= totalFreeActions)
                            { // if this action could let us get more berries
                                canPlaceIntoBlock = true;
                            }
                        }
                        if (!canPlaceIntoBlock)
                        {
                            toRemove[10] = true;
                            toRemove[7] = true;
                            toRemove[0] = true;
                        }

                    }
                    // With more than one berry, or enough berries and bag pieces to pass 5, an
                    // exchange into berry can still feed a refill, so those slots are marked here.
                    if (player.Treasures[0] > 1 || player.Treasures[0] + player.PiecesInBag.Count > 5)
                    { // if this nut is being exchanged for treasure or filled pieces, it is never useless 
                        toRemove[9] = true; // F to B
                        toRemove[6] = true; // M to B
                        toRemove[3] = true; // N to B
                    }

                    if (player.Treasures[3] > 0)
                    {// Conversions from feather are valid actions
                        // Exchange codes are 3 | give<<3 | get<<5. For example 91 = 3 + 3*8 + 2*32
                        // means give a feather and get a mushroom.
                        if (!toRemove[11]) { actions.Add(91); } // F to M
                        if (!toRemove[10]) { actions.Add(59); } // F to N
                        if (!toRemove[9]) { actions.Add(27); } // F to B
                    }
                    if (player.Treasures[2] > 0)
                    { // mushroom
                        if (!toRemove[7]) { actions.Add(51); } // M to N
                        if (!toRemove[6]) { actions.Add(19); } // M to B
                        // These thresholds match the exchange rates 1 F = 2 M = 4 N = 8 B, so each
                        // exchange is only listed when the player holds enough of the source
                        // treasure.
                        if (player.Treasures[2] > 1 && !toRemove[8]) { actions.Add(115); } // M to F 
                    }
                    if (player.Treasures[1] > 0)
                    {
                        if (!toRemove[3]) { actions.Add(11); } // N to B
                        if (player.Treasures[1] > 1 && !toRemove[4]) { actions.Add(75); } // N to M
                        if (player.Treasures[1] > 3 && !toRemove[5]) { actions.Add(107); } // N to F
                    }
                    if (player.Treasures[0] > 1)
                    {
                        if (!toRemove[0]) { actions.Add(35); } // B to N
                        if (player.Treasures[0] > 3 && !toRemove[1]) { actions.Add(67); } // B to M
                        if (player.Treasures[0] > 7 && !toRemove[2]) { actions.Add(99); } // B to F
                    }
                }

            }
            // add refill bag if not added already

            if (game.GamePhase == GamePhase.PlayerTurnPhase && limiter.onlySquirrelInBlock < 0)
            {
                if (!game.MushroomUsed || game.Placed != 1)
                {
                    if (player.PiecesInBag.Count < 6 && player.Treasures[0] > 0) // if we can refill the bag
                    {
                        actions.Add(2); // adding refill bag
                    }
                }
            }

            // need to add end turn if forest is full or this forest floor is last
            if (ff.OccupiedBB == BB9x8.ALL_MASK ||
                (!last && ((actions.Count == 0 && (game.MushroomUsed && game.Placed == 1)) ||
                (game.AwaitingEndTurnFromPlayers.Contains(playerId) &&
                limiter.onlySquirrelInBlock < 0 && !limiter.anyPriorConversions))))
            { // if this forest has been filled
              // regardless if this forest is filled, if this player made no
              // progress on the forest, they need to end the turn
              // also regardless, if the mushroom was used and this is the second action they have taken 
              // this turn they need to end the turn
              // we also cannot have falsely added a place squirrel action and wasted it for this to happen
              // one more special case is when this player can claim the treasures remaining in the forest in this turn
              // in which case they cannot end it yet
              // this causes a small fail state, when the mushroom comes back to this player inside the forest, and this squirrel
              // can take a treasure, and then afterwads at refill, fill it with new pieces. This is acceptable as this case
              // is never realistically used I belive.
                actions.Add(1); // ending turn
            }

            // Code 7 is the error marker. The caller always gets at least one entry, and
            // ActionLimiter.Update ignores this code.
            if (actions.Count == 0)
            {
                actions.Add(7); // UIError error["Unable to produce an action"]
            }

            return actions;
        }

        private static void AddLegalPieceActions(ForestFloor forestfloor, Piece piece, uint ownerIndex, uint shortPieceIndex, int bagIndex, ref List<uint> allactions, BB9x8 mustTouch, ref bool canPlaceThisType, bool animal, BB9x8 allTreasuresBB)
        {
            // An animal may only cover open holes that are neither covered nor showing a treasure.
            BB9x8 floorOpenHoles = forestfloor.OpenholesBB & ~forestfloor.CoveredholesBB & ~forestfloor.VisibleTreasuresBB;
            foreach (var config in piece.allConfigurations)
            {
                if ((config.bb & mustTouch) != BB9x8.EMPTY)
                { // touches the required area
                    if (animal)
                    {
                        // An animal is only listed where it covers a treasure square and lies
                        // entirely on usable holes.
                        if ((allTreasuresBB & config.bb) != BB9x8.EMPTY // covers a treasure
                            && ((config.bb & floorOpenHoles) == config.bb)) // animal fits
                        {
                            // this would only be called if this animal never existed
                            // Since this animal existed at some point, we need to make room for it
                            // only add animal action if it within 1 of treasures
                            allactions.Add((uint)(4 | ((int)shortPieceIndex << 3) | (config.location << 12) |
                                (config.orientation << 9) | ((config.flipped ? 1 : 0) << 11)));
                        }
                    }
                    else if ((config.bb & forestfloor.OccupiedBB) == BB9x8.EMPTY)
                    { // go from each unfinished spot
                        // The piece code packs 6 as the kind, the piece index at bit 3 (6 bits),
                        // the orientation at bit 9 (2 bits), the flip at bit 11, the location at
                        // bit 12 (7 bits), the bag index at bit 19 (3 bits) and the owner at bit
                        // 22 (3 bits).
                        allactions.Add((uint)(6 | ((int)shortPieceIndex << 3) | (config.location << 12) |
                            (config.orientation << 9) | ((config.flipped ? 1 : 0) << 11) |
                            (bagIndex << 19)) | (ownerIndex << 22));
                        // This is only set for real placements and never for animals.
                        canPlaceThisType = true;
                    }
                }

            }
        }

        /// <summary>
        /// Arguments must be an object[] whose element order and types match the cast at each
        /// index. An unknown identifier throws.
        /// </summary>
        public static void CallActualAction(Guid playerId, AIActionHolder actionHolder, IINSMessageManager messageManager)
        {
            switch (actionHolder.ActionIdentifier)
            {
                case "EndTurn":
                    messageManager.RequestEndTurn(playerId);
                    break;
                case "RefillBag":
                    messageManager.RequestRefillBag(playerId);
                    break;
                case "ExchangeTreasure":
                    messageManager.RequestExchangeTreasure(playerId, (TreasureType)((object[])actionHolder.Arguments)[0],
                        (TreasureType)((object[])actionHolder.Arguments)[1]);
                    break;
                case "PlaceAnimal":
                    messageManager.RequestPlaceAnimal(playerId, (int)((object[])actionHolder.Arguments)[0],
                        (int)((object[])actionHolder.Arguments)[1], (bool)((object[])actionHolder.Arguments)[2],
                        (Coordinate)((object[])actionHolder.Arguments)[3]);
                    break;
                case "PlaceSquirrel":
                    messageManager.RequestPlaceSquirrel(playerId, (Coordinate)((object[])actionHolder.Arguments)[0],
                        (bool)((object[])actionHolder.Arguments)[1]);
                    break;
                case "PlacePiece":
                    messageManager.RequestPlacePiece(playerId, (int)((object[])actionHolder.Arguments)[0],
                        (int)((object[])actionHolder.Arguments)[1], (int)((object[])actionHolder.Arguments)[2],
                        (bool)((object[])actionHolder.Arguments)[3], (Coordinate)((object[])actionHolder.Arguments)[4],
                        (Guid)((object[])actionHolder.Arguments)[5]);
                    break;
                default:
                    throw (new Exception("Unknown identifier"));
            }
        }
        public static void CallActualActionCode(Guid playerId, uint move, IINSMessageManager messageManager, Game game)
        {
            // Bits 0-2 hold the action kind (1 end turn, 2 refill, 3 exchange, 4 animal, 5
            // squirrel, 6 piece). The remaining fields depend on the kind and mirror the packing
            // done in GetAllPlayerTurnActions and AddLegalPieceActions.
            uint action = move & 0x07;
            switch (action)
            {
                case 1: // end turn, action 1
                    messageManager.RequestEndTurn(playerId);
                    break;
                case 2: // refill bag, action 2
                    messageManager.RequestRefillBag(playerId);
                    break;
                case 3: // convert treasures, action 3
                    // For an exchange, bits 3-4 give the treasure to give and bits 5-6 the treasure
                    // to get. For example 35 = 3 | 0<<3 | 1<<5 asks for a nut by giving a berry.
                    messageManager.RequestExchangeTreasure(playerId, (TreasureType)((move >> 3) & 0x03), (TreasureType)((move >> 5) & 0x03));
                    break;
                case 4: // place animal, action 4
                    {
                        bool flipped = (((move >> 11) & 0x01) == 1);
                        int pieceIndex = (int)((move >> 3) & 0x3F);
                        // The 6-bit field is a compact index, not a piece id, so it has to be
                        // mapped back through the zobrist table before the request is sent.
                        int pieceId = game.GetZobrist().indexToPieceId[pieceIndex];
                        int orientation = (int)((move >> 9) & 0x03);
                        int location = (int)((move >> 12) & 0x7F);
                        messageManager.RequestPlaceAnimal(playerId,
                            pieceId, orientation, flipped, BB9x8.coordinateFromIndex(location));
                    }
                    break;
                case 5: // place squirrel, action 5
                    {
                        bool last_round = (((move >> 11) & 0x01) == 1);
                        int location = (int)((move >> 12) & 0x7F);
                        messageManager.RequestPlaceSquirrel(playerId, BB9x8.coordinateFromIndex(location), last_round);
                    }
                    break;
                case 6: // place piece, action 6
                    {
                        bool flipped = (((move >> 11) & 0x01) == 1);
                        int pieceIndex = (int)((move >> 3) & 0x3F);
                        int pieceId = game.GetZobrist().indexToPieceId[pieceIndex];
                        // The bag index is only 3 bits wide (0-7), so a bag index of 8 or more
                        // would be cut off when it is packed at bit 19.
                        int bagIndex = (int)((move >> 19) & 0x07);
                        int orientation = (int)((move >> 9) & 0x03);
                        int location = (int)((move >> 12) & 0x7F);
                        // Owner index 7 is the marker used for animals and for the two-player
                        // forest path piece, so it maps to Guid.Empty and not to a player.
                        int pieceGetOwnerIndex = (int)((move >> 22) & 0x07);
                        Guid pieceGetOwner = (pieceGetOwnerIndex == 7 ? Guid.Empty : game.PlayerGuidsSorted[pieceGetOwnerIndex]);
                        messageManager.RequestPlacePiece(playerId,
                           pieceId, bagIndex, orientation, flipped, BB9x8.coordinateFromIndex(location), pieceGetOwner);
                    }
                    break;
                default:
                    throw (new Exception("Unknown identifier"));
            }
        }
        public static int CountBorders(garvoVo.Logic.INS.Model.ForestFloor ff)
        {

            // For each of the four directions, this counts the squares that are not both occupied
            // and backed by an occupied neighbour or the board edge in that direction.
            return BB9x8.bitcount(~(ff.OccupiedBB & (BB9x8.ShiftDown(ff.OccupiedBB) | BB9x8.TOP_ROW))) +
                    BB9x8.bitcount(~(ff.OccupiedBB & (BB9x8.ShiftLeft(ff.OccupiedBB) | BB9x8.RIGHT_SIDE))) +
                    BB9x8.bitcount(~(ff.OccupiedBB & (BB9x8.ShiftRight(ff.OccupiedBB) | BB9x8.LEFT_SIDE))) +
                    BB9x8.bitcount(~(ff.OccupiedBB & (BB9x8.ShiftUp(ff.OccupiedBB) | BB9x8.BOTTOM_ROW)));
        }

    }
}
