/*
 * Serializable signal for placing a piece from a bag slot in a game. It mirrors
 * RequestPlacePieceMessage field by field, except that GameId replaces PlayerId, while FromPlayer
 * still names a player.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.INS.Model;

namespace garvoVo.Logic.INS.Messages.Signals
{
    [Serializable]
    public class RequestPlacePieceSignal : garvoVoBaseSignal<RequestPlacePieceSignal>
    {
        public RequestPlacePieceSignal()
        {
        }

        /// <summary>
        /// Copies every argument unchecked; the empty constructor leaves all of them at defaults.
        /// </summary>
        public RequestPlacePieceSignal(Guid gameId, Int32 pieceId, Int32 bagindex, Int32 orientation, Boolean flipped, Coordinate startCoordinate, Guid fromPlayer)
        {
            GameId = gameId;
            PieceId = pieceId;
            Bagindex = bagindex;
            Orientation = orientation;
            Flipped = flipped;
            StartCoordinate = startCoordinate;
            FromPlayer = fromPlayer;
        }
  
        public Int32 PieceId { get; set; }
        public Int32 Bagindex { get; set; }
        public Int32 Orientation { get; set; }
        public Boolean Flipped { get; set; }
        public Coordinate StartCoordinate { get; set; }
        public Guid FromPlayer { get; set; }
    }
}
