using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking
{
    /// <summary>
    /// Asks to leave the matchmaking queue.
    /// </summary>
    [Serializable]
    public class CancelMatchMakingSignal : garvoVoBaseSignal<CancelMatchMakingSignal>
    {
    }
}
