using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Games
{
    /// <summary>
    /// One game's moves and the data it was created with; a newer server sends both as JSON text
    /// for the client to decode.
    /// </summary>
    [Serializable]
    public class TurnStepAdditionalDataTuple
    {
        public List<TurnStep> TurnSteps { get; set; }
        public string SerializedTurnSteps { get; set; }
        public IAdditionalGameData AdditionalGameData { get; set; }
        public string SerializedAdditionalGameData { get; set; }
    }
}
