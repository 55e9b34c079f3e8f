using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.Base.garvoVoMessaging;
using System;
using System.Collections.Generic;
using Promises;
using System.Linq;
using Newtonsoft.Json;

namespace Assets.Scripts.Commands
{
	/// <summary>
	/// Base for showing a reloaded game by replaying its stored messages through LPManager.
	/// </summary>
	public abstract class DisplayReloadGameCommandBase<TGame, TPlayer, TStatistics> : ICommand 
        where TGame : IBaseGame<TGame, TPlayer, TStatistics> 
        where TPlayer : IBasePlayer<TPlayer, TStatistics> 
        where TStatistics : IGameStatistics
	{
        protected TGame game;
        protected bool isLocal;
        public DisplayReloadGameCommandBase(TGame game, bool isLocal)
		{
            this.game = game;
            this.isLocal = isLocal;
        }

        /// <summary>
        /// Holds the game as the current game, sets it back to before its last turn step and
        /// shows it; then replays that step's messages, and unlocks the reload with the game's
        /// due time. A reload already under way (CheckIfReloading) makes this one do nothing.
        /// </summary>
        public Promise<Exception> Execute()
        {
            Deferred<Exception> def = new Deferred<Exception>();
            try
            {
                if (CheckIfReloading())
                {
                    def.Resolve();
                    return def.Promise();
                }
                GameData<TGame, TPlayer, TStatistics> data = HoldAsCurrentGame(game, isLocal);
                // The AI seats get their AI objects here, on the main thread, as at a game's start,
                // each the AI the game kept for it (else the AI selected last would play it).
                for (int i = 0; i < game.PlayerGuidsSorted.Count; i++)
                {
                    if (data.AiPlayers.Contains(game.PlayerGuidsSorted[i]))
                    {
                        if (game.NetworkGameInfos.SelectedAIIndex != null)
                        {
                            AIHolder.Instance.SelectedAIIndex[i] = game.NetworkGameInfos.SelectedAIIndex[i];
                        }
                        AIHolder.Instance.InitAI(i, (garvoVo.Logic.INS.Model.Game)(object)game, true);
                    }
                }
                List<garvoVoMessageBase> lastStep = game.TurnSteps != null && game.TurnSteps.Count > 0 ? game.TurnSteps.Last().Actions : new List<garvoVoMessageBase>();
                bool replay = SetToPreviousState();

                ShowReloading(game.Id, AdditonalSetup, AdditionalStartGameAnimations, () =>
                {
                    // Resolved first: the replayed messages queue their displays behind this
                    // command.
                    def.Resolve();
                    Action unlock = () => zfMonoBehaviourSingleton<MessageManager>.Instance.DisplayUnlockReload(DisplayReloadedGame, game.MetaGameInfos.NextTurnDueTime);
                    if (replay)
                    {
                        DoReplay(0, lastStep, unlock);
                    }
                    else
                    {
                        unlock();
                    }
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

        /// <summary>Holds the game as the current game, local or not; returns its data.</summary>
        internal static GameData<TGame, TPlayer, TStatistics> HoldAsCurrentGame(TGame game, bool isLocal)
        {
            GameHolderBase<TGame, TPlayer, TStatistics> holder = zfMonoBehaviourSingleton<GameHolderBase<TGame, TPlayer, TStatistics>>.Instance;
            if (!holder.Games.ContainsKey(game.Id))
            {
                holder.Games[game.Id] = new GameData<TGame, TPlayer, TStatistics>();
            }
            GameData<TGame, TPlayer, TStatistics> data = holder.Games[game.Id];
            data.Data = game;
            data.IsLocal = isLocal;
            // A game held afresh here, or by a switch of games or from a notification, comes without its AI seats; an online game has none, as in the list.
            if (data.AiPlayers == null)
            {
                data.AiPlayers = new List<Guid>();
            }
            // An online game is played by the own seat, also when it was held without it (opened from a push notification).
            if (!isLocal && !data.LocalPlayers.Contains(zfMonoBehaviourSingleton<garvoVoIdentityManager>.Instance.garvoVoId))
            {
                data.LocalPlayers.Add(zfMonoBehaviourSingleton<garvoVoIdentityManager>.Instance.garvoVoId);
            }
            holder.CurrentGameGuid = game.Id;
            return data;
        }

        /// <summary>
        /// Shows the held game on the game screen in reload mode: the menu gives way, the screen is
        /// set up for the game and plays its start with the additional animations; then shown runs.
        /// </summary>
        internal static void ShowReloading(Guid gameId, Action additionalSetup, Func<Promise> additionalStartGameAnimations, Action shown)
        {
            zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Reloading = true;
            additionalSetup();
            zfMonoBehaviourSingleton<MenuScreenManagerBase<TGame, TPlayer, TStatistics>>.Instance.gameObject.SetActive(false);
            zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.gameObject.SetActive(true);
            zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.InitGameScreen(true, false, gameId).Done(() =>
            {
                zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("PlayStart", () => additionalStartGameAnimations().Done(shown));
            });
        }

        protected abstract void AdditonalSetup();
        protected abstract void DisplayReloadedGame();
        protected abstract Promise AdditionalStartGameAnimations();

        protected abstract bool SetToPreviousState();
        protected abstract bool CheckIfReloading();

        /// <summary>
        /// Replays messages from index onward, one at a time, and calls oncomplete once every
        /// message is handled; an empty list calls it at once.
        /// </summary>
        public void DoReplay(int index, List<garvoVoMessageBase> messages, Action oncomplete)
		{
            if (index == messages.Count)
            {
                oncomplete();
            }
            else if (index == 0)
            {
                // The first message is handled at once, with no wait for the message queues.
                zfMonoBehaviourSingleton<LPManager>.Instance.HandleMessage(messages[index], true);
                DoReplay(++index, messages, oncomplete);

            }
            else
            {
                // Each later message waits 0.6 seconds, then waits again until the message queues
                // are empty, so earlier messages finish their display first; queues that never
                // empty make this retry forever.
                Run.After(0.6f, () =>
                {
                    if (zfMonoBehaviourSingleton<MessageManager>._.AreQueuesEmpty())
                    {
                        zfMonoBehaviourSingleton<LPManager>.Instance.HandleMessage(messages[index], true);
                        DoReplay(++index, messages, oncomplete);
                    }
                    else
                    {
                        DoReplay(index, messages, oncomplete);
                    }
                });
            }
        }
    }
}
