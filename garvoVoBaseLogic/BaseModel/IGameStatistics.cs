namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// A player's statistics for one game kind.
    /// </summary>
    public interface IGameStatistics
    {
        int PlayedMatches { get; }
        int WonMatches { get; }
        int LostMatches { get; }
        int PlayedFriendlyMatches { get; }
        int WonFriendlyMatches { get; }
        int LostFriendlyMatches { get; }
        int CurrentELOScore { get; }

        /// <summary>
        /// Merges two statistics of the same game kind into a new one.
        /// </summary>
        IGameStatistics Combine(IGameStatistics first, IGameStatistics second);
    }
}
