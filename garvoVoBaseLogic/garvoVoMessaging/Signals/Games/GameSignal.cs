using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Games
{
    /// <summary>
    /// Asks for one game's state.
    /// </summary>
    [Serializable]
    public class GameSignal : garvoVoBaseSignal<GameSignal>
    {
        public GameSignal()
        {
        }

        public GameSignal(Guid accountId, Guid gameId)
        {
            AccountId = accountId;
            GameId = gameId;
        }

        /// <summary>
        /// Whose view of the game is asked for; empty for the caller's own.
        /// </summary>
        public Guid AccountId { get; set; }
    }
}
