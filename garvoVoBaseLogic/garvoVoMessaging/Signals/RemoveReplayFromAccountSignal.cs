using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals
{
    /// <summary>
    /// Asks to drop a game's replay from the player's account.
    /// </summary>
    [Serializable]
    public class RemoveReplayFromAccountSignal : garvoVoBaseSignal<RemoveReplayFromAccountSignal>
    {
        public RemoveReplayFromAccountSignal()
        {
        }

        public RemoveReplayFromAccountSignal(string gamePrefix, Guid gameId)
        {
            GamePrefix = gamePrefix;
            GameId = gameId;
        }

        public string GamePrefix { get; set; }
    }
}
