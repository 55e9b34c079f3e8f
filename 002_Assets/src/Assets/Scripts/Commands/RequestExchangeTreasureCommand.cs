/*
 * Records a request to exchange one treasure type for another. The constructor fills a
 * RequestExchangeTreasureSignal with the current game id and both types, and keeps copies for the
 * getters. Execute queues the signal only in an online game for a local player, where a later
 * end-turn request sends it. In every case it resolves and then shows the request through
 * MessageManager.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using Promises;
using garvoVo.Logic.INS;
using garvoVo.Logic.INS.Model;
using garvoVo.Logic.INS.Messages.Signals;

namespace Assets.Scripts.Commands
{
    public class RequestExchangeTreasureCommand : ICommand
    {
        garvoVo.Logic.INS.Messages.Signals.RequestExchangeTreasureSignal signal;
        public RequestExchangeTreasureCommand(Guid playerId, TreasureType fromTreasure, TreasureType toTreasure)
        {
            // The game id is read when the command is built, not when it runs.
            signal = new RequestExchangeTreasureSignal() { GameId = GameHolderBase<Game, Player, Statistics>.Instance.CurrentGameGuid};
            PlayerId = playerId;
            FromTreasure = fromTreasure;
            signal.FromTreasure = fromTreasure;
            ToTreasure = toTreasure;
            signal.ToTreasure = toTreasure;
        }

        private Guid PlayerId { get; set; }
        private TreasureType FromTreasure { get; set; }
        private TreasureType ToTreasure { get; set; }

        public Promise<Exception> Execute()
        {
            Deferred<Exception> def = new Deferred<Exception>();
            try
            {
                var GameData = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
                // For a local game or a remote player nothing is queued, but the request is still
                // displayed.
                if (!(GameData.IsLocal) && GameData.LocalPlayers.Contains(PlayerId))
                {
                    //add signal to send queue.
                    MessageManager._.QueuedServerMessages.Add(signal);             
                }
                // The promise is resolved before the display call.
                def.Resolve();

                MessageManager.Instance.DisplayRequestExchangeTreasure(PlayerId, FromTreasure, ToTreasure, false);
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
        public TreasureType GetFromTreasure()
        {
            return FromTreasure;
        }

        public TreasureType GetToTreasure()
        {
            return ToTreasure;
        }
    }
}
