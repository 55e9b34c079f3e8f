using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Social
{
    /// <summary>
    /// Accepts or declines the friend request of FriendId.
    /// </summary>
    [Serializable]
    public class AnswerFriendRequestSignal : garvoVoBaseSignal<AnswerFriendRequestSignal>
    {
        public AnswerFriendRequestSignal()
        {
        }

        public AnswerFriendRequestSignal(bool accept, bool block, Guid friendId)
        {
            Accept = accept;
            Block = block;
            FriendId = friendId;
        }

        public bool Accept { get; set; }

        /// <summary>
        /// Whether the requester is blocked from asking again.
        /// </summary>
        public bool Block { get; set; }
        public Guid FriendId { get; set; }
    }
}
