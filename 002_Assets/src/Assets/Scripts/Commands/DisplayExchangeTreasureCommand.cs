/*
 * Plays the on-screen result of a treasure exchange. Execute runs DoExecute inside a try, so a
 * synchronous exception rejects the returned promise instead of escaping. DoExecute asks
 * TreasureCounterManager to run the exchange and waits for it to finish. It then refreshes tile
 * states and resolves the promise.
 */
using System;

using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;

using Promises;

using UnityEngine;

namespace Assets.Scripts.Commands {
	public class DisplayExchangeTreasureCommand : ICommand {

        public DisplayExchangeTreasureCommand(Guid playerId, TreasureType fromTreasureType, Int32 fromAmount, TreasureType toTreasureType, Int32 toAmount) {
            this.PlayerId = playerId;
            this.FromTreasureType = fromTreasureType;
            this.FromAmount = fromAmount;
            this.ToTreasureType = toTreasureType;
            this.ToAmount = toAmount;
        }

        private Guid PlayerId { get; set; }
        private TreasureType FromTreasureType { get; set; }
        private Int32 FromAmount { get; set; }
        private TreasureType ToTreasureType { get; set; }
        private Int32 ToAmount { get; set; }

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
            // The Done callback runs only after the exchange promise completes, so
            // UpdateTileStates sees the counters after the exchange.
            TreasureCounterManager.Instance.ExchangeTreasures(PlayerId, FromTreasureType, FromAmount, ToTreasureType, ToAmount).Done(delegate {
                MainGameScreenManager.Instance.UpdateTileStates();
                //end turn continuation
                if (MainGameScreenManager.Instance.IsSelectedLocalPlayer(PlayerId)) {
                    def.Resolve();
                } else {
                    Run.After(ParameterHolder.Instance.GUIMovementDuration, delegate {
                        def.Resolve();
                    });
                }
            });
        }

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public String MessageAsString() {
            string ret = string.Empty;
            return ret;
        }
    }
}
