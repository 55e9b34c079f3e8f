using garvoVo.Logic.Base.garvoVoMessaging;

/// <summary>
/// A matchmade game that the other player called off before it began.
/// </summary>
public abstract partial class MatchMakingManagerBase<T, Q, R>
{
    protected void OnMatchmakingCanceled(object sender, LPManager.FeedMessageArgs msg)
    {
        gameCancelCallbackAction(((garvoVoMessageBase)msg.Message).GameId);
    }
}
