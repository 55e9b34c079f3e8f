using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals
{
    /// <summary>
    /// The moves a player made in one turn, sent to the server together. Each move keeps its own
    /// class in the JSON, so the server can apply it.
    /// </summary>
    [Serializable]
    public class EndTurnSignal : garvoVoBaseSignal<EndTurnSignal>
    {
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        public List<IddNetSignal> Signals { get; set; }
    }
}
