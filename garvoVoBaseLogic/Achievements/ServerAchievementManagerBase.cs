using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;

namespace garvoVo.BaseLogic.Achievements
{
    /// <summary>
    /// Decides on the server which achievements a player has earned, and records them per
    /// player, game and achievement name.
    /// </summary>
    public abstract class ServerAchievementManagerBase
    {
        /// <summary>
        /// Player id, then game prefix, then achievement name.
        /// </summary>
        public Dictionary<Guid, Dictionary<string, Dictionary<string, bool>>> TriggeredAchievements { get; } =
            new Dictionary<Guid, Dictionary<string, Dictionary<string, bool>>>();

        /// <summary>
        /// Checks the achievements that a player's statistics can earn.
        /// </summary>
        public abstract void CheckStatisticsAchievements(IGameStatistics statistics, Guid userId);

        /// <summary>
        /// The winner beat a player rated higher by ELO.
        /// </summary>
        public abstract void ExecuteEloQuentAchievement(Guid winnerId);

        public void UnlockAchievement(Guid userId, string game, string name, bool unlocked)
        {
            if (!TriggeredAchievements.ContainsKey(userId))
            {
                TriggeredAchievements[userId] = new Dictionary<string, Dictionary<string, bool>>();
            }
            if (!TriggeredAchievements[userId].ContainsKey(game))
            {
                TriggeredAchievements[userId][game] = new Dictionary<string, bool>();
            }
            TriggeredAchievements[userId][game][name] = unlocked;
        }
    }
}
