using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics
{
    /// <summary>
    /// A player's place in the ranking.
    /// </summary>
    [Serializable]
    public class RankingReplySignal : garvoVoBaseSignal<RankingReplySignal>
    {
        public RankingInfo RankingInfo { get; set; }
    }
}
