using System;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.BaseLogic.garvoVoMessaging
{
    /// <summary>
    /// The player's matchmaking was cancelled.
    /// </summary>
    [Serializable]
    public class MatchmakingCanceledStreamMessage : garvoVoNotificationBase
    {
    }
}
