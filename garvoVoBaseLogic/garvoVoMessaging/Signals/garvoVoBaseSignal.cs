using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals
{
    /// <summary>
    /// A request a client sends to the server about one game, or the server's answer; T is the
    /// signal's own class.
    /// </summary>
    [Serializable]
    public abstract class garvoVoBaseSignal<T> : IddNetSignal where T : garvoVoBaseSignal<T>
    {
        public Guid GameId { get; set; }
        public string Error { get; set; }
    }
}
