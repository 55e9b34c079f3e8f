using System;
using System.Collections.Generic;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Games
{
    /// <summary>
    /// Games as JSON texts, split by whose turn it is.
    /// </summary>
    [Serializable]
    public class SerializedGamesHolder
    {
        public List<string> MyTurnGames { get; set; }
        public List<string> OtherGames { get; set; }
        public List<string> EndedGames { get; set; }
    }
}
