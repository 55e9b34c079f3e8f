using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.Base.garvoVoMessaging;
using System;
using System.Collections.Generic;
using Promises;
using System.Linq;
using Assets.GarvoVo.Helpers;
using Assets._GarvoVoSharedScripts.MessageManagerNamespace;
using garvoVo.Logic.Base;

namespace Assets.Scripts.Commands
{
	/// <summary>
	/// Second reload base; subclasses rebuild the game from extra data, start it, set up AI per
	/// index and show either the reloaded game or the end of the game.
	/// </summary>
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
        /// Unlike the first reload base this does not wait between tries: while the queues are not
        /// empty it calls itself again straight away on the same thread, so the queues cannot drain
        /// in between and the recursion can overflow the stack.
        /// </summary>
        public void DoReplay(int index, List<garvoVoMessageBase> messages, Action oncomplete, Action onEndGame, TGame game)
        {
            // Reaching the end of the list, or an empty list, calls oncomplete; onEndGame and game
            // are only passed along here.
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
                    DoReplay(index, messages, oncomplete, onEndGame, game);
                }
            }
        }
        
    }
}
