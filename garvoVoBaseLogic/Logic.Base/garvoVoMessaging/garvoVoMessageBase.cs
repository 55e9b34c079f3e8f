using System;

namespace garvoVo.Logic.Base.garvoVoMessaging
{
    /// <summary>
    /// A message of a game's action stream. MessageType names the concrete class so a reader of
    /// the stream can pick it; the sender fills in GameId and MessageID.
    /// </summary>
    [Serializable]
    public abstract class garvoVoMessageBase
    {
        public abstract string MessageType { get; set; }
        public abstract Guid GameId { get; set; }
        public abstract Guid MessageID { get; set; }
    }
}
