/// <summary>
/// The platform's achievements. No platform achievement service is part of this program and the
/// client queues none, so there is nothing to unlock.
/// </summary>
public class AchievementsManager : zfMonoBehaviourSingleton<AchievementsManager>
{
    public void UnlockQueuedAchievements(bool unlockNow, bool showUnlocked)
    {
    }
}
