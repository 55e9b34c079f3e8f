using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat
{
    /// <summary>
    /// A chat message in a game.
    /// </summary>
    [Serializable]
    public class ChatInGameSignal : garvoVoBaseSignal<ChatInGameSignal>
    {
        public string Message { get; set; }
    }
}
