using System;

namespace garvoVo.Logic.Base.garvoVoMessaging
{
    /// <summary>
    /// A message the server sends a player outside a game's stream, about one game kind.
    /// MessageType is set to the concrete class.
    /// </summary>
    [Serializable]
    public abstract class garvoVoNotificationBase : garvoVoMessageBase
    {
        protected garvoVoNotificationBase()
        {
            MessageType = GetType().ToString();
        }

        public override string MessageType { get; set; }
        public override Guid GameId { get; set; }
        public override Guid MessageID { get; set; }

        /// <summary>
        /// The prefix of the game kind the message is about.
        /// </summary>
        public string GamePrefix { get; set; }
    }
}
