using System;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.BaseLogic.Profile
{
    /// <summary>
    /// A chat message, or a notification the server keeps for the player.
    /// </summary>
    [Serializable]
    public class ChatThreadMessage
    {
        public Guid Sender { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// The notification this entry carries; null for a plain chat message.
        /// </summary>
        public garvoVoNotificationBase Notification { get; set; }
    }
}
