/*
 * Every call here takes the same path: a typed wrapper passes its method name and signal to Call,
 * which hands them to garvoVoSignalRHubRunner.Execute on MessageManager.GameHub. The runner sends
 * the signal as JSON and reads the reply as the wrapper's reply type. It then resolves with that
 * reply, or rejects with a reply whose Error holds the reason. The nested classes only group the
 * wrappers by area, so callers write Net.Social.Friends and the like, and no state is kept between
 * calls.
 */
using System;
using Assets._GarvoVoLibs.Net.SignalRHubs;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using Promises;

namespace Assets._GarvoVoLibs.Net
{
    /// <summary>
    /// The server's calls beyond a single game: friends, profile, replays and notifications,
    /// achievements and the matchmaking queue. Each is the hub method of the same name, and
    /// connects the hub first when it is not connected yet.
    /// </summary>
    public static class Net
    {
        /// <summary>
        /// Each call gets a fresh Guid as its id, so logged failures of overlapping calls can be
        /// told apart. Silent is false, so every failure is logged, and connectFirst is true.
        /// TReply needs a parameterless constructor because the runner builds an error reply when
        /// the call fails or its JSON can't be read.
        /// </summary>
        private static Promise<TReply> Call<TReply, TSignal>(string method, TSignal signal) where TReply : IddNetSignal, new()
        {
            return garvoVoSignalRHubRunner.Execute<TReply, TSignal>(MessageManager.GameHub, method, signal, Guid.NewGuid(), false, true);
        }

        public static class Social
        {
            public static Promise<FriendInfosSignal> Friends(GuidSignal signal)
            {
                // The method name string must match the hub's method name; it is checked only when
                // the call runs, not at compile time.
                return Call<FriendInfosSignal, GuidSignal>("Friends", signal);
            }

            public static Promise<BoolSignal> PublishFriendRequest(FriendInfoSignal signal)
            {
                return Call<BoolSignal, FriendInfoSignal>("PublishFriendRequest", signal);
            }

            public static Promise<EmptySignal> RemoveFriend(GuidSignal signal)
            {
                return Call<EmptySignal, GuidSignal>("RemoveFriend", signal);
            }

            public static Promise<EmptySignal> AnswerFriendRequest(AnswerFriendRequestSignal signal)
            {
                return Call<EmptySignal, AnswerFriendRequestSignal>("AnswerFriendRequest", signal);
            }

            public static Promise<UsersSignal> SearchForUsersWithDisplayName(StringSignal signal)
            {
                return Call<UsersSignal, StringSignal>("SearchForUsersWithDisplayName", signal);
            }

            public static Promise<SetDisplayNameReplySignal> SetDisplayName(SetProfileNameAndImageSignal signal)
            {
                // SetDisplayName and SetProfileImage take the same signal type, but only the
                // display name call returns a reply with content; the image call resolves with an
                // EmptySignal.
                return Call<SetDisplayNameReplySignal, SetProfileNameAndImageSignal>("SetDisplayName", signal);
            }

            public static Promise<EmptySignal> SetProfileImage(SetProfileNameAndImageSignal signal)
            {
                return Call<EmptySignal, SetProfileNameAndImageSignal>("SetProfileImage", signal);
            }

            public static Promise<ReplaysSignal> Replays(GuidAndPrefixSignal signal)
            {
                return Call<ReplaysSignal, GuidAndPrefixSignal>("Replays", signal);
            }

            public static Promise<GameReplayDataSignal> ConcreteReplay(GuidSignal signal)
            {
                return Call<GameReplayDataSignal, GuidSignal>("ConcreteReplay", signal);
            }

            public static Promise<EmptySignal> RemoveReplayFromAccount(RemoveReplayFromAccountSignal signal)
            {
                return Call<EmptySignal, RemoveReplayFromAccountSignal>("RemoveReplayFromAccount", signal);
            }

            public static Promise<EmptySignal> RemovePersistedNotification(RemovePersistedNotificationSignal signal)
            {
                return Call<EmptySignal, RemovePersistedNotificationSignal>("RemovePersistedNotification", signal);
            }

            public static Promise<ChatThreadSignal> RequestNotificationsThreadForUser(StringSignal signal)
            {
                // ChatThreadsManager passes the game prefix here and turns each message of the
                // returned thread into a row.
                return Call<ChatThreadSignal, StringSignal>("RequestNotificationsThreadForUser", signal);
            }

            public static Promise<ChatThreadInfosSignal> MyChatThreadInfosWithFriends(EmptySignal signal)
            {
                return Call<ChatThreadInfosSignal, EmptySignal>("MyChatThreadInfosWithFriends", signal);
            }

            public static Promise<EmptySignal> ReportOnline(StringSignal signal)
            {
                return Call<EmptySignal, StringSignal>("ReportOnline", signal);
            }
        }

        public static class Achievements
        {
            /// <summary>
            /// Takes an EmptySignal, so nothing in the request itself names the game.
            /// </summary>
            public static Promise<AchievementsInfoSignal> MyAchievementsForGame(EmptySignal signal)
            {
                return Call<AchievementsInfoSignal, EmptySignal>("MyAchievementsForGame", signal);
            }
        }

        public static class MatchMaking
        {
            public static Promise<MatchMakingRequestInfoSignal> MatchMakingRequestInfo(StringSignal signal)
            {
                return Call<MatchMakingRequestInfoSignal, StringSignal>("MatchMakingRequestInfo", signal);
            }
        }
    }
}
