using System;

namespace garvoVo.BaseLogic.Mechanics.ELO_Rating
{
    /// <summary>
    /// How one rated game changed a player's rating.
    /// </summary>
    [Serializable]
    public class ELOMatchResult
    {
        public Guid AccountId { get; set; }
        public PlayerRank CurrentPlayerRank { get; set; }
        public PlayerRank NewPlayerRank { get; set; }

        /// <summary>
        /// The rating after the game.
        /// </summary>
        public int RankingPoints { get; set; }
    }
}
