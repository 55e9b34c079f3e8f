using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics
{
    /// <summary>
    /// The top of the ranking and the part around a player.
    /// </summary>
    [Serializable]
    public class RankingInfo
    {
        /// <summary>
        /// The player's rank group: a four letter prefix, then its number.
        /// </summary>
        public string MyRankName { get; set; }
        public List<RankingEntry> Top10 { get; set; }
        public List<RankingEntry> MySegment { get; set; }
    }
}
