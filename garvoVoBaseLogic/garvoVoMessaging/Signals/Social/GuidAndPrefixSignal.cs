using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Social
{
    /// <summary>
    /// Asks for something of a player in one game.
    /// </summary>
    [Serializable]
    public class GuidAndPrefixSignal : garvoVoBaseSignal<GuidAndPrefixSignal>
    {
        public GuidAndPrefixSignal()
        {
        }

        public GuidAndPrefixSignal(Guid guid, string gamePrefix)
        {
            Guid = guid;
            GamePrefix = gamePrefix;
        }

        public Guid Guid { get; set; }
        public string GamePrefix { get; set; }
    }
}
