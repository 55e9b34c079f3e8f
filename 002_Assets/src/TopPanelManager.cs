/*
 * Drives the top bar of the game screen: turn countdown, victory and skip buttons, connectivity,
 * message and matchmaker indicators, and the Escape key. Each frame, Update calls UpdateData. In
 * the InGame state UpdateData picks whose due time to show, then sets the timer text and colour
 * and decides whether the victory button appears. ChangeState moves the panel between menu, game,
 * calculation, skip and ended modes and shows or hides the timer and buttons. SetVictoryState
 * tweens only on a real change of visibility, while SetSkipState tweens on every call.
 */
using garvoVo.Logic.INS.AI;
using garvoVo.Logic.INS.Model;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TopPanelManager : zfMonoBehaviourSingleton<TopPanelManager>
{

    [SerializeField]
    protected Text timer;
    [SerializeField]
    Image messageImage;

    [SerializeField]
    public Image fastQueueIndicator;

    [SerializeField]
    public Image fastQueueIndicator2;

    [SerializeField]
    Image matchmakerImage;
    [SerializeField]
    Image connectivityImage;
    [SerializeField]
    Animator connectivityAnimator;
    [SerializeField]
    Image connectivityImage2;
    [SerializeField]
    Animator connectivityAnimator2;
    [SerializeField]
    GameObject VictoryButton;
    [SerializeField]
    GameObject SkipButton;

    protected bool inMatchmaking = false;

    /// <summary>
    /// The victory button visibility last requested, kept so repeated calls do not restart the
    /// tween.
    /// </summary>
    bool VictoryShowing = false;
    /// <summary>
    /// Set when the application quits; after that, connectivity setters do nothing.
    /// </summary>
    bool isShuttingDown = false;
    /// <summary>
    /// Stays true for a while after VictoryClicked so UpdateData does not bring the victory button
    /// back.
    /// </summary>
    public bool HideVictory = false;
    public GameState State = GameState.InMenu;

    /// <summary>
    /// UpdateData runs every frame, before the Escape check.
    /// </summary>
    void Update()
    {

        UpdateData();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackPressed();
        }

    }

    /// <summary>
    /// Escape opens a confirmation. In game-related states, Yes requests a return to the menu; in
    /// the menu, Yes quits the application. No does nothing, and a state not listed here opens no
    /// dialog.
    /// </summary>
    protected void BackPressed()
    {
        switch (State)
        {
            case GameState.InGame:
            case GameState.GameEnded:
            case GameState.Calculation:
            case GameState.Skip:

                // All four flags are false: the dialog is not exclusive, both buttons run their
                // own callbacks, and the optional hide button is switched off.
                zfMonoBehaviourSingleton<YesNoActionPanelManager>.Instance.Init(I2.Loc.ScriptLocalization.Get("Really Menu"), () =>
                {
                    zfMonoBehaviourSingleton<MessageManager>.Instance.RequestBackToMenu(false);
                }, () =>
                {
                },
                false, false, false, false);

                break;
            case GameState.InMenu:

                zfMonoBehaviourSingleton<YesNoActionPanelManager>.Instance.Init(I2.Loc.ScriptLocalization.Get("Really quit"), () =>
                {
                    Application.Quit();
                }, () =>
                {
                },
                false, false, false, false);
                break;
        }
    }

    /// <summary>
    /// Acts only in the InGame state. In other states the timer keeps whatever ChangeState or
    /// SetTutorialState last left.
    /// </summary>
    protected void UpdateData()
    {
        if (State == GameState.InGame)
        {
            // An empty current game id puts the panel back into menu mode.
            if (GameHolder._.CurrentGameGuid == Guid.Empty)
            {
                ChangeState(GameState.InMenu);
                return;
            }
            if (GameHolder.Instance.Games.ContainsKey(GameHolder._.CurrentGameGuid))
            {

                // The countdown applies only to one-versus-one and multiplayer games, and only
                // while the main screen is not reloading.
                if (GameHolder.Instance.Games[GameHolder._.CurrentGameGuid].Data.MetaGameInfos.GameType == garvoVo.BaseLogic.BaseModel.GameType.OneVsOne ||
                GameHolder.Instance.Games[GameHolder._.CurrentGameGuid].Data.MetaGameInfos.GameType == garvoVo.BaseLogic.BaseModel.GameType.MultiPlayer)
                {
                    if (!zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Reloading)
                    {
                        var game = GameHolder.Instance.Games[GameHolder._.CurrentGameGuid];

                        Guid playerId;

                        // If the local identity is awaited, its own due time is shown. Otherwise
                        // the awaited player with the earliest due time is shown; for example,
                        // with A due in 5 minutes and B in 3, B is shown.
                        if (game.Data.AwaitingInputFromPlayers.Contains(zfMonoBehaviourSingleton<garvoVoIdentityManager>.Instance.garvoVoId))
                        {
                            playerId = zfMonoBehaviourSingleton<garvoVoIdentityManager>.Instance.garvoVoId;
                        }
                        else
                        {
                            DateTime earliestDueTime = DateTime.MaxValue;

                            // When nobody is awaited, the victory button is hidden and the timer
                            // is cleared.
                            if (game.Data.AwaitingInputFromPlayers.Count == 0)
                            {
                                SetVictoryState(false);
                                timer.text = string.Empty;
                                return;
                            }

                            playerId = game.Data.AwaitingInputFromPlayers.First();

                            foreach (Guid guid in game.Data.AwaitingInputFromPlayers)
                            {
                                // Strict less-than keeps the first of several equal due times.
                                if (game.Data.MetaGameInfos.PlayerDueTimes[guid] < earliestDueTime)
                                {
                                    playerId = guid;
                                    earliestDueTime = game.Data.MetaGameInfos.PlayerDueTimes[guid];
                                }
                            }
                        }

                        // Remaining time is the due time in UTC minus ServerTimeHolder's time, so
                        // the countdown follows the server clock.
                        TimeSpan t = game.Data.MetaGameInfos.PlayerDueTimes[playerId].ToUniversalTime() - zfMonoBehaviourSingleton<ServerTimeHolder>.Instance.Time;



                        // Yellow while the local player is awaited, green while waiting only on
                        // others.
                        if (GameHolder.Instance.GetCurrentGameData().Data.AwaitingInputFromPlayers.Contains(zfMonoBehaviourSingleton<garvoVoIdentityManager>.Instance.garvoVoId))
                        {
                            timer.color = Color.yellow;
                        }
                        else
                        {
                            timer.color = Color.green;
                        }

                        // Once the due time has passed, Out of Time is shown. The victory button
                        // appears only if the local player is not awaited, the screen is not
                        // reloading, the game has not ended and HideVictory is off.
                        if (t.TotalMilliseconds < 0)
                        {
                            timer.text = I2.Loc.ScriptLocalization.Get("Out of Time");
                            var g = GameHolder.Instance.Games[GameHolder._.CurrentGameGuid];
                            if (!g.Data.AwaitingInputFromPlayers.Contains(zfMonoBehaviourSingleton<garvoVoIdentityManager>.Instance.garvoVoId)
                                && !zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Reloading
                                && !g.Data.MetaGameInfos.GameEnded
                                && !HideVictory)
                            {
                                //If a player has already ended his turn, the victory button can be displayed
                                SetVictoryState(true);
                            }
                        }
                        else if (GameHolder.Instance.Games[GameHolder._.CurrentGameGuid].Data.MetaGameInfos.NextTurnDueTime == DateTime.MaxValue)
                        {
                            // When NextTurnDueTime equals DateTime.MaxValue, no countdown is
                            // shown.
                            SetVictoryState(false);
                            timer.text = string.Empty;
                        }
                        else
                        {
                            // Hours use TotalHours, so spans over a day keep counting up; 1 day, 2
                            // h, 5 min, 9 s displays as 26:05:09.
                            timer.text = ((int)t.TotalHours).ToString("00") + ":" + t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00");

                            SetVictoryState(false);
                        }
                        // Returning here skips the fallback below that would clear the timer.
                        return;
                    }

                }

            }
            // Reached when the game is missing, is of another type, or the screen is reloading.
            // The timer and victory button are cleared unless the game is SinglePlayer_RandomAI.
            if (!GameHolder.Instance.Games.ContainsKey(GameHolder.Instance.CurrentGameGuid) ||
                GameHolder.Instance.Games[GameHolder._.CurrentGameGuid].Data.MetaGameInfos.GameType != garvoVo.BaseLogic.BaseModel.GameType.SinglePlayer_RandomAI)
            {
                
                timer.text = string.Empty;
                SetVictoryState(false);
            }
        }
    }

    /// <summary>
    /// Since it tweens only on a change, calling it every frame from UpdateData is harmless.
    /// </summary>
    protected void SetVictoryState(bool show)
    {
        if (VictoryShowing == show)
            return;

        VictoryShowing = show;

        if (show)
        {
            VictoryButton.GetComponent<zfUGUITweener>().StartTransition("Enter");
        }
        else
        {
            VictoryButton.GetComponent<zfUGUITweener>().StartTransition("Exit");
        }
    }
    /// <summary>
    /// Keeps no flag, so every call restarts the Enter or Exit tween.
    /// </summary>
    void SetSkipState(bool show)
    {
        if (show)
        {
            SkipButton.GetComponent<zfUGUITweener>().StartTransition("Enter");
        }
        else
        {
            SkipButton.GetComponent<zfUGUITweener>().StartTransition("Exit");
        }
    }

    /// <summary>
    /// UpdateData overwrites this text only while in the InGame state.
    /// </summary>
    public void SetTutorialState(string state)
    {
        timer.text = state;
    }

    public void ChangeState(GameState newState)
    {
        // State is updated before the switch, so an early return in Calculation still leaves the
        // new state set.
        GameState oldState = State;
        State = newState;

        switch (State)
        {
            case GameState.InGame:
                timer.gameObject.SetActive(true);
                SetSkipState(false);
                break;
            case GameState.InMenu:
            case GameState.GameEnded:
            case GameState.Skip:
                timer.gameObject.SetActive(false);
                SetVictoryState(false);
                SetSkipState(false);
                break;
            case GameState.Calculation:
                // Coming from Skip or Calculation, the timer hiding and the delayed skip button
                // are not repeated.
                if (oldState == GameState.Skip)
                    return;
                if (oldState == GameState.Calculation)
                    return;

                timer.gameObject.SetActive(false);
                SetVictoryState(false);

                // The skip button appears after a 2 delay, and only if the state is still
                // Calculation then; a switch to InGame in the meantime keeps it hidden.
                Run.After(2f, () =>
                {
                    if (State == GameState.Calculation)
                        SetSkipState(true);
                });
                break;
        }
    }

    /// <summary>
    /// The second image and animator are optional and are skipped when unassigned.
    /// </summary>
    public void SetConnectivity(Color color)
    {
        if (!isShuttingDown)
        {
            connectivityImage.color = color;
            if (connectivityImage2 != null)
            {
                connectivityImage2.color = color;
            }
        }
    }

    public void UpdateMessageImage(bool newmessage)
    {
        messageImage.color = newmessage ? Color.green : Color.white;
    }
    public void UpdateMatchmakerImage(bool matchmaking)
    {
        // Kept alongside the green or white icon colour.
        inMatchmaking = matchmaking;
        matchmakerImage.color = matchmaking ? Color.green : Color.white;
    }

    public void MatchMakerClicked()
    {
        SoundManager.Instance.Play("Click");
        zfMonoBehaviourSingleton<MatchmakingSelectManager>._.Init(false);
    }

    public void SetConnectivityAnimator(bool active)
    {
        if (!isShuttingDown)
        {
            connectivityAnimator.SetBool("animating", active);
            if (connectivityAnimator2 != null)
            {
                connectivityAnimator2.SetBool("animating", active);
            }
        }
    }
    /// <summary>
    /// Does nothing without a current game. Otherwise it asks the game hub to end the game over the
    /// due time, hides the button and holds HideVictory for 120 so UpdateData does not reshow it.
    /// </summary>
    public void VictoryClicked()
    {
        var game = GameHolder._.GetCurrentGameData();

        if (game == null)
            return;

        MessageManager.GameHub.EndGameBecauseOfDueTime(new garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal(GameHolder._.CurrentGameGuid));

        HideVictory = true;
        Run.After(120, () =>
        {
            HideVictory = false;
        });
        SetVictoryState(false);
    }

    /// <summary>
    /// ChangeState to Skip hides the timer and both buttons.
    /// </summary>
    public void SkipClicked()
    {

        ChangeState(GameState.Skip);
    }

    /// <summary>
    /// Unity calls this on quit; after it, connectivity updates are ignored.
    /// </summary>
    void OnApplicationQuit()
    {
        isShuttingDown = true;
    }
}
