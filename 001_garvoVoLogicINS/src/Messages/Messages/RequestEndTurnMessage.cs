/*
 * Serializable message naming the player who asks to end the turn, tagged with its own full type
 * name so a receiver can tell it apart by the MessageType string.
 */
using System;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.Logic.INS.Messages.Messages
{
    [Serializable]
    public class RequestEndTurnMessage : garvoVoMessageBase
    {
        public RequestEndTurnMessage()
        {
            // Set in both constructors, so an instance made empty still names its type.
            MessageType = typeof(RequestEndTurnMessage).ToString();
        }
        public RequestEndTurnMessage(Guid playerId)
        {
            MessageType = typeof(RequestEndTurnMessage).ToString();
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
