using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Social
{
    /// <summary>
    /// The achievements a player has unlocked.
    /// </summary>
    [Serializable]
    public class AchievementsInfoSignal : garvoVoBaseSignal<AchievementsInfoSignal>
    {
        public AchievementInfo AchievementInfo { get; set; }
    }
}
