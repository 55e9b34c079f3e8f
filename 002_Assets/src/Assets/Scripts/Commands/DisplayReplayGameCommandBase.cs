/*
 * Opens a recorded game for step-by-step replay. The subclass builds the game data, which is
 * stored under the replay's game id and made current, and the replay's turn steps are set on the
 * game. The menu and, when present, the menu background are hidden, and the game screen is set up
 * in reload mode. Then "PlayStart", the subclass's start animations, the overlays' start animation
 * and StartGame follow, each after the previous one completes. Last, the replay manager is armed
 * at the first action of the first turn step and the first replay advance is requested; only then
 * does the returned promise resolve.
 */
using Assets.Scripts.Bridges;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS.Model;
using Promises;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Commands
{
    public abstract class DisplayReplayGameCommandBase<TGame, TPlayer, TStatistics> : ICommand 
        where TGame : IBaseGame<TGame, TPlayer, TStatistics> 
        where TPlayer : IBasePlayer<TPlayer, TStatistics> 
        where TStatistics : IGameStatistics
    {
        protected GameReplayData data;

        public DisplayReplayGameCommandBase(GameReplayData data)
		{
            this.data = data;
        }

        public Promise<Exception> Execute()
        {
            Deferred<Exception> def = new Deferred<Exception>();

            try
            {
                zfMonoBehaviourSingleton<GameHolderBase<TGame, TPlayer, TStatistics>>.Instance.Games[data.GameId] = CreateGameData();
                zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.CurrentGameGuid = data.GameId;

                Game game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[data.GameId].Data;
                // The list is assigned, not copied, so the game and the replay data share the same
                // turn steps.
                game.TurnSteps = data.TurnSteps;

                zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Reloading = true;
                zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.gameObject.SetActive(false);

                // The background singleton is hidden only when the scene has one; without this
                // check a missing instance would make the command reject.
                if (zfMonoBehaviourSingleton<MenuBackroundSingleton>.Instance != null)
                {
                    zfMonoBehaviourSingleton<MenuBackroundSingleton>.Instance.gameObject.SetActive(false);
                }
                zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.gameObject.SetActive(true);
                zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.InitGameScreen(true, false, game.Id).Done(() =>
                {
                    zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("PlayStart", () =>
                    {
                        AdditionalStartGameAnimations().Done(() =>
                        {
                            // This is the same seat-order fallback as for a new game: the first
                            // and last keys of Players become the two seats.
                            if (game.PlayerGuidsSorted == null ||
                                game.PlayerGuidsSorted.Count == 0)
                            {
                                game.PlayerGuidsSorted = new System.Collections.Generic.List<Guid>();
                                game.PlayerGuidsSorted.Add(game.Players.First().Key);
                                game.PlayerGuidsSorted.Add(game.Players.Last().Key);
                            }
                            System.Collections.Generic.List<IBasePlayerBase> players = new System.Collections.Generic.List<IBasePlayerBase>();
                            foreach (Guid playerguid in game.PlayerGuidsSorted)
                            {
                                players.Add(game.Players[playerguid]);
                            }
                            zfMonoBehaviourSingleton<GameOverlaysManager>.Instance.DoStartAnimation(players).Done(() =>
                            {
                                StartGame().Done(() =>
                                {
                                    // Both indices start at zero, so the replay begins at the
                                    // first action of the first turn step. Controls are shown
                                    // before InteractionAdvanceReplay asks for the first advance.
                                    zfMonoBehaviourSingleton<ReplayManager>.Instance.Playing = true;
                                    zfMonoBehaviourSingleton<ReplayManager>.Instance.ActionIndex = 0;
                                    zfMonoBehaviourSingleton<ReplayManager>.Instance.TurnStepIndex = 0;
                                    zfMonoBehaviourSingleton<ReplayManager>.Instance.ToggleControls(true);
                                    zfMonoBehaviourSingleton<MessageManager>.Instance.InteractionAdvanceReplay();
                                    def.Resolve();
                                });
                            });
                        });
                    });
                });
            }
            catch (Exception ex)
            {
                def.Reject(ex);
            }
            return def.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }

        /// <summary>
        /// Starts the game through GameControllerBridge and resolves at once. Unlike the
        /// ready-to-play start, it sets no due time, and subclasses may override it.
        /// </summary>
        protected virtual Promise StartGame()
        {
            Deferred def = new Deferred();

            Game game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[data.GameId].Data;
            GameControllerBridge.StartGame(game, zfMonoBehaviourSingleton<MessageManager>.Instance);

            def.Resolve();

            return def.Promise();
        }

        protected abstract Promise AdditionalStartGameAnimations();
        protected abstract GameData<TGame, TPlayer, TStatistics> CreateGameData();
    }
}
