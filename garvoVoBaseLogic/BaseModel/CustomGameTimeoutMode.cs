namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// What happens in a ranked game when a player surrenders or lets the turn time run out.
    /// </summary>
    public enum CustomGameTimeoutMode
    {
        UntilGameOver,
        NoForfeitOutcome,
        ForfeitOutcome,

        /// <summary>
        /// No turn time is kept, as in a replay.
        /// </summary>
        Off,
    }
}
