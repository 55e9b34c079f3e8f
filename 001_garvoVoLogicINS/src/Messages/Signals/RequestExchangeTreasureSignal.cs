/*
 * Serializable signal asking to swap one treasure type for another in a game. Unlike
 * RequestExchangeTreasureMessage, it names the game rather than the player.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.INS.Model;

namespace garvoVo.Logic.INS.Messages.Signals
{
    [Serializable]
    public class RequestExchangeTreasureSignal : garvoVoBaseSignal<RequestExchangeTreasureSignal>
    {
        public RequestExchangeTreasureSignal()
        {
        }

        /// <summary>
        /// The empty constructor leaves GameId and both treasures at their defaults.
        /// </summary>
        public RequestExchangeTreasureSignal(Guid gameId, TreasureType fromTreasure, TreasureType toTreasure)
        {
            GameId = gameId;
            FromTreasure = fromTreasure;
            ToTreasure = toTreasure;
        }
  
        public TreasureType FromTreasure { get; set; }
        public TreasureType ToTreasure { get; set; }
    }
}
