using System;
using System.Collections.Generic;

namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// What a replay of a finished game is built from.
    /// </summary>
    [Serializable]
    public class GameReplayData
    {
        public Guid GameId { get; set; }
        public Dictionary<Guid, ReplayPlayerInfo> PlayerDict { get; set; }
        public List<Guid> PlayerOrder { get; set; }
        public IAdditionalGameData AdditionalGameData { get; set; }
        public DateTime GameStartTime { get; set; }
        public DateTime GameEndTime { get; set; }

        /// <summary>
        /// The data version the game was played with, as in NetworkGameInfos.
        /// </summary>
        public int Version { get; set; }
        public List<TurnStep> TurnSteps { get; set; }
    }
}
