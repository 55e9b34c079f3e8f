/*
 * Static helpers that wrap server calls in promises, updating local managers before settling so
 * callers see fresh state. Failures reject without changing local state, except the open-games
 * count, which falls back to the running-games number.
 */
using System;
using System.Linq;


using Promises;

using garvoVo.BaseLogic.Profile;

using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;
using garvoVo.BaseLogic.garvoVoApiCommands.Replys;
using garvoVo.Logic.Base.garvoVoApiCommands;

using Assets._GarvoVoLibs.Net;
using Assets._GarvoVoSharedScripts.Helpers;

using Message = garvoVo.BaseLogic.Profile.ChatThreadMessage;


namespace _GarvoVoSharedScripts.Helpers{
	public class NetHelpers {
		

		public static Run CreateReportOnlineTask(string gamePrefix){
			// The returned Run is the caller's handle to the repeating task; each tick reports
			// presence only while SRManager reports online.
			return Run.Every (30, 30, () => {
				if(SRManager._.IsOnline)
        			Net.Social.ReportOnline (new StringSignal( gamePrefix ));
			});
		}

		public static Promise<MatchMakingRequestInfoSignal> CheckIfUserIsInRankedQueue(string gamePrefix) {
			var def = new Deferred<MatchMakingRequestInfoSignal>();

			Net.MatchMaking.MatchMakingRequestInfo( new StringSignal( gamePrefix ) )
				.Done( ( MatchMakingRequestInfoSignal signal ) => {
					
					// Any requested ranked games means the user is queued, so the ranked state is
					// entered; zero exits it.
					if ( signal.MatchMakingQueueRequest.RequestedGamesCount > 0 ) { // in ranked game
						NewGameManager._.EnterRankedClicked();
					} else { // out of ranked game
						NewGameManager._.ExitRankedClicked();
					}
					// Resolves only after the ranked state is updated; a failed request rejects
					// and leaves that state unchanged.
					def.Resolve( signal );

				})
				.Fail(()=>{
					def.Reject();
				});

			return def.Promise();
		}

		public static Promise CheckForChatMessages() {
			var def = new Deferred();
			Net.Social.MyChatThreadInfosWithFriends( new EmptySignal() ) .Done( (signal) => {
				// Chat threads are handed to ChatThreadsManager before resolving, so continuations
				// see the loaded threads.
				ChatThreadsManager._.Init( signal.ChatThreadWithFriendInfos );
				def.Resolve();
			}).Fail(()=>{
				def.Reject();
			});
			return def.Promise();
		}

		public static Promise CheckForOpenGamesWhereItIsMyTurn() {
			var def = new Deferred();
			// This promise is rejected if the running-games count fails and resolved once the
			// open game count has been set.
			MessageManager.GameHub.MyRunningGamesWithMyTurnCount( new EmptySignal() ).Done( (signal) => {
				Net.Social.RequestNotificationsThreadForUser(new StringSignal( garvoVoIdentityManager._.GamePrefix ) ).Done( (ct) => {
					// Counts notifications for this game's prefix whose type is the custom
					// two-player game creation; e.g. 2 running games with my turn plus 1
					// invitation set 3 open games.
					var openCustomGameInvitationCount = ct.ChatThread.ChatMessages.Count(msg => msg.Notification != null && msg.Notification.GamePrefix == garvoVoIdentityManager._.GamePrefix && msg.Notification.MessageType == "garvoVo.BaseLogic.garvoVoMessaging.NotifyCustomTwoPlayerGameCreated");
					BaseManagerHolder.OnlinePlayManager.SetOpenOnlineGames( signal.Integer + openCustomGameInvitationCount );
					def.Resolve();
				}).Fail(()=>{
					// If the notification thread fails, only the running-games count is used and
					// the promise still resolves.
					BaseManagerHolder.OnlinePlayManager.SetOpenOnlineGames( signal.Integer );
					def.Resolve();
				});
				
			}).Fail(()=>{
				def.Reject();
			});
			return def.Promise();
		}

		public static Promise<MergeKeySetReply> AccountMergeInfos() {
			var def = new Deferred<MergeKeySetReply>();
			zfMonoBehaviourSingleton<WebServiceHelper>.Instance.ApiCall<MergeKeySetReply, MergeKeySetRequestCommand>( new MergeKeySetRequestCommand() ).Done( ( ApiReplyWrapper<MergeKeySetReply> wrapper ) => {
				// Unwraps the reply; on failure the wrapper is dropped and the promise rejects
				// without data.
				def.Resolve( wrapper.Reply );
			} ).Fail( ( ApiReplyWrapper<MergeKeySetReply> wrapper ) => {
				def.Reject();
			} );
			return def.Promise();
		}
	}
}
