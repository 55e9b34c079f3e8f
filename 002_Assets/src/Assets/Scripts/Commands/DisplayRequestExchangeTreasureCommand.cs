/*
 * Forwards a request to exchange one treasure type for another to GameLogicController for the
 * current game, passing MessageManager.Instance. It then calls StartThinking for the player. Only
 * the two types are sent, with no amounts. The promise resolves synchronously once both calls
 * return.
 */
using System;

using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;

using Promises;

using UnityEngine;

namespace Assets.Scripts.Commands {
    public class DisplayRequestExchangeTreasureCommand : ICommand {

        public DisplayRequestExchangeTreasureCommand(Guid playerId, TreasureType fromTreasure, TreasureType toTreasure) {
            PlayerId = playerId;
            FromTreasure = fromTreasure;
            ToTreasure = toTreasure;
        }

        private Guid PlayerId { get; set; }
        private TreasureType FromTreasure { get; set; }
        private TreasureType ToTreasure { get; set; }

        public Promise<Exception> Execute() {
            Deferred<Exception> def = new Deferred<Exception>();
            try {
                // If this request throws, StartThinking is skipped and the exception rejects the
                // returned promise.
                GameLogicController.RequestExchangeTreasure(GameHolder.Instance.GetCurrentGameData().Data, PlayerId, MessageManager.Instance, FromTreasure, ToTreasure);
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
