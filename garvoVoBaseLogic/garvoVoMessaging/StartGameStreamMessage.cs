using System;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.BaseLogic.garvoVoMessaging
{
    /// <summary>
    /// The game GameId has started.
    /// </summary>
    [Serializable]
    public class StartGameStreamMessage : garvoVoNotificationBase
    {
    }
}
