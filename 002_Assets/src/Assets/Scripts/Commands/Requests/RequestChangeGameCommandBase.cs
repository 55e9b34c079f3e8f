/*
 * Base command that fetches a game again from the game hub and swaps it into the held entry.
 * Execute sends a GameSignal with the id. On success the subclass's AdditionalGameSetupStep sees
 * the new game first, then it replaces the entry's Data, MenuManager reloads that data and the
 * loading blocker is hidden.
 */
using System;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.Logic.INS.Model;

namespace Assets.Scripts.Commands.Requests
{
    public abstract class RequestChangeGameCommandBase : ICommand
    {
        private Guid gameid;
        public RequestChangeGameCommandBase(Guid gameid)
        {
            this.gameid = gameid;
        }

        public Promises.Promise<Exception> Execute()
        {
            var def = new Promises.Deferred<Exception>();
            try
            {
                MainGameScreenManager.Instance.SkipAnimations = false;
                // The promise resolves in the reply callback; a failed request rejects it with the
                // reply's error.
                MessageManager.GameHub.Game(new GameSignal { GameId = gameid }).Fail(reply => def.Reject(new Exception(reply.Error))).Done(reply =>
                {
                    AdditionalGameSetupStep(reply.Game);
                    // The id must already be in GameHolder.Games; this indexer replaces Data on an
                    // existing entry and does not create one.
                    GameHolder.Instance.Games[gameid].Data = reply.Game;
                    MenuManager.Instance.ReloadGame(GameHolder.Instance.Games[gameid].Data);
                    LoadingBlockerManager.Instance.HideBlock();
                    def.Resolve();
                });
            }
            catch (Exception ex)
            {
                def.Reject(ex);
            }

            return def.Promise();
        }

        protected abstract void AdditionalGameSetupStep(IBaseGameBase game);


        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
