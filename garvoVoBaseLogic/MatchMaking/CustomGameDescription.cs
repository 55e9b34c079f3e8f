using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;

namespace garvoVo.BaseLogic.MatchMaking
{
    /// <summary>
    /// Everything a new game is created from.
    /// </summary>
    [Serializable]
    public class CustomGameDescription
    {
        public Guid GameId { get; set; }
        public GameType GameType { get; set; }
        public List<PlayerIdNamePic> SortedPlayerNamePairs { get; set; }
        public IAdditionalGameData AdditionalGameData { get; set; }
        public int TurnTimeInMinutes { get; set; }
        public RankedGameTimeMode RankedGameTimeMode { get; set; }
        public CustomGameTimeoutMode CustomGameTimeoutMode { get; set; }
    }
}
