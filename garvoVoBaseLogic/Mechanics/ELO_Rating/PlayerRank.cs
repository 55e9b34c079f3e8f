using System;

namespace garvoVo.BaseLogic.Mechanics.ELO_Rating
{
    /// <summary>
    /// A player's rating.
    /// </summary>
    [Serializable]
    public class PlayerRank
    {
        public int PublicRating { get; set; }
    }
}
