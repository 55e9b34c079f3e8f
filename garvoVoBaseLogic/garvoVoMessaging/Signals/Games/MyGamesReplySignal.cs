using System;
using System.Collections.Generic;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Games
{
    /// <summary>
    /// The player's games, as the server holds them.
    /// </summary>
    [Serializable]
    public class MyGamesReplySignal<TGame> : garvoVoBaseSignal<MyGamesReplySignal<TGame>>
    {
        public DateTime ServerTime { get; set; }
        public List<TGame> Games { get; set; }
        public List<TGame> UnarchivedEndedGames { get; set; }
    }
}
