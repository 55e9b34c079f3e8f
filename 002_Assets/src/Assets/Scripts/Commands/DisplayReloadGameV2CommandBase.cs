/*
 * Reloads a game by rebuilding it rather than by replaying its last step on screen. A subclass
 * creates a fresh game from the stored one's additional data and starts it, and every action of
 * every stored turn step is fed through the subclass's handler. The rebuilt game then takes over
 * the stored turn steps and network infos. It is held and shown with the static helpers of
 * DisplayReloadGameCommandBase, and its AI seats are set up in between. Once shown, an ended game
 * goes to the end screen, while any other is unlocked with the due time taken from the stored
 * game.
 */
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.Base.garvoVoMessaging;
using System;
using System.Collections;
using System.Collections.Generic;
using Promises;
using System.Linq;
using Assets._GarvoVoSharedScripts.MessageManagerNamespace;
using garvoVo.Logic.Base;

namespace Assets.Scripts.Commands
{
	public abstract class DisplayReloadGameV2CommandBase<TGame, TPlayer, TStatistics> : ICommand 
        where TGame : IBaseGame<TGame, TPlayer, TStatistics> 
        where TPlayer : IBasePlayer<TPlayer, TStatistics> 
        where TStatistics : IGameStatistics
	{
        protected TGame game;
        protected bool isLocal;
        protected ReloadMessageManagerBase<TGame> ReloadMessageManager;

        private DateTime nextturnduetime;

        public DisplayReloadGameV2CommandBase(TGame game, bool isLocal)
		{
            this.game = game;
            this.isLocal = isLocal;
        }

        /// <summary>
        /// Rebuilds the game from its additional data by applying its turn steps through the rules,
        /// holds it as the current game and shows it; once shown, the reload is unlocked with the
        /// game's due time.
        /// </summary>
        public Promise<Exception> Execute()
        {
            Deferred<Exception> def = new Deferred<Exception>();
            try
            {
                TGame original = game;
                // Read before game is replaced, because the unlock later needs the stored game's
                // due time, not the rebuilt one's.
                nextturnduetime = original.MetaGameInfos.NextTurnDueTime;
                game = CreateGameFromAddtionalData(original);
                StartGame(game);
                foreach (TurnStep step in original.TurnSteps)
                {
                    foreach (garvoVoMessageBase action in step.Actions)
                    {
                        HandleReloadMessageManagerMessage(action);
                    }
                }
                // The rebuilt game's own turn steps are replaced by the stored list's steps, so
                // its history matches the stored game. The two lists stay separate objects while
                // the steps in them are shared.
                game.TurnSteps.Clear();
                game.TurnSteps.AddRange(original.TurnSteps);
                game.NetworkGameInfos = original.NetworkGameInfos;

                GameData<TGame, TPlayer, TStatistics> data = DisplayReloadGameCommandBase<TGame, TPlayer, TStatistics>.HoldAsCurrentGame(game, isLocal);
                // Index i is the seat's position in PlayerGuidsSorted. HoldAsCurrentGame has made
                // AiPlayers non-null, so this check also works for online games, which have no AI
                // seats.
                for (int i = 0; i < game.PlayerGuidsSorted.Count; i++)
                {
                    if (data.AiPlayers.Contains(game.PlayerGuidsSorted[i]))
                    {
                        InitAI(i);
                    }
                }

                DisplayReloadGameCommandBase<TGame, TPlayer, TStatistics>.ShowReloading(game.Id, AdditonalSetup, AdditionalStartGameAnimations, () =>
                {
                    // An ended game skips the unlock, so Reloading is cleared here before the end
                    // screen. In both branches the command resolves after the game is shown.
                    if (game.MetaGameInfos.GameEnded)
                    {
                        zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Reloading = false;
                        DisplayEndGame();
                    }
                    else
                    {
                        zfMonoBehaviourSingleton<MessageManager>.Instance.DisplayUnlockReload(DisplayReloadedGame, nextturnduetime);
                    }
                    def.Resolve();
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

        protected abstract void HandleReloadMessageManagerMessage(garvoVoMessageBase action);
        protected abstract TGame CreateGameFromAddtionalData(TGame game);
        protected abstract void StartGame(TGame game);

        protected abstract void AdditonalSetup();
        protected abstract Promise AdditionalStartGameAnimations();

        protected abstract void InitAI(int index);

        protected abstract void DisplayReloadedGame();

        protected abstract void DisplayEndGame();

        /// <summary>
        /// While the queues are not empty it waits a frame and tries again, so the queues can drain
        /// in between.
        /// </summary>
        public void DoReplay(int index, List<garvoVoMessageBase> messages, Action oncomplete, Action onEndGame, TGame game)
        {
            // Each message is handled with its second argument true, and the next index follows at
            // once while the queues are empty. An empty list therefore calls oncomplete straight
            // away.
            if (index == messages.Count)
            {
                oncomplete();
            }
            else
            {
                if (zfMonoBehaviourSingleton<MessageManager>._.AreQueuesEmpty())
                {
                    zfMonoBehaviourSingleton<LPManager>.Instance.HandleMessage(messages[index], true);
                    DoReplay(++index, messages, oncomplete, onEndGame, game);
                }
                else
                {
                    zfMonoBehaviourSingleton<MessageManager>._.StartCoroutine(ReplayNextFrame(index, messages, oncomplete, onEndGame, game));
                }
            }
        }

        private IEnumerator ReplayNextFrame(int index, List<garvoVoMessageBase> messages, Action oncomplete, Action onEndGame, TGame game)
        {
            yield return null;
            DoReplay(index, messages, oncomplete, onEndGame, game);
        }
        
    }
}
