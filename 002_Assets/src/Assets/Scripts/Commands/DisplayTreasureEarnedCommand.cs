/*
 * Carries a player id, treasure type and amount for earned treasure. DoExecute resolves the
 * promise at once without showing anything, so the command completes synchronously. Execute's
 * try/catch would still turn a synchronous exception into a rejection.
 */
using System;

using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;

using Promises;

using UnityEngine;

namespace Assets.Scripts.Commands {
	public class DisplayTreasureEarnedCommand : ICommand {

        public DisplayTreasureEarnedCommand(Guid playerId, TreasureType treasureType, Int32 amount) {
            this.PlayerId = playerId;
            this.TreasureType = treasureType;
            this.Amount = amount;
        }

        private Guid PlayerId { get; set; }
        private TreasureType TreasureType { get; set; }
        private Int32 Amount { get; set; }

        public Promise<Exception> Execute() {
            Deferred<Exception> def = new Deferred<Exception>();
            try {
                this.DoExecute(def);
            }
            catch (Exception ex) {
                def.Reject(ex);
            }
            return def.Promise();
        }

        /// <summary>
        /// Resolves immediately; none of the stored values are read.
        /// </summary>
        private void DoExecute(Deferred<Exception> def) {
            def.Resolve();
        }

        public String MessageAsString() {
            string ret = string.Empty;
            return ret;
        }
    }
}
