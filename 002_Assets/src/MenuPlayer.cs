using garvoVo.BaseLogic.Profile;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player card of the new game screen: a local player, an AI of a given id, or an online
/// friend.
/// </summary>
public class MenuPlayer : MonoBehaviour
{
    public Text NameText;
    public RawImage Picture;

    [HideInInspector]
    public bool AI;
    [HideInInspector]
    public int AIId;
    [HideInInspector]
    public string Name;
    public FriendInfo FriendInfo;

    public void Init(bool local, bool ai, int aiId, string name, FriendInfo friendInfo, string picUrl)
    {
        AI = ai;
        AIId = aiId;
        Name = name;
        FriendInfo = friendInfo;
        NameText.text = name;
        ProfilePicsRepo.Instance.GetProfilePic(picUrl).Done(pic => Picture.texture = pic.Item2);
    }

    /// <summary>
    /// Gives a copy of this card the same player.
    /// </summary>
    public void ValueCopy(MenuPlayer target)
    {
        target.AI = AI;
        target.AIId = AIId;
        target.Name = Name;
        target.FriendInfo = FriendInfo;
        target.NameText.text = NameText.text;
        target.Picture.texture = Picture.texture;
    }
}
