/*
 * A matchmaking singleton, generic over game, player and statistics types, joins the queue and
 * reacts to LPManager stream messages. Listeners register in Start, and again on each OnEnable
 * that follows an OnDisable. A created-game message is passed to the callback from SetCallBacks,
 * so that method must run before such a message arrives. A start-game message may open the game
 * view after one second. It also posts a notification that opens the running game and rechecks the
 * ranked queue one second later.
 */
using System;
using _GarvoVoSharedScripts.Helpers;
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;
using garvoVo.Logic.Base.garvoVoMessaging;
using Newtonsoft.Json;
using UnityEngine;

public abstract partial class MatchMakingManagerBase<T, Q, R> : zfMonoBehaviourSingleton<MatchMakingManagerBase<T, Q, R>> where T : IBaseGame<T, Q, R> where Q : IBasePlayer<Q, R> where R : IGameStatistics
{
	protected Action<garvoVoMessageBase> gameFoundCallbackAction;

	protected Action<Guid> gameCancelCallbackAction;

	/// <summary>
	/// Starts true because OnEnable runs before Start, and Start handles the first registration.
	/// </summary>
	private bool listenersInitialized = true;

	public abstract void InvitePlayerForGame(string playerid);

	private void Start()
	{
		RegisterStreamListeners();
	}

	private void OnEnable()
	{
		if (!listenersInitialized)
		{
			RegisterStreamListeners();
			listenersInitialized = true;
		}
	}

	private void OnDisable()
	{
		listenersInitialized = false;
	}

	public void JoinMatchMakingQueue()
	{
		// Asks the queue for exactly one game.
		MessageManager.GameHub.JoinQueue(new JoinQueueSignal
		{
			GameRequestCount = 1
		});
	}

	public void SetCallBacks(Action<garvoVoMessageBase> callbackActionGameCreated, Action<Guid> cancelCallback)
	{
		gameFoundCallbackAction = callbackActionGameCreated;
		gameCancelCallbackAction = cancelCallback;
	}

	protected void RegisterStreamListeners()
	{
		zfMonoBehaviourSingleton<LPManager>.Instance.AddListener(typeof(MatchMakingQueueJoinedStreamMessage), delegate(object sender, LPManager.FeedMessageArgs msg)
		{
			MatchMakingQueueJoinedStreamMessage matchMakingQueueJoinedStreamMessage = msg.Message as MatchMakingQueueJoinedStreamMessage;
			// Stores the server time from the joined message in UTC.
			zfMonoBehaviourSingleton<ServerTimeHolder>.Instance.Time = matchMakingQueueJoinedStreamMessage.ServerTime.ToUniversalTime();
            NetHelpers.CheckIfUserIsInRankedQueue(zfMonoBehaviourSingleton<garvoVoIdentityManager>._.GamePrefix);
		});
		zfMonoBehaviourSingleton<LPManager>.Instance.AddListener(typeof(MatchMakedGameCreatedStreamMessage), delegate(object sender, LPManager.FeedMessageArgs msg)
		{
			MatchMakedGameCreatedStreamMessage matchMakedGameCreatedStreamMessage = msg.Message as MatchMakedGameCreatedStreamMessage;
			// SetCallBacks must have set this delegate, because invoking a null delegate throws.
			gameFoundCallbackAction(matchMakedGameCreatedStreamMessage);
			NetHelpers.CheckForOpenGamesWhereItIsMyTurn();
		});
		zfMonoBehaviourSingleton<LPManager>.Instance.AddListener(typeof(MatchmakingCanceledStreamMessage), OnMatchmakingCanceled);
		zfMonoBehaviourSingleton<LPManager>.Instance.AddListener(typeof(StartGameStreamMessage), delegate(object sender, LPManager.FeedMessageArgs msg)
        {
			StartGameStreamMessage message = (StartGameStreamMessage)msg.Message;
			// The game view is initialized only when the online play manager's canvas is visible
			// (alpha above zero), and only after a one-second delay.
			if (zfMonoBehaviourSingleton<OnlinePlayManagerBase<T, Q, R>>.Instance.gameObject.GetComponent<CanvasGroup>().alpha > 0f)
			{
				Run.After(1f, delegate
				{
					StartCoroutine(zfMonoBehaviourSingleton<OnlinePlayManagerBase<T, Q, R>>.Instance.Init(message.GameId));
				});
			}
			zfMonoBehaviourSingleton<NotificationsManager>._.NewNotification("New Game started!", delegate
			{
				zfMonoBehaviourSingleton<MenuScreenManagerBase<T, Q, R>>.Instance.RunningClicked(message.GameId);
			});
			Run.After(1f, delegate
            {
                NetHelpers.CheckIfUserIsInRankedQueue(zfMonoBehaviourSingleton<garvoVoIdentityManager>._.GamePrefix);
            });
		});
	}
}
