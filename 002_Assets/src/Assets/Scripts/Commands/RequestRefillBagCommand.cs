/*
 * Records a request to refill a player's bag. The signal carries only the game id. Execute queues
 * it for the server only in an online game for a local player, where the end-turn request sends
 * it. It then resolves and shows the request through MessageManager.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.INS;
using garvoVo.Logic.INS.Messages.Signals;
using garvoVo.Logic.INS.Model;
using Promises;

namespace Assets.Scripts.Commands
{
    public class RequestRefillBagCommand : ICommand
    {
        garvoVo.Logic.INS.Messages.Signals.RequestRefillBagSignal signal;

        public RequestRefillBagCommand(Guid playerId)
        {
            signal = new RequestRefillBagSignal() { GameId = GameHolderBase<Game, Player, Statistics>.Instance.CurrentGameGuid};
            PlayerId = playerId;
        }

        private Guid PlayerId { get; set; }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var GameData = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
                // A local game or a remote player skips the queue, but the display still runs.
                if (!(GameData.IsLocal) && GameData.LocalPlayers.Contains(PlayerId))
                {
                    //add signal to send queue.
                    MessageManager._.QueuedServerMessages.Add(signal);
                }
                // The promise resolves before the display call.
                def.Resolve();

                MessageManager.Instance.DisplayRequestRefillBag(PlayerId, false);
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

        public Guid GetPlayerId()
        {
            return PlayerId;
        }
    }
}
