using System;

namespace garvoVo.Logic.Base.garvoVoMessaging
{
    /// <summary>
    /// Notification: the player was removed from someone's friend list.
    /// </summary>
    [Serializable]
    public class NotifyRemovedFromFriendList : garvoVoNotificationBase
    {
    }
}
