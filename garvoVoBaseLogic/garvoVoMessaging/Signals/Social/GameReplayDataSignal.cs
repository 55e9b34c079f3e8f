/*
 * Carries one replay's GameReplayData; Replay is null unless a sender sets it.
 */
using System;
using garvoVo.BaseLogic.BaseModel;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Social
{
    /// <summary>
    /// One replay.
    /// </summary>
    [Serializable]
    public class GameReplayDataSignal : garvoVoBaseSignal<GameReplayDataSignal>
    {
        public GameReplayData Replay { get; set; }
    }
}
