using garvoVo.BaseLogic.BaseModel;
using Assets._GarvoVoLibs.Net;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;
using garvoVo.BaseLogic.Profile;
using Promises;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A game invitation in the messages screen: who invites, and the buttons to accept or reject it
/// while it waits for an answer. An answered invitation leaves the player's notifications, as one
/// answered in the running games does; accepting then opens the running games on the new game.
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
            RemoveInvitation().Done(removed =>
            {
                MenuScreenManagerBase<TGame, TPlayer, TStatistics>.Instance.RunningClicked(invitation.GameId);
            });
        });
    }

    /// <summary>
    /// The reject button.
    /// </summary>
    public void Reject()
    {
        Buttons.SetActive(false);
        MessageManager.GameHub.CustomGameReply(new CustomGameReplySignal(false, invitation.GameId)).Done(reply => RemoveInvitation());
    }

    private Promise<EmptySignal> RemoveInvitation()
    {
        return Net.Social.RemovePersistedNotification(new RemovePersistedNotificationSignal(invitation.MessageID, invitation.CreatorID));
    }
}
