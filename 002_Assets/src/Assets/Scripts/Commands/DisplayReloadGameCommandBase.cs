using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.Base.garvoVoMessaging.messages;
using garvoVo.Logic.Base.Messages;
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

        public string MessageAsString()
        {
            return string.Empty;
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
