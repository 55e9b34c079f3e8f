using System;

namespace garvoVo.Logic.Base.garvoVoMessaging
{
    /// <summary>
    /// Stream message: A computer player has taken over the seat of PlayerId.
    /// </summary>
    [Serializable]
    public class NotifyAiTakeOverMessage : garvoVoMessageBase
    {
        public NotifyAiTakeOverMessage()
        {
            MessageType = typeof(NotifyAiTakeOverMessage).ToString();
        }

        public Guid PlayerId { get; set; }

        public sealed override string MessageType { get; set; }
        public sealed override Guid GameId { get; set; }
        public sealed override Guid MessageID { get; set; }
    }
}
