/*
 * Serializable message asking to place a squirrel at a start cell for a player, with a flag for
 * whether a nut is used; ReloadMessageManager replays it through
 * GameLogicController.RequestPlaceSquirrel.
 */
using System;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS.Model;

namespace garvoVo.Logic.INS.Messages.Messages
{
    [Serializable]
    public class RequestPlaceSquirrelMessage : garvoVoMessageBase
    {
        public RequestPlaceSquirrelMessage()
        {
            MessageType = typeof(RequestPlaceSquirrelMessage).ToString();
        }
        public RequestPlaceSquirrelMessage(Guid playerId, Coordinate startCoordinate, Boolean useNut)
        {
            MessageType = typeof(RequestPlaceSquirrelMessage).ToString();
            PlayerId = playerId;
            StartCoordinate = startCoordinate;
            // UseNut is copied as given; nothing here checks it against the player's state.
            UseNut = useNut;
        }

        public Guid PlayerId { get; set; }

        public Coordinate StartCoordinate { get; set; }

        public Boolean UseNut { get; set; }

        #region overrides of garvoVoMessageBase

        public sealed override string MessageType { get; set; }
        public sealed override Guid GameId { get; set; }
        public sealed override Guid MessageID { get; set; }

        #endregion
    }
}
