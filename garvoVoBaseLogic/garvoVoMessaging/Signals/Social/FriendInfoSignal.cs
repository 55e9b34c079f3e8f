/*
 * Wraps one FriendInfo, describing a friend request, in a signal; the inherited GameId and Error
 * stay unset unless a caller assigns them.
 */
using System;
using garvoVo.BaseLogic.Profile;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Social
{
    /// <summary>
    /// A friend request.
    /// </summary>
    [Serializable]
    public class FriendInfoSignal : garvoVoBaseSignal<FriendInfoSignal>
    {
        public FriendInfoSignal()
        {
        }

        public FriendInfoSignal(FriendInfo friendInfo)
        {
            FriendInfo = friendInfo;
        }

        public FriendInfo FriendInfo { get; set; }
    }
}
