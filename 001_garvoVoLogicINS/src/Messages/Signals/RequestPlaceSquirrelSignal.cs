/*
 * Serializable signal asking to place a squirrel at a start cell in a game, with the UseNut flag
 * copied as given.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.INS.Model;

namespace garvoVo.Logic.INS.Messages.Signals
{
    [Serializable]
    public class RequestPlaceSquirrelSignal : garvoVoBaseSignal<RequestPlaceSquirrelSignal>
    {
        public RequestPlaceSquirrelSignal()
        {
        }

        public RequestPlaceSquirrelSignal(Guid gameId, Coordinate startCoordinate, Boolean useNut)
        {
            GameId = gameId;
            StartCoordinate = startCoordinate;
            UseNut = useNut;
        }
  
        /// <summary>
        /// Same cell and flag as RequestPlaceSquirrelMessage, without a player id.
        /// </summary>
        public Coordinate StartCoordinate { get; set; }
        public Boolean UseNut { get; set; }
    }
}
