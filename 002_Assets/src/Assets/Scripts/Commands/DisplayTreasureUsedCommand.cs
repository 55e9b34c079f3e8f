/*
 * Shows a player spending treasure. DoExecute asks TreasureCounterManager to apply the used amount
 * of the given type. When that completes, the promise resolves: at once for the selected local
 * player, after one GUI movement duration for anyone else. Execute wraps DoExecute, so a
 * synchronous exception rejects the promise.
 */
using System;

using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;

using Promises;

using UnityEngine;

namespace Assets.Scripts.Commands {
	public class DisplayTreasureUsedCommand : ICommand {
        public DisplayTreasureUsedCommand(Guid playerId, TreasureType treasureType, Int32 amount) {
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

        private void DoExecute(Deferred<Exception> def) {
            // Resolution waits for UseTreasure's promise, so the counter display has finished
            // before the command completes.
            TreasureCounterManager.Instance.UseTreasure(PlayerId, TreasureType, Amount).Done(delegate {
                //end turn continuation
                if (MainGameScreenManager.Instance.IsSelectedLocalPlayer(PlayerId)) {
                    def.Resolve();
                } else {
                    // The delay gives an onlooker time to see another player's change before the
                    // promise resolves.
                    Run.After(ParameterHolder.Instance.GUIMovementDuration, delegate {
                        def.Resolve();
                    });
                }
            });
        }

        public String MessageAsString() {
            string ret = string.Empty;
            return ret;
        }
    }
}
