/*
 * Runs and reverses the game's turn actions. CheckAndExecuteAction checks an action's
 * preconditions and hands it, by type, to an Execute method, and UndoAction hands an action to the
 * matching Undo method. Actions are chained through game.RoundDescription.EnqueuedActions: an
 * Execute method may append further actions and then call DoFollowupAction, which removes the head
 * of that queue and executes it. One call therefore drains the queue recursively until an action
 * such as a player turn or an end turn stops to wait for input. Before changing state, most
 * Execute methods save snapshot values on the action and push it onto game.UndoActionsBase, which
 * DoFollowupUndo pops from the end. Changes to treasures, bags, the board and the turn are
 * mirrored in the game's Zobrist key, usually by XORing the old entry out and the new one in, and
 * in some undos by restoring a saved key.
 */
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.INS.Model;
using garvoVo.Logic.INS.Model.Actions;
using garvoVo.Logic.INS.Model.Precondition;
using System;
using System.Collections.Generic;
using System.Linq;

namespace garvoVo.Logic.INS.Controller
{
    /// <summary>
    /// The class has no fields. All state lives in the Game passed to each method, above all the
    /// action queue, the undo list and the per-turn flags inside it.
    /// </summary>
    public static class ActionController
    {
        /// <summary>
        /// Advances the action chain after an action has run. The action's own FollowUpActions go
        /// to the back of the queue, so actions enqueued earlier run first. The head of the queue
        /// is then removed and executed, and that action calls back here when it finishes. The
        /// chain ends when the queue is empty, activeplayer is null, StopContinuing is set, or an
        /// executed action returns without calling back.
        /// </summary>
        public static void DoFollowupAction(INSActionBase action, Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            // A set StopContinuing halts both the queued follow-ups and the prompts below. The
            // queue is left untouched.
            if (game.StopContinuing)
                return;

            // Appending keeps first-in first-out order. With queue [A] and follow-ups [B, C], the
            // queue becomes [A, B, C] and A runs next.
            if (action.FollowUpActions != null && action.FollowUpActions.Count > 0)
            {
                foreach (INSActionBase followup in action.FollowUpActions)
                {
                    game.RoundDescription.EnqueuedActions.Add(followup);
                }
            }

            if (activeplayer != null && game.RoundDescription.EnqueuedActions.Count > 0)
            {
                // Normal behaviour
                var followUp = game.RoundDescription.EnqueuedActions.First();
                // The head is removed before it runs. Anything it enqueues then lands behind the
                // remaining actions, and the head cannot be picked up a second time.
                game.RoundDescription.EnqueuedActions.RemoveAt(0);
                // This recursion replaces a loop. Each executed action calls DoFollowupAction
                // again, so a long queue builds a deep call stack.
                CheckAndExecuteAction(followUp, game, activeplayer, messageManager);
            }
            else if (activeplayer != null && game.RoundDescription.AIFollowUp)
            {
                // With nothing queued, AIFollowUp makes the player be prompted again instead of
                // the chain advancing. An end-turn wait wins over a general input wait when the
                // player is in both lists.
                if (game.AwaitingEndTurnFromPlayers.Contains(activeplayer.Id))
                {
                    //Instead of executing an end-turn we rather give the player a chance to rethink his options.
                    //this is also important for our UnitTests!
                    messageManager.InteractionEndTurn(activeplayer.Id);
                }
                else if (game.AwaitingInputFromPlayers.Contains(activeplayer.Id))
                {
                    messageManager.InteractionPlayerTurn(activeplayer.Id);
                }
            }
        }

        /// <summary>
        /// Reverses exactly one entry, the most recent one, from the undo list. An empty list is a
        /// no-op. Rewinding several steps means calling this repeatedly, which undoes actions
        /// newest first, the reverse of the order in which the Execute methods pushed them.
        /// </summary>
        public static void DoFollowupUndo(Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            if (game.UndoActionsBase.Count == 0)
                return;

            ActionBase undoAction = game.UndoActionsBase.Last();
            // Removing by index at the end keeps the list working as a stack. Remove(undoAction)
            // would search from the front, and the same EndTurnAction object can sit in the list
            // twice (see CompleteEndTurnAction).
            game.UndoActionsBase.RemoveAt(game.UndoActionsBase.Count() - 1);

            UndoAction(undoAction, game, activeplayer, messageManager);
        }

        private static void UndoLastPhaseTradeupAction(INSActionBase action, Game game, Player activeplayer,
            IINSMessageManager messageManager)
        {
            // Only the awaiting-input list is restored here. The exchanges queued during the
            // trade-up pushed their own undo entries and are reversed by those entries.
            var act = (LastPhaseTradeupAction)action;
            //Load old value
            game.AwaitingInputFromPlayers = new List<Guid>(act.UndoAwaitingInputFromPlayers);
        }

