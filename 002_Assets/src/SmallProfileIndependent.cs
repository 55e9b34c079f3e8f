using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's profile card that stands on its own, one per seat: name, picture and friend
/// buttons.
/// </summary>
public class SmallProfileIndependent : MonoBehaviour
{
    public Text NameText;
    public RawImage ProfileImage;
    public GameObject AddFriendButton;
    public GameObject AcceptRejectButtons;

    public void Init(bool isAI, bool isLocal, Guid id, string name, string imageUrl, bool isOwn, bool showFriend, bool showAcceptReject)
    {
        NameText.text = name;
        ProfilePicsRepo.Instance.GetProfilePic(imageUrl).Done(pic => ProfileImage.texture = pic.Item2);
        AddFriendButton.SetActive(showFriend);
        AcceptRejectButtons.SetActive(showAcceptReject);
    }
}
