using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One achievement's icon, named as the server names the achievement.
/// </summary>
public class AchievementHolder : MonoBehaviour
{
    public string Name;
    public Image Icon;
}
