/*
 * Drives the pre-game menu where players are placed into numbered slots before a local or online
 * custom match starts. InitLocalGame or InitCustomGame first calls Clear, then puts the own player
 * in slot 0 and fills PlayerContainer with pickable entries. PlayerClicked moves entries between
 * the container and the slots. SetPlayer records each slot's occupant in menuPlayers and decides
 * whether PlayButton is usable. PlayClicked hands the filled slots to StartLocalPlayAction or
 * StartCustomGameAction, depending on the mode chosen by the last Init call.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using garvoVo.BaseLogic.Profile;
using Promises;
using Assets.Scripts.Shared;

public class NewGameManager : zfMonoBehaviourSingleton<NewGameManager> 
{
    public Button PlayButton;
    public PlayerDropHandler[] DropHandlers;
    public GameObject MenuPlayerDragPrefab;
    public GameObject MenuPlayerCopyDragPrefab;
    public Transform PlayerContainer;

    public GameObject EnterRankedGameButton;
    public GameObject ExitRankedGameButton;
    public Button CasualGame;

    protected GameManagerMode mode;
    /// <summary>
    /// Occupant of each drop slot, keyed by slot index; a null value means the slot is empty. Clear
    /// must run first, because SetPlayer and PlayerClicked read every key from 0 to
    /// DropHandlers.Length - 1 and the dictionary indexer throws on a missing key.
    /// </summary>
    protected Dictionary<int, MenuPlayer> menuPlayers = new Dictionary<int, MenuPlayer>();
    public bool AcceptAIvsAI = true;
    public List<Transform> PlayerSlots = new List<Transform>();

    public System.Action<MenuPlayer[]> StartLocalPlayAction;
    public System.Action<MenuPlayer[]> StartCustomGameAction;
	public Text PlayerInfo;
    public Toggle SuffleToggle;	
	
    public void EnterRankedClicked()
    {
        // Swaps which of the two ranked buttons is visible. With a controller, CasualGame's
        // navigation is then pointed at the button that is now shown.
        EnterRankedGameButton.SetActive(false);
        ExitRankedGameButton.SetActive(true);
        TopPanelManager.Instance.UpdateMatchmakerImage(true);
        if (InputTypeHelper.Controller && CasualGame)
        {
            NavigationHelper.Set(CasualGame, ExitRankedGameButton.GetComponent<Selectable>(), null, null, null);
        }
    }

    public void ExitRankedClicked()
    {
        ExitRankedGameButton.SetActive(false);
        EnterRankedGameButton.SetActive(true);
        TopPanelManager.Instance.UpdateMatchmakerImage(false);
        if (InputTypeHelper.Controller && CasualGame)
        {
            NavigationHelper.Set(CasualGame, EnterRankedGameButton.GetComponent<Selectable>(), null, null, null);
        }
    }

    protected void Clear()
    {
        // Resets every slot key to null, which also creates the keys on first use.
        for (int i = 0; i < DropHandlers.Length; ++i)
        {
            menuPlayers[i] = null;
        }

        foreach (var dropHandler in DropHandlers)
        {
            dropHandler.Clear();
        }
        PlayButton.interactable = false;
        
        // Children are collected into a list before any is destroyed, so the loop never walks the
        // transform while it changes. Unity's Destroy only takes effect after the current frame.
        var children = new List<GameObject>();
        foreach (var child in PlayerContainer) children.Add(((Transform)child).gameObject);
        foreach (var child in children) Destroy(child);
        PlayerInfo.gameObject.SetActive(true);
    }

    public void SetPlayer(MenuPlayer player, int index)
    {
        // Stores the slot, then recounts all slots. For example, with the local player and one AI
        // filled: numOfPlayers 2, numOfAis 1, atLeastOneHuman true, so Play is enabled.
        menuPlayers[index] = player;
        int numOfAis = 0;
        bool atLeastOneHuman = false;
        int numOfPlayers = 0;
        for (int i = 0; i < DropHandlers.Length; ++i)
        {
            if (menuPlayers[i] != null)
            {
                ++numOfPlayers;
                if (menuPlayers[i].AI)
                {
                    ++numOfAis;
                }
                // An entry counts as human if it has no FriendInfo or if it is the own account. In
                // local mode every entry, AI included, is created with a null FriendInfo, so the
                // numOfAis == numOfPlayers test below is what catches an AI-only lineup.
                if (menuPlayers[i].FriendInfo == null || menuPlayers[i].FriendInfo.garvoVoAccountID == zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id)
                {
                    atLeastOneHuman = true;
                }
            }
        }
        // Fewer than two occupied slots never allows play, whatever AcceptAIvsAI says.
        if (numOfPlayers < 2)
        {
            PlayButton.interactable = false;
            return;
        }
        // If AcceptAIvsAI is true, any two or more occupants are accepted.
        if (!AcceptAIvsAI)
        {
            if (numOfAis == numOfPlayers || !atLeastOneHuman)
            {
                PlayButton.interactable = false;
                return;
            }
        }
        PlayButton.interactable = true;
    }

    public virtual void InitLocalGame()
    {
        this.Clear();
        // The shuffle toggle reflects the stored "Shuffle" value, which ToggleShuffle writes as 1
        // or 0. A value of 0, the default, means off.
        SuffleToggle.isOn = (1 == PPrefs.GetInt("Shuffle", 0));
        PlayerInfo.gameObject.SetActive(false);
        string player1name = PPrefs.GetString("ProfileName");
        // An empty stored profile name falls back to the localized "Local Player". PlayerClicked
        // compares against that same text.
        if (player1name == string.Empty)
        {
            player1name = ScriptLocalization.Get("Local Player");
        }
        this.mode = GameManagerMode.Local;
        // The local player always starts in slot 0. SetPlayer is called right away so menuPlayers
        // and the Play button match the slot.
        var playerone = GameObject.Instantiate(MenuPlayerDragPrefab);
        playerone.GetComponent<MenuPlayer>().Init(true, false, 0, player1name, null, PPrefs.GetString("ProfileImage", zfMonoBehaviourSingleton<garvoVoIdentityManager>._.GamePrefix + "_STD"));
        playerone.transform.SetParent(DropHandlers[0].transform);
        playerone.GetComponent<Button>().onClick.AddListener(() => { this.PlayerClicked(playerone); });
        DropHandlers[0].GetComponent<PlayerDropHandler>().Content = playerone;
        DropHandlers[0].GetComponent<PlayerDropHandler>().CheckContent();
        SetPlayer(playerone.GetComponent<MenuPlayer>(), 0);
        playerone.transform.localPosition = new Vector3();
        playerone.transform.localScale = new Vector3(1f, 1f, 1f);
        playerone.transform.localRotation = Quaternion.identity;

        // Each prefab carries either a PlayerDragHandler or a PlayerCopyDragHandler. Only
        // horizontal drags are allowed while the entry sits in the list.
        if (playerone.GetComponent<PlayerDragHandler>() != null)
        {
            playerone.GetComponent<PlayerDragHandler>().DragTriggerDir = DragTriggerDir.Horizontal;
        }
        else
        {
            playerone.GetComponent<PlayerCopyDragHandler>().DragTriggerDir = DragTriggerDir.Horizontal;
        }

        // The guest uses the copy-drag prefab. Picking it places a clone in the slot and keeps the
        // original in the list, so several guests can be added.
        var player = GameObject.Instantiate(MenuPlayerCopyDragPrefab);
        player.GetComponent<MenuPlayer>().Init(true, false, 0, ScriptLocalization.Get("Guest"), null, zfMonoBehaviourSingleton<garvoVoIdentityManager>._.GamePrefix + "_STD");
        player.transform.SetParent(PlayerContainer);
        player.transform.localPosition = new Vector3();
        player.transform.localScale = new Vector3(1f, 1f, 1f);
        player.transform.localRotation = Quaternion.identity;
        player.GetComponent<Button>().onClick.AddListener(()=> { this.PlayerClicked(player); });

        // One AI entry is made per name, but only while a matching difficulty exists. For example,
        // 3 names and 2 difficulties give two entries, with Init indices 1 and 2.
        for (int i = 0; i < zfMonoBehaviourSingleton<ParameterHolder>._.AINames.Length; ++i)
        {
            if (zfMonoBehaviourSingleton<ParameterHolder>._.AIDifficulties.Length <= i)
                break;

            var aiplayer = GameObject.Instantiate(MenuPlayerCopyDragPrefab);
            aiplayer.GetComponent<MenuPlayer>().Init(true, true, i + 1, zfMonoBehaviourSingleton<ParameterHolder>._.AINames[i] + " " + ScriptLocalization.Get(zfMonoBehaviourSingleton<ParameterHolder>._.AIDifficulties[i]), null, "AI_" + i);
            aiplayer.transform.SetParent(PlayerContainer);
            aiplayer.transform.localPosition = new Vector3();
            aiplayer.transform.localScale = new Vector3(1f, 1f, 1f);
            aiplayer.transform.localRotation = Quaternion.identity;
            if (aiplayer.GetComponent<PlayerDragHandler>() != null)
            {
                aiplayer.GetComponent<PlayerDragHandler>().DragTriggerDir = DragTriggerDir.Horizontal;
            }
            else
            {
                aiplayer.GetComponent<PlayerCopyDragHandler>().DragTriggerDir = DragTriggerDir.Horizontal;
            }
            // An AI entry only gets a click listener if a prefab exists at index i + 1. Otherwise
            // its drag handler is removed and the entry is shown but cannot be picked. For
            // example, with 2 prefabs, i = 0 is pickable (1 < 2) and i = 1 is not.
            if (i + 1 < zfMonoBehaviourSingleton<Assets.Scripts.AIBehaveRuntime.AIHolderBase<IAIObject<garvoVo.Logic.INS.AI.IINSAI, garvoVo.Logic.INS.Model.Game>, garvoVo.Logic.INS.AI.IINSAI, garvoVo.Logic.INS.Model.Game>>._.AIPrefabs.Length)
            {
                aiplayer.GetComponent<Button>().onClick.AddListener(() => { this.PlayerClicked(aiplayer); });
            }
            else
            {
                if (aiplayer.GetComponent<PlayerDragHandler>() != null)
                {
                    GameObject.Destroy(aiplayer.GetComponent<PlayerDragHandler>());
                }
                else
                {
                    GameObject.Destroy(aiplayer.GetComponent<PlayerCopyDragHandler>());
                }
            }
        }

        //Add Nav for controller
        if (InputTypeHelper.Controller)
        {
            // With a controller, submitting on a slot runs ResetSlot for it. index is copied so
            // each lambda keeps its own slot number instead of the final loop value.
            for (int i = 0; i < PlayerSlots.Count; ++i)
            {
                var index = i;
                PlayerSlots[i].GetComponent<ActionOnSubmit>().Action = () =>
                {
                    ResetSlot(index);
                };
            }
            LinkPlayers();
        }
    }

    public virtual void InitCustomGame()
    {
        this.Clear();
        SuffleToggle.isOn = (1 == PPrefs.GetInt("Shuffle", 0));
        // Setting the mode right away means PlayClicked routes to StartCustomGameAction, even
        // before the asynchronous chain below has filled anything.
        this.mode = GameManagerMode.Online;

        // Each step only starts once the previous promise completes: identity login, then LP
        // login, then the own profile, then the friend list. All slot and list building happens in
        // the innermost callback.
        zfMonoBehaviourSingleton<garvoVoIdentityManager>.Instance.RegisterOrLogin().Done(()=>
        {
            zfMonoBehaviourSingleton<LPManager>.Instance.Login().Done((s)=>
            {
                zfMonoBehaviourSingleton<ProfileRepo>.Instance.MyProfile.Done((info) =>
                {
                    Assets._GarvoVoLibs.Net.Net.Social.Friends(new GuidSignal(info.garvoVoId)).Done((FriendInfosSignal signal) =>
                    {

                        var playerone = GameObject.Instantiate(MenuPlayerDragPrefab);
                        // Unlike local mode, the own player gets a FriendInfo holding the own
                        // account ID. SetPlayer counts that entry as human through the ID match.
                        playerone.GetComponent<MenuPlayer>().Init(true, false, 0, info.DisplayName, new FriendInfo() { garvoVoAccountID = info.garvoVoId, DisplayName = info.DisplayName }, info.ProfilePicUrl);
                        playerone.transform.SetParent(DropHandlers[0].transform);
                        DropHandlers[0].GetComponent<PlayerDropHandler>().Content = playerone;
                        DropHandlers[0].GetComponent<PlayerDropHandler>().CheckContent();
                        SetPlayer(playerone.GetComponent<MenuPlayer>(), 0);
                        playerone.transform.localPosition = new Vector3();
                        playerone.transform.localScale = new Vector3(1f, 1f, 1f);
                        playerone.transform.localRotation = Quaternion.identity;
                        if (playerone.GetComponent<PlayerDragHandler>() != null)
                        {
                            playerone.GetComponent<PlayerDragHandler>().DragTriggerDir = DragTriggerDir.Horizontal;
                        }
                        else
                        {
                            playerone.GetComponent<PlayerCopyDragHandler>().DragTriggerDir = DragTriggerDir.Horizontal;
                        }
                        // The info text is hidden based on the unfiltered friend count. A
                        // non-empty friend list hides it even if the filters below leave no
                        // entries. Clear shows it again.
                        if (signal.Friends.Count > 0)
                        {
                            PlayerInfo.gameObject.SetActive(false);
                        }
                        // Only friends whose game list contains this game's prefix are kept. Of
                        // those, only friends where both AcceptedOther and AcceptedSelf are true
                        // become entries.
                        var friends = signal.Friends.Where(friendInfo => friendInfo.GamesInfo.Games.Contains(zfMonoBehaviourSingleton<garvoVoIdentityManager>.Instance.GamePrefix));
                        foreach (FriendInfo friend in friends)
                        {
                            if (!friend.AcceptedOther || !friend.AcceptedSelf)
                                continue;
                            var player = GameObject.Instantiate(MenuPlayerDragPrefab);
                            // Friends use the move prefab, so each friend can occupy at most one
                            // slot at a time.
                            player.GetComponent<MenuPlayer>().Init(false, false, 0, friend.DisplayName, friend, friend.ProfilePicUrl);
                            player.transform.SetParent(PlayerContainer);
                            player.transform.localPosition = new Vector3();
                            player.transform.localScale = new Vector3(1f, 1f, 1f);
                            player.transform.localRotation = Quaternion.identity;
                            player.GetComponent<Button>().onClick.AddListener(() => { this.PlayerClicked(player); });
                        }

                        //Add Nav for controller
                        if (InputTypeHelper.Controller)
                        {
                            for (int i = 0; i < PlayerSlots.Count; ++i)
                            {
                                var index = i;
                                PlayerSlots[i].GetComponent<ActionOnSubmit>().Action = () =>
                                {
                                    ResetSlot(index);
                                };
                            }
                            LinkPlayers();
                        }

                    });
                });
            });
        });
    }
    
    public void LinkPlayers()
    {
        // The work is deferred, so it sees the container's children after pending Destroy calls
        // and reparenting have taken effect. Each entry is linked with the previous one in both
        // directions, and cancel returns to the enclosing selectable.
        Run.After(0.01f, () => {
            for (int i = 0; i < PlayerContainer.childCount; ++i)
            {
                Selectable containerNav = PlayerContainer.GetChild(i).GetComponent<Selectable>();
                NavigationHelper.ResetAll(containerNav);

                if (i > 0)
                {
                    Selectable previousNav = PlayerContainer.GetChild(i - 1).GetComponent<Selectable>();
                    NavigationHelper.Set(previousNav, null, containerNav, null, null);
                    NavigationHelper.Set(containerNav, previousNav, null, null, null);
                }
                containerNav.GetComponent<SelectOnCancel>().Selectable = PlayerContainer.GetComponentInParent<Selectable>();
            }
            // Submitting on the container's parent selects the first entry. If the container is
            // empty, this target is cleared.
            if (PlayerContainer.childCount > 0)
            {
                Selectable firstPlayerSelectable = PlayerContainer.GetChild(0).GetComponent<Selectable>();
                PlayerContainer.GetComponentInParent<SelectOnSubmit>().Selectable = firstPlayerSelectable;
            }
            else
            {
                PlayerContainer.GetComponentInParent<SelectOnSubmit>().Selectable = null;
            }
        });
    }

    /// <summary>
    /// Emptying a slot works by clicking its occupant's button. That click runs PlayerClicked,
    /// which sees the drop-handler parent and takes the entry out.
    /// </summary>
    public void ResetSlot(int index)
    {
        if (index < PlayerSlots.Count && PlayerSlots[index].GetComponentInChildren<MenuPlayer>())
        {
            PlayerSlots[index].GetComponentInChildren<MenuPlayer>().GetComponent<Button>().onClick.Invoke();
        }
    }

    public virtual void PlayClicked()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        // Only non-empty slots are passed on. Modes other than Local and Online do nothing here.
        if (this.mode == GameManagerMode.Local)
        {
            this.StartLocalPlayAction(menuPlayers.Values.Where(player => player != null).ToArray());
        }
        else if (this.mode == GameManagerMode.Online)
        {
            this.StartCustomGameAction(menuPlayers.Values.Where(player => player != null).ToArray());
        }		
    }

    public virtual void LocalClicked()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        this.InitLocalGame();
        zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("MenuToLocal");
    }

    public virtual void CustomClicked()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        System.Action onUnlocked = () =>
        {
            this.InitCustomGame();
            zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("MenuToLocal");
        };
        // The lock is shown only when both flags are set. Otherwise the custom game opens
        // immediately with the same callback.
        if (zfMonoBehaviourSingleton<ParameterHolder>.Instance.ParentalLockOn && zfMonoBehaviourSingleton<ParameterHolder>.Instance.UseParentalLock)
        {
            zfMonoBehaviourSingleton<ParentalLockManager>.Instance.Init(onUnlocked);
        }
        else
        {
            onUnlocked();
        }
    }
    /// <summary>
    /// Set while a tween toward a free slot runs and cleared in that tween's completion, so clicks
    /// in between are ignored.
    /// </summary>
    bool moving = false;
    public void PlayerClicked(GameObject container)
    {
        if (moving)
        {
            return;
        }
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Drop");
        // An entry whose parent is a drop handler is already in a slot, so a click takes it out.
        // Any other entry is in the list, so a click places it.
        var dropParent = container.transform.parent.GetComponent<PlayerDropHandler>();
        if (dropParent != null)
        {
            dropParent.Content = null;
            dropParent.CheckContent();
            this.SetPlayer(null, dropParent.SlotIndex);
            // Move-prefab entries tween back into the list. Copy-prefab entries are destroyed,
            // because their original is still in the list.
            if (container.GetComponent<PlayerDragHandler>() != null)
            {
                Go.to(container.transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration, new GoTweenConfig().position(PlayerContainer.position).onComplete((tween) => 
                {
                    container.transform.SetParent(PlayerContainer);
                    container.GetComponent<PlayerDragHandler>().DragTriggerDir = DragTriggerDir.Horizontal;
                    if (InputTypeHelper.Controller)
                    {
                        LinkPlayers();
                    }
                }));
            }
            else
            {
                Destroy(container.gameObject);
            }
        }
        else
        {
            // Places the entry into the first empty slot, lowest index first, then returns.
            for (int i = 0; i < DropHandlers.Length; ++i)
            {
                var index = i;
                if (menuPlayers[i] == null)
                {
                    if (container.GetComponent<PlayerDragHandler>() != null)
                    {
                        // During the tween the entry is parented to the movement layer. It is
                        // attached to the slot and registered through SetPlayer only when the
                        // tween completes.
                        container.transform.parent = zfMonoBehaviourSingleton<MovementLayerManager>.Instance.transform;
                        DropHandlers[index].SwitchContent(container);
                        moving = true;
                        Go.to(container.transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration, new GoTweenConfig().position(DropHandlers[i].transform.position).onComplete((tween) =>
                        { 
                            moving = false;
                            container.transform.SetParent(DropHandlers[index].transform);
                            container.GetComponent<PlayerDragHandler>().DragTriggerDir = DragTriggerDir.Both;
                            this.SetPlayer(container.GetComponent<MenuPlayer>(), index);
                            
                        }));
                        if (InputTypeHelper.Controller)
                        {
                            LinkPlayers();
                        }
                    }
                    else
                    {
                        // Copy-prefab entries stay in the list. A clone is placed instead and gets
                        // its own click listener, so clicking it later takes it back out of the
                        // slot.
                        var containercopy = GameObject.Instantiate(container) as GameObject;

                        container.GetComponent<MenuPlayer>().ValueCopy(containercopy.GetComponent<MenuPlayer>());
                        containercopy.transform.position = container.transform.position;
                        containercopy.GetComponent<RectTransform>().sizeDelta = container.GetComponent<RectTransform>().sizeDelta;

                        containercopy.transform.SetParent(zfMonoBehaviourSingleton<MovementLayerManager>.Instance.transform);
                        containercopy.transform.localScale = Vector3.one;
                        DropHandlers[index].SwitchContent(containercopy);
                        moving = true;
                        Go.to(containercopy.transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration, new GoTweenConfig().position(DropHandlers[i].transform.position).onComplete((tween) => 
                        { 
                            moving = false;
                            containercopy.transform.SetParent(DropHandlers[index].transform);
                            containercopy.GetComponent<PlayerCopyDragHandler>().DragTriggerDir = DragTriggerDir.Both;
                            containercopy.GetComponent<Button>().onClick.AddListener(()=> { this.PlayerClicked(containercopy); });
                            this.SetPlayer(containercopy.GetComponent<MenuPlayer>(), index);
                        }));
                    }
                    return;
                }
            }

            // Not free drop available? 		
            if (container.GetComponent<PlayerDragHandler>() != null)
            {
                for (int i = 0; i < DropHandlers.Length; ++i)
                {
                    var index = i;

                    // Unlike the free-slot path, this path does not set moving.
                    if ((menuPlayers[i] == null) || ((menuPlayers[i].Name != PPrefs.GetString("ProfileName", string.Empty)) && (menuPlayers[i].Name != ScriptLocalization.Get("Local Player"))))
                    {
                        container.transform.parent = zfMonoBehaviourSingleton<MovementLayerManager>.Instance.transform;
                        DropHandlers[index].SwitchContent(container);
                        Go.to(container.transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration, new GoTweenConfig().position(DropHandlers[i].transform.position).onComplete((tween) =>
                        { 
                            container.transform.SetParent(DropHandlers[index].transform);
                            if (container.GetComponent<PlayerDragHandler>() != null)
                            {
                                container.GetComponent<PlayerDragHandler>().DragTriggerDir = DragTriggerDir.Both;
                            }
                            else
                            {
                                container.GetComponent<PlayerCopyDragHandler>().DragTriggerDir = DragTriggerDir.Both;
                            }
                            this.SetPlayer(container.GetComponent<MenuPlayer>(), index);
                            if (InputTypeHelper.Controller)
                            {
                                LinkPlayers();
                            }
                        }));
                        if (InputTypeHelper.Controller)
                        {
                            LinkPlayers();
                        }
                        return;
                    }
                }
            }
        }
    }

    public void SetFocus()
    {
        // In controller mode focus goes through InputTypeHelper. Otherwise focus is set directly
        // on the EventSystem, and only if a joystick is connected. Either way, whichever ranked
        // button is currently visible gets focus.
        if (InputTypeHelper.Controller)
        {
            if (EnterRankedGameButton.activeSelf)
            {
                InputTypeHelper.Instance.SetNextSelectedGameObject(EnterRankedGameButton);
            }
            else
            {
                InputTypeHelper.Instance.SetNextSelectedGameObject(ExitRankedGameButton);
            }
        }
        else
        {
            if (Input.GetJoystickNames().Length > 0)
            {
                if (EnterRankedGameButton.activeSelf)
                {
                    UnityEngine.EventSystems.EventSystem.current.GetComponent<UnityEngine.EventSystems.EventSystem>().SetSelectedGameObject(EnterRankedGameButton);
                }
                else
                {
                    UnityEngine.EventSystems.EventSystem.current.GetComponent<UnityEngine.EventSystems.EventSystem>().SetSelectedGameObject(ExitRankedGameButton);
                }
            }
        }
    }

    public void ToggleShuffle(bool value)
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        // Stored as 1 or 0, the form that InitLocalGame and InitCustomGame read back.
        if(value)
            PPrefs.SetInt("Shuffle", 1);
        else
            PPrefs.SetInt("Shuffle", 0);
    }
}
