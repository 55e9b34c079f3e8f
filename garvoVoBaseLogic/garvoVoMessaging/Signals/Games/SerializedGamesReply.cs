using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Games
{
    /// <summary>
    /// The player's games as JSON texts, one per game.
    /// </summary>
    [Serializable]
    public class SerializedGamesReply : garvoVoBaseSignal<SerializedGamesReply>
    {
        /// <summary>
        /// The server's clock in UTC ticks.
        /// </summary>
        public long ServerTimeUTC { get; set; }
        public SerializedGamesHolder SerializedGamesHolder { get; set; }
    }
}
