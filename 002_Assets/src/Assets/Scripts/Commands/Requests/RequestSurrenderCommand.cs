/*
 * Command that surrenders a game. For a game that is not held, or is held without IsLocal, it asks
 * the game hub to surrender; once that succeeds it archives the game and checks for open games
 * where it is this player's turn. Local games skip the hub. Either way it then calls
 * MessageManager.DisplaySurrender with both ids.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.INS.Model;
using _GarvoVoSharedScripts.Helpers;

namespace Assets.Scripts.Commands.Requests
{
    public class RequestSurrenderCommand : ICommand
    {
        private Guid surrenderid;
        private Guid gameId;

        private GuidSignal signal = new GuidSignal();

        public RequestSurrenderCommand(Guid surrenderid,Guid gameid)
        {
            this.surrenderid = surrenderid;
            this.gameId = gameid;

            // The hub signal carries the game id, not the surrendering id.
            signal.Guid = gameid;
        }

        public Promises.Promise<Exception> Execute()
        {
            var def = new Promises.Deferred<Exception>();
            try
            {
                if (!GameHolder.Instance.Games.ContainsKey(gameId)
                    || !GameHolder.Instance.Games[gameId].IsLocal)
                {
                    // Call Surrender from hub here
                    MessageManager.GameHub.SurrenderGame(signal).Done(() =>
                    {
                        MessageManager.GameHub.ArchiveGame(signal);
                        NetHelpers.CheckForOpenGamesWhereItIsMyTurn();
                    });

                    // Resolves at once without waiting for the hub reply, so the promise says only
                    // that the request was sent.
                    def.Resolve();
                }
                else
                {
                    def.Resolve();
                }

                MessageManager.Instance.DisplaySurrender(surrenderid, gameId);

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
