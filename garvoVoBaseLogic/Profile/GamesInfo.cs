using System;
using System.Collections.Generic;

namespace garvoVo.BaseLogic.Profile
{
    /// <summary>
    /// Which games a player has played, and when they were last online.
    /// </summary>
    [Serializable]
    public class GamesInfo
    {
        public DateTime LastOnlineGlobalUTC { get; set; }

        /// <summary>
        /// The prefixes of the games played.
        /// </summary>
        public List<string> Games { get; set; } = new List<string>();
    }
}
