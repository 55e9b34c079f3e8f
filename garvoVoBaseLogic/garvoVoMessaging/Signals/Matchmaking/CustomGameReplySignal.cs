using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking
{
    /// <summary>
    /// Accepts or declines the invitation to a custom game.
    /// </summary>
    [Serializable]
    public class CustomGameReplySignal : garvoVoBaseSignal<CustomGameReplySignal>
    {
        public CustomGameReplySignal()
        {
        }

        public CustomGameReplySignal(bool accepted, Guid gameId)
        {
            Accepted = accepted;
            GameId = gameId;
        }

        public bool Accepted { get; set; }
    }
}
