/*
 * Serializable message with everything needed to place an animal piece: player, animal id,
 * orientation, flip and start cell. ServerMessageManager fills it from its parameters, and
 * ReloadMessageManager replays it by passing the fields back to
 * GameLogicController.RequestPlaceAnimal in the same order.
 */
using System;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS.Model;

namespace garvoVo.Logic.INS.Messages.Messages
{
    [Serializable]
    public class RequestPlaceAnimalMessage : garvoVoMessageBase
    {
        public RequestPlaceAnimalMessage()
        {
            // Even the empty constructor tags the type name, so a message filled property by
            // property still carries MessageType.
            MessageType = typeof(RequestPlaceAnimalMessage).ToString();
        }
        public RequestPlaceAnimalMessage(Guid playerId, Int32 animalId, Int32 orientation, Boolean flipped, Coordinate startCoordinate)
        {
            MessageType = typeof(RequestPlaceAnimalMessage).ToString();
            PlayerId = playerId;
            AnimalId = animalId;
            Orientation = orientation;
            Flipped = flipped;
            StartCoordinate = startCoordinate;
        }

        public Guid PlayerId { get; set; }

        public Int32 AnimalId { get; set; }

        public Int32 Orientation { get; set; }

        public Boolean Flipped { get; set; }

        public Coordinate StartCoordinate { get; set; }

        #region overrides of garvoVoMessageBase

        public sealed override string MessageType { get; set; }
        public sealed override Guid GameId { get; set; }
        public sealed override Guid MessageID { get; set; }

        #endregion
    }
}
