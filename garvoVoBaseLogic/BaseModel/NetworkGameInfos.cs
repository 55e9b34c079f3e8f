using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.Mechanics.ELO_Rating;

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

        /// <summary>
        /// The AI chosen for each seat of a local game at its start, by seat index, so a resumed
        /// game seats the same AIs.
        /// </summary>
        public int[] SelectedAIIndex { get; set; }

        public IAdditionalGameData AdditionalGameData { get; set; }
        public List<Guid> PlayerIds { get; set; }

        /// <summary>
        /// How each player's rating changed, once a rated game has ended.
        /// </summary>
        public List<ELOMatchResult> EloMatchResults { get; set; }

        /// <summary>
        /// The version of the game's data.
        /// </summary>
        public int Version { get; set; }
    }
}
