namespace garvoVo.BaseLogic.garvoVoMessaging.Signals
{
    /// <summary>
    /// Any signal sent to or answered by the server's hubs.
    /// </summary>
    public interface IddNetSignal
    {
        /// <summary>
        /// Why the call failed; empty when it succeeded.
        /// </summary>
        string Error { get; set; }
    }
}
