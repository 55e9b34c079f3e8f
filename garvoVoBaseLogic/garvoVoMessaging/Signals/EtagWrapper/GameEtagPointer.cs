using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.EtagWrapper
{
    /// <summary>
    /// Points to a game the server holds.
    /// </summary>
    [Serializable]
    public class GameEtagPointer
    {
        public Guid GameId { get; set; }
    }
}
