/*
 * Base for a list entry showing a running two-player game or a pending invitation to one, generic
 * over game, player and statistics types. Subclasses fill it from a game through the abstract Init
 * and supply the extra-info, visibility and time hooks. The invitation Init shows accept and
 * reject in place of surrender and victory and stores the notification. Accepting runs behind the
 * loading transition and sends the reply; once the reply succeeds, it removes the stored
 * notification and the entry and opens the game in the menu. Rejecting does the same without a
 * transition or opening the game.
 */
using System;
using _GarvoVoSharedScripts.Helpers;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;
using garvoVo.Logic.Base.garvoVoMessaging;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public abstract class RunningGameBase<T, Q, R> : MonoBehaviour where T : IBaseGame<T, Q, R> where Q : IBasePlayer<Q, R> where R : IGameStatistics
{
	public Text Gametype;

	public RawImage OpponentRawImage;

	public GameObject Focus;

	public Text OppenentName;

	public Text ActionPending;

	public Text Turn;

	public Text TimeLeft;

	public Button SurrenderButton;

	public Button VictoryButton;

	public Button AcceptButton;

	public Button RejectButton;

	[HideInInspector]
	public T game;

	protected Q opponent;

	protected bool updatetime;

	/// <summary>
	/// Set only by the invitation Init; Accept and Reject read its GameId, MessageID and CreatorID
	/// from it.
	/// </summary>
	protected NotifyCustomTwoPlayerGameCreated notification;

	private bool invite;

	public abstract void Init(T g, bool infocus);

	protected abstract void AddAdditionalInfo(IAdditionalGameData additionalGameData);

	protected abstract void SetVisibilityAdditionalElements(bool visible);

	protected abstract void RemoveNotes();

	public abstract void UpdateTime();

	public virtual void Init(NotifyCustomTwoPlayerGameCreated invitenotification)
	{
		AcceptButton.gameObject.SetActive(true);
		RejectButton.gameObject.SetActive(true);
		VictoryButton.gameObject.SetActive(false);
		SurrenderButton.gameObject.SetActive(false);
		notification = invitenotification;
		Gametype.text = LocalizationManager.GetTermTranslation(GameType.CustomTwoPlayer.ToString());
		ActionPending.text = ScriptLocalization.Get("Invited");
		ActionPending.color = Color.yellow;
		Focus.SetActive(value: false);
		// The name and turn fields are null-checked, so subclass layouts may omit them; the other
		// fields are used directly.
		if (OppenentName != null)
		{
			OppenentName.text = invitenotification.CreatorName;
		}
		if (Turn != null)
		{
			Turn.gameObject.SetActive(value: false);
		}
		TimeLeft.gameObject.SetActive(value: false);
		SurrenderButton.gameObject.SetActive(value: false);
		VictoryButton.gameObject.SetActive(value: false);
		SetVisibilityAdditionalElements(visible: false);
		// Extra elements are hidden before the subclass adds the invitation's extra data.
		AddAdditionalInfo(invitenotification.AdditionalGameData);
		string pic = invitenotification.CreatorPicture;
		ProfileManagerBase.GetProfileImage(pic).Done(delegate(Texture d)
		{
			OpponentRawImage.texture = d;
		});
	}

	public void AcceptInvite()
	{
		zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ToLoadingScreen", delegate
		{
			MessageManager.GameHub.CustomGameReply(new CustomGameReplySignal(accepted: true, ((garvoVoMessageBase)notification).GameId)).Done(delegate(EmptySignal signal)
			{
				Assets._GarvoVoLibs.Net.Net.Social.RemovePersistedNotification(new RemovePersistedNotificationSignal(((garvoVoMessageBase)notification).MessageID, notification.CreatorID)).Done(delegate(EmptySignal removed)
				{
					// The removal completes later, possibly after the entry is gone; Unity's
					// overloaded == treats a destroyed object as null.
					if (base.gameObject != null)
					{
						UnityEngine.Object.Destroy(base.gameObject);
					}
				});
				// Starts as soon as the reply succeeds, without waiting for the notification
				// removal.
				NetHelpers.CheckForOpenGamesWhereItIsMyTurn();
				zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("MenuStart", delegate
				{
					// Opens the accepted game through the menu singleton of the same T, Q and R.
					zfMonoBehaviourSingleton<MenuScreenManagerBase<T, Q, R>>.Instance.RunningClicked(((garvoVoMessageBase)notification).GameId);
				});
			});
		});
	}

	public void RejectInvite()
	{
		// The entry is destroyed only after both the rejection reply and the notification removal
		// succeed.
		MessageManager.GameHub.CustomGameReply(new CustomGameReplySignal(accepted: false, ((garvoVoMessageBase)notification).GameId)).Done(delegate(EmptySignal signal)
		{
			Assets._GarvoVoLibs.Net.Net.Social.RemovePersistedNotification(new RemovePersistedNotificationSignal(((garvoVoMessageBase)notification).MessageID, notification.CreatorID)).Done(delegate(EmptySignal removed)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			});
		});
	}
}
