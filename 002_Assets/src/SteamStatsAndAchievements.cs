/*
 * Empty singleton component with no members of its own.
 */
using UnityEngine;

public class SteamStatsAndAchievements : zfMonoBehaviourSingleton<SteamStatsAndAchievements>
{
}
