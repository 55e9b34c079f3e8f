/*
 * Command that ends a reload of the current game. If a current game exists, it sets the awaiting
 * player's due time to the given value unless the game is Online, HardCut or ended, clears
 * MainGameScreenManager.Reloading and, when the message queues are empty, runs the display action.
 * Execute has no try block, so an exception leaves Execute instead of rejecting the promise.
 */
using System;
using Assets.Scripts.Commands;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.INS.Model;

namespace Assets._GarvoVoSharedScripts.Commands.Display
{
    public class DisplayUnlockReloadCommand : ICommand
    {
        private DateTime timeleft;
        private Action displayAction;
        public DisplayUnlockReloadCommand(Action displayAction, DateTime timeleft)
        {
            this.displayAction = displayAction;
            this.timeleft = timeleft;
        }

        public Promises.Promise<Exception> Execute()
        {
            var def = new Promises.Deferred<Exception>();

            var data = GameHolder.Instance.GetCurrentGameData();

            // With no current game nothing changes, and the promise still resolves.
            if (data != null)
            {
                if (data.Data.MetaGameInfos.GameType != GameType.Online && data.Data.MetaGameInfos.GameType != GameType.HardCut && !data.Data.MetaGameInfos.GameEnded
                )
                {
                    data.Data.MetaGameInfos.PlayerDueTimes[data.Data.AwaitingInputFromPlayers[0]] = timeleft;
                }

                MainGameScreenManager.Instance.Reloading = false;
                if (MessageManager.Instance.AreQueuesEmpty() && displayAction != null)
                {
                    displayAction.Invoke();
                }
            }

            def.Resolve();
            return def.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
