using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The small profile of a player in the game: name, picture, friend buttons, and for an online
/// account its rank and statistics, which the game fetches in GetRank and GetStatistics.
/// </summary>
public abstract class SmallProfileManager : zfMonoBehaviourSingleton<SmallProfileManager>
{
    public Text NameText;
    public RawImage ProfileImage;
    public GameObject AddFriendButton;
    public GameObject AcceptRejectButtons;

    public Image[] RankImages;
    public Text ELOText;
    public Text GamesWonText;
    public Text GamesLostText;
    public Text GamesPlayedText;

    [HideInInspector]
    public bool Shown;

    protected Guid ID;

    public Guid GetID()
    {
        return ID;
    }

    public void Init(bool isAI, bool isLocal, Guid id, string name, string imageUrl, bool isOwn, bool showFriend = false, bool showAcceptReject = false)
    {
        ID = id;
        Shown = true;
        NameText.text = name;
        ProfilePicsRepo.Instance.GetProfilePic(imageUrl).Done(pic => ProfileImage.texture = pic.Item2);
        AddFriendButton.SetActive(showFriend);
        AcceptRejectButtons.SetActive(showAcceptReject);

        // Only an online account has a rank and statistics on the server.
        foreach (Image rank in RankImages)
        {
            rank.gameObject.SetActive(false);
        }
        ELOText.text = GamesWonText.text = GamesLostText.text = GamesPlayedText.text = string.Empty;
        if (!isAI && !isLocal)
        {
            GetRank();
            GetStatistics();
        }
    }

    /// <summary>
    /// Closes the profile.
    /// </summary>
    public void Clicked()
    {
        Shown = false;
        zfTransitionQueueManager.Instance.Play("ExitSmallProfile");
    }

    protected abstract void GetRank();

    protected abstract void GetStatistics();
}
