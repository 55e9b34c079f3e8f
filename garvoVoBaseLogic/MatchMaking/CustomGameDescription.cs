using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.Profile;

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

        /// <summary>
        /// The players asked to join.
        /// </summary>
        public List<FriendInfo> Invitees { get; set; }

        /// <summary>
        /// AdditionalGameData as JSON text, which a newer server takes instead.
        /// </summary>
        public string SerializedAdditionalGameData { get; set; }
    }
}
