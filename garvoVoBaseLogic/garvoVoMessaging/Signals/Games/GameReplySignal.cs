using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Games
{
    /// <summary>
    /// The server's answer with one game.
    /// </summary>
    [Serializable]
    public class GameReplySignal<TGame> : garvoVoBaseSignal<GameReplySignal<TGame>>
    {
        public TGame Game { get; set; }
    }
}
