/*
 * Command that hides the loading blocker and reverts the game screen to its last saved stage. It
 * reports any exception through the returned promise instead of letting it escape.
 */
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.BaseLogic.BaseController.Backend;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.Logic.INS.Messages.Signals;
using garvoVo.Logic.INS.Model;
using Promises;
using System;

namespace Assets.Scripts.Commands
{
    public class RequestRevertToLastStadiumCommand : ICommand
    {
        public RequestRevertToLastStadiumCommand()
        {
        }

        public Promises.Promise<Exception> Execute()
        {
            Deferred<Exception> def = new Deferred<Exception>();
            try
            {
                LoadingBlockerManager.Instance.HideBlock();
                MainGameScreenManager.Instance.RevertToLastStadium();
                // Resolved only after both calls return; an exception from either one rejects the
                // promise instead.
                def.Resolve();
            }
            catch (Exception e)
            {
                def.Reject(e);
            }
            return def;
        }

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
