using System;
using garvoVo.BaseLogic.MatchMaking;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking
{
    /// <summary>
    /// The player's entry in the matchmaking queue.
    /// </summary>
    [Serializable]
    public class MatchMakingRequestInfoSignal : garvoVoBaseSignal<MatchMakingRequestInfoSignal>
    {
        public MatchMakingQueueRequest MatchMakingQueueRequest { get; set; }
    }
}
