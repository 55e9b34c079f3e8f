/*
 * Handles an end-turn interaction for one player. It may hand the AI's end-turn move to a
 * thread-pool worker, then refreshes the active-player marker, that player's butterfly display and
 * the call-to-action text. It also keeps the undo snapshot in MainGameScreenManager.LastStadium, a
 * copy made with new Game(game). Execute calls the tutorial hook before DoExecute, and DoExecute
 * resolves the deferred as its last step. The AI worker runs apart from that promise, so its
 * failures are only logged.
 */
using System;
using System.Linq;
using System.Threading;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.INS;
using garvoVo.Logic.INS.AI;
using garvoVo.Logic.INS.Model;
using Promises;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    public class InteractionEndTurnCommand : ICommand
    {
        public InteractionEndTurnCommand(Guid playerId)
        {
            this.PlayerId = playerId;
        }

        private Guid PlayerId { get; set; }

        /// <summary>
        /// DoExecute runs synchronously and calls Resolve at its end, so the promise is settled
        /// before Execute returns. A throw from the tutorial hook or DoExecute rejects it instead.
        /// </summary>
        public Promise<Exception> Execute()
        {
            var deferred = new Deferred<Exception>();
            try
            {

                TutorialHelper.Instance.OnCommand(this);
                this.DoExecute(deferred);
            }
            catch (Exception ex)
            {
                deferred.Reject(ex);
            }
            return deferred.Promise();
        }

        public Guid GetPlayerId()
        {
            return PlayerId;
        }


        private void DoExecute(Deferred<Exception> def)
        {
            GameData<Game, Player, Statistics> GameData = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
            var game = GameData.Data;

            // FirstInteraction is cleared before the work item is queued, so a second command
            // arriving while the flag is false starts no second AI move.
            if (MainGameScreenManager.Instance.FirstInteraction)
            {
                // && binds tighter than ||, so this reads as (a local game and this player is an
                // AI) or (AlwaysAI is on and this player is local).
                if (GameData.IsLocal && GameData.AiPlayers.Contains(this.PlayerId) || AIHolderBase<IAIObject<IINSAI, Game>, IINSAI, Game>.Instance.AlwaysAI && GameData.LocalPlayers.Contains(this.PlayerId))
                {
                    MainGameScreenManager.Instance.FirstInteraction = false;
                    MainGameScreenManager.Instance.GetPlayerInfo(PlayerId).AIThinking.SetActive(true);
                    // The AI is picked by the player's position in PlayerGuidsSorted, taken here
                    // on the calling thread.
                    var playernumber = game.PlayerGuidsSorted.IndexOf(PlayerId);
                    // The worker gets the same game instance the UI code below reads, not a copy.
                    ThreadPool.QueueUserWorkItem(o =>
                    {
                        try
                        {
                            AIHolderBase<IAIObject<IINSAI, Game>, IINSAI, Game>.Instance.SelectedAI(playernumber).AI.DoEndTurn(game, MessageManager.Instance, PlayerId);
                        }
                        catch (Exception ex)
                        {
                            // An exception here is logged and never reaches the deferred.
                            _GarvoVoLibs.Db.LogException(ex.Message, ex);
                        }
                    });
                }
            }

            MainGameScreenManager.Instance.ActivePlayerMarker.SelectPlayer(
                MainGameScreenManager.Instance.GetPlayerInfoIndex(this.PlayerId));
            MainGameScreenManager.Instance.GetPlayerInfo(this.PlayerId).UpdateButterfly(game);
            MainGameScreenManager.Instance.CallToAction.UpdateText(game);
            if (MainGameScreenManager.Instance.IsSelectedLocalPlayer(this.PlayerId))
            {
                // A new snapshot is taken when there is none, when it is from another round, or
                // when it no longer waits on this player. For example, a snapshot from round 3 is
                // replaced once the game is in round 4. In the same round, a snapshot still
                // waiting on this player is kept, so undo goes back to the start of the turn.
                if (MainGameScreenManager.Instance.LastStadium == null ||
                    MainGameScreenManager.Instance.LastStadium.CurrentRoundIndex != game.CurrentRoundIndex ||
                    !MainGameScreenManager.Instance.LastStadium.AwaitingInputFromPlayers.Contains(PlayerId))
                {
                    Debug.Log("CREATING UNDO BACKUP");
                    MainGameScreenManager.Instance.LastStadium = new Game(game);
                    VisitorsManager.Instance.ResetSquirrelTimer(true);

                    SoundManager.Instance.Play("YourTurn");
                }

                // Undo and dragging are switched on only while the game still waits on this player
                // and the end-turn button is active.
                if (game.AwaitingInputFromPlayers.Contains(PlayerId) && EndTurnButton.Instance.Active)
                {
                    MainGameScreenManager.Instance.UpdateUndoButton(true);
                    MainGameScreenManager.Instance.AllowDragging(true);
                }
            }
            else if (MainGameScreenManager.Instance.LastStadium == null ||
                     MainGameScreenManager.Instance.LastStadium.CurrentRoundIndex != game.CurrentRoundIndex ||
                     !MainGameScreenManager.Instance.LastStadium.AwaitingInputFromPlayers.Contains(PlayerId))
            {
                // For any other player, a snapshot is only taken when every player in the game is
                // an AI.
                if (game.Players.All(p => p.Value.IsAI == true))
                {
                    Debug.Log("CREATING ALL AI BACKUP");
                    MainGameScreenManager.Instance.LastStadium = new Game(game);
                }
            }
            def.Resolve();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
