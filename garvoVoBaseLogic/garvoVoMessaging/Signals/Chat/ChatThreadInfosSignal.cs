using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.Profile;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat
{
    /// <summary>
    /// The player's chat threads with friends.
    /// </summary>
    [Serializable]
    public class ChatThreadInfosSignal : garvoVoBaseSignal<ChatThreadInfosSignal>
    {
        public List<ChatThread> ChatThreadWithFriendInfos { get; set; }
    }
}
