/*
 * Forwards a place-squirrel request to GameLogicController for the current game. The request
 * carries the start coordinate and the UseNut flag, with MessageManager as the message target. It
 * then calls StartThinking for the player. The promise resolves synchronously after both calls, or
 * is rejected with any exception they throw.
 */
using System;

using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;

using Promises;

using UnityEngine;

namespace Assets.Scripts.Commands {
    public class DisplayRequestPlaceSquirrelCommand : ICommand {

        public DisplayRequestPlaceSquirrelCommand(Guid playerId, Coordinate startCoordinate, bool useNut) {
            PlayerId = playerId;
            StartCoordinate = startCoordinate;
            UseNut = useNut;
        }

        private Guid PlayerId { get; set; }
        private Coordinate StartCoordinate { get; set; }
        private bool UseNut { get; set; }

        public Promise<Exception> Execute() {
            Deferred<Exception> def = new Deferred<Exception>();
            try {
                // If the request throws, StartThinking is not reached.
                GameLogicController.RequestPlaceSquirrel(GameHolder.Instance.GetCurrentGameData().Data, PlayerId, MessageManager.Instance, StartCoordinate, UseNut);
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
