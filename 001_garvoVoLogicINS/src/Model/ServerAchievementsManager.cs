/*
 * Turns a player's statistics into achievement unlocks, and unlocks DavidGoliath for the winner
 * passed to ExecuteEloQuentAchievement. Every unlock goes to the base UnlockAchievement with
 * "ins", the achievement name and true.
 */
using System;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.Tools;
using garvoVo.BaseLogic.Achievements;

namespace garvoVo.Logic.INS.Model
{
    public class ServerAchievementsManager : ServerAchievementManagerBase, IINSAchievementsManager
    {
        public override void CheckStatisticsAchievements(IGameStatistics statistics, Guid userid)
        {
            // The cast throws InvalidCastException for any other IGameStatistics type. Noob is
            // requested on every call. The thresholds are strict, so Champion needs 1000 wins,
            // Nutcracker 100 nuts and Simpleton 3 feathers.
            Statistics castStatistics = (Statistics)statistics;
            UnlockNoob(userid);
            if (castStatistics.WonMatches > 999)
            {
                UnlockChampion(userid);
            }
            if (castStatistics.NutsCollected > 99)
            {
                UnlockNutcracker(userid);
            }
            if (castStatistics.FeathersCollected > 2)
            {
                UnlockSimpleton(userid);
            }
        }

        public override void ExecuteEloQuentAchievement(Guid winnerid)
        {
            UnlockDavidGoliath(winnerid);
        }

        public void UnlockNoob(Guid userid)
        {
            UnlockAchievement(userid, "ins", "Noob", true);
        }

        public void UnlockDavidGoliath(Guid userid)
        {
            UnlockAchievement(userid, "ins", "DavidGoliath", true);
        }

        public void UnlockChampion(Guid userid)
        {
            UnlockAchievement(userid, "ins", "Champion", true);
        }

        public void UnlockNutcracker(Guid userid)
        {
            UnlockAchievement(userid, "ins", "Nutcracker", true);
        }

        public void UnlockSimpleton(Guid userid)
        {
            UnlockAchievement(userid, "ins", "Simpleton", true);
        }
    }
}
