using System;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.Profile;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.BaseLogic.garvoVoMessaging
{
    /// <summary>
    /// Matchmaking paired the player with another: the game GameId is created.
    /// </summary>
    [Serializable]
    public class MatchMakedGameCreatedStreamMessage : garvoVoNotificationBase
    {
        /// <summary>
        /// The player's seat: 0 when they begin.
        /// </summary>
        public int OwnPlayerIndex { get; set; }
        public garvoVoAccountInfo OwnPlayerInfo { get; set; }
        public garvoVoAccountInfo OtherPlayerInfo { get; set; }
        public int TurnTimeInMinutes { get; set; }
        public IAdditionalGameData AdditionalGameData { get; set; }

        /// <summary>
        /// Whether the pair was found in the fast queue, whose games start at once.
        /// </summary>
        public bool FastQueue { get; set; }
    }
}
