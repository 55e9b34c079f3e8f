/*
 * Base for the in-game screen singleton, a partial class. It covers the pause menu and chat panel
 * tweens, leaving a match, surrendering, small profile popups and analytics events for match start
 * and stop. Methods read the current game through the GameHolderBase singleton and act through
 * other singletons for messages, transitions, sound and replay. ToMainMenuClicked and
 * ToRunningGamesClicked set End_Reason, close the menu, send the stop event and ask the message
 * manager to return. EndGame tears the match down behind a transition and clears CurrentGameGuid.
 * OnApplicationFocus uses that cleared id to skip saving.
 */
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.Mechanics.ELO_Rating;
using garvoVo.BaseLogic.Profile;
using garvoVo.Logic.INS.AI;
using garvoVo.Logic.INS.Model;
using Promises;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NordadexDigital.Common.Plugin.Utils.Extensions;
using Assets.Scripts.Bridges;
using Assets.Scripts.AIBehaveRuntime;
using Assets.Scripts.Shared;
using Assets._GarvoVoSharedScripts.Amplitude;
using Assets._GarvoVoSharedScripts.Amplitude.Events;
using _GarvoVoLibs;

public abstract partial class IMainGameScreenManagerBase<T,TGame, TPlayer, TStatistics> : zfMonoBehaviourSingleton<T>, IIMainGameScreenManagerBase 
	where T : MonoBehaviour
	where TGame : class, IBaseGame<TGame, TPlayer, TStatistics>
	where TPlayer : IBasePlayer<TPlayer, TStatistics>
    where TStatistics : IGameStatistics
{
    /// <summary>
    /// Played by EnterMenu and ExitMenu with the "Enter" and "Exit" transitions.
    /// </summary>
    public zfUGUITweener MenuTweener;
    /// <summary>
    /// Toggled by ToMenuView and reset to false by every path that leaves or surrenders.
    /// </summary>
    public bool menuShown;
    /// <summary>
    /// Set to false whenever the pause menu opens.
    /// </summary>
    public bool chatShown;
    public zfUGUITweener ChatTweener;
    public Toggle GameFxToggle;
    public Toggle GameMusicToggle;
    /// <summary>
    /// Reason reported in Match_Stop; set here to "quit" or "resign".
    /// </summary>
    public string End_Reason;
    /// <summary>
    /// OnApplicationQuit saves the local game only when this is non-null.
    /// </summary>
    public TGame LastStadium { get; set; }
	/// <summary>
	/// When true, SurrenderClicked skips the confirmation popup.
	/// </summary>
	public bool Reloading { get; set; }
    public bool SkipAnimations { get; set; }
    public bool InTutorial { get; set; }
	public int Tutorial { get; set; }
	/// <summary>
	/// Formatted as two digits in the tutorial step id sent when quitting a tutorial.
	/// </summary>
	public int TutorialStep { get; set; }
    public bool TutorialDone { get; set; }
    public float TimeInSession { get; set; }

    /// <summary>
    /// Saves the game if it is local, hides the yes/no panel and destroys every child of the
    /// movement layer, then plays ToLoadingScreen. Its callback stops sounds, clears AI instances,
    /// unlocks queued achievements, empties CurrentGameGuid and the message queues, then plays
    /// ExitSideBars. toRunning false calls FullyLoaded(true); true calls FullyLoaded(false) and
    /// then opens the running-games view.
    /// </summary>
    public void EndGame(bool toRunning)
    {
        if (zfMonoBehaviourSingleton<AmplitudeManager>.Instance != null)
        {
            zfMonoBehaviourSingleton<AmplitudeManager>.Instance.InGame = false;
        }


        // A save happens only when a current game with data exists and the holder marks it as
        // local.
        if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData() != null)
        {
            if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data != null)
            {
                var game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;
                if (game != null)
                {
                    if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[game.Id].IsLocal)
                    {
                        SaveLocalGame();
                    }
                }
            }
        }

        zfMonoBehaviourSingleton<YesNoActionPanelManager>._.Hide();

        // Children are gathered into a list first and destroyed afterwards, so destruction happens
        // outside the loop over the transform.
        var destroyGameObjects = new List<GameObject>();
        foreach (Transform child in zfMonoBehaviourSingleton<MovementLayerManager>._.transform)
        {
            destroyGameObjects.Add(child.gameObject);
        }
        foreach (GameObject go in destroyGameObjects)
        {
            GameObject.Destroy(go);
        }

        zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ToLoadingScreen", () =>
        {
            MonoBehaviourSingleton<SoundManager>.Instance.StopAllSounds();
            zfMonoBehaviourSingleton<AIHolderBase<IAIObject<IINSAI, Game>, IINSAI, Game>>._.ClearAIInstances();
            zfMonoBehaviourSingleton<AchievementsManager>.Instance.UnlockQueuedAchievements(true, true);
            // Guid.Empty marks that no game is active; OnApplicationFocus checks this and then
            // skips saving.
            zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.CurrentGameGuid = Guid.Empty;
            zfMonoBehaviourSingleton<MessageManager>._.EmptyQueues();
            if (!toRunning)
            {
                MonoBehaviourSingleton<SoundManager>.Instance.StopPlayingGameMusic();
                zfMonoBehaviourSingleton<MenuBackroundSingleton>.Instance.gameObject.SetActive(true);
                zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ExitSideBars", () =>
                {
                    zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.FullyLoaded(true);
                });
            }
            else
            {
                MonoBehaviourSingleton<SoundManager>.Instance.StopPlayingGameMusic();
                zfMonoBehaviourSingleton<MenuBackroundSingleton>.Instance.gameObject.SetActive(true);
                zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ExitSideBars", () =>
                {
                    zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.FullyLoaded(false);
                    zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.RunningClicked();
                });
            }
            // Called after the ExitSideBars Play call returns, not inside its callback.
            Cleanup();
        });
    }

    /// <summary>
    /// Hook for subclasses; empty here and run at the end of EndGame's loading-screen callback.
    /// </summary>
    public virtual void Cleanup()
    {

    }

    /// <summary>
    /// Builds a Match_Start event for the current game. It counts AI and human players, lists the
    /// AI difficulties, decides whether the match is timed, and labels it as created, matchmaking,
    /// an invite or a resume.
    /// </summary>
    protected void SendMatchStartToAmplitude()
    {
        if (zfMonoBehaviourSingleton<AmplitudeManager>.Instance != null)
        {
            var game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;
            var gameData = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();


            // Gives, for example, "Tuto_2" in tutorial 2, and "not_applicable" outside tutorials.
            string tutoratiolInfo = "not_applicable";
            if (InTutorial)
            {
                tutoratiolInfo = "Tuto_" + Tutorial;
            }

            int numberAIs = 0;
            int numberHumans = 0;

            // Here every IsAI player counts as AI, while the stop event counts AI-flagged local
            // players as humans.
            foreach (var p in game.Players)
            {
                if (p.Value.IsAI)
                {
                    numberAIs++;
                }
                else
                {
                    numberHumans++;
                }
            }

            string game_result = "null";
            if (game.MetaGameInfos.WinnerId != Guid.Empty)
            {
                if (gameData.LocalPlayers.Contains(game.MetaGameInfos.WinnerId))
                {
                    game_result = "victory";
                }
                else
                {
                    game_result = "defeat";
                }
            }

            // Difficulty is read from the name. A name containing the Easy AI name gives "easy";
            // otherwise one containing the Medium name gives "medium"; anything else gives "hard".
            // Example: an easy and a hard AI give "easy,hard," before trimming.
            string aiConfig = string.Empty;
            foreach (var p in game.Players.Values)
            {
                if (p.IsAI)
                {
                    if (p.Name.Contains(zfMonoBehaviourSingleton<ParameterHolder>.Instance.AINames[(int)Difficulty.Easy]))
                    {
                        aiConfig += "easy,";
                    }
                    else if (p.Name.Contains(zfMonoBehaviourSingleton<ParameterHolder>.Instance.AINames[(int)Difficulty.Medium]))
                    {
                        aiConfig += "medium,";
                    }
                    else
                    {
                        aiConfig += "hard,";
                    }
                }
            }
            // No AI players gives "not_applicable"; otherwise the trailing comma is cut, so
            // "easy,hard," becomes "easy,hard".
            if (aiConfig.Length == 0)
            {
                aiConfig = "not_applicable";
            }
            else
            {
                aiConfig = aiConfig.Remove(aiConfig.Length - 1); // remove last ','
            }

            // Timed only when AdditionalTimePerTurn is at least one hour; 30 minutes gives
            // TotalHours 0.5, so timed is false.
            bool timed = true;

            if (game.MetaGameInfos.AdditionalTimePerTurn.TotalHours < 1)
            {
                timed = false;
            }

            string matchState = "resume";

            // A game with no turn steps, or whose first step has no actions, counts as new and its
            // type picks the state. Any other type stays "resume".
            if (game.TurnSteps == null || game.TurnSteps.Count == 0 || game.TurnSteps[0].Actions.Count == 0)
            {
                if (game.MetaGameInfos.GameType == GameType.Local)
                {
                    matchState = "create";
                }
                else if (game.MetaGameInfos.GameType == GameType.Quick)
                {
                    matchState = "matchmaking";
                }
                else if (game.MetaGameInfos.GameType == GameType.Invitational)
                {
                    // The first key of Players is compared with this device's identity id: a match
                    // means the invite was sent, otherwise it was received.
                    if (game.Players.Keys.First() == zfMonoBehaviourSingleton<garvoVoIdentityManager>.Instance.garvoVoId)
                    {
                        matchState = "inviteSent";
                    }
                    else
                    {
                        matchState = "inviteReceived";
                    }
                }
            }

            // Tutorials always report "create", overriding the state chosen above.
            if (InTutorial)
            {
                matchState = "create";
            }

            if (zfMonoBehaviourSingleton<AmplitudeManager>.Instance != null)
            {
                // The online flag is true for any type but Local and Tutorial. The invitational
                // and quick flags test the type, and every value is sent as a string.
                zfMonoBehaviourSingleton<AmplitudeManager>.Instance.SendAmplitudeEvent(new Match_Start(game.Id.ToString(), game.MetaGameInfos.GameType.ToString(), tutoratiolInfo, "null", numberHumans.ToString(), numberAIs.ToString(), matchState, aiConfig,
                    (game.MetaGameInfos.GameType != GameType.Local && !(game.MetaGameInfos.GameType == GameType.Tutorial)).ToString(), InTutorial.ToString(), timed.ToString(), (game.MetaGameInfos.GameType == GameType.Invitational).ToString(), (game.MetaGameInfos.GameType == GameType.Quick).ToString()));
            }
        }
    }


    /// <summary>
    /// Sends Match_Stop with End_Reason, the result seen from the local players, the round index
    /// and the best local score. An unfinished tutorial first sends a Tutorial_Step "quit" event.
    /// </summary>
    public void SendMatchStopToAmplitude()
    {

        if (zfMonoBehaviourSingleton<AmplitudeManager>.Instance != null)
        {
            var game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;
            var gameData = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();

            string tutoratiolInfo = "not_applicable";
            if (InTutorial)
            {
                if (!TutorialDone)
                {
                    // Tutorial 1 at step 5 gives "105", so the step name is "Tutorial_105".
                    string tutoratiol = Tutorial.ToString() + TutorialStep.ToString("00");
                    zfMonoBehaviourSingleton<AmplitudeManager>.Instance.SendAmplitudeEvent(new Tutorial_Step("Tutorial_" + tutoratiol, tutoratiol, "quit", "false"));
                }
                tutoratiolInfo = "Tuto_" + Tutorial;
            }


            int numberAIs = 0;
            int numberHumans = 0;

            foreach (var p in game.Players)
            {
                // An AI-flagged player still listed in LocalPlayers counts as human here and is
                // left out of aiConfig below.
                if (p.Value.IsAI && !gameData.LocalPlayers.Contains(p.Key))
                {
                    numberAIs++;
                }
                else
                {
                    numberHumans++;
                }
            }

            // "victory" when the winner is a local player, "defeat" for any other winner, and
            // "null" while WinnerId is empty.
            string game_result = "null";
            if (game.MetaGameInfos.WinnerId != Guid.Empty)
            {
                if (gameData.LocalPlayers.Contains(game.MetaGameInfos.WinnerId))
                {
                    game_result = "victory";
                }
                else
                {
                    game_result = "defeat";
                }
            }

            string aiConfig = string.Empty;
            foreach (var p in game.Players.Values)
            {
                if (p.IsAI && !gameData.LocalPlayers.Contains(p.Id))
                {
                    if (p.Name.Contains(zfMonoBehaviourSingleton<ParameterHolder>.Instance.AINames[(int)Difficulty.Easy]))
                    {
                        aiConfig += "easy,";
                    }
                    else if (p.Name.Contains(zfMonoBehaviourSingleton<ParameterHolder>.Instance.AINames[(int)Difficulty.Medium]))
                    {
                        aiConfig += "medium,";
                    }
                    else
                    {
                        aiConfig += "hard,";
                    }
                }
            }
            if (aiConfig.Length == 0)
            {
                aiConfig = "not_applicable";
            }
            else
            {
                aiConfig = aiConfig.Remove(aiConfig.Length - 1); // remove last ','
            }

            bool timed = true;

            if (game.MetaGameInfos.AdditionalTimePerTurn.TotalHours < 1)
            {
                timed = false;
            }

            // Highest local score, starting from 0, so having no local players or only negative
            // scores both give 0.
            float maxscore = 0;
            if (gameData.LocalPlayers.Count > 0)
            {
                foreach (var localplayerid in gameData.LocalPlayers)
                {
                    if (game.Players[localplayerid].Score > maxscore)
                    {
                        maxscore = game.Players[localplayerid].Score;
                    }
                }
            }

            if (zfMonoBehaviourSingleton<AmplitudeManager>.Instance != null)
            {
                zfMonoBehaviourSingleton<AmplitudeManager>.Instance.SendAmplitudeEvent(new Match_Stop(game.MetaGameInfos.GameType.ToString(), tutoratiolInfo, "null", numberHumans.ToString(), numberAIs.ToString(), End_Reason, game_result, aiConfig,
                    (game.MetaGameInfos.GameType != GameType.Local && !(game.MetaGameInfos.GameType == GameType.Tutorial)).ToString(), InTutorial.ToString(), timed.ToString(), (game.MetaGameInfos.GameType == GameType.Invitational).ToString(), (game.MetaGameInfos.GameType == GameType.Quick).ToString(), (game.CurrentRoundIndex).ToString(), maxscore.ToString()));
            }
        }

    }
    /// <summary>
    /// Leaves the match for the running-games list. It closes the menu, stops replay, sends the
    /// stop event, then calls RequestBackToMenu(true) and shows the wide-screen menu overlay.
    /// </summary>
    public void ToRunningGamesClicked()
    {
        // Only an empty reason becomes "quit", so a "resign" set by SurrenderClicked is kept. A
        // null reason is not replaced either.
        if (End_Reason == string.Empty)
        {
            End_Reason = "quit";
        }
        ExitMenu();
        menuShown = false;
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        zfMonoBehaviourSingleton<ReplayManager>.Instance.Playing = false;
        zfMonoBehaviourSingleton<ReplayManager>.Instance.ToggleControls(false);
        SendMatchStopToAmplitude();
        zfMonoBehaviourSingleton<MessageManager>.Instance.RequestBackToMenu(true);

        // Instance is checked first since the controller may not exist; the overlay is shown only
        // on wide screens.
        if (zfMonoBehaviourSingleton<WideScreenScaleController>.Instance != null)
        {
            if (zfMonoBehaviourSingleton<WideScreenScaleController>._.IsWideScreen)
            {
                zfMonoBehaviourSingleton<WideScreenScaleController>._.ShowMenuOverlay(true);
            }
        }
    }

    /// <summary>
    /// Same sequence as ToRunningGamesClicked, except it calls RequestBackToMenu(false).
    /// </summary>
    public void ToMainMenuClicked()
    {
        if (End_Reason == string.Empty)
        {
            End_Reason = "quit";
        }
        ExitMenu();
        menuShown = false;
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        zfMonoBehaviourSingleton<ReplayManager>.Instance.Playing = false;
        zfMonoBehaviourSingleton<ReplayManager>.Instance.ToggleControls(false);
        SendMatchStopToAmplitude();
        zfMonoBehaviourSingleton<MessageManager>.Instance.RequestBackToMenu(false);

        if (zfMonoBehaviourSingleton<WideScreenScaleController>.Instance!=null)
        {
            if (zfMonoBehaviourSingleton<WideScreenScaleController>._.IsWideScreen)
            {
                zfMonoBehaviourSingleton<WideScreenScaleController>._.ShowMenuOverlay(true);
            }
        }
    }
    
    /// <summary>
    /// Asks for confirmation through a localized yes/no popup. On yes it picks the surrendering
    /// player and requests a surrender for the current game; on no nothing happens.
    /// </summary>
    public void SurrenderClicked()
    {
        // While reloading or in a tutorial there is no popup: the match is left at once with
        // reason "resign".
        if (Reloading || InTutorial)
        {
            End_Reason = "resign";
            ToMainMenuClicked();
            return;
        }

        zfMonoBehaviourSingleton<YesNoActionPanelManager>.Instance.Init(I2.Loc.ScriptLocalization.Get("Surrender Popup"), () =>
        {
            Guid playerId = Guid.Empty;
            var game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
            // In local games, if an AI is awaited, the first local player surrenders, or the first
            // sorted player if there are none. Otherwise the awaited player surrenders, or the
            // first sorted player when nobody is awaited. Example: awaiting human B makes B
            // surrender.
            if (game.IsLocal)
            {
                if (game.Data.AwaitingInputFromPlayers.Count > 0 && game.AiPlayers.Contains(game.Data.AwaitingInputFromPlayers[0]))
                {
                    if (game.LocalPlayers.Count > 0)
                    {
                        playerId = game.LocalPlayers[0];
                    }
                    else
                    {
                        playerId = game.Data.PlayerGuidsSorted[0];
                    }
                }
                else
                {
                    if (game.Data.AwaitingInputFromPlayers.Count > 0)
                    {
                        playerId = game.Data.AwaitingInputFromPlayers[0];
                    }
                    else
                    {
                        playerId = game.Data.PlayerGuidsSorted[0];
                    }
                }
            }
            else
            {
                // Online games use the first local player; with none the callback only logs and
                // returns, leaving the menu open.
                if (game.LocalPlayers.Count > 0)
                {
                    playerId = game.LocalPlayers[0];
                }
                else
                {
                    Db.Log("Dont know who is surrendering");
                    return;
                }
            }
            ExitMenu();
            menuShown = false;
            End_Reason = "resign";
            zfMonoBehaviourSingleton<MessageManager>.Instance.ClearQueues();
            zfMonoBehaviourSingleton<MessageManager>.Instance.RequestSurrenderAction(playerId, zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.CurrentGameGuid);
        }, () =>
        {


        }, false, false, false, false);
    }
    /// <summary>
    /// playerindex indexes PlayerGuidsSorted. Online games fetch the account's friend list before
    /// opening the popup. Local games open it at once, with the AI flag taken from AiPlayers and no
    /// friend buttons.
    /// </summary>
    public void ShowSmallProfile(int playerindex)
    {
        var game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
        var playerid = game.Data.PlayerGuidsSorted[playerindex];
        var player = game.Data.Players[playerid];
        bool isown = game.LocalPlayers.Contains(playerid);
        if (game.Data.MetaGameInfos.GameType != GameType.Local)
        {
            Guid userId = zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id;

            zfMonoBehaviourSingleton<ProfileRepo>.Instance.Friends(userId).Done(infos =>
            {
                FriendInfo status;
                // TryGetValue leaves status null when the player is not in the map. Both flags
                // test that null.
                infos.TryGetValue(player.Id, out status);
                // The friend button shows for a player with no friend entry who is not the user.
                // Accept/reject shows when an entry exists that the user has not accepted.
                var showfriendbutton = status == null && player.Id != zfMonoBehaviourSingleton<ProfileManagerBase>.Instance.myID;
                var showAcceptRejectFriend = !showfriendbutton && status != null && !status.AcceptedSelf;
                zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("EnterSmallProfile", () =>
                {
                    zfMonoBehaviourSingleton<SmallProfileManager>.Instance.Init(false, false, player.Id, player.Name, player.ImageUrl, isown, showfriendbutton, showAcceptRejectFriend);
                });
            });
        }
        else
        {
            zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("EnterSmallProfile", () =>
            {
                zfMonoBehaviourSingleton<SmallProfileManager>.Instance.Init(game.AiPlayers.Contains(playerid), true, player.Id, player.Name, player.ImageUrl, true, false, false);
            });
        }
    }


    /// <summary>
    /// Unity calls this on focus changes. On losing focus while a game is active, the local game is
    /// saved.
    /// </summary>
    public void OnApplicationFocus(bool focusStatus)
    {
        Db.Log("Focus changed. Focusstatus: " + focusStatus);

        if (!focusStatus)
        {
            if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance != null)
            {
                if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.CurrentGameGuid != Guid.Empty)
                {
                    SaveLocalGame();
                }
            }
        }
    }


    /// <summary>
    /// Toggles the pause menu. Opening it also plays the chat exit transition and marks chat
    /// hidden; closing it leaves chat as it is.
    /// </summary>
    public void ToMenuView()
    {

        if (!menuShown)
        {
            EnterMenu();
            menuShown = true;

            ChatTweener.StartTransition("Exit", null);
            chatShown = false;
            zfMonoBehaviourSingleton<GameChatManager>._.Shown = false;
        }
        else
        {
            ExitMenu();
            menuShown = false;
        }
    }


    /// <summary>
    /// Virtual; the default plays MenuTweener's "Enter" transition.
    /// </summary>
    public virtual void EnterMenu()
    {
        MenuTweener.StartTransition("Enter");
    }

    public virtual void ExitMenu()
    {
        MenuTweener.StartTransition("Exit");
    }


    /// <summary>
    /// Context-menu action that writes the current game as JSON to "/debuggames/&lt;UTC
    /// ticks&gt;_&lt;game id&gt;.gam". The tick prefix keeps repeated dumps of one game apart.
    /// </summary>
    [ContextMenu("SaveJsonOfGame")]
    public void SaveJsonOfGame()
    {
        var json = Assets._GarvoVoLibs.Net.JsonHelper.Serialize(zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data);
        string fileName = DateTime.UtcNow.Ticks + "_" + zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data.Id + ".gam";
        string folderName = "/debuggames";
        UnifiedIO.Directory.Create(folderName);
        UnifiedIO.File.WriteText(folderName + "/" + fileName, json);
    }


    /// <summary>
    /// Unity calls this before quitting; the local game is saved only if LastStadium has been set.
    /// </summary>
    public void OnApplicationQuit()
    {
        if (LastStadium != null)
        {
            SaveLocalGame();
        }
    }

}
