using System;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.BaseLogic.garvoVoMessaging
{
    /// <summary>
    /// The player is in the matchmaking queue.
    /// </summary>
    [Serializable]
    public class MatchMakingQueueJoinedStreamMessage : garvoVoNotificationBase
    {
        public DateTime ServerTime { get; set; }
    }
}
