using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics
{
    /// <summary>
    /// The name of the player's rank group.
    /// </summary>
    [Serializable]
    public class RankNameReplySignal : garvoVoBaseSignal<RankNameReplySignal>
    {
    }
}
