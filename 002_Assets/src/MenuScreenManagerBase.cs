/*
 * Drives the main menu of a turn-based game that is generic over its game, player and statistics
 * types. FullyLoaded runs first: it wires callbacks into the other menu singletons, plays the
 * entry transitions and then picks the tutorial or the new-game tab. Each tab handler follows the
 * same pattern. It records Tab, moves the left or right focus highlight onto the tab's button,
 * disables only that button through SetButtonsInteractable, and plays a named transition whose
 * callback initialises the tab's manager. The online paths chain promises for connecting, logging
 * in, starting custom games and matchmaking, and derived classes supply the extra game data and
 * analytics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AsmodeeDigital.CrossPromo.Plugin.View;
using Assets;
using Assets._GarvoVoLibs;
using Assets._GarvoVoLibs.Amplitude;
using Assets._GarvoVoLibs.Net;
using Promises;
using Assets._GarvoVoLibs.TestHelpers;
using Assets._GarvoVoSharedScripts;
using Assets._GarvoVoSharedScripts.Amplitude;
using Assets._GarvoVoSharedScripts.BaseInterfaces;
using _GarvoVoSharedScripts.Helpers;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.BaseLogic.AI;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoApiCommands.Replys;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.BaseLogic.Profile;
using garvoVo.Logic.Base.garvoVoMessaging;
using I2.Loc;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using FriendInfo = garvoVo.BaseLogic.Profile.FriendInfo;

public abstract class MenuScreenManagerBase<TGame,TPlayer,TStatistics> : zfMonoBehaviourSingleton<MenuScreenManagerBase<TGame,TPlayer,TStatistics>>, IMenuScreenManagerBase where TGame : IBaseGame<TGame,TPlayer,TStatistics>
    where TPlayer : IBasePlayer<TPlayer,TStatistics> where TStatistics : IGameStatistics
{
    /// <summary>
    /// Holds one slot per MenuTab value, using Count as the array length, so adding a tab before
    /// Count grows this array with it.
    /// </summary>
    public Selectable[] FirstSelectedElements = new Selectable[(int)MenuTab.Count];

    public zfUGUITweener[] Buttongroups;
    public RectTransform LeftFocus;
    public RectTransform RightFocus;
    public Button ProfileButton;
    public Button MessagesButton;
    public Button MoreGamesButton;
    public Button NewGameButton;
    public Button RunningGameButton;
    public Button TutorialButton;
    public Button OptionsButton;
    public Button DLCButton;
    public Button CreditsButton;
    public GameObject NewChatMessageIndicator;
    public GameObject NewDLCIndicator;
    public GameObject NewGameIndicator;
    public Text BuildNumberText;
    public Text BuildTimeText;
    public Image[] SideBarsImages;
    public GameObject MenuMask;

    /// <summary>
    /// Count is a sentinel that sizes FirstSelectedElements and must stay the last member; the
    /// order of the other members sets their index in that array.
    /// </summary>
    public enum MenuTab
    {
        NewGame1,
        NewGame2,
        NewGame3,
        RunningGames,
        Tutorial,
        Options,
        DLC,
        Credits,
        Profile,
        Messages,
        MoreGames,
        AsmodeeMoreGames,
        Count
    }

    public MenuTab Tab;
    public Text RunningOnlineGamesText;
    /// <summary>
    /// Backing field is serialized so auto-matchmaking can be switched on in the inspector; the
    /// property also lets the bug-report action turn it on at runtime.
    /// </summary>
    [SerializeField] private bool autoMatchMake;
    public bool SuperFastPlayMode;
    public bool AutoMatchMake { get { return autoMatchMake; } set { autoMatchMake = value; } }

    /// <summary>
    /// Entry point once the menu is ready; gotoplay only decides whether the new-game tab opens
    /// after the entry transition, and a first-run tutorial takes priority over it.
    /// </summary>
    public void FullyLoaded(bool gotoplay = true)
    {
        BuildNumberText.text = Application.version;
        BuildTimeText.text = ParameterHolder.Instance.BuildTime();
        Resources.UnloadUnusedAssets();
        gameObject.SetActive(true);
        SoundManager.Instance.PlayIfDone("Theme");
        SoundManager.Instance.StopPlayingGameMusic();

        TopPanelManager.Instance.ChangeState(GameState.InMenu);
        // A logout lands the player back on the new-game tab.
        ProfileManagerBase.Instance.OnLogout = PlayClicked;
        NewGameManager.Instance.StartLocalPlayAction = StartLocalPlay;
        NewGameManager.Instance.StartCustomGameAction = StartCustomGame;
        // Connects first, and only once the connection succeeds turns on auto-matchmaking, opens
        // the matchmaker and forces AI control.
        ReportBugManager.Instance.AutoMatchMakeAction = () =>
        {
            SRManager.Instance.Connect().Done(s =>
            {
                AutoMatchMake = true;
                LaunchMatchmaker(true);
                SetAutoAI();
            });
        };
        ChatThreadsManager.Instance.CustomGameClicked = CustomGameHandling;
        // Everything in this callback waits until the first button group has finished entering, so
        // the options, speed and tab choice apply to a visible menu.
        Buttongroups[0].StartTransition("Enter", () =>
        {
            Db.Log("Buttongroups[0].StartTransition, Action");
            OptionsManager.Instance.Init();
            OptionsManager.Instance.SetSpeed(1);
            // An unset pref reads as 1, so a fresh install counts as a first launch; the flag is
            // cleared only when the tutorial button is active and the tutorial actually opened.
            if (Convert.ToBoolean(PPrefs.GetInt("FirstTime", 1)) && TutorialButton.gameObject.activeSelf)
            {
                TutorialClicked();
                PPrefs.SetInt("FirstTime", 0);
            }
            else if(gotoplay)
            {
                PlayClicked();
            }

            // Runs after SetSpeed(1) above, so super-fast mode overrides the default speed.
            if (SuperFastPlayMode)
            {
                OptionsManager.Instance.SetSpeed(99);
            }
            if (AutoMatchMake)
            {
                OptionsManager.Instance.SpeedSlided(2);
                SRManager.Instance.Connect().Done(s =>
                {
                    LaunchMatchmaker(true);
                });
            }
        });
        Buttongroups[1].StartTransition("Enter", null);
        if (NewDLCIndicator != null)
            NewDLCIndicator.SetActive(PPrefs.GetInt("DLCVersion", 0) < ParameterHolder.Instance.DLCVersion);
        NewGameIndicator.SetActive(PPrefs.GetInt("NewGamesVersion", 0)<ParameterHolder.Instance.NewGamesVersion);
        CheckPiracy();
        AdditionalSetup();

        if (AutoMatchMake)
        {
            SetAutoAI();
        }
        // The first handler receives the created-game message and waits for the opponent; the
        // second handles the other side cancelling by closing any yes/no panel and showing a
        // notice.
        MatchMakingManagerBase<TGame,TPlayer,TStatistics>.Instance.SetCallBacks
        (message =>
        {
            NetHelpers.CheckIfUserIsInRankedQueue(garvoVoIdentityManager.Instance.GamePrefix);
            WaitForOtherPlayer(message);
        }, guid =>
        {
            YesNoActionPanelManager.Instance.Hide();
            LoadingBlockerManager.Instance.ShowBlock(ScriptLocalization.Get("NotificationOtherCanceled"), ScriptLocalization.Get("Ok"), () => { });
        });
        if (SRManager.Instance.IsOnline)
        {
            NetHelpers.CheckForOpenGamesWhereItIsMyTurn();
        }
        Db.Log("End FullyLoaded");

        // Connects only when a real user is kept, the access token is valid and the internet check
        // has passed, so offline starts skip the attempt.
        if (!garvoVoIdentityManager.Instance.CreateAlwaysNewUserForTesting && garvoVoIdentityManager.Instance.CheckAccessTokenValid() &&
            InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified && SRManager.Instance != null)
            SRManager.Instance.Connect();
    }

    private void CheckPiracy()
    {
    }
    
    protected abstract void AdditionalSetup();

    /// <summary>
    /// Sets the AI flag in both places, the bridge and the AI holder, so every seat is played by AI
    /// during automated matchmaking runs.
    /// </summary>
    protected void SetAutoAI()
    {
        AlwaysAIBridge.AlwaysAI = true;
        AIHolderBase<IAIObject<garvoVo.Logic.INS.AI.IINSAI, garvoVo.Logic.INS.Model.Game>, garvoVo.Logic.INS.AI.IINSAI, garvoVo.Logic.INS.Model.Game>.Instance.AlwaysAI = true;
    }

    /// <summary>
    /// Messages whose object has no game-invite component are ignored rather than initialised.
    /// </summary>
    protected void CustomGameHandling(GameObject messageobj, ChatThreadMessage message, bool showbuttons)
    {
        var invite = messageobj.GetComponent<GameInviteNotificationBase<TGame,TPlayer,TStatistics>>();
        if(invite!=null)
            invite.Init(message,showbuttons);
    }

    public void RemoveLoading()
    {
        LoadingBlockerManager.Instance.HideBlock();
    }

    /// <summary>
    /// Returns true only when reachability is NetVerified; otherwise it shows a no-internet blocker
    /// and returns false, and callers must stop there.
    /// </summary>
    public bool CheckNetworkConnection()
    {
        bool value = false;
        if (InternetReachabilityVerifier.Instance.status != InternetReachabilityVerifier.Status.NetVerified)
        {
            LoadingBlockerManager.Instance.ShowBlock(ScriptLocalization.Get("NotificationNoInternet"), ScriptLocalization.Get("Ok"), () => { });
        }
        else
        {
            value = true;
        }

        return value;
    }
    
    /// <summary>
    /// playernumber is the seat index after any shuffle, matching the order used to build the
    /// start-game lists.
    /// </summary>
    protected void SetSelectedAI(int playernumber, int chosenAI)
    {
        AIHolderBase<IAIObject<garvoVo.Logic.INS.AI.IINSAI, garvoVo.Logic.INS.Model.Game>, garvoVo.Logic.INS.AI.IINSAI, garvoVo.Logic.INS.Model.Game>.Instance.SelectedAIIndex[playernumber] =  chosenAI;
    }

    /// <summary>
    /// Gives each seat a fresh Guid and sorts it into AI or needed lists. With [human, AI, human],
    /// allguids is g0,g1,g2, aiguids is g1 and neededguids is g0,g2.
    /// </summary>
    public void StartLocalPlay(MenuPlayer[] players)
    {
        //  Start Local Play
        List<Guid> aiguids = new List<Guid>();
        List<Guid> neededguids = new List<Guid>();
        List<Guid> allguids = new List<Guid>();
        if (PPrefs.GetInt("Shuffle", 0) == 1)
        {
            // Ordering by a fresh random Guid per element shuffles the seats before any id or AI
            // index is assigned, so all later indexes refer to the shuffled order.
            players = players.OrderBy(a => Guid.NewGuid()).ToArray();
        }
        for (int i = 0; i < players.Length; i++)
        {
            Guid newguid = Guid.NewGuid();
            if (players[i].AI)
            {
                aiguids.Add(newguid);
                SetSelectedAI(i, players[i].AIId);
            }
            else
            {
                neededguids.Add(newguid);
            }
            allguids.Add(newguid);
        }
        foreach (var guid in aiguids)
        {
            neededguids.Remove(guid);
        }

        // false asks for the full additional data for a local game, whereas StartCustomGameAPICall
        // asks for the stripped form.
        var addData = CreateAdditionalGameData(false);
        LocalOrCustomGameStartedAnalytics(addData,GameType.LocalPlay);
        List<PlayerIdNamePic> pinames = new List<PlayerIdNamePic>();
        for (int i = 0; i < players.Length; i++)
        {

            // allguids[i] belongs to players[i] because both were filled in the same loop order,
            // so the AI flag here matches the first loop.
            if (aiguids.IndexOf(allguids[i]) != -1)
            {
                pinames.Add(new PlayerIdNamePic {Id = allguids[i], Name = players[i].Name, isAI = true});
            }
            else
            {
                pinames.Add(new PlayerIdNamePic {Id = allguids[i], Name = players[i].Name, isAI = false});
            }
        }
        // A new Guid becomes the game id, and 3600 goes in the same argument slot that matchmaking
        // fills with TurnTimeInMinutes.
        MessageManager.Instance.DisplayStartGame(true, GameType.LocalPlay, aiguids.ToArray(), pinames, neededguids.ToArray(), Guid.NewGuid(), 3600, addData);
    }

    /// <summary>
    /// Switches to game music, then starts the custom game behind the loading transition. On
    /// success it opens the running-games tab focused on the new game and enters it; on failure it
    /// shows an error whose button restarts the app.
    /// </summary>
    public void StartCustomGame(MenuPlayer[] players)
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Stop("Theme");
        MonoBehaviourSingleton<SoundManager>.Instance.StartPlayingGameMusic();
        if (PPrefs.GetInt("Shuffle", 0) == 1)
        {
            players = players.OrderBy(a => Guid.NewGuid()).ToArray();
        }
        zfTransitionQueueManager.Instance.Play("ToLoadingScreen", () =>
        {
            StartCustomGameAPICall(players).Done(reply =>
            {
                CurrentTestHolder.RequestedGameId = reply.Guid;
                zfTransitionQueueManager.Instance.Play("MenuStart");
                RunningClicked(reply.Guid).Done(() =>
                {
                    OnlinePlayManagerBase<TGame,TPlayer, TStatistics>.Instance.GoToLastGame();
                });
            }).Fail(reply =>
            {
                LoadingBlockerManager.Instance.ShowBlock(ScriptLocalization.Get("garvoVoGameError"), ScriptLocalization.Get("Ok"), () => { MessageManager.Instance.RestartApp(); });
            });
        });
    }

    /// <summary>
    /// Wraps the hub's CustomGame call in a deferred that is rejected on a hub failure, on an empty
    /// Guid, or when the 15-second timer fires; it resolves with the new game's Guid.
    /// </summary>
    public Promise<GuidApiReply> StartCustomGameAPICall(MenuPlayer[] players)
    {
        var additionaldata = CreateAdditionalGameData(true);
        var def = new Deferred<GuidApiReply>();
        // Exactly one of the two data fields is filled: the raw object, or its JSON string when
        // IsddNetVNext is set.
        var customGameInfo = new CustomGameDescription
        {
            Invitees = players.Select(player => player.FriendInfo).ToList(),
            AdditionalGameData = ParameterHolder.Instance.IsddNetVNext?null: additionaldata,
            SerializedAdditionalGameData = ParameterHolder.Instance.IsddNetVNext?JsonHelper.Serialize(additionaldata):null
        };
        Run.After(15f, () =>
        {
            def.Reject();
        });
        MessageManager.GameHub.CustomGame(new CustomGameSignal(customGameInfo)).
            Done(signal =>
            {
                if (signal.Guid == Guid.Empty)
                {
                    def.Reject();
                }
                else
                {
                    // Analytics fire only after the server returns a non-empty game id.
                    LocalOrCustomGameStartedAnalytics(additionaldata,GameType.CustomGameOnline);
                    def.Resolve(new GuidApiReply(signal.Guid));
                }
            })
            .Fail(signal =>
            {
                def.Reject();
            });
            
        return def.Promise();
    }

    /// <summary>
    /// Plays the click sound even when the network check then aborts.
    /// </summary>
    public void LaunchMatchmaker(bool automatchmake)
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        if (!CheckNetworkConnection())
        {
            return;
        }

        (garvoVoIdentityManager.Instance.RegisterOrLogin()).Done(() =>
        {
            LPManager.Instance.Login().Done(s =>
            {
                MatchmakingSelectManager.Instance.Init(automatchmake);
            });
        });
    }

    /// <summary>
    /// Assumes the message is a MatchMakedGameCreatedStreamMessage, and the cast throws for any
    /// other type. In auto mode the game is started locally after a delay; otherwise only
    /// fast-queue games are switched to, and other messages change nothing here.
    /// </summary>
    protected void WaitForOtherPlayer(garvoVoMessageBase reply)
    {
        var realreply = (MatchMakedGameCreatedStreamMessage) reply;
        if (AutoMatchMake)
        {
            // The blocker's button quits the application, so an automated run can be stopped while
            // it waits.
            LoadingBlockerManager.Instance.ShowBlock("AUTOMATCHMAKE: WAITING FOR PLAYER", ScriptLocalization.Get("Cancel"), Application.Quit, 15);
            // Waits four seconds and empties the message queues before building the game.
            Run.After(4f, () =>
            {
                MessageManager.Instance.EmptyQueues();

                List<Guid> empty = new List<Guid>();
                List<Guid> need = new List<Guid>();
                // Players are listed in seat order. With OwnPlayerIndex 0 the list is [own,
                // other], and with any other index it is [other, own]; only the own id is passed
                // as needed.
                if (realreply.OwnPlayerIndex == 0)
                {
                    List<PlayerIdNamePic> list = new List<PlayerIdNamePic>();
                    list.Add(new PlayerIdNamePic
                    {
                        Id = realreply.OwnPlayerInfo.garvoVoId,
                        Name = realreply.OwnPlayerInfo.DisplayName,
                        ImageUrl = realreply.OwnPlayerInfo.ProfilePicUrl
                    });
                    list.Add(new PlayerIdNamePic
                    {
                        Id = realreply.OtherPlayerInfo.garvoVoId,
                        Name = realreply.OtherPlayerInfo.DisplayName,
                        ImageUrl = realreply.OtherPlayerInfo.ProfilePicUrl
                    });
                    need.Add(realreply.OwnPlayerInfo.garvoVoId);
                    MessageManager.Instance.DisplayStartGame(false, GameType.RankedMatchMaking, empty.ToArray(), list, new Guid[] { realreply.OwnPlayerInfo.garvoVoId }, reply.GameId, realreply.TurnTimeInMinutes, realreply.AdditionalGameData);
                }
                else
                {
                    List<PlayerIdNamePic> list = new List<PlayerIdNamePic>();
                    list.Add(new PlayerIdNamePic
                    {
                        Id = realreply.OtherPlayerInfo.garvoVoId,
                        Name = realreply.OtherPlayerInfo.DisplayName,
                        ImageUrl = realreply.OtherPlayerInfo.ProfilePicUrl
                    });
                    list.Add(new PlayerIdNamePic
                    {
                        Id = realreply.OwnPlayerInfo.garvoVoId,
                        Name = realreply.OwnPlayerInfo.DisplayName,
                        ImageUrl = realreply.OwnPlayerInfo.ProfilePicUrl
                    });
                    need.Add(realreply.OwnPlayerInfo.garvoVoId);
                    MessageManager.Instance.DisplayStartGame(false, GameType.RankedMatchMaking, empty.ToArray(), list, new Guid[] { realreply.OwnPlayerInfo.garvoVoId }, reply.GameId, realreply.TurnTimeInMinutes, realreply.AdditionalGameData);
                }
            });
        } else if (realreply.FastQueue)
        {
            // Turns the fast-queue indicators white, the second only if it exists, before
            // switching to the matched game.
            TopPanelManager.Instance.fastQueueIndicator.color = Color.white;
            if(TopPanelManager.Instance.fastQueueIndicator2!=null) TopPanelManager.Instance.fastQueueIndicator2.color = Color.white;
            MessageManager.Instance.RequestChangeGame(reply.GameId);
        }
    }

    /// <summary>
    /// Hides any blocker and plays the loading transition, then lets games that support it run
    /// their post-deserialisation step before gameplay initialises with them.
    /// </summary>
    public void ReloadGame(IBaseGame<TGame,TPlayer, TStatistics> game)
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Stop("Theme");
        MonoBehaviourSingleton<SoundManager>.Instance.StartPlayingGameMusic();
        LoadingBlockerManager.Instance.HideBlock();
        zfTransitionQueueManager.Instance.Play("ToLoadingScreen", () =>
        {
            CurrentTestHolder.RequestedGameId = game.Id;
            if (game is IDeserialisingGame<TGame,TPlayer, TStatistics>)
            {
                ((IDeserialisingGame<TGame,TPlayer, TStatistics>)game).Deserialised();
            }
            
            MonoBehaviourSingleton<GameplayManager>.Instance.Init(game);
        });
    }

    public void RemoveGameFromList(Guid gameId)
    {
        OnlinePlayManagerBase<TGame,TPlayer, TStatistics>.Instance.RemoveGame(gameId);
    }
    public void QuitClicked()
    {
        Application.Quit();
    }

    /// <summary>
    /// Keeps NewGameButton's current interactable state instead of forcing it off, and hands
    /// controller focus to the new-game manager.
    /// </summary>
    public void PlayClicked()
    {
        Tab = MenuTab.NewGame1;
        if (InputTypeHelper.Controller)
        {
            NewGameManager.Instance.SetFocus();
        }
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        // New game sits on the right side, so the right highlight moves to its button and fades in
        // while the left one fades out.
        Go.to(RightFocus, 0.5f, new GoTweenConfig().position(this.NewGameButton.transform.position));
        Go.to(RightFocus.GetComponent<CanvasGroup>(), 0.5f, new GoTweenConfig().floatProp("alpha", 1));
        Go.to(LeftFocus.GetComponent<CanvasGroup>(), 0.5f, new GoTweenConfig().floatProp("alpha", 0));
        var newGameActive = NewGameButton.interactable;
        SetButtonsInteractable(true, true, newGameActive);
        zfTransitionQueueManager.Instance.Play("MenuToPlay");
    }

    /// <summary>
    /// Clears the running-games list and disables only the running button. The returned promise
    /// resolves once the transition ends and the list coroutine has started, not when it finishes.
    /// </summary>
    public Promise RunningClicked(Guid focusid)
    {
        Tab = MenuTab.RunningGames;
        OnlinePlayManagerBase<TGame,TPlayer, TStatistics>.Instance.Clear();
        var def = new Deferred();
        Go.to(RightFocus, 0.5f, new GoTweenConfig().position(this.RunningGameButton.transform.position));
        Go.to(RightFocus.GetComponent<CanvasGroup>(), 0.5f, new GoTweenConfig().floatProp("alpha", 1));
        Go.to(LeftFocus.GetComponent<CanvasGroup>(), 0.5f, new GoTweenConfig().floatProp("alpha", 0));
        SetButtonsInteractable(true, true, true, false);
        ProfileButton.interactable = true;
        zfTransitionQueueManager.Instance.Play("MenuToRunning", () =>
        {
            StartCoroutine(OnlinePlayManagerBase<TGame,TPlayer, TStatistics>.Instance.Init(focusid));
            def.Resolve();
        });
        return def.Promise();
    }
    /// <summary>
    /// Button handler: plays the click and passes Guid.Empty as the focus id, discarding the
    /// promise.
    /// </summary>
    public void RunningClicked()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        RunningClicked(Guid.Empty);
    }
    /// <summary>
    /// RunningClicked makes RunningGameButton non-interactable and the other tab handlers re-enable
    /// it by default, so updates are forwarded only while the running-games tab is showing.
    /// </summary>
    public void UpdateGame(Guid gameid)
    {
        if (RunningGameButton.interactable)
            return;
        OnlinePlayManagerBase<TGame,TPlayer, TStatistics>.Instance.UpdateGame(gameid);
    }

    /// <summary>
    /// Behind the parental lock when enabled, the lock manager receives the action to run;
    /// otherwise it runs at once, the same gate used by messages, more games and options.
    /// </summary>
    public void ProfileClicked()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");

        var profileCheck = new Action(() => { GoToProfile(); });
        if (ParameterHolder.Instance.UseParentalLock && ParameterHolder.Instance.ParentalLockOn)
        {
            ParentalLockManager.Instance.Init(profileCheck);
        }
        else
        {
            profileCheck();
        }
    }

    /// <summary>
    /// Tab is set and the profile cleared before the network check, so a failed check leaves Tab as
    /// Profile and returns an already rejected promise.
    /// </summary>
    public Promise GoToProfile()
    {
        Tab = MenuTab.Profile;
        if (InputTypeHelper.Controller)
        {
            SelectFirstElement();
        }
        ProfileManagerBase.Instance.Clear();
        var def = new Deferred();
        if (!CheckNetworkConnection())
        {
            def.Reject();
            return def.Promise();
        }
        Go.to(LeftFocus, 0.5f, new GoTweenConfig().position(this.ProfileButton.transform.position));
        Go.to(RightFocus.GetComponent<CanvasGroup>(), 0.5f, new GoTweenConfig().floatProp("alpha", 0));
        Go.to(LeftFocus.GetComponent<CanvasGroup>(), 0.5f, new GoTweenConfig().floatProp("alpha", 1));
        SetButtonsInteractable(true, true, true, true);
        // The login blocker is shown here but not hidden in this method; the promise settles with
        // the result of loading the own profile after the profile transition.
        LoadingBlockerManager.Instance.ShowBlock(ScriptLocalization.Get("Login"));
        ProfileManagerBase.Instance.MenuToProfile(() =>
        {
            ProfileManagerBase.Instance.LoadOwnProfile().Done(() =>
            {
                def.Resolve();
            }).Fail(() =>
            {
                def.Reject();
            });
        });
        return def.Promise();
    }

    public void MessagesClicked()
    {
        Tab = MenuTab.Messages;
        if (InputTypeHelper.Controller)
        {
            SelectFirstElement();
        }
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        // Clears the threads before the network check, so the list is empty even when the check
        // fails. A login failure falls back to the new-game tab, and a message-load failure falls
        // back to the profile tab.
        var messagesCheck = new Action(() =>
        {
            ChatThreadsManager.Instance.Clear();
            if (!CheckNetworkConnection())
            {
                return;
            }
            NewChatMessageIndicator.SetActive(false);
            TopPanelManager.Instance.UpdateMessageImage(false);
            Go.to(LeftFocus, 0.5f, new GoTweenConfig().position(this.MessagesButton.transform.position));
            Go.to(RightFocus.GetComponent<CanvasGroup>(), 0.5f, new GoTweenConfig().floatProp("alpha", 0));
            Go.to(LeftFocus.GetComponent<CanvasGroup>(), 0.5f, new GoTweenConfig().floatProp("alpha", 1));
            SetButtonsInteractable(false, true, true, true);
            LoadingBlockerManager.Instance.ShowBlock(ScriptLocalization.Get("Login"));
            zfTransitionQueueManager.Instance.Play("MenuToMessages", () =>
            {
                garvoVoIdentityManager.Instance.RegisterOrLogin().Done(() =>
                {
                   ChatThreadsManager.Instance.LoadMyMessages().Fail(() =>
                   {
                       ProfileClicked();
                   });
                }).Fail(() =>
                {
                    PlayClicked();
                });
            });
        });
        if (ParameterHolder.Instance.UseParentalLock && ParameterHolder.Instance.ParentalLockOn)
        {
            ParentalLockManager.Instance.Init(messagesCheck);
        }
        else
        {
            messagesCheck();
        }
    }

    public void MoreGamesClicked()
    {
        Tab = MenuTab.MoreGames;
        if (InputTypeHelper.Controller)
        {
            SelectFirstElement();
        }
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        var moreGamesCheck = new Action(() =>
        {
            NewGameIndicator.SetActive(false);
            // Storing the current version keeps the new-games indicator hidden on later loads
            // until the version rises.
            PPrefs.SetInt("NewGamesVersion", ParameterHolder.Instance.NewGamesVersion);
            Go.to(LeftFocus, 0.5f, new GoTweenConfig().position(this.MoreGamesButton.transform.position));
            Go.to(RightFocus.GetComponent<CanvasGroup>(), 0.5f, new GoTweenConfig().floatProp("alpha", 0));
            Go.to(LeftFocus.GetComponent<CanvasGroup>(), 0.5f, new GoTweenConfig().floatProp("alpha", 1));
            SetButtonsInteractable(true, true, true, true, true, true, true, false);
            zfTransitionQueueManager.Instance.Play("MenuToMoreGames");
        });
        if (ParameterHolder.Instance.UseParentalLock && ParameterHolder.Instance.ParentalLockOn)
        {
            ParentalLockManager.Instance.Init(moreGamesCheck);
        }
        else
        {
            moreGamesCheck();
        }
    }
    /// <summary>
    /// Opens the cross-promotion popup directly, without moving the focus highlights, changing
    /// button states or playing a transition. Each open sends the analytics event, when its manager
    /// exists, under a new random id.
    /// </summary>
    public void AsmodeeMoreGamesClicked()
    {
        Tab = MenuTab.AsmodeeMoreGames;
        if (InputTypeHelper.Controller)
        {
            SelectFirstElement();
        }
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        Guid gameId = Guid.NewGuid();
        if (AmplitudeManager.Instance != null)
        {
            AmplitudeManager.Instance.SendAmplitudeEvent(new Crosspromo_Opened(gameId.ToString(),
                "3.0.1",
                "more_games",
                "false"));
        }
        CrossPromoView.Instance.ShowMoreGamesPopup();
    }

    public void DLCClicked()
    {
        Tab = MenuTab.DLC;
        if (InputTypeHelper.Controller)
        {
            SelectFirstElement();
        }
        // Storing the current DLC version keeps the indicator off on later loads until that
        // version rises.
        NewDLCIndicator.SetActive(false);
        PPrefs.SetInt("DLCVersion", ParameterHolder.Instance.DLCVersion);
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        Go.to(RightFocus, 0.5f, new GoTweenConfig().position(this.DLCButton.transform.position));
        Go.to(LeftFocus.GetComponent<CanvasGroup>(), 0.5f, new GoTweenConfig().floatProp("alpha", 0));
        Go.to(RightFocus.GetComponent<CanvasGroup>(), 0.5f, new GoTweenConfig().floatProp("alpha", 1));
        SetButtonsInteractable(true, true, true, true, true, true, true, true, false);
        // The DLC manager initialises only after the transition completes.
        zfTransitionQueueManager.Instance.Play("MenuToDLC", () => { DLCManagerBase<TGame,TPlayer, TStatistics>.Instance.Init(); });
    }

    public void OptionsClicked()
    {
        Tab = MenuTab.Options;
        if (InputTypeHelper.Controller)
        {
            SelectFirstElement();
        }
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        var optionsCheck = new Action(() =>
        {
            Go.to(RightFocus, 0.5f, new GoTweenConfig().position(this.OptionsButton.transform.position));
            Go.to(RightFocus.GetComponent<CanvasGroup>(), 0.5f, new GoTweenConfig().floatProp("alpha", 1));
            Go.to(LeftFocus.GetComponent<CanvasGroup>(), 0.5f, new GoTweenConfig().floatProp("alpha", 0));
            // Positional flags: five trues and then false disable only the options button.
            SetButtonsInteractable(true, true, true, true, true, false);
            zfTransitionQueueManager.Instance.Play("MenuToOptions");
        });
        if (ParameterHolder.Instance.UseParentalLock && ParameterHolder.Instance.ParentalLockOn)
        {
            ParentalLockManager.Instance.Init(optionsCheck);
        }
        else
        {
            optionsCheck();
        }
    }

    public void TutorialClicked()
    {
        Tab = MenuTab.Tutorial;
        if (InputTypeHelper.Controller)
        {
            SelectFirstElement();
        }
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        // The tutorial menu initialises before its transition plays, not in the transition
        // callback.
        InitializeTutorial();
        Go.to(RightFocus, 0.5f, new GoTweenConfig().position(this.TutorialButton.transform.position));
        Go.to(RightFocus.GetComponent<CanvasGroup>(), 0.5f, new GoTweenConfig().floatProp("alpha", 1));
        Go.to(LeftFocus.GetComponent<CanvasGroup>(), 0.5f, new GoTweenConfig().floatProp("alpha", 0));
        SetButtonsInteractable(true, true, true, true, false);
        zfTransitionQueueManager.Instance.Play("MenuToTutorial");
    }

    public void InitializeTutorial()
    {
        TutorialMenuManager.Instance.Init();
    }

    public void CreditsClicked()
    {
        Tab = MenuTab.Credits;
        if (InputTypeHelper.Controller)
        {
            SelectFirstElement();
        }
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        Go.to(RightFocus, 0.5f, new GoTweenConfig().position(this.CreditsButton.transform.position));
        Go.to(RightFocus.GetComponent<CanvasGroup>(), 0.5f, new GoTweenConfig().floatProp("alpha", 1));
        Go.to(LeftFocus.GetComponent<CanvasGroup>(), 0.5f, new GoTweenConfig().floatProp("alpha", 0));
        SetButtonsInteractable(true, true, true, true, true, true, false);
        // The credits begin scrolling before the transition plays.
        AutoScroll.Instance.StartScrolling();
        zfTransitionQueueManager.Instance.Play("MenuToCredits");
    }

    /// <summary>
    /// Every flag defaults to true, so callers pass false only for the button of the tab being
    /// opened. The more-games and DLC buttons may be absent, and the credits sound is on exactly
    /// when credits is false.
    /// </summary>
    void SetButtonsInteractable(bool messages = true, bool profile = true, bool newgame = true, bool runninggame = true, bool tutorial = true, bool options = true, bool credits = true, bool moregames = true, bool dlc = true)
    {
        this.MessagesButton.interactable = messages;
        this.ProfileButton.interactable = profile;
        this.NewGameButton.interactable = newgame;
        this.RunningGameButton.interactable = runninggame;
        this.TutorialButton.interactable = tutorial;
        this.OptionsButton.interactable = options;
        this.CreditsButton.interactable = credits;
        if (this.MoreGamesButton != null)
            this.MoreGamesButton.interactable = moregames;

        if (this.DLCButton != null)
            this.DLCButton.interactable = dlc;
        SoundManager.Instance.ToggleCreditsSound(!credits);
    }

    /// <summary>
    /// Does nothing unless overridden; the tab handlers call it only when a controller is the input
    /// type.
    /// </summary>
    public virtual void SelectFirstElement()
    {
    }
    
    /// <summary>
    /// stripped is true for the online custom-game request and false for local play.
    /// </summary>
    protected abstract IAdditionalGameData CreateAdditionalGameData(bool stripped);

    /// <summary>
    /// Called for local games before they start, and for online custom games only after the server
    /// returns a game id.
    /// </summary>
    protected abstract void LocalOrCustomGameStartedAnalytics(IAdditionalGameData addData, GameType gameType);
}
