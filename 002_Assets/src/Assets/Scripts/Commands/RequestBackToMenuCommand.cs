/*
 * Command that leaves the game screen: it turns animation skipping off, hides the loading blocker
 * and calls MainGameScreenManager.EndGame with the toRunning flag given at construction, then
 * resolves or rejects on an exception.
 */
using System;

namespace Assets.Scripts.Commands
{
    public class RequestBackToMenuCommand : ICommand
    {
        private bool toRunning;

        public RequestBackToMenuCommand(bool toRunning)
        {
            this.toRunning = toRunning;
        }
        public Promises.Promise<Exception> Execute()
        {
            var def = new Promises.Deferred<Exception>();
            try
            {
                MainGameScreenManager.Instance.SkipAnimations = false;
                LoadingBlockerManager.Instance.HideBlock();
                MainGameScreenManager.Instance.EndGame(toRunning);
                def.Resolve();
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
    }
}
