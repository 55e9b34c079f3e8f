using System;

namespace garvoVo.BaseLogic.Profile
{
    /// <summary>
    /// A player on another player's friend list, or a seat in the new game menu.
    /// </summary>
    [Serializable]
    public class FriendInfo
    {
        public Guid garvoVoAccountID { get; set; }
        public string DisplayName { get; set; }
        public string ProfilePicUrl { get; set; }
        public bool IsAI { get; set; }

        /// <summary>
        /// Whether the list's owner has accepted the friendship.
        /// </summary>
        public bool AcceptedSelf { get; set; }

        /// <summary>
        /// Whether the friend has accepted it.
        /// </summary>
        public bool AcceptedOther { get; set; }
        public GamesInfo GamesInfo { get; set; }
    }
}
