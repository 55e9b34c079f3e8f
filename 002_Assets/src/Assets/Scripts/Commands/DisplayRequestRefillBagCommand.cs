/*
 * Forwards a refill-bag request for a player to GameLogicController against the current game, then
 * calls StartThinking for that player. The promise resolves synchronously once both calls return,
 * or is rejected with the thrown exception, in which case a failed request skips StartThinking.
 */
using System;

using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;

using Promises;

using UnityEngine;

namespace Assets.Scripts.Commands {
	public class DisplayRequestRefillBagCommand : ICommand {
        public DisplayRequestRefillBagCommand(Guid playerId) {
            this.PlayerId = playerId;
        }

        private Guid PlayerId { get; set; }

        public Promise<Exception> Execute() {
            Deferred<Exception> def = new Deferred<Exception>();
            try {
                GameLogicController.RequestRefillBag(GameHolder.Instance.GetCurrentGameData().Data, PlayerId, MessageManager.Instance);
                MessageManager.Instance.StartThinking(PlayerId);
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
