using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;
using garvoVo.BaseLogic.Profile;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A game invitation in the messages screen: who invites, and the buttons to accept or reject it
/// while it waits for an answer. Accepting opens the running games on the new game.
/// </summary>
public class GameInviteNotificationBase<TGame, TPlayer, TStatistics> : MonoBehaviour
    where TGame : IBaseGame<TGame, TPlayer, TStatistics>
    where TPlayer : IBasePlayer<TPlayer, TStatistics>
    where TStatistics : IGameStatistics
{
    public Text CreatorName;
    public GameObject Buttons;

    private NotifyCustomTwoPlayerGameCreated invitation;

    public void Init(ChatThreadMessage message, bool showbuttons)
    {
        invitation = message.Notification as NotifyCustomTwoPlayerGameCreated;
        CreatorName.text = invitation != null ? invitation.CreatorName : message.Message;
        Buttons.SetActive(showbuttons && invitation != null);
    }

    /// <summary>
    /// The accept button.
    /// </summary>
    public void Accept()
    {
        Buttons.SetActive(false);
        MessageManager.GameHub.CustomGameReply(new CustomGameReplySignal(true, invitation.GameId)).Done(reply =>
        {
            MenuScreenManagerBase<TGame, TPlayer, TStatistics>.Instance.RunningClicked(invitation.GameId);
        });
    }

    /// <summary>
    /// The reject button.
    /// </summary>
    public void Reject()
    {
        Buttons.SetActive(false);
        MessageManager.GameHub.CustomGameReply(new CustomGameReplySignal(false, invitation.GameId));
    }
}
