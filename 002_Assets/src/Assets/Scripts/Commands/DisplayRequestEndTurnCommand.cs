/*
 * Sends an end-turn request for a player to GameLogicController against the current game, with
 * MessageManager as the message target. It then calls StopThinking for that player. The promise
 * settles synchronously: resolved after both calls return, or rejected with whatever exception
 * either throws.
 */
using System;


using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;

using Promises;

namespace Assets.Scripts.Commands {
    public class DisplayRequestEndTurnCommand : ICommand {
        public DisplayRequestEndTurnCommand(Guid playerId) {
            PlayerId = playerId;
        }

        private Guid PlayerId { get; set; }

        public Promise<Exception> Execute() {
            Deferred<Exception> def = new Deferred<Exception>();
            try {
                // Unlike the other request commands in this folder, this one calls StopThinking
                // rather than StartThinking. If RequestEndTurn throws, StopThinking is skipped.
                GameLogicController.RequestEndTurn(GameHolder.Instance.GetCurrentGameData().Data, PlayerId, MessageManager.Instance);
                MessageManager.Instance.StopThinking(PlayerId);
                def.Resolve();
            }
            catch (Exception ex) {
                def.Reject(ex);
            }
            return def.Promise();
        }

        public String MessageAsString() {
            string ret = string.Empty;
            return ret;
        }
    }
}