        /// <summary>
        /// Runs a stored display callback, then continues the chain. Because the callback is
        /// queued, the notification appears in queue order, after any actions enqueued before it.
        /// </summary>
        private static void ExecuteSendDisplayAction(INSActionBase action, Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (SendDisplayAction)action;
            //Execute the display command
            act.Display();

            //Do the followup action
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        private static void UndoSendDisplayAction(INSActionBase action, Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (SendDisplayAction)action;
        }

        /// <summary>
        /// Reverses ExecuteSkipPlayerAction together with the turn advance done by
        /// SkipToNextPlayer. The queue is cleared. The current player's turn key is XORed out and
        /// the saved player's key XORed in. The last-round key is toggled back only if this skip
        /// moved the game into LastRoundPhase, for example when the current phase is LastRoundPhase
        /// and the saved phase is PlayerTurnPhase. Phase and both round counters then come from the
        /// snapshot.
        /// </summary>
        private static void UndoSkipPlayerAction(INSActionBase action, Game game, Player activeplayer,
            IINSMessageManager messageManager)
        {
            var act = (SkipPlayerAction)action;
            //Reset enqueued Actions
            game.RoundDescription.EnqueuedActions.Clear();
            //Reset player
            game.GetZobrist().zobristKey ^=
                game.GetZobrist().zobristPlayerTurn[game.PlayerGuidsSorted.IndexOf(activeplayer.Id)];
            // Restoring the saved player makes the XOR below add back that player's turn key, and
            // sets CurrentPlayer to them.
            activeplayer = act.UndoActivePlayer;
            game.CurrentPlayer = activeplayer.Id;
            int currentIdx = game.PlayerGuidsSorted.IndexOf(activeplayer.Id);
            game.GetZobrist().zobristKey ^= game.GetZobrist().zobristPlayerTurn[game.PlayerGuidsSorted.IndexOf(activeplayer.Id)];
            //Reset GamePhase and rounds
            if(game.GamePhase == GamePhase.LastRoundPhase && act.UndoGamePhase != GamePhase.LastRoundPhase)
                game.GetZobrist().zobristKey ^= game.GetZobrist().zobristLastRound;
            game.GamePhase = act.UndoGamePhase;
            game.CurrentRoundIndex = act.UndoCurrentRoundIndex;
            game.CurrentRegularRoundIndex = act.UndoCurrentRegularRoundIndex;
        }

        /// <summary>
        /// Passes the turn without a move. The snapshot is taken before SkipToNextPlayer changes
        /// the player, phase and round counters, so UndoSkipPlayerAction can put all of them back.
        /// The follow-up then runs with the new player returned by SkipToNextPlayer as the active
        /// one.
        /// </summary>
        private static void ExecuteSkipPlayerAction(INSActionBase action, Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (SkipPlayerAction)action;

            act.UndoActivePlayer = activeplayer;
            act.UndoGamePhase = game.GamePhase;
            act.UndoCurrentRoundIndex = game.CurrentRoundIndex;
            act.UndoCurrentRegularRoundIndex = game.CurrentRegularRoundIndex;
            game.UndoActionsBase.Add(act);

            activeplayer = SkipToNextPlayer(game, activeplayer);
            //Do the followup action
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Finishes the EndTurnAction that ExecuteEndTurnAction parked in ActionToComplete. It
        /// throws if the given player is not in the end-turn list, which rejects a confirmation
        /// from the wrong player or a repeated one. The same action object is pushed onto the undo
        /// list again, with its snapshot fields rewritten from the state at this moment. The player
        /// then leaves the waiting list and the turn passes on.
        /// </summary>
        private static void CompleteEndTurnAction(Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (EndTurnAction)game.RoundDescription.ActionToComplete;

            if (!game.AwaitingEndTurnFromPlayers.Contains(activeplayer.Id))
            {
                throw new Exception("Not awaiting endturn from " + activeplayer.Id);
            }

            // The snapshot is taken before the player is removed from the list. Undoing therefore
            // brings back a waiting list that still contains them.
            act.UndoAwaitingEndTurnFromPlayers = new List<Guid>(game.AwaitingEndTurnFromPlayers);
            act.UndoGamePhase = game.GamePhase;
            act.UndoCurrentRoundIndex = game.CurrentRoundIndex;
            act.UndoCurrentRegularRoundIndex = game.CurrentRegularRoundIndex;
            game.UndoActionsBase.Add(act);

            game.AwaitingEndTurnFromPlayers.Remove(activeplayer.Id);
            // SkipToNextPlayer enqueues the next player's action. The follow-up call below then
            // starts that action with the new player.
            activeplayer = SkipToNextPlayer(game, activeplayer);
            //Do the followup action
            DoFollowupAction(act, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Moves the turn to the next seat in PlayerGuidsSorted order, enqueues what that player
        /// does next, and returns that player. When the last seat finishes with EndAfterRound set,
        /// the phase steps from PlayerTurnPhase to LastRoundPhase and then to EndPhase, one step
        /// per completed round. Example with three players: leaving seat 2 in PlayerTurnPhase with
        /// EndAfterRound set switches to LastRoundPhase and XORs in the last-round key. The seat
        /// wraps to 0 and CurrentRoundIndex rises, but CurrentRegularRoundIndex does not, and a
        /// LastPhaseTradeupAction is queued for seat 0.
        /// </summary>
        private static Player SkipToNextPlayer(Game game, Player activeplayer)
        {
            int currentIdx = game.PlayerGuidsSorted.IndexOf(activeplayer.Id);
            // The phase test runs before the seat moves, so only a player in the last seat can end
            // a round.
            if (game.GamePhase == GamePhase.PlayerTurnPhase && game.EndAfterRound && currentIdx + 1 == game.PlayerGuidsSorted.Count)
            {
                game.GamePhase = GamePhase.LastRoundPhase;
                game.GetZobrist().zobristKey ^= game.GetZobrist().zobristLastRound;
            }
            else if (game.GamePhase == GamePhase.LastRoundPhase && game.EndAfterRound && currentIdx + 1 == game.PlayerGuidsSorted.Count)
            {
                game.GamePhase = GamePhase.EndPhase;
            }

            // The leaving seat's turn key goes out and the arriving seat's key comes in. If the
            // hash held one turn key before, it still holds exactly one.
            game.GetZobrist().zobristKey ^=
                game.GetZobrist().zobristPlayerTurn[currentIdx];
            //move to next player
            currentIdx++;
            // Wrapping past the last seat starts a new round. Regular rounds are counted only
            // while the phase is still PlayerTurnPhase, so a round that just switched to the last
            // round is not counted.
            if (currentIdx == game.PlayerGuidsSorted.Count)
            {
                currentIdx = 0;
                game.CurrentRoundIndex += 1;
                if (game.GamePhase == GamePhase.PlayerTurnPhase)
                {
                    game.CurrentRegularRoundIndex += 1;
                }
            }
            game.GetZobrist().zobristKey ^= game.GetZobrist().zobristPlayerTurn[currentIdx];

            // The phase, which may have changed above, picks the next action: a normal turn, a
            // last-round trade-up for the new player, or final scoring. Any other phase enqueues
            // nothing.
            if (game.GamePhase == GamePhase.PlayerTurnPhase)
            {
                game.RoundDescription.EnqueuedActions.Add(new PlayerTurnAction()
                {
                    PlayerId = game.PlayerGuidsSorted[currentIdx]
                });
            }
            else if (game.GamePhase == GamePhase.LastRoundPhase)
            {
                game.RoundDescription.EnqueuedActions.Add(new LastPhaseTradeupAction
                {
                    PlayerId = game.PlayerGuidsSorted[currentIdx]
                });
            }
            else if (game.GamePhase == GamePhase.EndPhase)
            {
                game.RoundDescription.EnqueuedActions.Add(new ScoringAndEndGameAction());
            }

            // Set new time quota
            TurnTimeHelper.SetPlayerTimeQuota(game, activeplayer.Id);
            // The time quota is updated for the player leaving the turn, and a due time is set for
            // the player taking it.
            TurnTimeHelper.SetPlayerDueTime(game, game.PlayerGuidsSorted[currentIdx]);

            // CurrentPlayer is set here so that the game and the returned player agree.
            activeplayer = game.Players[game.PlayerGuidsSorted[currentIdx]];
            game.CurrentPlayer = activeplayer.Id;
            return activeplayer;
        }

        /// <summary>
        /// Reverses an end turn. The current player's turn key is XORed out and the end-turn
        /// waiting list is restored from the snapshot. The player at the front of the restored list
        /// becomes current and has their turn key XORed back in. If the restored list is empty, the
        /// player chosen from the current list, or else the player passed in, is kept. Queued
        /// actions are cleared. The last-round key, phase and round counters are restored as in
        /// UndoSkipPlayerAction.
        /// </summary>
        private static void UndoEndTurnAction(INSActionBase action, Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (EndTurnAction)action;

            game.GetZobrist().zobristKey ^=
                    game.GetZobrist().zobristPlayerTurn[game.PlayerGuidsSorted.IndexOf(activeplayer.Id)];
            //Case 1: Someone else has to endturn
            if (game.AwaitingEndTurnFromPlayers.Count > 0)
            {
                // This is only a fallback choice. It is overridden below whenever the restored
                // list has an entry.
                activeplayer = game.Players[game.AwaitingEndTurnFromPlayers[0]];
            }
            //Case 2: We have to reverse the game to a place where we know which player triggered this action

            //Restore old value
            game.AwaitingEndTurnFromPlayers = new List<Guid>(act.UndoAwaitingEndTurnFromPlayers);
            if (game.AwaitingEndTurnFromPlayers.Count > 0)
            {
                activeplayer = game.Players[game.AwaitingEndTurnFromPlayers[0]];
            }
            game.GetZobrist().zobristKey ^=
                    game.GetZobrist().zobristPlayerTurn[game.PlayerGuidsSorted.IndexOf(activeplayer.Id)];
            // Clearing drops the actions that the rewound turn change had queued for the next
            // player.
            game.RoundDescription.EnqueuedActions.Clear();
            //Restore active player
            game.CurrentPlayer = activeplayer.Id;
            int currentIdx = (game.PlayerGuidsSorted.IndexOf(activeplayer.Id) - 1);
            if (currentIdx < 0)
            {
                currentIdx = game.PlayerGuidsSorted.Count - 1;
            }
            //Check for last Round
            if (game.GamePhase == GamePhase.LastRoundPhase && act.UndoGamePhase != GamePhase.LastRoundPhase)
                game.GetZobrist().zobristKey ^= game.GetZobrist().zobristLastRound;
            // Restoring the phase after the last-round key check keeps the hash and the phase
            // consistent. The key is removed only when this undo leaves LastRoundPhase.
            game.GamePhase = act.UndoGamePhase;
            game.CurrentRoundIndex = act.UndoCurrentRoundIndex;
            game.CurrentRegularRoundIndex = act.UndoCurrentRegularRoundIndex;
        }

        /// <summary>
        /// Makes four XORs that cancel the four made by ExecuteExchangeTreasureAction. XOR is its
        /// own inverse, so the order does not matter, but the current amounts must still be the
        /// ones the exchange left. Undoing newest first keeps that true. Masking with 15 maps each
        /// amount to a slot from 0 to 15, so 17 and 1 both use slot 1.
        /// </summary>
        private static void UndoExchangeTreasureAction(INSActionBase action, Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (ExchangeTreasureAction)action;
            var player = game.Players[activeplayer.Id];
            int currentIdx = game.PlayerGuidsSorted.IndexOf(activeplayer.Id);
            game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][(int)act.FromTreasure][act.UndoFromAmount & 15];
            game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][(int)act.FromTreasure][activeplayer.Treasures[(int)act.FromTreasure] & 15];
            game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][(int)act.ToTreasure][act.UndoToAmount & 15];
            game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][(int)act.ToTreasure][activeplayer.Treasures[(int)act.ToTreasure] & 15];
            //Restore Treasures
            player.Treasures[(int)act.FromTreasure] = act.UndoFromAmount;
            // Amounts are restored from the snapshot rather than recomputed from the cost table,
            // so the multiplier and cost need not be known here.
            player.Treasures[(int)act.ToTreasure] = act.UndoToAmount;
        }

