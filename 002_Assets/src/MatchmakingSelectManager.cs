using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;

/// <summary>
/// The ranked queue's panel: join or leave the queue. Auto matchmaking joins at once.
/// </summary>
public class MatchmakingSelectManager : zfMonoBehaviourSingleton<MatchmakingSelectManager>
{
    public void Init(bool automatchmake)
    {
        if (automatchmake)
        {
            JoinQueue();
        }
        else
        {
            GetComponent<zfUGUITweener>().StartTransition("Enter");
        }
    }

    /// <summary>
    /// The panel's join button.
    /// </summary>
    public void JoinQueue()
    {
        GetComponent<zfUGUITweener>().StartTransition("Exit");
        zfMonoBehaviourSingleton<MatchmakingManager>.Instance.JoinMatchMakingQueue();
    }

    /// <summary>
    /// The panel's leave button.
    /// </summary>
    public void LeaveQueue()
    {
        GetComponent<zfUGUITweener>().StartTransition("Exit");
        MessageManager.GameHub.CancelMatchMaking(new CancelMatchMakingSignal());
    }
}
