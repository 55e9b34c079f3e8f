using System;
using System.Collections.Generic;

namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// Kind, clock and outcome of a game.
    /// </summary>
    [Serializable]
    public class MetaGameInfos
    {
        public GameType GameType { get; set; }
        public TimeSpan TimeForTurn { get; set; }
        public DateTime GameStartDate { get; set; }

        /// <summary>
        /// The latest due time set, that of the player whose turn began last.
        /// </summary>
        public DateTime NextTurnDueTime { get; set; }
        public Dictionary<Guid, DateTime> PlayerDueTimes { get; set; } = new Dictionary<Guid, DateTime>();
        public Dictionary<Guid, TimeSpan> PlayerTurnTimeQuotas { get; set; } = new Dictionary<Guid, TimeSpan>();
        public bool GameEnded { get; set; }

        /// <summary>
        /// Rank per player once the game has ended; higher is better, ties share a rank.
        /// </summary>
        public Dictionary<Guid, int> PlayerIdRankDictionary { get; set; }
        public Guid WinnerId { get; set; }
        public TimeSpan AdditionalTimePerTurn { get; set; }
    }
}
