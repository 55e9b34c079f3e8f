/*
 * Stream message recording that the player SurrenderId surrendered; its constructor tags
 * MessageType with the full class name so a stream reader can pick the class, and the base
 * properties' overrides are sealed.
 */
using System;

namespace garvoVo.Logic.Base.garvoVoMessaging
{
    /// <summary>
    /// Stream message: SurrenderId has surrendered.
    /// </summary>
    [Serializable]
    public class NotifySurrenderActionStreamMessage : garvoVoMessageBase
    {
        public NotifySurrenderActionStreamMessage()
        {
            MessageType = typeof(NotifySurrenderActionStreamMessage).ToString();
        }

        public Guid SurrenderId { get; set; }

        public sealed override string MessageType { get; set; }
        public sealed override Guid GameId { get; set; }
        public sealed override Guid MessageID { get; set; }
    }
}
