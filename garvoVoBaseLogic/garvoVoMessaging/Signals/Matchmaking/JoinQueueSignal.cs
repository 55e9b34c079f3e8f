using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking
{
    /// <summary>
    /// Asks to join the matchmaking queue.
    /// </summary>
    [Serializable]
    public class JoinQueueSignal : garvoVoBaseSignal<JoinQueueSignal>
    {
        public int GameRequestCount { get; set; }
    }
}
