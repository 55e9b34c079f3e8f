using System;

namespace garvoVo.Logic.Base.garvoVoMessaging
{
    /// <summary>
    /// Notification: a friend request of the player was answered.
    /// </summary>
    [Serializable]
    public class NotifyFriendRequestAnswer : garvoVoNotificationBase
    {
    }
}
