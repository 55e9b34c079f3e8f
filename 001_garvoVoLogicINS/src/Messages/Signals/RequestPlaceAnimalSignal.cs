/*
 * Serializable signal for placing an animal piece in a game, carrying the same placement fields as
 * RequestPlaceAnimalMessage but a game id instead of a player id.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.INS.Model;

namespace garvoVo.Logic.INS.Messages.Signals
{
    [Serializable]
    public class RequestPlaceAnimalSignal : garvoVoBaseSignal<RequestPlaceAnimalSignal>
    {
        public RequestPlaceAnimalSignal()
        {
        }

        public RequestPlaceAnimalSignal(Guid gameId, Int32 animalId, Int32 orientation, Boolean flipped, Coordinate startCoordinate)
        {
            GameId = gameId;
            AnimalId = animalId;
            Orientation = orientation;
            Flipped = flipped;
            StartCoordinate = startCoordinate;
        }
  
        /// <summary>
        /// The parameterless constructor leaves all of these at default values.
        /// </summary>
        public Int32 AnimalId { get; set; }
        public Int32 Orientation { get; set; }
        public Boolean Flipped { get; set; }
        public Coordinate StartCoordinate { get; set; }
    }
}
