/*
 * Forwards a place-animal request to GameLogicController for the current game. The request carries
 * the animal id, orientation, flip flag and start coordinate, with MessageManager as the message
 * target. It then calls StartThinking for the player. The promise resolves as soon as both calls
 * return, without waiting for any display, or is rejected with any exception they throw.
 */
using System;

using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;

using Promises;

using UnityEngine;

namespace Assets.Scripts.Commands {
    public class DisplayRequestPlaceAnimalCommand : ICommand {

        /// <summary>
        /// Values are stored unchanged and passed to RequestPlaceAnimal in the same order.
        /// </summary>
        public DisplayRequestPlaceAnimalCommand(Guid playerId, Int32 animalId, Int32 orientation, Boolean flipped, Coordinate startCoordinate) {
            PlayerId = playerId;
            AnimalId = animalId;
            Orientation = orientation;
            Flipped = flipped;
            StartCoordinate = startCoordinate;
        }

        private Guid PlayerId { get; set; }
        private Int32 AnimalId { get; set; }
        private Int32 Orientation { get; set; }
        private Boolean Flipped { get; set; }
        private Coordinate StartCoordinate { get; set; }

        public Promise<Exception> Execute() {
            Deferred<Exception> def = new Deferred<Exception>();
            try {
                // A throw here skips StartThinking and rejects the promise.
                GameLogicController.RequestPlaceAnimal(GameHolder.Instance.GetCurrentGameData().Data, PlayerId, MessageManager.Instance, AnimalId, Orientation, Flipped, StartCoordinate);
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
