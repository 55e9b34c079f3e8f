/*
 * Drives the in-game HUD for one match. When a game is shown, it resets the screen and every
 * board-related manager. On each state change it rebuilds up to four player panels around the
 * selected player, picks whose board is visible, and hides the switch behind two sliding leaf
 * panels. InitGameScreen must run first: it leaves the leaves closed and sets ForceReload, so the
 * next UpdateHUDInfos refreshes all shared content. UpdateHUDInfos stores its promise in
 * boardSwitchPromise, so SetFocusPlayer can queue a focus change behind a switch that is still
 * running. Update maps desktop key bindings onto the same handlers as the on-screen buttons, and
 * the button handlers keep the chat and menu overlays from being open together.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using garvoVo.Logic.INS.Model;
using garvoVo.Logic.INS.Controller;

/// <summary>
/// The Unity component that owns the match HUD. The scene instance starts active and is hidden on
/// its first Update, then InitGameScreen shows it again and Cleanup hides it.
/// </summary>
internal class MainGameScreenManager : IMainGameScreenManagerBase<MainGameScreenManager, Game, Player, Statistics>
{
    /// <summary>
    /// Panels in display order: slot 0 holds the selected player and later slots follow in turn
    /// order. UpdateHUDInfos indexes slots 0 to 3, so the array needs at least four entries.
    /// </summary>
    public PlayerInfo[] PlayerInfos;
    public BoardGO Board;
    public PlayerPathGO PlayerPath;
    public AnimalsManager Animals;
    public BagGO Bag;
    public Transform AnimationPlane;
    public Transform DragPlane;
    public Transform FloatingBoardPlane;
    public ActivePlayerMarkerGO ActivePlayerMarker;
    public ScoreboardGO Scoreboard;
    public LeafManager LeafManager;
    public BootGO[] boots;
    public Button UndoButton;
    public Button ChatButton;
    public Button ScoreboardButton;
    /// <summary>
    /// Player whose board the user asked to see. Guid.Empty means no explicit choice, and
    /// InitGameScreen and RevertToLastStadium reset it to that.
    /// </summary>
    public System.Guid FocusPlayer;
    /// <summary>
    /// Set by InitGameScreen so the next UpdateHUDInfos closes the leaves and refreshes path,
    /// animal and treasure content even without a new turn. That update clears it when its delayed
    /// step runs.
    /// </summary>
    public bool ForceReload;
    public Transform TopLeafs;
    public Transform BottomLeafs;
    /// <summary>
    /// True only while the leaf panels are fully apart. OpenLeafs sets it when its tween ends, and
    /// CloseLeafs clears it as it starts.
    /// </summary>
    public bool LeafsOpen = true;

    public bool BlockDragDrop
    {
        get;
        set;
    }

    /// <summary>
    /// Mirrored into the static flags of both drag handlers by AllowDragging, so set it through
    /// that method to keep all three in step.
    /// </summary>
    public bool DraggingAllowed = true;
    public bool BoardSwitchingAllowed = true;
    /// <summary>
    /// Makes the first Update hide the object once, so the screen stays hidden until InitGameScreen
    /// activates it.
    /// </summary>
    private bool initialDeactivation = true;

    /// <summary>
    /// Resets the screen to an empty state before a game is shown. The promise is resolved before
    /// returning, so callers can chain on it at once. A true tutorialUndo skips reinitialising the
    /// tutorial helper, which is how RevertToLastStadium keeps tutorial progress.
    /// </summary>
    public Promises.Promise InitGameScreen(bool Reloading, bool tutorial, System.Guid gameId, bool tutorialUndo = false)
    {
        Promises.Deferred def = new Promises.Deferred();

        gameObject.SetActive(true);

        InTutorial = tutorial;

        // Only the first panel stays visible; UpdateHUDInfos turns the other slots on again once
        // the player count is known.
        for (int i = 0; i < PlayerInfos.Length; i++)
        {
            PlayerInfos[i].InitPlayerInfo();
            PlayerInfos[i].gameObject.SetActive(i == 0);
        }

        //Just in case something hasn't been finished, finish it now, we are reloading
        foreach (PlayerInfo info in PlayerInfos)
        {
            // Cancelling any running tween and snapping each panel to Exit means the staged Enter
            // animation in UpdateHUDInfos starts from the same pose on every load.
            if (info.GetComponent<zfUGUITweener>())
            {
                info.GetComponent<zfUGUITweener>().CancelTransition();
                info.GetComponent<zfUGUITweener>().GoToTransition("Exit");
            }
        }

        // Dragging stays off until AllowDragging(true) is called again. The three Clear calls then
        // despawn any tile objects left in the overlay planes by an earlier game.
        AllowDragging(false);

        ClearAnimationPlane();
        ClearDragPlane();
        ClearFloatingBoardPlane();

        PlayerPath.InitPlayerPath();
        Scoreboard.InitScoreboard();
        LeafManager.Init();

        CommonPathManager.Instance.InitCommonPath();
        AnimalsManager.Instance.InitAnimals();
        TreasureCounterManager.Instance.InitTreasureCounter();
        EndTurnButton.Instance.Deactivate();
        UpdateUndoButton(false);
        GoToNextGameManager.Instance.Init();

        TileControlManager.Instance.ExitInstant();

        foreach (BootGO b in boots)
        {
            b.Init();
        }

        Bag.Init();

        FocusPlayer = System.Guid.Empty;
        ForceReload = true;
        LeafsOpen = false;
        // Places both leaves in the closed pose, a sixth of the parent height toward the centre.
        // With a 1200-unit parent the top leaf sits at y -200 and the bottom at +200, matching
        // CloseLeafs, so the first HUD update reveals the board by opening them.
        TopLeafs.localPosition = new Vector3(0, -(TopLeafs.parent.GetComponent<RectTransform>().rect.size.y) / 6f);
        BottomLeafs.localPosition = new Vector3(0, (BottomLeafs.parent.GetComponent<RectTransform>().rect.size.y) / 6f);

        ActivePlayerMarker.Init();
        VisitorsManager.Instance.Init();
        if (!tutorialUndo)
            TutorialHelper.Instance.Init();

        OptionsManager.Instance.SetSpeed(-1);

        // Chat is enabled only for online games in the narrow layout; with the desktop view on,
        // Update uses the wide-screen input field instead. The null check keeps this line from
        // throwing when no game is loaded.
        ChatButton.interactable = GameHolder.Instance.GetCurrentGameData() != null && !GameHolder.Instance.GetCurrentGameData().IsLocal && (DesktopViewManager.Instance == null || !DesktopViewManager.Instance.DesktopViewEnabled);
        ScoreboardButton.gameObject.SetActive(false);

        // Clears the snapshot that RevertToLastStadium restores.
        LastStadium = null;

        FirstInteraction = false;
        CallToAction.Init();
        MenuTweener.CancelTransition();
        MenuTweener.GoToTransition("Exit");
        BlackMenu.raycastTarget = false;
        BlackMenu.color = Color.clear;

        HelpScreenGO.Instance.Init();
        SquirrelSupplyManager.Init();

        Chat.Init();

        // An open trade from the previous game would otherwise stay on screen.
        if (TradeBoardManager.Instance.Shown)
            TradeBoardManager.Instance.CancelTrade();

        GameData<Game, Player, Statistics> data = GameHolder.Instance.GetCurrentGameData();

        // For online games, the local player's position in the sorted guid list becomes their chat
        // index, the same index each incoming message computes for its sender.
        if (!data.IsLocal)
        {
            if (data.LocalPlayers.Count > 0)
            {
                int index = data.Data.PlayerGuidsSorted.IndexOf(data.LocalPlayers[0]);
                GameChatManager.Instance.Setup(data.Data.Players[data.LocalPlayers[0]].Name, data.Data.Id, index, true, data.LocalPlayers[0]);

            }

            GameChatManager.Instance.Clear();
            // The history arrives asynchronously, after this method has already resolved. Each
            // message's sender guid is looked up in the game's player table to get a name and
            // index.
            MessageManager.GameHub.RequestChatThreadForGame(new garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal(data.Data.Id)).Done(
            (signal)=>
            {
                foreach (var message in signal.ChatThread.ChatMessages)
                {
                    Player sender = data.Data.Players[message.Sender];
                    int index = data.Data.PlayerGuidsSorted.IndexOf(sender.Id);
                    GameChatManager.Instance.AddChat(message.Message, index, sender.Name, false);
                        
                }
            });

            // Passes the first awaited player to the message manager, so the focus and turn prompt
            // follow whoever must act next.
            if (data.Data.AwaitingInputFromPlayers.Count > 0)
            {
                MessageManager.Instance.DisplayFocusPlayer(data.Data.AwaitingInputFromPlayers[0], true);
                MessageManager.Instance.InteractionPlayerTurn(data.Data.AwaitingInputFromPlayers[0]);
            }

        }

        SendMatchStartToAmplitude();
        def.Resolve();

        return def.Promise();

    }

    /// <summary>
    /// Rebuilds the HUD from a game state, defaulting to the current one, in three stages: choose
    /// the slot 0 player and the visible board, optionally close the leaves, then fill every panel
    /// and shared widget and reopen the leaves. The promise resolves only after the reopening and
    /// any entry animations finish. newTurn forces a refresh of shared content and moves the
    /// active-player marker; a false animate applies every change instantly.
    /// </summary>
    public Promises.Promise UpdateHUDInfos(bool newTurn = false, Game game = null, bool animate = true)
    {
        Promises.Deferred def = new Promises.Deferred();

        boardSwitchPromise = def.Promise();

        Debug.Log("UPDATE HUD");

        GameData<Game, Player, Statistics> data = GameHolder.Instance.GetCurrentGameData();

        if (game == null)
            game = data.Data;

        // boardPlayerId starts as the first player in turn order. It becomes slot 0's current
        // player if that guid is in this game. Otherwise, when the first player is not local, it
        // becomes the last local player found later in turn order.
        Guid boardPlayerId = game.PlayerGuidsSorted[0];

        if (PlayerInfos[0].GetPlayer(game) != null)
            boardPlayerId = PlayerInfos[0].PlayerId;
        else
        {
            if (!data.LocalPlayers.Contains(boardPlayerId))
            {
                for (int i = 1; i < game.PlayerGuidsSorted.Count; i++)
                {
                    if (data.LocalPlayers.Contains(game.PlayerGuidsSorted[i]))
                        boardPlayerId = game.PlayerGuidsSorted[i];
                }
            }
        }

        // Each rule below overrides the earlier ones: first in turn order, the focused player, the
        // first local player, then the first awaited player in a local game. A non-local result
        // falls back to boardPlayerId, and a focused local player wins when it is awaited or
        // nobody is. Example: in an online game with local L and FocusPlayer set to opponent R,
        // the value goes R, then L, and stays L.
        Guid selectedPlayerId = game.PlayerGuidsSorted[0];

        if (FocusPlayer != System.Guid.Empty)
            selectedPlayerId = FocusPlayer;

        if (data.LocalPlayers.Count > 0)
            selectedPlayerId = data.LocalPlayers[0];

        if (data.IsLocal && game.AwaitingInputFromPlayers.Count > 0)
            selectedPlayerId = game.AwaitingInputFromPlayers[0];

        if (!data.LocalPlayers.Contains(selectedPlayerId))
            selectedPlayerId = boardPlayerId;

        if(data.LocalPlayers.Contains(FocusPlayer))
        {
            if(game.AwaitingInputFromPlayers.Contains(FocusPlayer) || game.AwaitingInputFromPlayers.Count == 0)
                selectedPlayerId = FocusPlayer;
        }


        Guid activePlayerId = selectedPlayerId;

        // The shown board is chosen separately: the first awaited player, overridden by any
        // focused player, else the selected one. In the example above, R's board is shown while L
        // stays in slot 0.
        Guid thisBoardPlayer = selectedPlayerId;
        if (game.AwaitingInputFromPlayers.Count > 0)
            thisBoardPlayer =  game.AwaitingInputFromPlayers[0];

        if (FocusPlayer != System.Guid.Empty)
            thisBoardPlayer = FocusPlayer;

        GoToNextGameManager.Instance.UpdateData();

         VisitorsManager.Instance.ResetSquirrelTimer(false);

        bool setup = false;

        // Captured before fadeLogic runs, because CloseLeafs clears LeafsOpen and the delay below
        // must know whether this call started the closing.
        bool leafsAlreadyClosed = !LeafsOpen;

        System.Action fadeLogic = () =>
        {
            // A forced reload or a board change hides the board behind the leaves first, unless
            // animation is off or they are already shut.
            if (ForceReload || thisBoardPlayer != Board.PlayerId)
            {
                if (animate)
                {
                    if (!leafsAlreadyClosed)
                        CloseLeafs();
                }
            }

            // On a board switch outside a forced reload, PlaceBack is asked to return the tile in
            // hand before the other board appears.
            if (thisBoardPlayer != Board.PlayerId)
            {
                if (!ForceReload)
                    TileControlManager.Instance.PlaceBack();
            }

            // The rest waits one GUI movement duration only when this call started a close
            // animation, so content changes while the leaves cover the board; otherwise the delay
            // is zero.
            Run.After((ForceReload || thisBoardPlayer != Board.PlayerId) ? (animate && !leafsAlreadyClosed ? ParameterHolder.Instance.GUIMovementDuration  : 0) : 0, () =>
            {
                // An inactive parent of slot 1 marks the first build after the panels were hidden.
                // setup then makes the later slots slide in and lengthens the final wait.
                if (!PlayerInfos[1].transform.parent.gameObject.activeSelf)
                {
                    setup = true;

                    for (int i = 1; i < PlayerInfos.Length; i++)
                    {
                        // Copies the loop variable so each delayed closure reads its own slot.
                        // Entries are staggered half a duration per slot, and treasure counters
                        // pulse 0.6 durations after each entry: with a 1 s duration, slots 1, 2
                        // and 3 enter at 0.5, 1.0 and 1.5 s.
                        int index = i;
                        if (animate)
                        {

                            Run.After(ParameterHolder.Instance.GUIMovementDuration * 0.5f * index, () =>
                            {
                                PlayerInfos[index].GetComponent<zfUGUITweener>().StartTransition("Enter");
                                Run.After(ParameterHolder.Instance.GUIMovementDuration * 0.6f, ()=>
                                {
                                    TreasureCounterManager.Instance.PunchTreasures(PlayerInfos[index].PlayerId, TreasureType.Feather, 2);
			                        TreasureCounterManager.Instance.PunchTreasures(PlayerInfos[index].PlayerId, TreasureType.Mushroom, 2);
			                        TreasureCounterManager.Instance.PunchTreasures(PlayerInfos[index].PlayerId, TreasureType.Nut, 2);
			                        TreasureCounterManager.Instance.PunchTreasures(PlayerInfos[index].PlayerId, TreasureType.Berry, 2);
                                });
                            });

                        }
                        else
                        {
                            PlayerInfos[index].GetComponent<zfUGUITweener>().CancelTransition();
                            PlayerInfos[index].GetComponent<zfUGUITweener>().GoToTransition("Enter");
                        }
                    }
                }

                // Fills the four slots by rotating turn order so the selected player lands in slot
                // 0. Example: with sorted [A, B, C] and B selected, the slots show B, C, A, and
                // slot 3 is hidden along with its board.
                for (int i = 0; i < 4; i++)
                {
                    if (game.Players.Count > i)
                    {
                        PlayerInfos[i].gameObject.SetActive(true);
                        Guid id = game.PlayerGuidsSorted[(game.PlayerGuidsSorted.IndexOf(selectedPlayerId) + i) % game.PlayerGuidsSorted.Count];

                        // Only the slot holding thisBoardPlayer keeps its board object active.
                        PlayerInfos[i].Board.gameObject.SetActive(id == thisBoardPlayer);

                        PlayerInfos[i].UpdateInfo(id, game.AwaitingInputFromPlayers.Contains(id), game);

                        // The board's slot gets a half-opaque white minimap glow and every other
                        // slot fades to transparent, over half a duration when animating.
                        if(thisBoardPlayer == PlayerInfos[i].PlayerId)
                        {
                            if(animate)
                                Go.to(PlayerInfos[i].MinimapGlow, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().colorProp("color", new Color(1,1,1,0.5f)));
                            else
                                PlayerInfos[i].MinimapGlow.color = new Color(1, 1, 1, 0.5f);
                        }
                        else
                        {
                            if (animate)
                                Go.to(PlayerInfos[i].MinimapGlow, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().colorProp("color", new Color(1, 1, 1, 0)));
                            else
                                PlayerInfos[i].MinimapGlow.color = new Color(1, 1, 1, 0);
                        }
                    }
                    else
                    {
                        PlayerInfos[i].gameObject.SetActive(false);
                        PlayerInfos[i].Board.gameObject.SetActive(false);
                    }
                }

                if (setup)
                {
                    Chat.UpdateProfiles();
                }

                if (newTurn)
                    ActivePlayerMarker.SelectPlayer(GetPlayerInfoIndex(FocusPlayer));

                // Board now points at the visible board. The next call compares its PlayerId with
                // the chosen board player to detect a switch.
                Board = GetPlayerInfo(thisBoardPlayer).Board;

                // Shared path, animal and treasure content refreshes only on a forced reload or a
                // new turn. Bag, tile states, buttons and boots refresh on every call.
                if (ForceReload || newTurn)
                {
                    CommonPathManager.Instance.UpdateContent(game, ForceReload);
                    AnimalsManager.Instance.UpdateContent(game);
                    TreasureCounterManager.Instance.UpdateContent(game);
                }

                Bag.UpdateContent(game);

                UpdateTileStates(game);

                AnimalsManager.Instance.UpdateAnimalsButton(newTurn);

                // End turn and undo are offered only when slot 0 holds a local player the game is
                // waiting on, for ending the turn and for input respectively.
                if (game.AwaitingEndTurnFromPlayers.Contains(PlayerInfos[0].PlayerId) && data.LocalPlayers.Contains(PlayerInfos[0].PlayerId))
                    EndTurnButton.Instance.Activate(PlayerInfos[0].GetPlayer(game).Id);
                else
                    EndTurnButton.Instance.Deactivate();

                UpdateUndoButton(game.AwaitingInputFromPlayers.Contains(PlayerInfos[0].PlayerId) && data.LocalPlayers.Contains(PlayerInfos[0].PlayerId));

                foreach (BootGO b in boots)
                {
                    b.UpdateContent(game);
                }

                GoToNextGameManager.Instance.UpdateHUD();

                // Reopens the leaves if anything left them shut. Without animation they snap to
                // the open pose at half the parent height on each side, for example y +600 and
                // -600 for a 1200-unit parent.
                if (!LeafsOpen)
                {
                    if (animate)
                        OpenLeafs();
                    else
                    {
                        TopLeafs.localPosition = new Vector3(0, (TopLeafs.parent.GetComponent<RectTransform>().rect.size.y) / 2f);
                        BottomLeafs.localPosition = new Vector3(0, -(BottomLeafs.parent.GetComponent<RectTransform>().rect.size.y) / 2f);
                        LeafsOpen = true;
                    }
                }

                // After an animated OpenLeafs, LeafsOpen is still false here because its tween
                // sets it later, so the wait applies. On a setup pass the wait covers the last
                // staggered entry: with 4 players it is 1 + 3 × 0.5 = 2.5 durations, one duration
                // past the last slot's start at 1.5.
                if (setup)
                {
                    Run.After( (!LeafsOpen && animate)? ParameterHolder.Instance.GUIMovementDuration * (1 + (game.Players.Count - 1) * 0.5f): 0, () =>
                    {
                        def.Resolve();
                    });
                }
                else
                {
                    Run.After((!LeafsOpen && animate)? ParameterHolder.Instance.GUIMovementDuration : 0, () =>
                    {
                        def.Resolve();
                    });
                }
                // Cleared inside the delayed step, so a call made before this step runs still sees
                // the forced reload.
                if (ForceReload)
                    ForceReload = false;
            });
        };

        if (activePlayerId != boardPlayerId && boardPlayerId != System.Guid.Empty)
        {
            fadeLogic();
        }
        else
        {
            fadeLogic();
        }


        return def.Promise();
    }

    /// <summary>
    /// Turns off the end-turn button's animation flag and hides the screen.
    /// </summary>
    public override void Cleanup()
    {
        Debug.Log("CLEANUP");
        EndTurnButton.Instance.AnimationActive = false;

        gameObject.SetActive(false);
    }

    private Promises.Promise boardSwitchPromise;
    public bool FirstInteraction;
    public CallToActionGO CallToAction;
    public Image BlackMenu;
    public SquirrelSupplyManager SquirrelSupplyManager;
    public ChatGO Chat;
    public Button MenuButton;

    /// <summary>
    /// Runs every frame. The first call only hides the screen; after that, outside tutorials,
    /// desktop key presses trigger the same actions as the HUD buttons.
    /// </summary>
    public void Update()
    {
        if(initialDeactivation)
        {
            gameObject.SetActive(false);
            initialDeactivation = false;
            return;
        }

        if(!InTutorial)
        {
            // Shortcuts are ignored while either chat field has focus, the chat cooldown is
            // non-zero, or the bug report view is open, so typing never triggers game actions.
            if (PlatformHelper.OnDesktop() && !GameChatManager.Instance.wideScreenInputField.isFocused
                && !GameChatManager.Instance.InputField.isFocused && GameChatManager.Instance.cooldown == 0 && !ReportBugManager.Instance.Shown)
            {
                for(int i = 0; i < PlayerInfos.Length; i++)
                {
                    // "Profile Player N" acts on slot N-1. It opens that player's profile when no
                    // profile is shown, or when a different non-empty player's is shown; otherwise
                    // it calls SmallProfileManager.Clicked. Because && binds before ||, the
                    // empty-guid test applies only to the second case.
                    if (Input.GetButtonDown("Profile Player " + (i + 1)))
                    {
                        if(!SmallProfileManager.Instance.Shown || PlayerInfos[i].PlayerId != System.Guid.Empty && 
                            SmallProfileManager.Instance.GetID() != PlayerInfos[i].PlayerId)
                        {
                            if(PlayerInfos[i].gameObject.activeInHierarchy)
                                PlayerInfos[i].GetComponentInChildren<SmallProfileClicked>().OnClicked();
                        }
                        else
                        {
                            SmallProfileManager.Instance.Clicked();
                        }
                    }
                }

                    // Each shortcut checks its button's interactable flag, so keys follow the same
                    // rules as taps.
                    if (Input.GetButtonDown("End Turn") && EndTurnButton.Instance.Button.interactable)
                    {
                        EndTurnButton.Instance.EndTurn();
                    }

                    if (Input.GetButtonDown("Undo") && UndoButton.interactable)
                    {
                        OnUndoClicked();
                    }

                    if (Input.GetButtonDown("Next Game") && GoToNextGameManager.Instance.Button.interactable)
                    {
                        GoToNextGameManager.Instance.Clicked();
                    }

                    if (Input.GetButtonDown("Menu") && MenuButton.interactable)
                    {
                        ToMenuView();
                    }

                    // With the desktop view on, Chat focuses the wide-screen input. Otherwise it
                    // toggles the chat overlay when allowed and focuses its input field.
                    if (Input.GetButtonDown("Chat"))
                    {
                        if (DesktopViewManager.Instance.DesktopViewEnabled)
                        {
                            GameChatManager.Instance.wideScreenInputField.Select();
                            GameChatManager.Instance.wideScreenInputField.ActivateInputField();
                        }
                        else if (ChatButton.interactable)
                        {
                            ToggleChatView();
                            GameChatManager.Instance.InputField.Select();
                            GameChatManager.Instance.InputField.ActivateInputField();
                        }
                    }

                    // Tile shortcuts need a tile in hand that is not being dragged. Each fires
                    // only if every button in its group is interactable, and Array.TrueForAll
                    // reports true for an empty group.
                    if (TileControlManager.Instance.CurrentTile != null && TileDragHandler.DraggedObject == null)
                    {
                        if (Input.GetButtonDown("Rotate Tile Counterclockwise"))
                        {
                            if (Array.TrueForAll(TileControlManager.Instance.TurnLeftButtons, b => b.interactable))
                            {
                                TileControlManager.Instance.Left();
                            }
                        }

                        if (Input.GetButtonDown("Rotate Tile Clockwise"))
                        {
                            if (Array.TrueForAll(TileControlManager.Instance.TurnRightButtons, b => b.interactable))
                            {
                                TileControlManager.Instance.Right();
                            }
                        }

                        if (Input.GetButtonDown("Flip Tile"))
                        {
                            if (Array.TrueForAll(TileControlManager.Instance.FlipButtons, b => b.interactable))
                            {
                                TileControlManager.Instance.Flip();
                            }
                        }

                        if (Input.GetButtonDown("Place Tile"))
                        {
                            if (Array.TrueForAll(TileControlManager.Instance.ConfirmButtons, b => b.interactable))
                            {
                                TileControlManager.Instance.Confirm();
                            }
                        }
                    }
                }
            }
    }

    /// <summary>
    /// Returns the slot index showing playerId, or -1 when no slot does; UpdateHUDInfos passes the
    /// result to the active-player marker.
    /// </summary>
    public int GetPlayerInfoIndex(System.Guid playerId)
    {
        for (int i = 0; i < PlayerInfos.Length; i++)
        {
            PlayerInfo playerInfo = PlayerInfos[i];
            if (playerInfo.PlayerId == playerId)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Recomputes usable-tile states for every panel, the tile in hand, the common path, animals,
    /// treasure counters and squirrel supply, using the current game when none is passed.
    /// </summary>
    public void UpdateTileStates(Game game = null)
    {
        if (game == null)
            game = GameHolder.Instance.GetCurrentGameData().Data;
        foreach (PlayerInfo playerInfo in PlayerInfos)
        {
            playerInfo.UpdateTileStates(game);
        }

        if (TileControlManager.Instance.CurrentTile != null)
            TileControlManager.Instance.CurrentTile.UpdateState(game);

        CommonPathManager.Instance.UpdateTileStates(game);
        AnimalsManager.Instance.UpdateTileStates(game);
        TreasureCounterManager.Instance.UpdateForbiddenState(game);
        TreasureCounterManager.Instance.UpdateDraggability(game);
        AnimalsManager.Instance.UpdateAnimalsButton(false);
        SquirrelSupplyManager.UpdateTileStates(game);
    }

    /// <summary>
    /// Redraws each panel's minimap from the given game.
    /// </summary>
    public void UpdateMinimaps(Game game)
    {
        foreach (PlayerInfo playerInfo in PlayerInfos)
        {
            playerInfo.UpdateMinimap(game);
        }
    }

    /// <summary>
    /// Like GetPlayerInfoIndex but returns the panel itself, or null when no slot shows playerId.
    /// </summary>
    public PlayerInfo GetPlayerInfo(Guid playerId)
    {
        foreach (PlayerInfo playerInfo in PlayerInfos)
        {
            if (playerInfo.PlayerId == playerId)
                return playerInfo;
        }
        return null;
    }

    /// <summary>
    /// Keeps this flag equal to the static flags on TileDragHandler and TreasureDragHandler.
    /// </summary>
    public void AllowDragging(bool allowed)
    {
        DraggingAllowed = allowed;
        TileDragHandler.DraggingAllowed = allowed;
        TreasureDragHandler.DraggingAllowed = allowed;
    }

    /// <summary>
    /// True only for the player in slot 0, and only when that player is local to this device.
    /// </summary>
    public bool IsSelectedLocalPlayer(Guid playerId)
    {
        GameData<Game, Player, Statistics> g = GameHolder.Instance.GetCurrentGameData();
        return PlayerInfos[0].PlayerId == playerId && g.LocalPlayers.Contains(playerId);
    }

    /// <summary>
    /// Returns every active TileGO under the plane, nested ones included, to the TrashMan pool. The
    /// three Clear methods differ only in which plane they empty.
    /// </summary>
    public void ClearAnimationPlane()
    {
        List<TileGO> list = new List<TileGO>();
        foreach (TileGO tile in AnimationPlane.GetComponentsInChildren<TileGO>())
        {
            list.Add(tile);
        }
        for (int i = 0; i < list.Count; i++)
        {
            TrashMan.despawn(list[i].gameObject);
        }
    }

    public void ClearDragPlane()
    {
        List<TileGO> list = new List<TileGO>();
        foreach (TileGO tile in DragPlane.GetComponentsInChildren<TileGO>())
        {
            list.Add(tile);
        }
        for (int i = 0; i < list.Count; i++)
        {
            TrashMan.despawn(list[i].gameObject);
        }
    }

    public void ClearFloatingBoardPlane()
    {
        List<TileGO> list = new List<TileGO>();
        foreach (TileGO tile in FloatingBoardPlane.GetComponentsInChildren<TileGO>())
        {
            list.Add(tile);
        }
        for (int i = 0; i < list.Count; i++)
        {
            TrashMan.despawn(list[i].gameObject);
        }
    }

    /// <summary>
    /// Slides the top leaf up and the bottom leaf down to half the parent height with quad easing.
    /// LeafsOpen becomes true and the promise resolves one duration later.
    /// </summary>
    public Promises.Promise OpenLeafs()
    {
        Promises.Deferred def = new Promises.Deferred();

        Go.to(TopLeafs, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().setEaseType( GoEaseType.QuadInOut).localPosition(
            new Vector3(0, (TopLeafs.parent.GetComponent<RectTransform>().rect.size.y) / 2f)));
        Go.to(BottomLeafs, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().setEaseType(GoEaseType.QuadInOut).localPosition(
            new Vector3(0, -(BottomLeafs.parent.GetComponent<RectTransform>().rect.size.y) / 2f)));

        Run.After(ParameterHolder.Instance.GUIMovementDuration, () =>
        {
            LeafsOpen = true;
            def.Resolve();
        });

        return def.Promise();
    }

    /// <summary>
    /// Moves the leaves back to the closed pose at a sixth of the parent height and plays a sound.
    /// LeafsOpen is cleared at once, so callers treat the leaves as shut while they move.
    /// </summary>
    public Promises.Promise CloseLeafs()
    {
        Promises.Deferred def = new Promises.Deferred();
        LeafsOpen = false;
        SoundManager.Instance.Play("ChangeBoard");

        Go.to(TopLeafs, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().setEaseType(GoEaseType.QuadInOut).localPosition(
            new Vector3(0, -(TopLeafs.parent.GetComponent<RectTransform>().rect.size.y) / 6f)));
        Go.to(BottomLeafs, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().setEaseType(GoEaseType.QuadInOut).localPosition(
            new Vector3(0, (BottomLeafs.parent.GetComponent<RectTransform>().rect.size.y) / 6f)));

        Run.After(ParameterHolder.Instance.GUIMovementDuration, () =>
        {
            def.Resolve();
        });

        return def.Promise();
    }

    /// <summary>
    /// Slot-index version used by the board buttons. It returns early while the tutorial forbids
    /// switching, reports slot 0 as the own minimap, and passes the slot's player to the message
    /// manager instead of changing focus here.
    /// </summary>
    public void SetFocusPlayer(int index)
    {
        if (!TutorialHelper.Instance.IsSwitchingBoardsAllowed())
        {

            return;
        }

        // Any index other than 0 reports ForeignMinimap.
        TutorialHelper.Instance.EventTriggered(index == 0 ? TutorialHelper.EventType.OwnMinimap : TutorialHelper.EventType.ForeignMinimap);
        MessageManager.Instance.DisplayFocusPlayer(PlayerInfos[index].PlayerId, false);
    }

    /// <summary>
    /// Sets the focus player and rebuilds the HUD only if it changed; an unchanged focus resolves
    /// at once. If an earlier UpdateHUDInfos is still running, the rebuild waits for it and then
    /// uses the current game data without the new-turn flag. The call-to-action text is refreshed
    /// before resolving.
    /// </summary>
    public Promises.Promise SetFocusPlayer(System.Guid playerId, bool newTurn = false, Game game = null)
    {
        Promises.Deferred def = new Promises.Deferred();

        if (game == null)
            game = GameHolder.Instance.GetCurrentGameData().Data;

        // A new turn routed through here records that the first interaction happened.
        if(newTurn)
            FirstInteraction = true;

        System.Guid oldFocus = FocusPlayer;

        FocusPlayer = playerId;

        if (FocusPlayer != oldFocus)
        {
            if (boardSwitchPromise != null && !boardSwitchPromise.IsResolved)
            {
                boardSwitchPromise.Done(() =>
                {
                    UpdateHUDInfos(false, null, true).Done(() =>
                    {
                        CallToAction.UpdateText(game);
                        def.Resolve();
                    });
                }); 
            }
            else
            {
                UpdateHUDInfos(newTurn, game, true).Done(() =>
                {
                    CallToAction.UpdateText(game);
                    def.Resolve();
                });
            }
        }
        else
        {
            def.Resolve();
        }

        return def.Promise();
    }

    public void AllowBoardSwitching(bool allowed)
    {
        BoardSwitchingAllowed = allowed;
    }

    #region Buttons

    /// <summary>
    /// Closes whichever overlay is open, menu or chat, leaving the plain game view.
    /// </summary>
    public void ToGameView()
    {
        if (menuShown)
        {
            ExitMenu();
            menuShown = false;
        }

        if (chatShown)
        {
            ChatTweener.StartTransition("Exit");
            chatShown = false;
            GameChatManager.Instance.Shown = false;
        }
    }

    /// <summary>
    /// Ignored in tutorials and for local or missing games, though the click sound plays before the
    /// game check. Opening chat closes the menu and hides pending chat animations, and both
    /// directions keep GameChatManager.Shown in step with chatShown.
    /// </summary>
    public void ToggleChatView()
    {
        if (InTutorial)
            return;

        SoundManager.Instance.Play("Click");

        if (GameHolder.Instance.GetCurrentGameData() == null || GameHolder.Instance.GetCurrentGameData().IsLocal)
            return;

        if (!chatShown)
        {
            ChatTweener.StartTransition("Enter");
            chatShown = true;
            ExitMenu();
            menuShown = false;
			GameChatManager.Instance.HideAnims();
            GameChatManager.Instance.Shown = true;
        }
        else
        {
            ChatTweener.StartTransition("Exit");
            chatShown = false;
            GameChatManager.Instance.Shown = false;
        }
    }

    /// <summary>
    /// Opening the menu always sends chat its Exit transition and clears the chat flags, so menu
    /// and chat are not open together.
    /// </summary>
    public void ToMenuView()
    {
        SoundManager.Instance.Play("Click");

        if (!menuShown)
        {
            ChatTweener.StartTransition("Exit");
            chatShown = false;
            GameChatManager.Instance.Shown = false;
            EnterMenu();
            menuShown = true;
        }
        else
        {
            ExitMenu();
            menuShown = false;
        }
    }
    /// <summary>
    /// Slides the menu in and fades the black overlay to 25% opacity. Making the overlay a raycast
    /// target blocks clicks on the game beneath.
    /// </summary>
    public override void EnterMenu()
    {
        MenuTweener.StartTransition("Enter");

        BlackMenu.raycastTarget = true;
        Go.to(BlackMenu, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().colorProp("color", new Color(0, 0, 0, 0.25f)));
    }

    /// <summary>
    /// Reverses EnterMenu: clicks pass through again as the overlay fades to clear.
    /// </summary>
    public override void ExitMenu()
    {
        MenuTweener.StartTransition("Exit");

        BlackMenu.raycastTarget = false;
        Go.to(BlackMenu, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().colorProp("color", Color.clear));
    }

    /// <summary>
    /// Hands the current game to GameLogicController.EndPhase, with the message manager as its
    /// output.
    /// </summary>
    public void DisplayEndGame()
    {
        GameLogicController.EndPhase(GameHolder.Instance.GetCurrentGameData().Data, MessageManager.Instance);
    }

    /// <summary>
    /// Records "quit" as the end reason unless one was already set. It then stops any replay, sends
    /// the match stop, drops queued messages and asks to return to the menu.
    /// </summary>
    public void ToMainMenuClicked()
    {
        if (End_Reason == string.Empty)
            End_Reason = "quit";

        ExitMenu();
        menuShown = false;
        SoundManager.Instance.Play("Click");

        ReplayManager.Instance.Playing = false;
        ReplayManager.Instance.ToggleControls(false);
      

        SendMatchStopToAmplitude();

        MessageManager.Instance.ClearQueues();
        MessageManager.Instance.RequestBackToMenu(false);
    }

    /// <summary>
    /// Closes the menu, drops queued messages, asks the message manager to revert to the last
    /// stadium, and resets the squirrel timer.
    /// </summary>
    public void OnUndoClicked()
    {
        TutorialHelper.Instance.EventTriggered(TutorialHelper.EventType.Undo);
        ExitMenu();
        menuShown = false;
        SoundManager.Instance.Play("Click");

        MessageManager.Instance.ClearQueues();
        MessageManager.Instance.RequestRevertToLastStadium();
        VisitorsManager.Instance.ResetSquirrelTimer(false);
    }

    public void OnShowScoreboardButtonClicked()
    {
        SoundManager.Instance.Play("Click");
        Scoreboard.Enter();

    }

    public void OnShowBoardButtonClicked(int index)
    {
        SoundManager.Instance.Play("Click");

        Scoreboard.Exit();
        SetFocusPlayer(index);

    }

    #endregion

    /// <summary>
    /// The undo button is enabled only when both the caller and the tutorial helper allow it.
    /// </summary>
    public void UpdateUndoButton(bool undoAllowed)
    {
        UndoButton.interactable = undoAllowed && TutorialHelper.Instance.IsUndoAllowed();
    }

    /// <summary>
    /// Restores the stored LastStadium snapshot behind the loading-screen transition, but only
    /// while slot 0 holds a player the game is waiting on. It can also be triggered from the
    /// inspector's context menu.
    /// </summary>
    [ContextMenu("RevertToLastStadium")]
    public void RevertToLastStadium()
    {

        Game game = GameHolder.Instance.GetCurrentGameData().Data;
        if (PlayerInfos[0].PlayerId != System.Guid.Empty && game.AwaitingInputFromPlayers.Contains(PlayerInfos[0].PlayerId))
        {
            zfTransitionQueueManager.Instance.Play("ToLoadingScreen", () =>
            {
                Run.After(0.01F, () =>
                {
                    // Queued server messages are dropped before the game state is replaced.
                    MessageManager.Instance.QueuedServerMessages.Clear();
                    // A new Game is built from the snapshot, with Copy set false, and stored as
                    // the game's data under its id.
                    Game lastStadium = new Game(LastStadium);
                    lastStadium.Copy = false;
                    GameHolder.Instance.Games[lastStadium.Id].Data = lastStadium;
                    // Passing InTutorial as tutorialUndo keeps the tutorial helper's progress
                    // during a tutorial undo. The HUD is then rebuilt without animation as a new
                    // turn before the PlayStart transition plays.
                    InitGameScreen(false, InTutorial, lastStadium.Id, InTutorial);

                    FocusPlayer = System.Guid.Empty;

                    ForceReload = true;

                    UpdateUndoButton(false);

                    MessageManager.Instance.DisplayFocusPlayer(lastStadium.CurrentPlayer, true);
                    MessageManager.Instance.InteractionPlayerTurn(lastStadium.CurrentPlayer);

                    ToGameView();

                    UpdateHUDInfos(true, lastStadium, false).Done(() =>
                    {
                        zfTransitionQueueManager.Instance.Play("PlayStart");
                    });
                });
            });
        }
    }

    /// <summary>
    /// Inspector context-menu entry that calls the base SaveGameCopy helper.
    /// </summary>
    [ContextMenu("SaveCopy")]
    public void SaveCopy()
    {
        SaveGameCopy();
    }

    /// <summary>
    /// Inspector context-menu entry that calls the base SaveJsonOfGame helper.
    /// </summary>
    [ContextMenu("SaveDebugCopy")]
    public void SaveDebugCopy()
    {

        SaveJsonOfGame();
    }
}
