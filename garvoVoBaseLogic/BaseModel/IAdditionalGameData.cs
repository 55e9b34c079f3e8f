using System;
using System.Collections.Generic;

namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// Settings a game is created with, carried along with the game; each game kind derives its
    /// own data from it.
    /// </summary>
    [Serializable]
    public class IAdditionalGameData
    {
        public int TurnTimeInMinutes { get; set; }
        public List<PlayerIdNamePic> SortedPlayerNamePairs { get; set; }
        public CustomGameTimeoutMode CustomGameTimeoutMode { get; set; }
        public GameType GameType { get; set; }
        public Guid GameId { get; set; }

        /// <summary>
        /// Each player's turn deadline, in UTC ticks.
        /// </summary>
        public Dictionary<Guid, long> PlayerDueTimes { get; set; }
    }
}
