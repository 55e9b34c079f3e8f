/*
 * Handles the start of a player's turn in the same way as the end-turn interaction, but it asks
 * the AI for DoPlayerTurn. When the conditions hold, the AI move runs on a thread-pool worker. The
 * display is refreshed on the calling thread, and the undo snapshot in LastStadium is renewed when
 * it is out of date. The deferred is resolved at the end of DoExecute. A synchronous throw rejects
 * it, while failures inside the worker are only logged.
 */
using System;
using System.Linq;
using System.Threading;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.INS;
using garvoVo.Logic.INS.AI;
using garvoVo.Logic.INS.Model;
using Promises;


namespace Assets.Scripts.Commands
{
    public class InteractionPlayerTurnCommand : ICommand
    {
        public InteractionPlayerTurnCommand(Guid playerId)
        {
            this.PlayerId = playerId;
        }

        private Guid PlayerId { get; set; }

        /// <summary>
        /// The tutorial helper sees the command before any game state or UI is touched.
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

            // The AI is started only once per raised FirstInteraction flag, and the flag is
            // cleared before queuing.
            if (MainGameScreenManager.Instance.FirstInteraction)
            {
                // With operator precedence this means (a local game and an AI seat) or (AlwaysAI
                // is set and a local seat).
                if (GameData.IsLocal && GameData.AiPlayers.Contains(this.PlayerId) || AIHolderBase<IAIObject<IINSAI, Game>, IINSAI, Game>.Instance.AlwaysAI && GameData.LocalPlayers.Contains(this.PlayerId))
                {
                    MainGameScreenManager.Instance.FirstInteraction = false;
                    MainGameScreenManager.Instance.GetPlayerInfo(PlayerId).AIThinking.SetActive(true);
                    // This is the seat index used to choose which AI instance plays.
                    var playernumber = game.PlayerGuidsSorted.IndexOf(PlayerId);
                    ThreadPool.QueueUserWorkItem(o =>
                    {
                        try
                        {
                            // The worker shares the live game object with the UI updates that
                            // follow.
                            AIHolderBase<IAIObject<IINSAI, Game>, IINSAI, Game>.Instance.SelectedAI(playernumber).AI.DoPlayerTurn(game, MessageManager.Instance, PlayerId);
                        }
                        catch (Exception ex)
                        {
                            // Worker failures are logged only, and the promise is unaffected.
                            _GarvoVoLibs.Db.LogException(ex.Message, ex);
                        }
                    });
                }
            }

            MainGameScreenManager.Instance.ActivePlayerMarker.SelectPlayer(MainGameScreenManager.Instance.GetPlayerInfoIndex(this.PlayerId));
            MainGameScreenManager.Instance.GetPlayerInfo(this.PlayerId).UpdateButterfly(game);
            MainGameScreenManager.Instance.CallToAction.UpdateText(game);

            if (MainGameScreenManager.Instance.IsSelectedLocalPlayer(this.PlayerId))
            {
                // A snapshot is made when none exists, when its round differs, or when it no
                // longer lists this player as awaited. Within one round, repeated calls keep the
                // first snapshot, so undo returns to the turn's start.
                if (MainGameScreenManager.Instance.LastStadium == null ||
                    MainGameScreenManager.Instance.LastStadium.CurrentRoundIndex != game.CurrentRoundIndex ||
                    !MainGameScreenManager.Instance.LastStadium.AwaitingInputFromPlayers.Contains(PlayerId))
                {
                    UnityEngine.Debug.Log("CREATING UNDO BACKUP");
                    MainGameScreenManager.Instance.LastStadium = new Game(game);
                    VisitorsManager.Instance.ResetSquirrelTimer(true);

                    SoundManager.Instance.Play("YourTurn");
                }

                // Unlike the end-turn interaction, the end-turn button state is not checked here.
                // Waiting on this player is enough to enable undo and dragging.
                if (game.AwaitingInputFromPlayers.Contains(PlayerId))
                {
                    MainGameScreenManager.Instance.UpdateUndoButton(true);
                    MainGameScreenManager.Instance.AllowDragging(true);
                }
            }
            else if (MainGameScreenManager.Instance.LastStadium == null ||
                     MainGameScreenManager.Instance.LastStadium.CurrentRoundIndex != game.CurrentRoundIndex ||
                     !MainGameScreenManager.Instance.LastStadium.AwaitingInputFromPlayers.Contains(PlayerId))
            {
                // Snapshots for a non-selected player are only taken in an all-AI game.
                if (game.Players.All(p => p.Value.IsAI == true))
                {
                    UnityEngine.Debug.Log("CREATING ALL AI BACKUP");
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
