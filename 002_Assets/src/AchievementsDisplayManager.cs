using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The achievement icons of the profile; an icon is lit when its achievement is unlocked.
/// </summary>
public class AchievementsDisplayManager : zfMonoBehaviourSingleton<AchievementsDisplayManager>
{
    public List<AchievementHolder> AchievementIconsList = new List<AchievementHolder>();

    public Color UnlockedColor = Color.white;
    public Color LockedColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    public void SetAchievementIcon(bool unlocked, string name)
    {
        foreach (AchievementHolder holder in AchievementIconsList)
        {
            if (holder.Name == name)
            {
                holder.Icon.color = unlocked ? UnlockedColor : LockedColor;
            }
        }
    }
}
