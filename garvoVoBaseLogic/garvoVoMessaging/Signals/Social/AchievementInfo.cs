using System;
using System.Collections.Generic;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Social
{
    /// <summary>
    /// Unlocked achievements by game prefix, then by name, with the time each was unlocked.
    /// </summary>
    [Serializable]
    public class AchievementInfo
    {
        public Dictionary<string, Dictionary<string, DateTime>> TriggeredAchievements { get; set; }
    }
}
