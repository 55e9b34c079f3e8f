using System;
using System.Collections.Generic;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// One step of a game's action stream: the messages in the order they were played.
    /// </summary>
    [Serializable]
    public class TurnStep
    {
        public List<garvoVoMessageBase> Actions { get; set; } = new List<garvoVoMessageBase>();
    }
}
