using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Games
{
    /// <summary>
    /// The server's answer to a move or another command on a game.
    /// </summary>
    [Serializable]
    public class GameCommandReplySignal : garvoVoBaseSignal<GameCommandReplySignal>
    {
    }
}
