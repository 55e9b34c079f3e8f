/*
 * Carries a player's friends as a list of FriendInfo; the list is null until a sender assigns it.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.Profile;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Social
{
    /// <summary>
    /// A player's friends.
    /// </summary>
    [Serializable]
    public class FriendInfosSignal : garvoVoBaseSignal<FriendInfosSignal>
    {
        public List<FriendInfo> Friends { get; set; }
    }
}
