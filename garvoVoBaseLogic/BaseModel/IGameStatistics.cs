namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// A player's statistics for one game kind.
    /// </summary>
    public interface IGameStatistics
    {
        /// <summary>
        /// Merges two statistics of the same game kind into a new one.
        /// </summary>
        IGameStatistics Combine(IGameStatistics first, IGameStatistics second);
    }
}
