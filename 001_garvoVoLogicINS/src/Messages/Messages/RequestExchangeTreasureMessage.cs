/*
 * Serializable message asking to trade one treasure type for another for one player;
 * ServerMessageManager builds it and ReloadMessageManager turns it back into a
 * GameLogicController.RequestExchangeTreasure call.
 */
using System;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS.Model;

namespace garvoVo.Logic.INS.Messages.Messages
{
    [Serializable]
    public class RequestExchangeTreasureMessage : garvoVoMessageBase
    {
        public RequestExchangeTreasureMessage()
        {
            // typeof(...).ToString() gives the namespace-qualified name, for example
            // garvoVo.Logic.INS.Messages.Messages.RequestExchangeTreasureMessage.
            MessageType = typeof(RequestExchangeTreasureMessage).ToString();
        }
        public RequestExchangeTreasureMessage(Guid playerId, TreasureType fromTreasure, TreasureType toTreasure)
        {
            MessageType = typeof(RequestExchangeTreasureMessage).ToString();
            PlayerId = playerId;
            FromTreasure = fromTreasure;
            ToTreasure = toTreasure;
        }

        public Guid PlayerId { get; set; }

        public TreasureType FromTreasure { get; set; }

        public TreasureType ToTreasure { get; set; }

        #region overrides of garvoVoMessageBase

        public sealed override string MessageType { get; set; }
        /// <summary>
        /// Neither constructor sets GameId or MessageID.
        /// </summary>
        public sealed override Guid GameId { get; set; }
        public sealed override Guid MessageID { get; set; }

        #endregion
    }
}
