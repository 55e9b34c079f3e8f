using System;
using garvoVo.BaseLogic.BaseModel;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics
{
    /// <summary>
    /// A player's statistics; a newer server sends them as JSON text for the client to decode.
    /// </summary>
    [Serializable]
    public class StatisticsReplySignal : garvoVoBaseSignal<StatisticsReplySignal>
    {
        public string SerializedStatistics { get; set; }
        public IGameStatistics GameStatistics { get; set; }
    }
}
