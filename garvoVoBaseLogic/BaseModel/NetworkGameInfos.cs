using System;
using System.Collections.Generic;

namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// What a game played over the network carries besides its state.
    /// </summary>
    [Serializable]
    public class NetworkGameInfos
    {
        /// <summary>
        /// Seats run by the computer from the start, not taken over from a player.
        /// </summary>
        public List<Guid> PureAIPlayers { get; set; } = new List<Guid>();
        public IAdditionalGameData AdditionalGameData { get; set; }
    }
}