        /// <summary>
        /// Reverses a section reward. The treasures and stats saved before the reward return, with
        /// the treasure keys swapped out and back in around the restore. The section's treasure
        /// squares are then marked visible again on the player's floor.
        /// </summary>
        private static void UndoForestSectionCompleteAction(INSActionBase action, Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (ForestSectionCompleteAction)action;
            var player = game.Players[act.UndoPlayer];
            int currentIdx = game.PlayerGuidsSorted.IndexOf(activeplayer.Id);
            //Reverse Zobrist update (Delete Treasures)
            for (int i = 0; i < 4; i++)
            {
                // This removes the keys for the current amounts, index by index, before the
                // snapshot overwrites them.
                game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][i][activeplayer.Treasures[i] & 15];
            }
            //Restore Treasures
            player.Treasures = (int[])act.UndoTreasures.Clone();
            // A fresh Statistics built from the saved one is assigned, so the undo data object is
            // not shared with the player.
            player.Stats = new Statistics(act.UndoStats);
            //Re-Add Treasures
            for (int i = 0; i < 4; i++)
            {
                // This adds the keys for the restored amounts, which cancels the keys that
                // ExecuteForestSectionCompleteAction XORed in.
                game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][i][activeplayer.Treasures[i] & 15];
            }
            //Determine visible tiles
            BB9x8 treasureSquares = game.AllForestFloors[activeplayer.BoardId].BerriesBB
                              | game.AllForestFloors[activeplayer.BoardId].NutsBB
                              | game.AllForestFloors[activeplayer.BoardId].MushroomsBB
                              | game.AllForestFloors[activeplayer.BoardId].FeathersBB;
            //Update Tile Visibility
            game.AllForestFloors[activeplayer.BoardId].VisibleTreasuresBB |= BB9x8.ALL3x6BLOCKS[act.SectionId] & game.AllForestFloors[activeplayer.BoardId].OpenholesBB & treasureSquares;
        }


        /// <summary>
        /// Pays a completed section's treasures to the active player. GetSectionTreasures gives one
        /// count per treasure index 0 to 3. Each count is added to the player's holdings with the
        /// hash updated per index, and nut and feather gains also go into the collection stats. In
        /// the last round the new holdings are then queued for conversion toward nuts.
        /// </summary>
        private static void ExecuteForestSectionCompleteAction(INSActionBase action, Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (ForestSectionCompleteAction)action;

            //Display the completed forest
            var displays = ForestFloorController.GetSectionTreasures(game.AllForestFloors[activeplayer.BoardId], act.SectionId, true);

            //Set undo information
            act.UndoPlayer = activeplayer.Id;
            // Clone gives a separate int array, so later changes to the player's treasures do not
            // alter the snapshot.
            act.UndoTreasures = (int[])activeplayer.Treasures.Clone();
            act.UndoStats = new Statistics(activeplayer.Stats);
            game.UndoActionsBase.Add(act);

            //Generate the players gain
            int currentIdx = game.PlayerGuidsSorted.IndexOf(activeplayer.Id);
            // The loop covers the four treasure indices used throughout this class. Each index has
            // its old key removed before the addition and its new key added after it.
            for (int i = 0; i < 4; i++)
            {
                //Zobrist Update (Delete Treasures)
                game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][i][activeplayer.Treasures[i] & 15];
                //Execute Treasureupdate
                activeplayer.Treasures[i] = activeplayer.Treasures[i] + displays[i];
                // Only nuts and feathers feed the statistics. Berries and mushrooms change the
                // holdings alone.
                if((int)TreasureType.Nut == i) activeplayer.Stats.NutsCollected += displays[i];
                if((int)TreasureType.Feather == i) activeplayer.Stats.FeathersCollected += displays[i];
                //Zobrist Update (Readd treasures)
                game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][i][activeplayer.Treasures[i] & 15];
            }

            // During the last round any treasure gained here is converted at once.
            // TradeUpAllTreasuresToNuts inserts the exchanges near the front of the queue, so they
            // run before actions queued later.
            if (game.GamePhase == GamePhase.LastRoundPhase)
            {
                TradeUpAllTreasuresToNuts(game, activeplayer);
            }

            messageManager.DisplayForestSectionCompleted(activeplayer.Id, act.SectionId, displays);

            //Do the followup action
            DoFollowupAction(action, game, activeplayer, messageManager);
        }


        /// <summary>
        /// Puts the player into the end-turn wait instead of passing the turn. The action is parked
        /// in ActionToComplete for CompleteAction, AIFollowUp is cleared, and the player is
        /// prompted. DoFollowupAction is not called, so the queue stops here until
        /// CompleteEndTurnAction runs.
        /// </summary>
        private static void ExecuteEndTurnAction(INSActionBase action, Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (EndTurnAction)action;
            game.RoundDescription.ActionToComplete = act;
                //Set undo information
            act.UndoAwaitingEndTurnFromPlayers = new List<Guid>(game.AwaitingEndTurnFromPlayers);
            act.UndoCurrentRoundIndex = game.CurrentRoundIndex;
            act.UndoCurrentRegularRoundIndex = game.CurrentRegularRoundIndex;
            act.UndoGamePhase = game.GamePhase;
            game.UndoActionsBase.Add(act);

            // The id is added only when absent, which keeps the waiting list free of duplicates if
            // an end turn is queued twice for the same player.
            if (!game.AwaitingEndTurnFromPlayers.Contains(activeplayer.Id))
            {
                game.AwaitingEndTurnFromPlayers.Add(activeplayer.Id);
            }
            // Cleared so that a later DoFollowupAction with an empty queue does not send a second
            // prompt. The prompt is sent directly below.
            game.RoundDescription.AIFollowUp = false;
            messageManager.InteractionEndTurn(activeplayer.Id);
        }

        /// <summary>
        /// Reverses ExecutePlaceAnimalAction. Treasures and stats return to the snapshot with their
        /// hash keys swapped, the animal's board key is XORed out, the tile count is put back, and
        /// the piece is removed from the floor. Execute reset the animal's orientation after
        /// placing it. The animal is therefore turned and flipped to the saved orientation first,
        /// so the shape handed to RemoveAnimalPiece matches the one that was placed.
        /// </summary>
        private static void UndoPlaceAnimalAction(INSActionBase action, Game game,
            Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (PlaceAnimalAction)action;
            var player = game.Players[act.UndoPlayer];
            int currentIdx = game.PlayerGuidsSorted.IndexOf(activeplayer.Id);

            // Reads activeplayer.Treasures as they are now, that is, after the reward was added.
            for (int i = 0; i < 4; i++)
            {
                //Zobrist Update (Delete Treasures)
                game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][i][activeplayer.Treasures[i] & 15];
            }
            //Restore Treasures
            player.Treasures = (int[])act.UndoTreasures.Clone();
            player.Stats = new Statistics(act.UndoStats);
            //Re-Add Treasures
            for (int i = 0; i < 4; i++)
            {
                //Zobrist Update
                game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][i][activeplayer.Treasures[i] & 15];
            }
            //Retrieve the piece
            Piece animal = game.GetAllPieces()[act.AnimalId];
            //Update Zobrist hash
            game.GetZobrist().zobristKey ^=
            game.GetZobrist().zobristPieceOnBoard[currentIdx][game.GetZobrist().pieceIdToIndex[animal.ID]][BB9x8.location(act.StartCoordinate)][act.Orientation][act.Flipped ? 1 : 0];
            //Update Animal Tiles information
            game.AnimalTiles[act.AnimalId - 61] = act.UndoAnimalTiles;
            //Update Animal Piece
            PieceController.ResetOrientation(animal);
            // Orientation is the number of TurnClockwise calls made from the reset position, and
            // the flip comes after the turns. Execute uses the same order, so the resulting shapes
            // match.
            for (int i = 0; i < act.Orientation; i++)
            {
                PieceController.TurnClockwise(animal);
            }
            if (act.Flipped)
            {
                PieceController.Flip(animal);
            }
            //Restore the floor
            ForestFloorController.RemoveAnimalPiece(game.AllForestFloors[activeplayer.BoardId], animal, act.StartCoordinate, new List<PieceCoordinateTuple>(act.UndoFloor.AnimalTuples));
        }

        /// <summary>
        /// Reverses ExecutePlacePieceAction from snapshots. The source bag, the per-turn flags,
        /// treasures, mushroom players, forest path and end flag are reset, and the piece is
        /// removed from the floor. The hash is then set to the key saved before the placement
        /// rather than recomputed. That single restore also cancels the bag-slot, treasure,
        /// mushroom and board keys that Execute changed step by step.
        /// </summary>
        private static void UndoPlacePieceAction(INSActionBase action, Game game, Player activeplayer,
            IINSMessageManager messageManager)
        {
            var act = (PlacePieceAction)action;
            var player = game.Players[act.UndoPlayer];
            // A placement from the path (Guid.Empty) has no source bag. The path itself is
            // restored from UndoForestPath further down.
            if (act.FromPlayerId != Guid.Empty)
            {
                var source = game.Players[act.FromPlayerId];
                source.PiecesInBag = new List<int>(act.PiecesInBagUndo);
            }
            // These four flags are set back to their values from before this placement, so the
            // same turn rules apply again, for example whether a feather second piece is still
            // allowed.
            game.Squirrel = act.SquirrelUndo;
            game.MushroomUsed = act.MushroomUndo;
            game.FeatherUsable = act.FeatherUndo;
            game.Placed = act.PlacedUndo;
            //Zobrist update
            int currentIdx = game.PlayerGuidsSorted.IndexOf(activeplayer.Id);

            //Restore Treasures
            player.Treasures = (int[])act.UndoTreasures.Clone();

            //Retrieve the piece
            Piece piece = game.GetAllPieces()[act.PieceId];

            // The piece is rebuilt to its placed orientation because Execute reset it at the end,
            // and RemovePiece works with the piece's current shape.
            PieceController.ResetOrientation(piece);
            for (int i = 0; i < act.Orientation; i++)
            {
                PieceController.TurnClockwise(piece);
            }
            if (act.Flipped)
            {
                PieceController.Flip(piece);
            }
            //Restore the floor
            ForestFloorController.RemovePiece(game.AllForestFloors[activeplayer.BoardId], piece, act.StartCoordinate, new List<PieceCoordinateTuple>(act.UndoFloor.PieceTuples));
            //Restore all remaining
            game.MushroomPlayers = new List<Guid>(act.UndoMushroomPlayers);
            // Copies are assigned, so later changes to the game's lists leave the snapshot intact
            // for any repeat use.
            game.ForestPath = new List<int>(act.UndoForestPath);
            game.EndAfterRound = act.EndAfterRoundUndo;
            //We hack in a set of Zobrist key to forget about the calculations above and to keep things consistent
            game.SetZobristKey(act.UndoZobristKey);
        }

        private static void UndoPlaceSquirrelAction(INSActionBase action, Game game, Player activeplayer,
            IINSMessageManager messageManager)
        {
            // Reverses ExecutePlaceSquirrelAction. The end flag, treasures, squirrel flag and
            // feather flag come back from the snapshot, and the squirrel piece is removed using
            // the saved floor tuples. Its board key, which Execute always stores with orientation
            // 0 and unflipped, is XORed out.
            var act = (PlaceSquirrelAction)action;
            var player = game.Players[activeplayer.Id];
            //Get Player Index
            int currentIdx = game.PlayerGuidsSorted.IndexOf(activeplayer.Id);

            //Revert endgame
            game.EndAfterRound = act.EndAfterRoundUndo;
            //Revert Nuts
            if (act.UseNut)
            {
                game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][1][activeplayer.Treasures[1] & 15];
                activeplayer.Treasures[1] += 1;
                game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][1][activeplayer.Treasures[1] & 15];
            }
            //Restore Treasures
            player.Treasures = (int[])act.UndoTreasures.Clone();
            //Revert game state
            game.Squirrel = act.UndoSquirrel;
            game.FeatherUsable = act.UndoFeather;
            //Retrieve the piece
            Piece piece = game.GetAllPieces()[(int)AnimalType.Squirrel1];
            //Restore the floor
            ForestFloorController.RemovePiece(game.AllForestFloors[activeplayer.BoardId], piece, act.StartCoordinate, new List<PieceCoordinateTuple>(act.UndoForestFloor.PieceTuples));

            //Update Zobrist key
            int squirrelIdx = game.GetZobrist().pieceIdToIndex[game.GetAllPieces()[(int)AnimalType.Squirrel1].ID];
            // The indexes [0][0] match the ones ExecutePlaceSquirrelAction used, so the key added
            // there is cancelled here.
            game.GetZobrist().zobristKey ^= game.GetZobrist().zobristPieceOnBoard[currentIdx][squirrelIdx][BB9x8.location(act.StartCoordinate)][0][0];
        }

        /// <summary>
        /// Starts a player's turn in the last round. The awaiting-input list is saved and cleared,
        /// and all feathers, mushrooms and berry pairs are queued for conversion to nuts. Then
        /// either a normal turn or a skip is queued for the same player. The exchanges are inserted
        /// near the front and the turn or skip is appended, so the conversions run first. A turn is
        /// given when the player holds a treasure at index 1 or something was converted, and their
        /// floor is not yet filled.
        /// </summary>
        private static void ExecuteLastPhaseTradeupAction(INSActionBase action, Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (LastPhaseTradeupAction)action;

            game.UndoActionsBase.Add(act);
            act.UndoAwaitingInputFromPlayers = new List<Guid>(game.AwaitingInputFromPlayers);

            // Cleared so that no player counts as awaiting input until the queued PlayerTurnAction
            // adds this one.
            game.AwaitingInputFromPlayers.Clear();

            bool change = TradeUpAllTreasuresToNuts(game, activeplayer);

            messageManager.DisplayFocusPlayer(activeplayer.Id, true);
            // A filled floor always leads to a skip, whatever the player holds, because nothing
            // more can be placed on it.
            if ((activeplayer.Treasures[1] > 0 | change)
                && !ForestFloorController.CheckIfForestFloorIsFilled(game.AllForestFloors[activeplayer.BoardId]))
            {
                game.RoundDescription.EnqueuedActions.Add(new PlayerTurnAction()
                {
                    PlayerId = activeplayer.Id
                });
            }
            else
            {
                game.RoundDescription.EnqueuedActions.Add(new SkipPlayerAction()
                {
                    PlayerId = activeplayer.Id
                });
            }
            //Do the followup action
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Queues exchanges that turn every feather and every mushroom into a nut one for one, and
        /// berries into nuts two for one, and reports whether any were queued. Each exchange is
        /// inserted at the same offset, so a later insert lands in front of an earlier one: the
        /// final order is berries, mushrooms, feathers. Example: 3 feathers, 1 mushroom and 5
        /// berries queue Berry x2 (costing 4, leaving 1), Mushroom x1 and Feather x3. Only the
        /// queue changes here; the treasures move when the exchanges execute.
        /// </summary>
        private static bool TradeUpAllTreasuresToNuts(Game game, Player activeplayer)
        {
            int offset = 0;
            // A SendDisplay at the head stays first, so an already queued notification keeps its
            // place ahead of the conversions.
            if (game.RoundDescription.EnqueuedActions.Count > 0 && game.RoundDescription.EnqueuedActions[0].Type == ActionType.SendDisplay)
                offset = 1;
            bool change = false;
            if (activeplayer.Treasures[(int)TreasureType.Feather] > 0)
            {
                change = true;
                game.RoundDescription.EnqueuedActions.Insert(offset, 
                    new ExchangeTreasureAction()
                    {
                        FromTreasure = TreasureType.Feather,
                        ToTreasure = TreasureType.Nut,
                        Multiplier = activeplayer.Treasures[(int)TreasureType.Feather]
                    });
            }
            if (activeplayer.Treasures[(int)TreasureType.Mushroom] > 0)
            {
                change = true;
                game.RoundDescription.EnqueuedActions.Insert(offset,
                    new ExchangeTreasureAction()
                    {
                        FromTreasure = TreasureType.Mushroom,
                        ToTreasure = TreasureType.Nut,
                        Multiplier = activeplayer.Treasures[(int)TreasureType.Mushroom]
                    });
            }
            // Integer division drops an odd berry. 5 berries give a multiplier of 2, and a single
            // berry gives no exchange.
            if (activeplayer.Treasures[(int)TreasureType.Berry] / 2 > 0)
            {
                change = true;
                game.RoundDescription.EnqueuedActions.Insert(offset,
                    new ExchangeTreasureAction()
                    {
                        FromTreasure = TreasureType.Berry,
                        ToTreasure = TreasureType.Nut,
                        Multiplier = activeplayer.Treasures[(int)TreasureType.Berry] / 2
                    });
            }
            return change;
        }

        /// <summary>
        /// Puts back the per-turn flags and lists that ExecutePlayerTurnAction reset, so the game
        /// is again in the state of the turn before.
        /// </summary>
        private static void UndoPlayerTurnAction(INSActionBase action, Game game,
            Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (PlayerTurnAction)action;

            //Load old values
            game.AwaitingInputFromPlayers = new List<Guid>(act.UndoAwaitingInputFromPlayers);
            game.MushroomUsed = act.UndoMushroom;
            game.FeatherUsable = act.UndoFeather;
            game.Placed = act.UndoPlaced;
            game.Squirrel = act.UndoSquirrel;
            // The list is copied so that later changes to MushroomPlayers cannot reach the saved
            // list.
            game.MushroomPlayers = new List<Guid>(act.UndoMushroomPlayers);
        }

        /// <summary>
        /// Reverses a bag refill from snapshots. Treasures, the feather flag, the forest path and
        /// the player's bag are reset. The hash is set back to the key saved before the refill,
        /// which covers both the berry keys and the bag-slot keys that were changed step by step.
        /// </summary>
        private static void UndoRefillBagAction(INSActionBase action, Game game,
            Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (RefillBagAction)action;
            var player = game.Players[act.UndoPlayer];
            //Restore Treasures
            player.Treasures = (int[])act.UndoTreasures.Clone();
            //Revert game state
            game.FeatherUsable = act.UndoFeather;
            //Restore ForestPath
            game.ForestPath = new List<int>(act.UndoForestPath);
            //Delete all new stuff
            player.PiecesInBag = new List<int>(act.UndoPiecesInBag);
            //We hack in a set of Zobrist key to forget about the calculations above and to keep things consistent
            game.SetZobristKey(act.UndoZobristKey);
        }

        private static void UndoScoringAndEndGameAction(INSActionBase action, Game game,
            Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (ScoringAndEndGameAction) action;
            // Returns to the phase saved before scoring and clears the ended flag, so play can
            // resume from the state before the game ended.
            game.GamePhase = act.UndoPhase;
            game.MetaGameInfos.GameEnded = false;
        }

        /// <summary>
        /// Ends the game and ranks the players. Each player's score is refreshed. A dropped-out
        /// player who is not a pure AI is set to -1, so they rank below any non-negative score.
        /// Example: A 12, B 7, C dropped out gives the ranking A, B, C. The reversed list C, B, A
        /// goes to CalculateEloPosition. No follow-up is triggered, so the chain stops here.
        /// </summary>
        private static void ExecuteScoringAndEndGameAction(INSActionBase action, Game game, Player activeplayer,
            IINSMessageManager messageManager)
        {
            var act = (ScoringAndEndGameAction)action;
            act.UndoPhase = game.GamePhase;
            game.UndoActionsBase.Add(act);
            game.GamePhase = GamePhase.EndPhase;
            game.MetaGameInfos.GameEnded = true;


            // Calculate scores
            Dictionary<Guid, float> scores = new Dictionary<Guid, float>();
            foreach (KeyValuePair<Guid, Player> kvp in game.Players)
            {
                kvp.Value.UpdateScore(game);
                // Dropped-out players listed in PureAIPlayers keep their computed score.
                if (kvp.Value.DroppedOut && !game.NetworkGameInfos.PureAIPlayers.Contains(kvp.Key))
                {
                    kvp.Value.Score = -1;
                }
                scores[kvp.Key] = kvp.Value.Score;
            }
            

            // Create the ranking
            List<KeyValuePair<Guid, float>> rankList = scores.ToList();
            // Comparing pair2 with pair1 sorts in descending order. List.Sort is not stable, so
            // tied scores may come out in either order.
            rankList.Sort((pair1,pair2) => pair2.Value.CompareTo(pair1.Value));
            messageManager.DisplayVictory(rankList);

            // Calculate Elo stuff
            List<KeyValuePair<Guid, float>> inverseRankList = rankList.ToList();
            // The Elo calculation receives the ranking lowest score first.
            inverseRankList.Reverse();
            game.MetaGameInfos.PlayerIdRankDictionary = GameLogicController.CalculateEloPosition(inverseRankList);
        }

        /// <summary>
        /// Checks and applies one exchange. The cost per unit received comes from the table below
        /// and is multiplied by Multiplier, and the result must not exceed the player's holding of
        /// the source treasure. Example: Berry to Nut costs 2 each, so Multiplier 3 takes 6 berries
        /// and gives 3 nuts, turning 7 berries and 1 nut into 1 berry and 4 nuts. Every check comes
        /// before the undo push and before any change to treasures or the hash.
        /// </summary>
        private static void ExecuteExchangeTreasureAction(INSActionBase action, Game game, Player activeplayer,
            IINSMessageManager messageManager)
        {
            var act = (ExchangeTreasureAction)action;

            if (act.FromTreasure == act.ToTreasure)
            {
                throw new Exception("Cant Exchange for the same treasure");
            }
            // A zero or negative multiplier would let the exchange add or remove nothing, or
            // reverse its direction, so it is refused.
            if (act.Multiplier < 1)
            {
                throw new Exception("Exchange multiplier must be positive");
            }
            Player player = activeplayer;
            int currentIdx = game.PlayerGuidsSorted.IndexOf(activeplayer.Id);
            int treasureToReduceBy = -1;

            //Prevent undo stopping
            game.RoundDescription.AIFollowUp = true;

            //Calculate costs
            if (act.FromTreasure == TreasureType.Feather)
            {
                // Feathers convert one for one into any other treasure. The remaining branches
                // scale the cost by pairs of source and target.
                treasureToReduceBy = 1;
            }
            else if (act.FromTreasure == TreasureType.Mushroom)
            {
                if (act.ToTreasure == TreasureType.Feather)
                {
                    treasureToReduceBy = 2;
                }
                else
                {
                    treasureToReduceBy = 1;
                }
            }
            else if (act.FromTreasure == TreasureType.Nut)
            {
                if (act.ToTreasure == TreasureType.Feather)
                {
                    treasureToReduceBy = 4;
                }
                else if (act.ToTreasure == TreasureType.Mushroom)
                {
                    treasureToReduceBy = 2;
                }
                else if (act.ToTreasure == TreasureType.Berry)
                {
                    treasureToReduceBy = 1;
                }
            }
            else if (act.FromTreasure == TreasureType.Berry)
            {
                if (act.ToTreasure == TreasureType.Feather)
                {
                    treasureToReduceBy = 8;
                }
                else if (act.ToTreasure == TreasureType.Mushroom)
                {
                    treasureToReduceBy = 4;
                }
                else if (act.ToTreasure == TreasureType.Nut)
                {
                    treasureToReduceBy = 2;
                }
            }
            // Every pair of the four handled source types with a different target has a cost.
            // treasureToReduceBy stays -1 only for a source type outside those four.
            if (treasureToReduceBy == -1)
            {
                throw new Exception("Something went wrong with treasure conversion");
            }

            // The checked context turns an overflowing product into an OverflowException instead
            // of a wrapped, possibly negative, cost that would pass the check below.
            treasureToReduceBy = checked(treasureToReduceBy * act.Multiplier);


            //Check if player has enough treasures
            if (treasureToReduceBy > player.Treasures[(int)act.FromTreasure])
            {
                throw new Exception("Not enough treasures");
            }

            // The snapshot is taken only after the checks succeed, so a refused exchange leaves no
            // undo entry behind.
            act.UndoFromAmount = player.Treasures[(int)act.FromTreasure];
            act.UndoToAmount = player.Treasures[(int)act.ToTreasure];
            act.UndoPlayer = activeplayer.Id;
            //Put on undo stack
            game.UndoActionsBase.Add(act);
            //Execute
            player.Treasures[(int)act.FromTreasure] -= treasureToReduceBy;
            // The target grows by Multiplier, not by the cost. Buying 2 feathers with nuts removes
            // 8 nuts and adds 2 feathers.
            player.Treasures[(int)act.ToTreasure] += act.Multiplier;
            //Zobrist update
            game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][(int)act.FromTreasure][act.UndoFromAmount & 15];
            game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][(int)act.FromTreasure][player.Treasures[(int)act.FromTreasure] & 15];
            game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][(int)act.ToTreasure][act.UndoToAmount & 15];
            game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][(int)act.ToTreasure][player.Treasures[(int)act.ToTreasure] & 15];
            // Update event hooks
            messageManager.DisplayTreasureEarned(activeplayer.Id,act.ToTreasure,act.Multiplier);
            // This receives the total cost, for example 6 for three nuts bought with berries,
            // together with the number received.
            messageManager.DisplayExchangeTreasure(activeplayer.Id, act.FromTreasure, treasureToReduceBy, act.ToTreasure, act.Multiplier);

            //Do the followup action
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Places an animal tile on the active player's floor and pays its reward. Ids 61 to 67 are
        /// accepted; AnimalTiles is indexed from 61, so id 63 uses slot 2. Both checks run before
        /// anything changes. The piece is oriented, placed and hashed, and rewarded through
        /// GetAnimalTreasures plus a fixed bonus for three specific animals. It is then reset,
        /// leaving the shared piece object in its default orientation for later use.
        /// </summary>
        private static void ExecutePlaceAnimalAction(INSActionBase action, Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (PlaceAnimalAction)action;

            if (act.AnimalId < 61 || act.AnimalId > 67)
            {
                throw new Exception("Wrong animal ID");
            }

            if (game.AnimalTiles[act.AnimalId - 61] < 1)
            {
                throw new Exception("No animals left of type: " + (AnimalType)act.AnimalId);
            }

            // undo follow up stuff
            game.UndoActionsBase.Add(act);

            // These fields are filled after the push. This works because the undo list holds a
            // reference to this same action object.
            act.UndoPlayer = activeplayer.Id;
            act.UndoTreasures = (int[])activeplayer.Treasures.Clone();
            act.UndoStats = new Statistics(activeplayer.Stats);
            act.UndoAnimalTiles = game.AnimalTiles[act.AnimalId - 61];
            // A copy of the floor taken before placement. UndoPlaceAnimalAction passes its
            // AnimalTuples to RemoveAnimalPiece.
            act.UndoFloor = new ForestFloor(game.AllForestFloors[activeplayer.BoardId]);

            //Prevent undo stopping
            game.RoundDescription.AIFollowUp = true;

            /// Generate the animal being placed
            Piece animal = game.GetAllPieces()[act.AnimalId];

            PieceController.ResetOrientation(animal);
            for (int i = 0; i < act.Orientation; i++)
            {
                PieceController.TurnClockwise(animal);
            }
            if (act.Flipped)
            {
                PieceController.Flip(animal);
            }

            // Update Floor position
            ForestFloor floor = game.AllForestFloors[activeplayer.BoardId];
            // The last argument is false here, as in the other placements in this class.
            ForestFloorController.PlaceAnimalPiece(floor, animal, act.StartCoordinate, false);

            // Update zobrist hash
            int currentIdx = game.PlayerGuidsSorted.IndexOf(activeplayer.Id);
            // The board key is indexed by seat, piece slot, start square, orientation and flip, so
            // the same animal placed differently hashes differently.
            game.GetZobrist().zobristKey ^=
            game.GetZobrist().zobristPieceOnBoard[currentIdx][game.GetZobrist().pieceIdToIndex[animal.ID]][BB9x8.location(act.StartCoordinate)][animal.Orientation][animal.Flipped ? 1 : 0];

            // Award the player
            int[] reward = ForestFloorController.GetAnimalTreasures(floor, animal, act.StartCoordinate);

            // Special animals
            if (animal.ID == (int)AnimalType.Weasel4)
                reward[(int)TreasureType.Berry] += 1; // Bonus token of the weasel
            // The bonuses are added to the reward array before the loop below, so they are hashed,
            // counted in the stats and reported together with the rest.
            if (animal.ID == (int)AnimalType.Fox4)
            {
                reward[(int)TreasureType.Nut] += 1; // Bonus token of the fox
            }
            if (animal.ID == (int)AnimalType.Badger4)
            {
                // Bonus token of the badger (Will not trigger followup)
                reward[(int)TreasureType.Feather] += 1;
            }


            // Update Treasure stats and zobrist
            for (int i = 0; i < 4; i++)
            {
                //Zobrist Update (Delete Treasures)
                game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][i][activeplayer.Treasures[i] & 15];
                //Execute Treasureupdate
                activeplayer.Treasures[i] = activeplayer.Treasures[i] + reward[i];
                // The stats receive the full reward, including any bonus token.
                if ((int)TreasureType.Nut == i) activeplayer.Stats.NutsCollected += reward[i];
                if ((int)TreasureType.Feather == i) activeplayer.Stats.FeathersCollected += reward[i];
                //Zobrist Update (Readd treasures)
                game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][i][activeplayer.Treasures[i] & 15];
            }

            // Remove animal from bag
            game.AnimalTiles[act.AnimalId - 61] -= 1;

            //Send result
            messageManager.DisplayPlaceAnimalPiece(activeplayer.Id, act.AnimalId, act.Orientation, act.Flipped, act.StartCoordinate, reward);


            //Clean up
            PieceController.ResetOrientation(animal);
            // The follow-up runs last, after the tile count and the orientation are settled, so
            // queued actions see the finished placement.
            DoFollowupAction(action, game, activeplayer, messageManager);
        }


        /// <summary>
        /// Places the squirrel piece, either as the turn's regular placement or paid for with a
        /// nut. A regular squirrel is allowed only as the first placement of the turn and sets the
        /// Squirrel flag. A nut squirrel needs a nut and is refused during a mushroom move unless
        /// the player is already in the end-turn wait. Afterwards, completed sections are queued
        /// for reward, a filled floor queues the floor-completed display and sets EndAfterRound,
        /// and an EndTurnAction is queued when the turn should end.
        /// </summary>
        private static void ExecutePlaceSquirrelAction(INSActionBase action, Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (PlaceSquirrelAction)action;

            //Undo variables
            game.UndoActionsBase.Add(act);
            act.UndoPlayer = activeplayer.Id;
            act.UndoTreasures = (int[])activeplayer.Treasures.Clone();
            act.UndoSquirrel = game.Squirrel;
            act.UndoFeather = game.FeatherUsable;
            act.UndoForestFloor = new ForestFloor(game.AllForestFloors[activeplayer.BoardId]);
            act.EndAfterRoundUndo = game.EndAfterRound;
            // This is false for every squirrel placement, as in ExecutePlacePieceAction.
            act.AddedToEndTurnUndo = false;

            //Prevent undo stopping
            game.RoundDescription.AIFollowUp = true;

            // Check whether a squirrel can be played
            int currentIdx = game.PlayerGuidsSorted.IndexOf(activeplayer.Id);
            if (act.UseNut)
            {
                if (activeplayer.Treasures[(int)TreasureType.Nut] < 1)
                {
                    throw new Exception("No nuts left");
                }
                // A player already waiting to end the turn may spend a nut even after a mushroom
                // move.
                if (game.MushroomUsed && !game.AwaitingEndTurnFromPlayers.Contains(activeplayer.Id))
                    throw new Exception("Nut can't be used in the middle of a mushroom action");

                //Update Zobrist
                game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][(int)TreasureType.Nut][activeplayer.Treasures[(int)TreasureType.Nut] & 15];
                //Spend the nut
                activeplayer.Treasures[(int)TreasureType.Nut] -= 1;
                //Update Zobrist
                game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][(int)TreasureType.Nut][activeplayer.Treasures[(int)TreasureType.Nut] & 15];
                //Show it in the gui
                messageManager.DisplayTreasureUsed(activeplayer.Id, TreasureType.Nut, 1);
                // Change Game state (only if no mushroom)
                if (!game.MushroomUsed && !game.Squirrel && game.Placed == 1)
                {
                    // Spending a nut right after the first regular piece, before any mushroom or
                    // squirrel, clears FeatherUsable. ExecutePlacePieceAction requires that flag
                    // for a second piece.
                    game.FeatherUsable = false;
                }
            }
            else
            {
                if (game.Squirrel)
                {
                    throw new Exception("Squirrel already placed regularly");
                }
                if (game.Placed > 0)
                {
                    throw new Exception("Already placed a piece");
                }
                // The flag blocks both a second regular squirrel and any later PlacePieceAction
                // this turn.
                game.Squirrel = true;
            }

            // Generate the squirrel
            Piece piece = game.GetAllPieces()[(int)AnimalType.Squirrel1];
            ForestFloor floor = game.AllForestFloors[activeplayer.BoardId];
            // Update Floor position
            ForestFloorController.PlacePiece(floor, piece, act.StartCoordinate, false);

            // Update zobrist hash
            int squirrelIdx = game.GetZobrist().pieceIdToIndex[game.GetAllPieces()[(int)AnimalType.Squirrel1].ID];
            // The squirrel is always hashed at orientation 0 and unflipped, because it is placed
            // without turning or flipping.
            game.GetZobrist().zobristKey ^= game.GetZobrist().zobristPieceOnBoard[currentIdx][squirrelIdx][BB9x8.location(act.StartCoordinate)][0][0];

            //Send the place to the GUI
            messageManager.DisplayPlaceSquirrel(activeplayer.Id, act.StartCoordinate, act.UseNut);

            // Check for completed Forest Section
            var completedSectionIds = ForestFloorController.CheckIfSectionIsFilled(floor, piece, act.StartCoordinate);
            // The clone lets the section rewards be totalled without touching the real holdings.
            // The real award happens when each queued ForestSectionCompleteAction runs.
            int[] treasures = (int[])activeplayer.Treasures.Clone();
            if (completedSectionIds.Count > 0)
            {
                // Accumulate simulated treasures to determine whether or not it is worth to place more squirrels
                foreach (var sectionId in completedSectionIds)
                {
                    // Passing false here, where ExecuteForestSectionCompleteAction passes true,
                    // reads the section's reward for the simulation only.
                    var sectionReward = ForestFloorController.GetSectionTreasures(game.AllForestFloors[activeplayer.BoardId], sectionId, false);
                    for (int i = 0; i < treasures.Length; i++)
                    {
                        treasures[i] += sectionReward[i];
                    }
                    game.RoundDescription.EnqueuedActions.Add(new ForestSectionCompleteAction() { SectionId = sectionId });
                }
            }

            // Check if play can not be placed any longer
            bool addEndOfTurn = false;
            if (ForestFloorController.CheckIfForestFloorIsFilled(floor))
            {
                // The lambda captures messageManager and activeplayer, so the notification can be
                // shown later, when the queue reaches it.
                game.RoundDescription.EnqueuedActions.Add(new SendDisplayAction() { Display = () => messageManager.DisplayFloorCompleted(activeplayer.Id) });
                game.EndAfterRound = true;
                addEndOfTurn = true;
            }

            // See whether or not it's a good idea to place more squirrels
            if (!act.UseNut)
                addEndOfTurn = true;
            {
                // A regular squirrel always ends the turn. In the last round a nut squirrel also
                // ends it when the simulated holdings have nothing at indices 1 to 3 and at most
                // one at index 0, for example [1,0,0,0].
                if (game.GamePhase == GamePhase.LastRoundPhase && treasures[3] == 0 && treasures[2] == 0 && treasures[1] == 0 && treasures[0] <= 1) //Less than 2 berries
                    addEndOfTurn = true;
            }
            // The EndTurnAction is appended after any section rewards and display, so those run
            // before the player is asked to end the turn.
            if (addEndOfTurn)
                game.RoundDescription.EnqueuedActions.Add(new EndTurnAction());

            //Clean up
            PieceController.ResetOrientation(piece);
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Refills a player's bag from the front of ForestPath, optionally paying a berry. The bag
        /// owner comes from act.PlayerId, which can differ from the active player when
        /// ExecutePlacePieceAction queues refills for others. A full snapshot, including the whole
        /// hash key, goes onto the undo list first.
        /// </summary>
        private static void ExecuteRefillBagAction(INSActionBase action, Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (RefillBagAction)action;
            var player = game.Players[act.PlayerId];
            int currentIdx = game.PlayerGuidsSorted.IndexOf(player.Id);

            // Save undo-relevant variables
            act.UndoPlayer = act.PlayerId;
            act.UndoTreasures = (int[])player.Treasures.Clone();
            act.UndoFeather = game.FeatherUsable;
            act.UndoForestPath = new List<int>(game.ForestPath);
            act.UndoPiecesInBag = new List<int>(player.PiecesInBag);
            act.UndoZobristKey = game.GetZobrist().zobristKey;
            game.UndoActionsBase.Add(act);

            // Check for action-violating information
            if (player.PiecesInBag.Count == 6)
                throw new Exception("Player bag is already full");

            // If a berry is spent to refill
            if (act.UseBerry)
            {
                //Prevent undo stopping
                game.RoundDescription.AIFollowUp = true;

                if (player.Treasures[(int)TreasureType.Berry] == 0)
                {
                    throw new Exception("No more berries left to refill");
                }
                // The mushroom test reads activeplayer's end-turn status, even when the bag
                // belongs to another player.
                if (game.MushroomUsed && !game.AwaitingEndTurnFromPlayers.Contains(activeplayer.Id))
                {
                    throw new Exception("Berry can't be used in the middle of a mushroom action");
                }

                //Update Zobrist
                game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][(int)TreasureType.Berry][player.Treasures[(int)TreasureType.Berry] & 15];
                //Spend the berry
                player.Treasures[(int)TreasureType.Berry] -= 1;
                //Update Zobrist
                game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][(int)TreasureType.Berry][player.Treasures[(int)TreasureType.Berry] & 15];
                //Show it in the gui
                messageManager.DisplayTreasureUsed(player.Id, TreasureType.Berry, 1);
                // Change Game state (only if no mushroom)
                if (!game.MushroomUsed && !game.Squirrel && game.Placed == 1)
                {
                    // This has the same effect as the nut rule in ExecutePlaceSquirrelAction: a
                    // berry spent right after the first regular piece removes the feather option.
                    game.FeatherUsable = false;
                }
            }

            // Tile-drawing
            // refill player's toile to max; with one insted of five as 'special case'
            int pieces = player.PiecesInBag.Count == 5 ? 1 : 5 - player.PiecesInBag.Count;
            // Example: a bag of 2 draws 3 to reach 5, and a bag of 5 draws 1 to reach 6.
            List<int> piecesToGive = new List<int>();
            // The loop stops early when the path runs out. A bag of 2 with only 2 path tiles left
            // draws both and ends at 4.
            for (int i = 0; i < pieces && game.ForestPath.Count > 0; i++)
            {
                var piece = game.ForestPath[0];
                game.ForestPath.RemoveAt(0);
                piecesToGive.Add(piece);
            }
            if (piecesToGive.Count > 0)
            {
                // The drawn pieces take the slots after the existing ones, so only those slots are
                // hashed. With 2 in the bag and 3 drawn, slots 2, 3 and 4 have their keys XORed
                // in.
                player.PiecesInBag.AddRange(piecesToGive);
                messageManager.DisplayRefillBag(act.PlayerId, piecesToGive);
                //Update Zobrist
                for (int i = player.PiecesInBag.Count - piecesToGive.Count; i < player.PiecesInBag.Count; i++)
                {
                    int pIdx = game.GetZobrist().pieceIdToIndex[player.PiecesInBag[i]];
                    game.GetZobrist().zobristKey ^= game.GetZobrist().zobristPieceInBag[currentIdx][pIdx][i];
                }
            }
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Places a regular tile on the active player's floor. FromPlayerId selects the source:
        /// Guid.Empty takes the front of the forest path, another player's id takes the front of
        /// that player's bag, and the player's own id takes any slot of their own bag. The first
        /// two form the mushroom move, which costs one mushroom on the first placement. A second
        /// own-bag placement costs a feather. Afterwards, completed sections, a filled floor, bag
        /// refills and the end of the turn are queued in that order.
        /// </summary>
        private static void ExecutePlacePieceAction(INSActionBase action, Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (PlacePieceAction)action;

            if (game.Squirrel)
            {
                throw new Exception("Already placed a squirrel");
            }
            // Placed counts the tiles put down this turn. It is reset to 0 by
            // ExecutePlayerTurnAction and raised once below for every accepted placement.
            if (game.Placed == 2)
            {
                throw new Exception("Player cant place more than two pieces");
            }

            //Follow-up and undo info
            game.UndoActionsBase.Add(act);

            act.UndoPlayer = activeplayer.Id;
            // Only a placement from a bag needs the bag saved. For a path placement the path
            // itself is saved below.
            if (act.FromPlayerId != Guid.Empty)
            {
                var source = game.Players[act.FromPlayerId];
                act.PiecesInBagUndo = new List<int>(source.PiecesInBag);
            }
            act.SquirrelUndo = game.Squirrel;
            act.MushroomUndo = game.MushroomUsed;
            act.FeatherUndo = game.FeatherUsable;
            act.PlacedUndo = game.Placed;
            act.UndoTreasures = (int[])activeplayer.Treasures.Clone();
            act.UndoFloor = new ForestFloor(game.AllForestFloors[activeplayer.BoardId]);
            act.UndoMushroomPlayers = new List<Guid>(game.MushroomPlayers);
            act.UndoForestPath = new List<int>(game.ForestPath);
            act.EndAfterRoundUndo = game.EndAfterRound;
            act.AddedToEndTurnUndo = false;

            //Prevent undo stopping
            game.RoundDescription.AIFollowUp = true;

            // Implicitly update state for hash calculation during this action
            act.UndoZobristKey = game.GetZobrist().zobristKey;
            // The hash is saved before any change, so UndoPlacePieceAction can restore it in one
            // step.
            int currentIdx = game.PlayerGuidsSorted.IndexOf(activeplayer.Id);

            // If another player is involved (mushroom-placing)
            if (act.FromPlayerId != activeplayer.Id)
            {
                if (act.FromPlayerId == Guid.Empty) //Taking from the forest path
                {
                    // The forest path can be used only when there are at most two players.
                    if (game.Players.Count > 2) //Two-Player Mode
                    {
                        throw new Exception("Can only take from the forestpath with a mushroom with more than two players");
                    }
                    // The first tile of a mushroom move must be paid for with a mushroom, which is
                    // spent below.
                    if (game.Placed == 0 && activeplayer.Treasures[(int)TreasureType.Mushroom] == 0)
                    {
                        throw new Exception("Player doesn't have enough mushrooms");
                    }
                    if (game.Placed == 1 && !game.MushroomUsed)
                    {
                        throw new Exception("Can not take a tile from the forest path after taking a tile from your own bag");
                    }
                    // In a two-player game the mushroom allows one tile from the opponent and one
                    // from the path. MushroomPlayers is still empty after a first pick from the
                    // path, so a second path pick is refused.
                    if (game.Placed == 1 && game.MushroomPlayers.Count == 0)
                    {
                        throw new Exception("Can't take from forest path twice");
                    }
                    if (game.Placed > 1)
                    {
                        throw new Exception("Can't place more than two tiles when using the mushroom");
                    }
                    if (act.BagIndex != 0)
                    {
                        throw new Exception("Can only take the first piece from the forest path");
                    }
                    if (game.ForestPath.Count == 0)
                    {
                        throw new Exception("Forest path is empty");
                    }
                    // BagIndex is 0 here, so this checks that the front of the path is the piece
                    // claimed.
                    if (game.ForestPath[act.BagIndex] != act.PieceId)
                    {
                        throw new Exception("Piece not at the beginning of the path");
                    }

                    game.ForestPath.RemoveAt(0);
                    game.MushroomUsed = true;
                    // The mushroom is paid, and the in-mushroom key added, only on the first tile
                    // of the move. The second tile costs nothing extra.
                    if (game.Placed == 0)
                    {
                        messageManager.DisplayTreasureUsed(activeplayer.Id, TreasureType.Mushroom, 1);
                        game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][(int)TreasureType.Mushroom][activeplayer.Treasures[(int)TreasureType.Mushroom] & 15];
                        activeplayer.Treasures[(int)TreasureType.Mushroom] -= 1;
                        game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][(int)TreasureType.Mushroom][activeplayer.Treasures[(int)TreasureType.Mushroom] & 15];
                        game.GetZobrist().zobristKey ^= game.GetZobrist().zobristInMushroom;
                    }
                }
                else // Another player
                {
                    if (game.Placed == 0 && activeplayer.Treasures[(int)TreasureType.Mushroom] == 0)
                    {
                        throw new Exception("Player doesn't have enough mushrooms");
                    }
                    if (game.Placed == 1 && !game.MushroomUsed)
                    {
                        throw new Exception("Can not take a tile from other players after taking a tile from your own bag");
                    }
                    if (game.Placed > 1)
                    {
                        throw new Exception("Can't place more than two tiles when using the mushroom");
                    }
                    if (act.BagIndex != 0)
                    {
                        throw new Exception("Can only take the first piece from other players");
                    }
                    // Each opponent may be picked from only once per mushroom move.
                    if (game.MushroomPlayers.Contains(act.FromPlayerId))
                    {
                        throw new Exception("Must pick from different opponents");
                    }

                    game.MushroomPlayers.Add(act.FromPlayerId);

                    var source = game.Players[act.FromPlayerId];

                    if (source.PiecesInBag[act.BagIndex] != act.PieceId)
                    {
                        throw new Exception("Piece not at expected index in the bag");
                    }

                    //Update Zobrist
                    int fromIdx = game.PlayerGuidsSorted.IndexOf(source.Id);
                    // Slot keys depend on position. Removing one piece shifts the later ones down
                    // a slot, so the keys from BagIndex onward are removed before the removal and
                    // added back at the new positions after it.
                    for (int idx = act.BagIndex; idx < source.PiecesInBag.Count; idx++)
                    {
                        int pIdx = game.GetZobrist().pieceIdToIndex[source.PiecesInBag[idx]];
                        game.GetZobrist().zobristKey ^= game.GetZobrist().zobristPieceInBag[fromIdx][pIdx][idx];
                    }
                    //Update Zobrist
                    source.PiecesInBag.RemoveAt(act.BagIndex);
                    //Update Zobrist
                    for (int idx = act.BagIndex; idx < source.PiecesInBag.Count; idx++)
                    {
                        int pIdx = game.GetZobrist().pieceIdToIndex[source.PiecesInBag[idx]];
                        game.GetZobrist().zobristKey ^= game.GetZobrist().zobristPieceInBag[fromIdx][pIdx][idx];
                    }
                    game.MushroomUsed = true;
                    if (game.Placed == 0)
                    {
                        messageManager.DisplayTreasureUsed(activeplayer.Id, TreasureType.Mushroom, 1);
                        game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][(int)TreasureType.Mushroom][activeplayer.Treasures[(int)TreasureType.Mushroom] & 15];
                        activeplayer.Treasures[(int)TreasureType.Mushroom] -= 1;
                        game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][(int)TreasureType.Mushroom][activeplayer.Treasures[(int)TreasureType.Mushroom] & 15];
                        game.GetZobrist().zobristKey ^= game.GetZobrist().zobristInMushroom;
                    }
                }
            }
            else //Placing a regular piece
            {
                // A mushroom move must take both its tiles from other sources, never from the
                // player's own bag.
                if (game.MushroomUsed)
                {
                    throw new Exception("Can't place a piece from yourself with the mushroom");
                }
                // A second own-bag tile needs a feather in hand and FeatherUsable still set. On
                // the first placement FeatherUsable is set to whether the player then holds any
                // feather.
                if (game.Placed == 1 && activeplayer.Treasures[(int)TreasureType.Feather] == 0)
                {
                    throw new Exception("Can't place two pieces without a feather");
                }
                if (game.Placed == 1 && !game.FeatherUsable)
                {
                    throw new Exception("Feather wasn't available at the beginning of your main action");
                }
                if (game.Placed == 1)
                {
                    messageManager.DisplayTreasureUsed(activeplayer.Id, TreasureType.Feather, 1);
                    game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][(int)TreasureType.Feather][activeplayer.Treasures[(int)TreasureType.Feather] & 15];
                    activeplayer.Treasures[(int)TreasureType.Feather] -= 1;
                    game.GetZobrist().zobristKey ^= game.GetZobrist().zobristTreasures[currentIdx][(int)TreasureType.Feather][activeplayer.Treasures[(int)TreasureType.Feather] & 15];
                }
                // Update Game-state (only if no mushroom)
                if (game.Placed == 0)
                    game.FeatherUsable = activeplayer.Treasures[(int)TreasureType.Feather] > 0;

                if (activeplayer.PiecesInBag[act.BagIndex] != act.PieceId)
                {
                    throw new Exception("Piece not at expected index in the bag");
                }

                //Update Zobrist
                for (int idx = act.BagIndex; idx < activeplayer.PiecesInBag.Count; idx++)
                {
                    // Example: with bag [a, b, c] and BagIndex 1, the keys for b in slot 1 and c
                    // in slot 2 are removed, then c is added back in slot 1.
                    int pIdx = game.GetZobrist().pieceIdToIndex[activeplayer.PiecesInBag[idx]];
                    game.GetZobrist().zobristKey ^= game.GetZobrist().zobristPieceInBag[currentIdx][pIdx][idx];
                }
                //Update the game state
                activeplayer.PiecesInBag.RemoveAt(act.BagIndex);
                //Update Zobrist
                for (int idx = act.BagIndex; idx < activeplayer.PiecesInBag.Count; idx++)
                {
                    int pIdx = game.GetZobrist().pieceIdToIndex[activeplayer.PiecesInBag[idx]];
                    game.GetZobrist().zobristKey ^= game.GetZobrist().zobristPieceInBag[currentIdx][pIdx][idx];
                }
            }
            // Retrieve the piece
            Piece piece = game.GetAllPieces()[act.PieceId];
            // Update Game-state
            game.Placed += 1;

            PieceController.ResetOrientation(piece);
            for (int i = 0; i < act.Orientation; i++)
            {
                PieceController.TurnClockwise(piece);
            }
            if (act.Flipped)
            {
                PieceController.Flip(piece);
            }

            // Update Floor position
            ForestFloor floor = game.AllForestFloors[activeplayer.BoardId];
            ForestFloorController.PlacePiece(floor, piece, act.StartCoordinate, false);

            // Update zobrist hash
            int pieceIdx = game.GetZobrist().pieceIdToIndex[act.PieceId];
            // The hole location computed below is a square index on a grid 9 squares wide, split
            // into column index % 9 and row index / 9. For example, 22 gives (4, 2).
            game.GetZobrist().zobristKey ^= game.GetZobrist().zobristPieceOnBoard[currentIdx][pieceIdx][BB9x8.location(act.StartCoordinate)][act.Orientation][act.Flipped ? 1 : 0];

             //Get hole coordinate
            int holeLocation = BB9x8.bitscan(piece.currentHoleBB(act.StartCoordinate));

            //Update GUI
            messageManager.DisplayPlacePiece(activeplayer.Id, act.PieceId, act.BagIndex, act.Orientation, act.Flipped, act.StartCoordinate, act.FromPlayerId,new Coordinate(holeLocation%9, holeLocation/9));

            // Check for completed Forest Section
            var completedSectionIds = ForestFloorController.CheckIfSectionIsFilled(floor, piece, act.StartCoordinate);
            if (completedSectionIds.Count > 0)
            {
                foreach (var sectionId in completedSectionIds)
                {
                    // Each completed section gets its own reward action, paid out in the order
                    // CheckIfSectionIsFilled returned them.
                    game.RoundDescription.EnqueuedActions.Add(new ForestSectionCompleteAction() { SectionId = sectionId });
                }
            }

            // Check if game can not be played any longer
            bool addEndOfTurn = false;
            if (ForestFloorController.CheckIfForestFloorIsFilled(floor))
            {
                game.RoundDescription.EnqueuedActions.Add(new SendDisplayAction() { Display = () => messageManager.DisplayFloorCompleted(activeplayer.Id) });
                // The end of the game is only flagged here. SkipToNextPlayer acts on it once the
                // round finishes.
                game.EndAfterRound = true;
                addEndOfTurn = true;
            }

            // Check whether or not to end the turn
            if (game.MushroomUsed && game.Placed == 1)
            {
                // Check if other player can use mushroom
                bool hasUnusedMushrooms = false;
                // After the first mushroom pick the turn stays open only if some other player not
                // yet picked has a first bag tile that fits the floor.
                foreach (KeyValuePair<Guid, Player> k in game.Players)
                {
                    Player pl = k.Value;
                    if (pl != activeplayer && !game.MushroomPlayers.Contains(pl.Id) && pl.PiecesInBag.Count > 0 && ForestFloorController.CheckIfPieceIsPlaceable(floor, game.GetAllPieces()[pl.PiecesInBag[0]]))
                    {
                        hasUnusedMushrooms = true;
                        break;
                    }
                }
                // In a two-player game, after one opponent pick, a front path tile that fits also
                // keeps the mushroom move open.
                if (game.Players.Count == 2 && game.MushroomPlayers.Count == 1 && game.ForestPath.Count > 0 && ForestFloorController.CheckIfPieceIsPlaceable(floor, game.GetAllPieces()[game.ForestPath[0]]))
                {
                    hasUnusedMushrooms = true;
                }
                if (!hasUnusedMushrooms)
                    addEndOfTurn = true;
            }
            else
                addEndOfTurn = true;

            // && binds tighter than ||. Refills therefore run when a mushroom move ends, or after
            // a placement from the player's own bag, while a mushroom move still in progress
            // waits. Every player with an empty bag gets one refill.
            if (game.MushroomUsed && addEndOfTurn || !game.MushroomUsed && act.FromPlayerId==activeplayer.Id)
            {
                //Refill bag action for everyone missing
                //Ordering so that current player draws in first case
                for (int i = 0; i < game.PlayerGuidsSorted.Count; i++)
                {
                    // Seats are visited starting from the active one and wrapping around. With 4
                    // players and the active player in seat 2, the order is 2, 3, 0, 1.
                    var player = game.Players[game.PlayerGuidsSorted[(game.PlayerGuidsSorted.IndexOf(activeplayer.Id)+i)%game.PlayerGuidsSorted.Count]];
                    if (player.PiecesInBag.Count == 0)
                    {
                        game.RoundDescription.EnqueuedActions.Add(new RefillBagAction() { PlayerId = player.Id, UseBerry = false });
                    }
                }
            }
            if (addEndOfTurn)
            {
                // The end turn goes after the refills, so bags are refilled before the player is
                // asked to end the turn.
                game.RoundDescription.EnqueuedActions.Add(new EndTurnAction());
            }

            //Clean up

            PieceController.ResetOrientation(piece);

            // Go on in the game
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Opens a turn. It saves the per-turn flags, then resets them: no mushroom, feather
        /// allowed, nothing placed, no squirrel, no opponents picked. The player becomes the only
        /// one awaiting input and is prompted. DoFollowupAction is not called, so the chain stops
        /// here.
        /// </summary>
        private static void ExecutePlayerTurnAction(INSActionBase action, Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (PlayerTurnAction)action;

            game.UndoActionsBase.Add(act);
            act.UndoAwaitingInputFromPlayers = new List<Guid>(game.AwaitingInputFromPlayers);
            act.UndoMushroom = game.MushroomUsed;
            act.UndoFeather = game.FeatherUsable;
            act.UndoPlaced = game.Placed;
            act.UndoSquirrel = game.Squirrel;
            act.UndoMushroomPlayers = new List<Guid>(game.MushroomPlayers);

            game.AwaitingInputFromPlayers.Clear();
            // Clearing before adding makes this player the only one awaiting input.
            game.AwaitingInputFromPlayers.Add(activeplayer.Id);
            game.MushroomUsed = false;
            game.FeatherUsable = true;
            game.Placed = 0;
            game.Squirrel = false;
            game.MushroomPlayers.Clear();

            messageManager.DisplayFocusPlayer(activeplayer.Id, true);
            messageManager.InteractionPlayerTurn(activeplayer.Id);
        }

        private static void ExecuteStartGameAction(INSActionBase action, Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            var act = (StartGameAction)action;
            // The game always starts with the first seat in PlayerGuidsSorted.
            game.GamePhase = GamePhase.PlayerTurnPhase;
            game.RoundDescription.EnqueuedActions.Add(new PlayerTurnAction()
            {
                PlayerId = game.PlayerGuidsSorted[0]
            });
            DoFollowupAction(act, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Entry point for running an action. Its preconditions are tested in order. At the first
        /// failure an OptionalAction is passed to DoFollowupAction, which goes on with the queue,
        /// so the failed action is skipped instead of stopping the chain. UndoPlayer is set before
        /// the action is dispatched; some Execute methods set it again themselves.
        /// </summary>
        public static void CheckAndExecuteAction(INSActionBase action, Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            if (game.StopContinuing)
                return;

            if (action.Preconditions != null)
            {
                foreach (PreconditionBase precondition in action.Preconditions)
                {
                    // The last argument is false for every precondition checked here.
                    if (!PreconditionController.EvaluatePrecondition(precondition,game,activeplayer,false))
                    {
                        // If any precondition does not hold, execute an optional action instead
                        DoFollowupAction(new OptionalAction(),game,activeplayer,messageManager);
                        return;
                    }
                }
            }
            // Save activeplayer for undo information (used as sanity check)
            action.UndoPlayer = activeplayer.Id;

            // Execute action
            switch (action.Type)
            {
                case ActionType.StartGame:
                    ExecuteStartGameAction(action, game, activeplayer, messageManager);
                    break;

                case ActionType.PlayerTurn:
                    ExecutePlayerTurnAction(action,game,activeplayer,messageManager);
                    break;
                case ActionType.PlacePiece:
                    ExecutePlacePieceAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.RefillBag:
                    ExecuteRefillBagAction(action, game, activeplayer, messageManager);
                    break;

                case ActionType.ForestSectionComplete:
                    ExecuteForestSectionCompleteAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EndTurn:
                    ExecuteEndTurnAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.ScoringAndEndGame:
                    ExecuteScoringAndEndGameAction(action, game, activeplayer, messageManager);
                    break;

                case ActionType.PlaceSquirrel:
                    ExecutePlaceSquirrelAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.ExchangeTreasure:
                    ExecuteExchangeTreasureAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.PlaceAnimal:
                    ExecutePlaceAnimalAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.LastPhaseTradeup:
                    ExecuteLastPhaseTradeupAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.SkipPlayer:
                    ExecuteSkipPlayerAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.SendDisplay:
                    ExecuteSendDisplayAction(action, game, activeplayer, messageManager);
                    break;
                default:
                    // An action type without a case throws. By then UndoPlayer has been set, but
                    // no game state has changed.
                    throw new Exception("Action of type " + action.Type + " not implemented.");
            }
        }


        /// <summary>
        /// Resumes the action parked in ActionToComplete. Only EndTurn can be completed; any other
        /// type throws.
        /// </summary>
        public static void CompleteAction(Game game, Player activeplayer, IINSMessageManager messageManager)
        {
            ActionType type = game.RoundDescription.ActionToComplete.Type;

            switch (type)
            {
                case ActionType.EndTurn:
                    CompleteEndTurnAction(game, activeplayer, messageManager);
                    break;
                default:
                    throw new Exception("Action of type " + game.RoundDescription.ActionToComplete + " not implemented.");
            }
        }


        /// <summary>
        /// Reverses one action using the values its Execute method saved. The undo list is left
        /// alone; DoFollowupUndo manages it. The cast throws InvalidCastException for an action
        /// that is not an INSActionBase.
        /// </summary>
        public static void UndoAction(ActionBase ac, Game game, Player activeplayer,
            IINSMessageManager messageManager)
        {
            INSActionBase action = (INSActionBase)ac;

            // Execute action
            switch (action.Type)
            {
                case ActionType.PlayerTurn:
                    UndoPlayerTurnAction(action, game, activeplayer, messageManager);
                    break;

                case ActionType.PlacePiece:
                    UndoPlacePieceAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.RefillBag:
                    UndoRefillBagAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.ForestSectionComplete:
                    UndoForestSectionCompleteAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EndTurn:
                    UndoEndTurnAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.ScoringAndEndGame:
                    UndoScoringAndEndGameAction(action, game, activeplayer, messageManager);
                    break;

                case ActionType.PlaceSquirrel:
                    UndoPlaceSquirrelAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.ExchangeTreasure:
                    UndoExchangeTreasureAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.PlaceAnimal:
                    UndoPlaceAnimalAction(action, game, activeplayer, messageManager);
                    break;


                case ActionType.LastPhaseTradeup:
                    UndoLastPhaseTradeupAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.SkipPlayer:
                    UndoSkipPlayerAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.SendDisplay:
                    UndoSendDisplayAction(action, game, activeplayer, messageManager);
                    break;
                // StartGame, and any other type without a case, falls through here and changes
                // nothing.
                default:
                    break;
            }
        }
    }
}
