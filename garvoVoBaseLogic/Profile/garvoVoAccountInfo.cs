/*
 * Serializable profile of an account: its id, display name, picture link and games info.
 */
using System;
using System.Collections.Generic;

namespace garvoVo.BaseLogic.Profile
{
    [Serializable]
    public class garvoVoAccountInfo
    {
        public Guid garvoVoId { get; set; }
        public string DisplayName { get; set; }
        public string ProfilePicUrl { get; set; }
        public GamesInfo GamesInfo { get; set; }

        /// <summary>
        /// The prefixes of the games the account has played.
        /// </summary>
        public IEnumerable<string> GetAllAvailableGamePrefixes()
        {
            // A missing GamesInfo or Games list yields a new empty list, so callers can enumerate
            // without null checks.
            if (GamesInfo == null || GamesInfo.Games == null)
            {
                return new List<string>();
            }
            return GamesInfo.Games;
        }
    }
}
