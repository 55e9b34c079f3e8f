/*
 * Serializable message holding only the player who asks for a bag refill; no pieces are named in
 * it.
 */
using System;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.Logic.INS.Messages.Messages
{
    [Serializable]
    public class RequestRefillBagMessage : garvoVoMessageBase
    {
        public RequestRefillBagMessage()
        {
            // Both constructors tag the full type name, so MessageType is set however the message
            // is created.
            MessageType = typeof(RequestRefillBagMessage).ToString();
        }
        public RequestRefillBagMessage(Guid playerId)
        {
            MessageType = typeof(RequestRefillBagMessage).ToString();
            PlayerId = playerId;
        }

        public Guid PlayerId { get; set; }

        #region overrides of garvoVoMessageBase

        public sealed override string MessageType { get; set; }
        public sealed override Guid GameId { get; set; }
        public sealed override Guid MessageID { get; set; }

        #endregion
    }
}
