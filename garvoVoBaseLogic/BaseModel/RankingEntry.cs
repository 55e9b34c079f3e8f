using System;

namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// One line of the ranking.
    /// </summary>
    [Serializable]
    public class RankingEntry
    {
        public int Rank { get; set; }
        public int EloScore { get; set; }
        public string DisplayName { get; set; }
        public Guid AccountId { get; set; }
    }
}
