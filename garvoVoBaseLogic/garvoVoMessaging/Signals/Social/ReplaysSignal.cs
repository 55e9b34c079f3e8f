/*
 * Carries a player's replays as a list of GameReplayData, the many-replay form of
 * GameReplayDataSignal.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Social
{
    /// <summary>
    /// A player's replays.
    /// </summary>
    [Serializable]
    public class ReplaysSignal : garvoVoBaseSignal<ReplaysSignal>
    {
        public List<GameReplayData> Replays { get; set; }
    }
}
