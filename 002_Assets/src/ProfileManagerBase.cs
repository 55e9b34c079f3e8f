/*
 * Drives a profile screen. Init fills in the name, picture, last-online text, badges, action
 * buttons, ranking, achievements and friend list for one account, and subclasses supply
 * LoadStatistics. The ID field holds the account on screen, and the friend, ranking and replay
 * requests are keyed on it. myID reads the logged-in account, which Init records when isOwn is
 * true. Friend and search-result rows are spawned from a pool and, when InputTypeHelper.Controller
 * is set, chained for controller navigation. Friend actions update ProfileRepo before the server
 * answers, then reload the own profile once the server replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._GarvoVoLibs.Net;
using Assets._GarvoVoSharedScripts.UI.MenuScreen;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.Profile;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics;
using Promises;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// The abstract base is registered as the singleton, so the subclass in the scene is what other
/// code reaches through the singleton instance; it must implement LoadStatistics, which Init and
/// StatisticsClicked both call.
/// </summary>
public abstract class ProfileManagerBase : zfMonoBehaviourSingleton<ProfileManagerBase>
{
    /// <summary>
    /// Static, so it is shared by every caller of the static GetProfileImage. It holds the last URL
    /// or key passed there (after the null fallback), and NameChanged sends it back to the server
    /// together with the new name.
    /// </summary>
    private static string _profileImageURL;

    public ProfileSmallButton ProfileSmallButtonPrefab;
    public Transform FriendsContent;
    public Transform NewFriendsContent;
    public Transform ReplaysContent;
    public RawImage ProfileImage;
    public Button AddButton;
    public Button RemoveButton;
    public Button AcceptButton;
    public Button RejectButton;
    public Button SearchButton;
    public Selectable SearchInputFieldPanel;
    public InputField SearchInputField;
    public InputField NameInputField;
    /// <summary>
    /// Account currently displayed, written only by Init; comparing it with myID is how the
    /// notification listeners tell that the own profile is showing.
    /// </summary>
    [HideInInspector]
    public Guid ID;
    public Text GamesPlayedText;
    public Text ELOText;
    public Text GamesWonText;
    public Text GamesLostText;
    public Text FriendlyGamesPlayedText;
    public Text FriendlyGamesWonText;
    public Text FriendlyGamesLostText;
    public Text LastOnlineData;
    public Button LogOutButton;
    public Button ChangeProfilePicButton;
    public Image EditNameImage;
    public zfUGUITweener ProfilePickerTweener;
    /// <summary>
    /// Indexed by the rank number parsed in LoadRanking, so element i is the image shown for rank i
    /// and at most one is active at a time.
    /// </summary>
    public Image[] RankImages;

    public GameObject InfoFriends;
    public GameObject InfoSearch;

    public GameObject ReplayPrefab;

    /// <summary>
    /// Reads the logged-in account from AccountInformationHolder, which Init overwrites whenever it
    /// is called with isOwn true.
    /// </summary>
    public Guid myID
    {
        get
        {
            return zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id;
        }
    }

    /// <summary>
    /// Kept so that AddFriendClicked and AcceptFriendship can copy the picture URL and games info
    /// of the displayed account into the FriendInfo they send.
    /// </summary>
    private garvoVoAccountInfo profile;
    private bool listenersInitialized = true;
    /// <summary>
    /// Last accepted display name; NameChanged restores the input field to it when the server
    /// refuses a rename and updates it with the name the server returns on success.
    /// </summary>
    private string oldname = string.Empty;
    /// <summary>
    /// Called by LogoutClicked off Android and by LoadOwnProfile on login failure or cancel, so it
    /// has to be assigned before those paths run.
    /// </summary>
    public Action OnLogout;
    /// <summary>
    /// Each entry pairs a game prefix with an image that Init tints active or inactive depending on
    /// whether the profile has that prefix.
    /// </summary>
    public Assets._GarvoVoSharedScripts.UI.MenuScreen.BadgeTuple[] Badges;

    public Selectable ProfilePanel;
    public Selectable FriendsPanel;
    public Selectable AchievementsPanel;
    public Selectable RankingPanel;
    public Selectable ReplayPanel;

    public Button FriendsTab;
    public Button AchievementsTab;
    public Button StatisticsTab;
    public Button RankingTab;
    public Button ReplayTab;

    public void Start()
    {
        // Assigning a fresh SubmitEvent replaces any onEndEdit listeners set up in the inspector.
        // Unity raises onEndEdit when the field loses focus as well as on submit, so leaving a
        // field with text in it also runs a search.
        InputField.SubmitEvent onEndEditEvent = new InputField.SubmitEvent();
        onEndEditEvent.AddListener(SearchFriendsListener);
        SearchInputField.onEndEdit = onEndEditEvent;

        RegisterListeners();
    }
    /// <summary>
    /// Search for friends when pressing "Submit" in the SearchInputField.
    /// </summary>
    /// <param name="arg0">Input of the SearchInputField</param>
    private void SearchFriendsListener(string arg0)
    {
        SearchFriendsClicked();
    }

    private void RegisterListeners()
    {
        // Refreshes the friend list when a friend request is answered, but only while the own
        // profile is shown (ID equals myID); another user's profile is left untouched.
        zfMonoBehaviourSingleton<LPManager>.Instance.AddListener(typeof(garvoVo.Logic.Base.garvoVoMessaging.NotifyFriendRequestAnswer), delegate (System.Object sender, LPManager.FeedMessageArgs args)
        {
            if (ID == myID)
            {
                // The rebuild waits 0.1 s, then clears all rows and rebuilds the whole list from
                // MyFriends instead of patching single entries.
                Run.After(0.1f, () =>
                {
                    zfMonoBehaviourSingleton<ProfileRepo>.Instance.MyFriends.Done(infos =>
                    {
                        this.ClearFriends();
                        this.UpdateFriends(infos.Values.ToList());
                    });
                });
            }
        });

        // Same refresh as above for the case where the current user was removed from someone's
        // friend list.
        zfMonoBehaviourSingleton<LPManager>.Instance.AddListener(typeof(garvoVo.Logic.Base.garvoVoMessaging.NotifyRemovedFromFriendList), delegate (System.Object sender, LPManager.FeedMessageArgs args)
        {
            if (ID == myID)
            {
                Run.After(0.1f, () =>
                {
                    zfMonoBehaviourSingleton<ProfileRepo>.Instance.MyFriends.Done(infos =>
                    {
                        this.ClearFriends();
                        this.UpdateFriends(infos.Values.ToList());
                    });
                });
            }
        });
    }

    /// <summary>
    /// A null profile or an empty garvoVoId logs out instead of rendering. canAddFriend and
    /// acceptrejectfriend only decide which friend buttons appear. Example: isOwn false,
    /// canAddFriend false and acceptrejectfriend false shows only RemoveButton; isOwn true hides
    /// Add and Remove and shows logout, picture and name editing.
    /// </summary>
    public void Init(garvoVoAccountInfo profile, bool isOwn, bool canAddFriend = true, bool acceptrejectfriend = false)
    {
        // An empty or missing profile triggers logout and ends the method here.
        if (profile == null || profile.garvoVoId == Guid.Empty)
        {
            LogoutClicked();
            return;
        }
        Resources.UnloadUnusedAssets();
        // Needed for badge behavior
        this.profile = profile;

        // Clear runs after this.profile is stored but before anything is filled in: it despawns
        // old friend and search rows, blanks the statistic texts and hides AddButton and the rank
        // images, which the steps below then set again.
        Clear();
        oldname = profile.DisplayName;
        // use own garvoVoId for own profile, so nothing can go wrong
        this.ID = profile.garvoVoId;

        // For the own profile the ID becomes the logged-in account ID, so myID and ID match
        // afterwards and the listeners registered in Start take effect. The name and picture URL
        // are also persisted through PPrefs.
        if (isOwn)
        {
            zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id = this.ID;
            PPrefs.SetString("ProfileName", profile.DisplayName);
            PPrefs.SetString("ProfileImage", profile.ProfilePicUrl);
        }

        // Friends are fetched for the displayed ID, so other users' friend lists are shown too;
        // the rows are appended to whatever Clear left, which is nothing.
        zfMonoBehaviourSingleton<ProfileRepo>.Instance.Friends(this.ID).Done(friends =>
        {
            UpdateFriends(friends.Values.ToList());
        });

        // Updates badges and general statistics 
        LoadStatistics();

        LoadRanking();

        NameInputField.text = profile.DisplayName;
        NameInputField.interactable = isOwn;

        GetProfileImage(profile.ProfilePicUrl).Done(texture =>
        {
            ProfileImage.texture = texture;
        });

        // The search field and button are re-enabled here because Clear turned them off.
        this.AddButton.gameObject.SetActive(!isOwn && canAddFriend);
        this.SearchInputField.interactable = true;
        this.SearchButton.interactable = true;
        LogOutButton.gameObject.SetActive(isOwn);
        ChangeProfilePicButton.gameObject.SetActive(isOwn);
        EditNameImage.gameObject.SetActive(isOwn);
        AcceptButton.gameObject.SetActive(acceptrejectfriend);
        RejectButton.gameObject.SetActive(acceptrejectfriend);
        // RemoveButton appears only for a foreign profile that can't be added and has no pending
        // request, which here is taken to mean the account is already a friend.
        RemoveButton.gameObject.SetActive(!isOwn && !canAddFriend && !acceptrejectfriend);

        // Elapsed time since the profile was last online, measured against server time so the
        // device clock does not matter. The own profile always reads as online.
        TimeSpan lastOnline = zfMonoBehaviourSingleton<ServerTimeHolder>.Instance.Time - profile.GamesInfo.LastOnlineGlobalUTC;
        if (lastOnline.TotalMinutes < 2 || isOwn)
        {
            this.LastOnlineData.color = new Color(246f / 255f, 168f / 255f, 27f / 255f);
            this.LastOnlineData.text = I2.Loc.ScriptLocalization.Get("Online now");
        }
        else if (lastOnline.TotalMinutes < 60)
        {
            // Example: 90 minutes gives TotalMinutes 90, which fails the under-60 test; TotalHours
            // is 1.5, which passes the under-24 test, and Math.Round(1.5) yields 2 for the hours
            // text. Forty minutes instead lands here and formats 40.
            this.LastOnlineData.text = string.Format(I2.Loc.ScriptLocalization.Get("% minutes ago"), Math.Round(lastOnline.TotalMinutes));
        }
        else if (lastOnline.TotalHours < 24)
        {
            this.LastOnlineData.text = string.Format(I2.Loc.ScriptLocalization.Get("% hours ago"), Math.Round(lastOnline.TotalHours));
        }
        else if (lastOnline.TotalDays < 100000) //this check is to prevent checking infinite, no historical data
        {
            this.LastOnlineData.text = string.Format(I2.Loc.ScriptLocalization.Get("% days ago"), Math.Round(lastOnline.TotalDays));
        }
        else
        {
            this.LastOnlineData.text = string.Empty;
        }

        // A badge is tinted with the active color only when the profile's available game prefixes
        // contain the badge's prefix; every other badge gets the inactive color, so all badges are
        // rewritten on each Init.
        foreach (Assets._GarvoVoSharedScripts.UI.MenuScreen.BadgeTuple b in this.Badges)
        {
            if (profile.GetAllAvailableGamePrefixes().Contains(b.Prefix))
            {
                b.Image.color = zfMonoBehaviourSingleton<ParameterHolder>.Instance.BadgeActiveColor;
            }
            else
            {
                b.Image.color = zfMonoBehaviourSingleton<ParameterHolder>.Instance.BadgeInactiveColor;
            }
        }

        LoadAchievements();

        // With a controller, submitting on the profile panel jumps to the first useful button:
        // picture change for the own profile; otherwise Accept, then Remove, then Add, in that
        // priority, depending on which one Init just activated.
        if (InputTypeHelper.Controller)
        {
            if (isOwn)
            {
                if (this.ProfilePanel && this.ProfilePanel.GetComponent<SelectOnSubmit>())
                {
                    this.ProfilePanel.GetComponent<SelectOnSubmit>().Selectable = this.ChangeProfilePicButton;
                }
            }
            else
            {
                if (this.ProfilePanel && this.ProfilePanel.GetComponent<SelectOnSubmit>())
                {
                    if (this.AcceptButton.gameObject.activeSelf)
                    {
                        this.ProfilePanel.GetComponent<SelectOnSubmit>().Selectable = this.AcceptButton;
                    }
                    else if (this.RemoveButton.gameObject.activeSelf)
                    {
                        this.ProfilePanel.GetComponent<SelectOnSubmit>().Selectable = this.RemoveButton;
                    }
                    else if (this.AddButton.gameObject.activeSelf)
                    {
                        this.ProfilePanel.GetComponent<SelectOnSubmit>().Selectable = this.AddButton;
                    }
                }
            }
        }
    }

    protected abstract void LoadStatistics();

    /// <summary>
    /// The request carries no profile ID, unlike ranking and replays. Each icon in
    /// AchievementIconsList is switched on only when the triggered achievements have an entry for
    /// the current game prefix and that entry contains the holder's name; otherwise it is switched
    /// off.
    /// </summary>
    protected void LoadAchievements()
    {
        Net.Achievements.MyAchievementsForGame(new EmptySignal()).Done((AchievementsInfoSignal signal) =>
        {
            foreach (AchievementHolder holder in zfMonoBehaviourSingleton<AchievementsDisplayManager>.Instance.AchievementIconsList)
            {
                zfMonoBehaviourSingleton<AchievementsDisplayManager>.Instance.SetAchievementIcon(signal.AchievementInfo.TriggeredAchievements.ContainsKey(zfMonoBehaviourSingleton<garvoVoIdentityManager>.Instance.GamePrefix) && signal.AchievementInfo.TriggeredAchievements[zfMonoBehaviourSingleton<garvoVoIdentityManager>.Instance.GamePrefix].ContainsKey(holder.Name), holder.Name);
            }
        });
    }

    /// <summary>
    /// RankingManager is cleared before the request, so a failed request leaves an empty ranking
    /// instead of the previous account's one.
    /// </summary>
    protected void LoadRanking()
    {
        zfMonoBehaviourSingleton<RankingManager>.Instance.Clear();
        MessageManager.GameHub.Ranking(new GuidSignal(ID)).Done((RankingReplySignal signal) =>
        {
            // The rank number is whatever follows the first four characters of MyRankName, and it
            // must parse as an integer. Example: if the text after those four characters is 3,
            // only RankImages[3] stays active; a rank at or beyond RankImages.Length leaves every
            // rank image hidden.
            int rank = Convert.ToInt32(signal.RankingInfo.MyRankName.Substring(4));
            for (int i = 0; i < this.RankImages.Length; i++)
            {
                this.RankImages[i].gameObject.SetActive(i == rank);
            }

            zfMonoBehaviourSingleton<RankingManager>.Instance.Init(signal.RankingInfo.Top10, signal.RankingInfo.MySegment, ID);
        }).Fail(signal =>
        {
            // On failure a generic message is shown, and confirming it hides the block and returns
            // to the profile view through ProfileClicked.
            string error = "An error occured";
            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(error, I2.Loc.ScriptLocalization.Get("Ok"), () =>
            {
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                ProfileClicked();
            });
        });
    }

    /// <summary>
    /// Old replay rows are despawned first; the list is then rebuilt from the server for the
    /// displayed ID and the current game prefix.
    /// </summary>
    protected void LoadReplays()
    {
        ClearReplays();

        Net.Social.Replays(new GuidAndPrefixSignal(ID, zfMonoBehaviourSingleton<garvoVoIdentityManager>.Instance.GamePrefix)).Done(signal =>
        {
            foreach (GameReplayData data in signal.Replays)
            {
                GameObject obj = Instantiate(this.ReplayPrefab);
                obj.GetComponent<Replay>().Init(data);

                if (InputTypeHelper.Controller)
                {
                    // Every new row is linked both ways to the row added just before it, forming a
                    // vertical chain in arrival order. Cancel from any row returns to ReplayPanel.
                    if (this.ReplaysContent.childCount > 0)
                    {
                        Transform prev = this.ReplaysContent.GetChild(this.ReplaysContent.childCount - 1);
                        if (obj.GetComponent<Selectable>() && prev.GetComponent<Selectable>())
                        {
                            Selectable prevSelectable = prev.GetComponent<Selectable>();
                            Selectable selectable = obj.GetComponent<Selectable>();
                            NavigationHelper.Set(prevSelectable, null, selectable, null, null);
                            NavigationHelper.Set(obj.GetComponent<Selectable>(), prev.GetComponent<Selectable>(), null, null, null);
                        }
                    }

                    if (obj.GetComponent<SelectOnCancel>())
                    {
                        obj.GetComponent<SelectOnCancel>().Selectable = this.ReplayPanel;
                    }
                }

                // Passing false to SetParent keeps the prefab's local position, rotation and scale
                // inside the content container instead of its world values.
                obj.transform.SetParent(this.ReplaysContent, false);
            }

            // Submitting on ReplayPanel selects the first replay, or selects nothing when the list
            // came back empty.
            if (InputTypeHelper.Controller)
            {
                if (this.ReplaysContent.childCount > 0)
                {
                    Transform first = this.ReplaysContent.GetChild(0);
                    if (first.GetComponent<Selectable>() && this.ReplayPanel && this.ReplayPanel.GetComponent<SelectOnSubmit>())
                    {
                        this.ReplayPanel.GetComponent<SelectOnSubmit>().Selectable = first.GetComponent<Selectable>();
                    }
                }
                else if (this.ReplayPanel && this.ReplayPanel.GetComponent<SelectOnSubmit>())
                {
                    this.ReplayPanel.GetComponent<SelectOnSubmit>().Selectable = null;
                }
            }
        });
    }

    /// <summary>
    /// A null URL falls back to the game prefix plus "_STD" as the picture key. The returned
    /// promise is resolved with the texture from the second item of the ProfilePicsRepo tuple, and
    /// only that success callback resolves it.
    /// </summary>
    public static Promise<Texture> GetProfileImage(string profilePicUrl)
    {
        var def = new Deferred<Texture>();
        if (profilePicUrl == null) //default to provider logo
        {
            profilePicUrl = zfMonoBehaviourSingleton<garvoVoIdentityManager>._.GamePrefix + "_STD";
        }
        // Recorded before the lookup completes, so the value reflects the most recent call even if
        // an earlier request is still pending.
        _profileImageURL = profilePicUrl;
        zfMonoBehaviourSingleton<ProfilePicsRepo>.Instance.GetProfilePic(profilePicUrl).Done(tuple =>
        {
            def.Resolve(tuple.Item2);
        });
        return def.Promise();
    }

    /// <summary>
    /// The server update and the local texture load run side by side. The picker closes as soon as
    /// the texture arrives, whether or not ProfileImageChanged has succeeded.
    /// </summary>
    public void ImageChosen(string chosenImage)
    {
        ProfileImageChanged(chosenImage);
        zfMonoBehaviourSingleton<ProfilePicsRepo>.Instance.GetProfilePic(chosenImage).Done(tuple =>
        {
            this.ProfileImage.texture = tuple.Item2;
            HideProfilePicPicker();
        });
    }

    #region profileEvents
    /// <summary>
    /// The chooser is initialised before the Enter transition starts, so its contents are ready
    /// when it slides in.
    /// </summary>
    public void ShowProfilePicPicker()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        zfMonoBehaviourSingleton<ProfilePicChooserManager>.Instance.Init();
        ProfilePickerTweener.StartTransition("Enter");
    }

    public void HideProfilePicPicker()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        ProfilePickerTweener.StartTransition("Exit");
    }
    #endregion


    /// <summary>
    /// Adds one row per friend without clearing first, so callers that refresh call ClearFriends
    /// beforehand. An empty list leaves the InfoFriends hint visible, as ClearFriends activated it.
    /// </summary>
    public void UpdateFriends(List<FriendInfo> friends)
    {
        // Shows Info about adding contacts when they are not available yet
        if (friends.Count > 0)
        {
            InfoFriends.SetActive(false);
        }

        foreach (FriendInfo f in friends)
        {
            // Rows come from the TrashMan pool and are returned to it by ClearFriends, so a row
            // may be a recycled object; Init on the ProfileSmallButton resets it for this friend.
            GameObject profileButton = TrashMan.spawn(ProfileSmallButtonPrefab.gameObject, new Vector3(), new Quaternion());
            profileButton.GetComponent<ProfileSmallButton>().Init(f, true);

            if (InputTypeHelper.Controller)
            {
                // Each new row gets a two-way vertical link with the row added just before it, so
                // the friends form a chain in list order.
                if (this.FriendsContent.childCount > 0)
                {
                    Transform prev = this.FriendsContent.GetChild(this.FriendsContent.childCount - 1);
                    if (profileButton.GetComponent<Selectable>() && prev.GetComponent<Selectable>())
                    {
                        Selectable prevSelectable = prev.GetComponent<Selectable>();
                        Selectable selectable = profileButton.GetComponent<Selectable>();
                        NavigationHelper.Set(prevSelectable, null, selectable, null, null);
                        NavigationHelper.Set(profileButton.GetComponent<Selectable>(), prev.GetComponent<Selectable>(), null, null, null);
                    }
                }

                // The right link of every friend row points at the search input panel and the left
                // link is cleared, so moving right from the list reaches the search side.
                if (profileButton.GetComponent<Selectable>())
                {
                    Selectable selectable = profileButton.GetComponent<Selectable>();
                    Selectable left = null;
                    Selectable right = this.SearchInputFieldPanel;
                    NavigationHelper.Set(selectable, null, null, left, right);
                }

                if (profileButton.GetComponent<SelectOnCancel>())
                {
                    profileButton.GetComponent<SelectOnCancel>().Selectable = this.FriendsPanel;
                }

                if (profileButton.GetComponent<SelectOnSubmit>())
                {
                    profileButton.GetComponent<SelectOnSubmit>().Selectable = this.ProfilePanel;
                }
            }

            // Scale and local position are reset after parenting, because a pooled object may
            // carry values from its previous parent.
            profileButton.transform.SetParent(FriendsContent);
            profileButton.transform.localScale = new Vector3(1, 1, 1);
            profileButton.transform.localPosition = new Vector3();
        }

        // Once the list is built, the first friend becomes the entry point: submit on FriendsPanel
        // selects it, and moving left from the search panel or from any search result lands on it.
        if (InputTypeHelper.Controller)
        {
            if (this.FriendsContent.childCount > 0)
            {
                Transform first = this.FriendsContent.GetChild(0);
                if (first.GetComponent<Selectable>())
                {
                    if (this.FriendsPanel && this.FriendsPanel.GetComponent<SelectOnSubmit>())
                    {
                        this.FriendsPanel.GetComponent<SelectOnSubmit>().Selectable = first.GetComponent<Selectable>();
                    }

                    if (this.SearchInputFieldPanel)
                    {
                        Selectable selectable = this.SearchInputFieldPanel;
                        Selectable left_selectable = first.GetComponent<Selectable>();
                        NavigationHelper.Set(selectable, null, null, left_selectable, null);
                    }

                    foreach (Transform child in this.NewFriendsContent)
                    {
                        if (child.gameObject.GetComponent<Selectable>())
                        {
                            Selectable selectable = child.gameObject.GetComponent<Selectable>();
                            Selectable right_selectable = first.GetComponent<Selectable>();
                            NavigationHelper.Set(selectable, null, null, right_selectable, null);
                        }
                    }
                }
            }
            else
            {
                // With no friends the same links are undone: submit on FriendsPanel selects
                // nothing, and Reset clears the link position that was pointed at the first friend
                // above.
                if (this.FriendsPanel && this.FriendsPanel.GetComponent<SelectOnSubmit>())
                {
                    this.FriendsPanel.GetComponent<SelectOnSubmit>().Selectable = null;
                }

                if (this.SearchInputFieldPanel)
                {
                    NavigationHelper.Reset(this.SearchInputFieldPanel, false, false, true, false);
                }

                foreach (Transform child in this.NewFriendsContent)
                {
                    if (child.gameObject.GetComponent<Selectable>())
                    {
                        NavigationHelper.Reset(child.gameObject.GetComponent<Selectable>(), false, false, true, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets all values for friends and statistics when loading a new profile.
    /// If it's the ownprofile, friends & statistics will follow later.
    /// </summary>
    public void Clear()
    {
        ClearFriends();
        ClearNewFriends();

        // hacky 
        NameInputField.text = " ";
        NameInputField.text = string.Empty;

        // hacky
        SearchInputField.text = " ";
        SearchInputField.text = string.Empty;

        GamesWonText.text = string.Empty;
        GamesLostText.text = string.Empty;
        GamesPlayedText.text = string.Empty;
        FriendlyGamesLostText.text = string.Empty;
        FriendlyGamesPlayedText.text = string.Empty;
        FriendlyGamesWonText.text = string.Empty;
        ELOText.text = string.Empty;
        AddButton.gameObject.SetActive(false);

        // The standard picture is requested for the cleared view. The call also sets the shared
        // _profileImageURL, which Init's own GetProfileImage call then replaces with the profile's
        // URL.
        GetProfileImage(zfMonoBehaviourSingleton<garvoVoIdentityManager>._.GamePrefix + "_STD").Done(texture =>
        {
            ProfileImage.texture = texture;
        });

        NameInputField.interactable = false;
        SearchInputField.interactable = false;

        foreach (Image image in this.RankImages)
        {
            image.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clears all Buttons from the NewFriends PopUp.
    /// </summary>
    private void ClearNewFriends()
    {
        // Children are gathered into a list first, so despawning, which can change the container's
        // children, happens outside the loop over them.
        List<GameObject> buttons = new List<GameObject>();
        foreach (Transform child in NewFriendsContent)
        {
            buttons.Add(child.gameObject);
        }

        foreach (GameObject button in buttons)
        {
            TrashMan.despawn(button);
        }
        // The search hint is switched back on; SearchFriendsClicked hides it again only when
        // results arrive.
        InfoSearch.SetActive(true);
    }

    /// <summary>
    /// Clears all Buttons from the Friends PopUp.
    /// </summary>
    private void ClearFriends()
    {
        List<GameObject> buttons = new List<GameObject>();
        foreach (Transform child in FriendsContent)
        {
            buttons.Add(child.gameObject);
        }

        foreach (GameObject button in buttons)
        {
            TrashMan.despawn(button);
        }
        // Re-enables the no-friends hint, which UpdateFriends hides again once at least one friend
        // is added.
        InfoFriends.SetActive(true);
    }

    protected void ClearReplays()
    {
        List<GameObject> buttons = new List<GameObject>();
        foreach (Transform child in this.ReplaysContent)
        {
            buttons.Add(child.gameObject);
        }
        foreach (GameObject button in buttons)
        {
            TrashMan.despawn(button);
        }
    }

    public void LogoutClicked()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        zfMonoBehaviourSingleton<garvoVoIdentityManager>.Instance.Logout();
        // The stored user entry is overwritten with the text "null" rather than deleted.
        PPrefs.SetString("GalterixUser", "null");
        // On Android the app quits instead of returning to a login flow; on other platforms
        // OnLogout handles the rest.
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.Quit();
        }
        else
        {
            OnLogout.Invoke();
        }
    }

    /// <summary>
    /// Search for users by display name
    /// </summary>
    public void SearchFriendsClicked()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        this.ClearNewFriends();
        // Fewer than three characters show an error block and send nothing. For example "ab" is
        // rejected, while "abc" starts a server search.
        if (SearchInputField.text.Length < 3)
        {
            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("Search error"), I2.Loc.ScriptLocalization.Get("Ok"), () =>
            {
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
            });
        }
        else
        {
            Net.Social.SearchForUsersWithDisplayName(new StringSignal(SearchInputField.text)).Done(signal =>
            {
                // Results are cleared again when the reply arrives, because the first clear
                // happened before the asynchronous request and other rows could have been added
                // meanwhile.
                ClearNewFriends();
                // Stops the Info from showing, so it will not be displayed when contacts are shown.
                if (signal.Users.Count > 0)
                {
                    InfoSearch.SetActive(false);
                }

                // The first friend row, if any, becomes the left neighbour of every search result,
                // which matches the left links UpdateFriends gives the search side.
                Selectable last_left_container = null;
                if (InputTypeHelper.Controller)
                {
                    if (this.FriendsContent.childCount > 0)
                    {
                        if (this.FriendsContent.GetChild(0).GetComponent<Selectable>())
                        {
                            last_left_container = this.FriendsContent.GetChild(0).GetComponent<Selectable>();
                        }
                    }
                }


                foreach (garvoVoAccountInfo info in signal.Users)
                {
                    GameObject profileButton = TrashMan.spawn(ProfileSmallButtonPrefab.gameObject, new Vector3(), new Quaternion());

                    if (InputTypeHelper.Controller)
                    {
                        // Each new result's down link points at the first result, and the first
                        // result's up link is overwritten with the newest one, so after the loop
                        // it points at the last row added.
                        if (this.NewFriendsContent.childCount > 0)
                        {
                            Transform first = this.NewFriendsContent.GetChild(0);
                            if (profileButton.GetComponent<Selectable>() && first.GetComponent<Selectable>())
                            {
                                NavigationHelper.Set(first.GetComponent<Selectable>(), profileButton.GetComponent<Selectable>(), null, null, null);
                                Selectable selectable = profileButton.GetComponent<Selectable>();
                                Selectable down = first.GetComponent<Selectable>();
                                NavigationHelper.Set(selectable, null, down, null, null);
                            }
                        }

                        if (profileButton.GetComponent<Selectable>())
                        {
                            Selectable selectable = profileButton.GetComponent<Selectable>();
                            Selectable left = last_left_container ? last_left_container : null;
                            Selectable right = this.SearchInputFieldPanel;
                            NavigationHelper.Set(selectable, null, null, left, right);
                        }

                        if (profileButton.GetComponent<SelectOnCancel>())
                        {
                            profileButton.GetComponent<SelectOnCancel>().Selectable = this.FriendsPanel;
                        }

                        if (profileButton.GetComponent<SelectOnSubmit>())
                        {
                            profileButton.GetComponent<SelectOnSubmit>().Selectable = this.ProfilePanel;
                        }
                    }

                    profileButton.transform.SetParent(NewFriendsContent);
                    profileButton.transform.localScale = new Vector3(1, 1, 1);
                    profileButton.GetComponent<ProfileSmallButton>().Init(info, false);
                    profileButton.transform.localPosition = new Vector3();
                }

                // After a non-empty search, moving up from the search panel or search button
                // reaches the first result, and selection moves there. An empty result resets
                // those links.
                if (InputTypeHelper.Controller)
                {
                    if (this.NewFriendsContent.childCount > 0)
                    {
                        Transform first = this.NewFriendsContent.GetChild(0);
                        if (first.GetComponent<Selectable>())
                        {
                            if (this.SearchInputFieldPanel)
                            {
                                NavigationHelper.Set(this.SearchInputFieldPanel, first.GetComponent<Selectable>(), null, null, null);
                            }

                            NavigationHelper.Set(this.SearchButton, first.GetComponent<Selectable>(), null, null, null);

                            zfMonoBehaviourSingleton<InputTypeHelper>.Instance.SetNextSelectedGameObject(first.gameObject);
                        }
                    }
                    else
                    {
                        if (this.SearchInputFieldPanel)
                        {
                            NavigationHelper.Reset(this.SearchInputFieldPanel, true, false, false, false);
                        }

                        NavigationHelper.Reset(this.SearchButton, true, false, false, false);
                    }
                }

                // Scroll position is set 0.1 s after the rows are parented, with (1, 1) putting
                // the vertical scroll at the top.
                Run.After(0.1f, () =>
                {
                    NewFriendsContent.transform.parent.GetComponent<ScrollRect>().normalizedPosition = new Vector2(1, 1);
                });
            });
        }
    }

    /// <summary>
    /// The request is built from the displayed profile: its ID, the name shown in the name field,
    /// and the picture URL kept in this.profile.
    /// </summary>
    public void AddFriendClicked()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        // Sending friendrequest
        FriendInfo fi = new FriendInfo()
        {
            garvoVoAccountID = ID,
            DisplayName = NameInputField.text,
            ProfilePicUrl = profile.ProfilePicUrl,
            AcceptedSelf = true
        };
        // The friend is added to the local repo before the server answers. A false reply removes
        // it again, and a true reply reloads and shows the own profile.
        zfMonoBehaviourSingleton<ProfileRepo>.Instance.AddFriend(fi);
        Net.Social.PublishFriendRequest(new FriendInfoSignal(fi)).Done(ret =>
        {
            if (ret.Value)
            {
                //reinit profile
                zfMonoBehaviourSingleton<ProfileRepo>.Instance.MyProfile.Done(info => Init(info, info.garvoVoId == zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id));
            }
            else
            {
                zfMonoBehaviourSingleton<ProfileRepo>.Instance.RemoveFriend(fi.garvoVoAccountID);
            }
        });
    }

    /// <summary>
    /// The local entry is removed first. When the server call completes, the own profile is
    /// reloaded and displayed; no step restores the local entry.
    /// </summary>
    public void RemoveFriendClicked()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        zfMonoBehaviourSingleton<ProfileRepo>.Instance.RemoveFriend(this.ID);
        Net.Social.RemoveFriend(new GuidSignal(this.ID)).Done(_ =>
        {
            zfMonoBehaviourSingleton<ProfileRepo>.Instance.MyProfile.Done(info => this.Init(info, info.garvoVoId == zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id));
        });
    }

    /// <summary>
    /// Opening the ranking tab reloads it for the displayed ID. With a controller, the profile
    /// panel's links lead up to the ranking tab and down into the ranking panel.
    /// </summary>
    public void RankingClicked()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ProfileToRanking");
        LoadRanking();

        if (InputTypeHelper.Controller)
        {
            NavigationHelper.Set(this.ProfilePanel, this.RankingTab, this.RankingPanel, null, null);
        }
    }

    public void StatisticsClicked()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ProfileToStatistics");
        LoadStatistics();

        if (InputTypeHelper.Controller)
        {
            NavigationHelper.Set(this.ProfilePanel, this.StatisticsTab, null, null, null);
            // The statistics view has no selectable panel to move down into, so the down position
            // of ProfilePanel's navigation is cleared after its up link is set to the tab.
            NavigationHelper.Reset(this.ProfilePanel, false, true, false, false);
        }
    }

    /// <summary>
    /// Replays are reloaded each time the tab opens, and controller links lead up to the tab and
    /// down into ReplayPanel.
    /// </summary>
    public void ReplayClicked()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ProfileToReplay");
        LoadReplays();

        if (InputTypeHelper.Controller)
        {
            NavigationHelper.Set(this.ProfilePanel, this.ReplayTab, this.ReplayPanel, null, null);
        }
    }

    public void AchievementsClicked()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ProfileToAchievements");

        if (InputTypeHelper.Controller)
        {
            NavigationHelper.Set(this.ProfilePanel, this.AchievementsTab, this.AchievementsPanel, null, null);
        }
    }

    public void ProfileClicked()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        MenuToProfile();
    }

    /// <summary>
    /// The optional action goes to the transition queue together with the "MenuToProfile"
    /// transition. With a controller, the profile panel links up to the friends tab and down into
    /// the friends panel.
    /// </summary>
    public void MenuToProfile(Action action = null)
    {
        zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("MenuToProfile", action);

        if (InputTypeHelper.Controller)
        {
            NavigationHelper.Set(this.ProfilePanel, this.FriendsTab, this.FriendsPanel, null, null);
        }
    }

    public void NameChanged(string newname)
    {
        zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("Changing Name"));
        // The rename request also carries the shared _profileImageURL, so the picture sent is the
        // last one passed to GetProfileImage.
        Net.Social.SetDisplayName(new SetProfileNameAndImageSignal(newname, _profileImageURL)).Done(signal =>
        {
            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
            // On success the requested name is stored in PPrefs. If the server changed it, for
            // example because it was taken, a notice appears and the field shows the server's
            // name. oldname always takes the name the server returned.
            if (signal.Done)
            {
                PPrefs.SetString("ProfileName", newname);
                if (signal.NameChanged)
                {
                    zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("NameChangeTakenChanged"), I2.Loc.ScriptLocalization.Get("Ok"), () => zfMonoBehaviourSingleton<LoadingBlockerManager>.instance.HideBlock());
                    NameInputField.text = signal.DisplayName;
                }
                this.oldname = signal.DisplayName;
            }
            else
            {
                // On refusal the field goes back to the last accepted name. An error code of
                // "taken" picks the specific message; any other code shows the general one.
                NameInputField.text = oldname;
                string text = I2.Loc.ScriptLocalization.Get("NameChangeError");
                if (signal.ErrorCode == "taken")
                {
                    text = I2.Loc.ScriptLocalization.Get("NameChangeErrorTaken");
                }
                MonoBehaviourSingleton<SoundManager>.Instance.Play("Error");
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(text, I2.Loc.ScriptLocalization.Get("Ok"), () => zfMonoBehaviourSingleton<LoadingBlockerManager>.instance.HideBlock());
            }
        }).Fail(signal =>
        {
            // A failed request shows the server's error text or a fallback, and confirming it
            // returns to the profile view.
            string errorText = string.IsNullOrEmpty(signal.Error) ? "An error occured." : signal.Error;
            MonoBehaviourSingleton<SoundManager>.Instance.Play("Error");
            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(errorText, I2.Loc.ScriptLocalization.Get("Ok"), () =>
            {
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                ProfileClicked();
            });
        });
    }

    /// <summary>
    /// The current name field text is sent along with the new image; only success stores the image
    /// key in PPrefs.
    /// </summary>
    public void ProfileImageChanged(string newimage)
    {
        zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("Changing Image"));
        Net.Social.SetProfileImage(new SetProfileNameAndImageSignal(NameInputField.text, newimage)).Done(_ =>
        {
            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
            PPrefs.SetString("ProfileImage", newimage);
        }).Fail(signal =>
        {
            string errorText = string.IsNullOrEmpty(signal.Error) ? "An error occured." : signal.Error;
            MonoBehaviourSingleton<SoundManager>.Instance.Play("Error");
            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(errorText, I2.Loc.ScriptLocalization.Get("Ok"), () =>
            {
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                ProfileClicked();
            });
        });
    }

    /// <summary>
    /// The friend is added locally with both acceptance flags set and the displayed profile's games
    /// info before the answer is sent. Once the server replies, the full own-profile load runs.
    /// </summary>
    public void AcceptFriendship()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        zfMonoBehaviourSingleton<ProfileRepo>.Instance.AddFriend(new FriendInfo()
        {
            garvoVoAccountID = this.ID,
            DisplayName = NameInputField.text,
            ProfilePicUrl = profile.ProfilePicUrl,
            AcceptedOther = true,
            AcceptedSelf = true,
            GamesInfo = profile.GamesInfo
        });
        Net.Social.AnswerFriendRequest(new AnswerFriendRequestSignal(true, false, this.ID)).Done(_ =>
            LoadOwnProfile()
        );
    }

    /// <summary>
    /// Mirrors AcceptFriendship: the local entry is removed, a negative answer is sent, and the own
    /// profile is reloaded.
    /// </summary>
    public void RejectFriendship()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        zfMonoBehaviourSingleton<ProfileRepo>.Instance.RemoveFriend(this.ID);
        Net.Social.AnswerFriendRequest(new AnswerFriendRequestSignal(false, false, this.ID)).Done(_ => LoadOwnProfile());
    }

    /// <summary>
    /// Runs three steps in order: identity login, then LPManager login, then fetching MyProfile,
    /// each started only after the previous one succeeds. Only the last step hides the loading
    /// block and resolves the promise after Init has shown the own profile.
    /// </summary>
    public Promise LoadOwnProfile()
    {
        var def = new Deferred();
        zfMonoBehaviourSingleton<garvoVoIdentityManager>.Instance.RegisterOrLogin().Done(delegate (string nouse)
        {
            // Cancel on the loading block logs out and calls OnLogout, which abandons the pending
            // load from the user's side.
            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("Loading Profile"), I2.Loc.ScriptLocalization.Get("Cancel"), delegate
            {
                zfMonoBehaviourSingleton<garvoVoIdentityManager>.Instance.Logout();
                this.OnLogout();
            }, 7f, false);
            zfMonoBehaviourSingleton<LPManager>.Instance.Login().Done(delegate (string s)
            {
                zfMonoBehaviourSingleton<ProfileRepo>.Instance.MyProfile.Done(delegate (garvoVoAccountInfo info)
                {
                    zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                    this.Init(info, true);
                    def.Resolve();
                }).Fail(delegate (garvoVoAccountInfo err)
                {
                    def.Reject(err);
                });
            }).Fail(delegate (string s)
            {
                def.Reject();
            });
        }).Fail(delegate (string err)
        {
            // If identity login fails, OnLogout runs before the promise is rejected with the error
            // string.
            this.OnLogout();
            def.Reject(err);
        });
        return def.Promise();
    }

    /// <summary>
    /// Every row whose Replay component carries the given ID is removed, so duplicates go together.
    /// Each child of ReplaysContent is expected to have a Replay component.
    /// </summary>
    public void RemoveReplay(Guid replayId)
    {
        List<GameObject> replays = new List<GameObject>();
        foreach (Transform tr in this.ReplaysContent)
        {
            if (tr.GetComponent<Replay>().ReplayId == replayId)
            {
                replays.Add(tr.gameObject);
            }
        }

        // Despawning happens after the scan so that the loop over ReplaysContent never runs while
        // its children are being removed.
        foreach (GameObject replay in replays)
        {
            TrashMan.despawn(replay);
        }
    }
}
