/*
 * Serializable message for placing a piece taken from a bag slot, with orientation, flip, start
 * cell and the player it comes from. ServerMessageManager builds it, and ReloadMessageManager
 * feeds its seven fields back into GameLogicController.RequestPlacePiece.
 */
using System;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS.Model;

namespace garvoVo.Logic.INS.Messages.Messages
{
    [Serializable]
    public class RequestPlacePieceMessage : garvoVoMessageBase
    {
        public RequestPlacePieceMessage()
        {
            MessageType = typeof(RequestPlacePieceMessage).ToString();
        }
        public RequestPlacePieceMessage(Guid playerId, Int32 pieceId, Int32 bagindex, int orientation, Boolean flipped, Coordinate startCoordinate, Guid fromPlayer)
        {
            MessageType = typeof(RequestPlacePieceMessage).ToString();
            PlayerId = playerId;
            PieceId = pieceId;
            // Bagindex keeps the parameter's lower-case spelling; ReloadMessageManager reads it by
            // this name.
            Bagindex = bagindex;
            Orientation = orientation;
            Flipped = flipped;
            StartCoordinate = startCoordinate;
            // FromPlayer is a player id separate from PlayerId; the constructor takes both without
            // checking them.
            FromPlayer = fromPlayer;
        }

        public Guid PlayerId { get; set; }

        public Int32 PieceId { get; set; }
        public Int32 Bagindex { get; set; }
        public Int32 Orientation { get; set; }
        public Boolean Flipped { get; set; }
        public Coordinate StartCoordinate { get; set; }
        public Guid FromPlayer { get; set; }

        #region overrides of garvoVoMessageBase

        public sealed override string MessageType { get; set; }
        public sealed override Guid GameId { get; set; }
        public sealed override Guid MessageID { get; set; }

        #endregion
    }
}
