using System;
using garvoVo.BaseLogic.Profile;

namespace garvoVo.BaseLogic.MatchMaking
{
    /// <summary>
    /// A player waiting in the matchmaking queue.
    /// </summary>
    [Serializable]
    public class MatchMakingQueueRequest
    {
        public garvoVoAccountInfo UserInfo { get; set; }
        public int RequestedGamesCount { get; set; }
    }
}
