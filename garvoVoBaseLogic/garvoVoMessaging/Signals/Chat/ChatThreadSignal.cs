using System;
using garvoVo.BaseLogic.Profile;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat
{
    /// <summary>
    /// The messages of a chat thread.
    /// </summary>
    [Serializable]
    public class ChatThreadSignal : garvoVoBaseSignal<ChatThreadSignal>
    {
        public ChatThread ChatThread { get; set; }
    }
}
