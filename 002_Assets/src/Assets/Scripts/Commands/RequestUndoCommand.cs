/*
 * Command that asks for an undo. It builds the undo signal for the current game when constructed.
 * When executed, it queues the signal for the server only in online games where the player is
 * local, then shows the request on screen.
 */
using Assets.Scripts.Commands;
using garvoVo.BaseLogic.BaseController.Backend;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Messages.Signals;
using garvoVo.Logic.INS.Model;
using Promises;
using System;
using System.Linq;

namespace Assets.Scripts.Commands
{
    public class RequestUndoCommand : ICommand
    {
        private RequestUndoSignal signal;

        public RequestUndoCommand(Guid playerId)
        {
            // The game id is captured at construction, so the signal targets the game that was
            // current then, not the one current at execution.
            this.signal = new RequestUndoSignal() { GameId = GameHolder.Instance.CurrentGameGuid };
            this.PlayerId = playerId;
        }

        private Guid PlayerId { get; set; }

        public Promises.Promise<Exception> Execute()
        {
            Deferred<Exception> def = new Deferred<Exception>();
            try
            {
                var gameData = GameHolder.Instance.GetCurrentGameData();
                // Only online games forward the request, and only when the requesting player is
                // one of the local players.
                if (!gameData.IsLocal && gameData.LocalPlayers.Contains(this.PlayerId))
                {
                    MessageManager.Instance.QueuedServerMessages.Add(this.signal);
                }
                // Resolved before the on-screen request is shown, whether or not anything was
                // queued.
                def.Resolve();
                MessageManager.Instance.DisplayRequestUndo(PlayerId, false);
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

        /// <summary>
        /// Exposes the requesting player, because the PlayerId property itself is private.
        /// </summary>
        public Guid GetPlayerId()
        {
            return this.PlayerId;
        }
    }
}
