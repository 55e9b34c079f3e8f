/*
 * Stream message for an ended turn; the constructor sets MessageType to the full class name, and
 * ServerMessageManagerBase.RequestEndTurn fills PlayerId, records and broadcasts it, then applies
 * the turn.
 */
using System;

namespace garvoVo.Logic.Base.garvoVoMessaging
{
    /// <summary>
    /// Stream message: PlayerId has ended the turn.
    /// </summary>
    [Serializable]
    public class NotifyEndTurnMessage : garvoVoMessageBase
    {
        public NotifyEndTurnMessage()
        {
            MessageType = typeof(NotifyEndTurnMessage).ToString();
        }

        public Guid PlayerId { get; set; }

        public sealed override string MessageType { get; set; }
        public sealed override Guid GameId { get; set; }
        public sealed override Guid MessageID { get; set; }
    }
}
