/*
 * Command that applies a surrender to a held game: if GameHolder has the game id, it passes that
 * game's data, the surrendering id and the MessageManager instance to
 * GameControllerBridge.Surrender. Unknown ids resolve with no effect; exceptions reject the
 * promise.
 */
using System;
using Assets.Scripts.Bridges;
using garvoVo.Logic.INS.Model;

namespace Assets.Scripts.Commands.Displays
{
    public class DisplaySurrenderCommand : ICommand
    {
        private Guid surrenderid;
        private Guid gameId;

        public DisplaySurrenderCommand(Guid surrenderid,Guid gameid)
        {
            this.surrenderid = surrenderid;
            this.gameId = gameid;
        }

        public Promises.Promise<Exception> Execute()
        {
            var def = new Promises.Deferred<Exception>();
            try
            {
                if (GameHolder.Instance.Games.ContainsKey(gameId))
                {
                    GameControllerBridge.Surrender(GameHolder.Instance.Games[gameId].Data,surrenderid,MessageManager.Instance);
                }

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
