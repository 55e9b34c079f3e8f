/*
 * Ends a player's turn. In an online game it moves every request queued in QueuedServerMessages
 * into one EndTurnSignal and sends it with GameHub.RequestEndTurn, and the promise follows the
 * server's answer. In a local game it resolves at once. The other request commands only append to
 * that queue, so this command is where their signals leave the client.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using Promises;
using garvoVo.Logic.INS;
using garvoVo.Logic.INS.Model;
using garvoVo.Logic.INS.Messages.Signals;

namespace Assets.Scripts.Commands
{
    public class RequestEndTurnCommand : ICommand
    {
        /// <summary>
        /// The constructor's signal carries only the game id. Online, Execute replaces it with one
        /// that holds the queued messages.
        /// </summary>
        garvoVo.BaseLogic.garvoVoMessaging.Signals.EndTurnSignal signal;

        public RequestEndTurnCommand(Guid playerId)
        {
            signal = new garvoVo.BaseLogic.garvoVoMessaging.Signals.EndTurnSignal() { GameId = GameHolderBase<Game, Player, Statistics>.Instance.CurrentGameGuid};
            PlayerId = playerId;
        }

        private Guid PlayerId { get; set; }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {

                if (!(GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().IsLocal))
                {
                    //copy all messages to the signal
                    signal = new garvoVo.BaseLogic.garvoVoMessaging.Signals.EndTurnSignal() {GameId = GameHolderBase<Game, Player, Statistics>.Instance.CurrentGameGuid, Signals = new List<garvoVo.BaseLogic.garvoVoMessaging.Signals.IddNetSignal>(MessageManager._.QueuedServerMessages)};
                    // Cleared before the server answers; on failure the queued requests are
                    // put back in front of any queued since.
                    var sentSignals = signal.Signals;
                    // Copying into a new List above keeps sentSignals filled after this Clear.
                    MessageManager._.QueuedServerMessages.Clear();
                    MessageManager.GameHub.RequestEndTurn(signal)
                    .Done(() =>
                    {
                        def.Resolve();
                    })
                    .Fail(() =>
                    {
                        // For example, if A and B were sent and C was queued meanwhile, a failure
                        // leaves the queue as A, B, C.
                        MessageManager._.QueuedServerMessages.InsertRange(0, sentSignals);
                        def.Reject();
                    });
                }
                else
                {
                    def.Resolve();
                }

                // This runs right after the request is sent, not after the server answers, so
                // online the promise may still be pending here.
                MessageManager.Instance.DisplayRequestEndTurn(PlayerId, false);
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
