// Stand-in for the game's server: its hub. The client calls each method by name with the signal
// as JSON and gets the reply signal as JSON; a failure is a reply whose Error says why. The
// connection names the player's account with the query parameter garvoVoId.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics;
using garvoVo.BaseLogic.Profile;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;

namespace GameServer
{
    public class GameHub : Hub
    {
        private readonly Accounts accounts;
        private readonly Games games;

        public GameHub(Accounts accounts, Games games)
        {
            this.accounts = accounts;
            this.games = games;
        }

        private Guid Me
        {
            get { return (Guid)Context.Items["garvoVoId"]; }
        }

        /// <summary>
        /// Signs the connection in as the account it names; an account seen for the first time is
        /// made. Pushed messages reach each connection of the account.
        /// </summary>
        public override Task OnConnectedAsync()
        {
            Guid id = Guid.Parse(Context.GetHttpContext().Request.Query["garvoVoId"]);
            Context.Items["garvoVoId"] = id;
            accounts.Get(id);
            return Groups.AddToGroupAsync(Context.ConnectionId, id.ToString());
        }

        private static string Call<TSignal>(string json, Func<TSignal, IddNetSignal> answer)
        {
            IddNetSignal reply;
            try
            {
                reply = answer(JsonConvert.DeserializeObject<TSignal>(json, ServerHost.Json));
            }
            catch (Exception e)
            {
                reply = new EmptySignal { Error = e.Message };
            }
            return JsonConvert.SerializeObject(reply, ServerHost.Json);
        }

        public string EndTurn(string json) => Call<EndTurnSignal>(json, s => games.EndTurn(Me, s));
        public string JoinQueue(string json) => Call<JoinQueueSignal>(json, s => games.Queue(Me, s.GameRequestCount, false));
        public string FastQueue(string json) => Call<BoolSignal>(json, s => games.Queue(Me, s.Value ? 1 : 0, true));
        public string CancelMatchMaking(string json) => Call<CancelMatchMakingSignal>(json, s => games.Queue(Me, 0, false));
        public string MatchMakingRequestInfo(string json) => Call<StringSignal>(json, s => games.QueueInfo(Me));
        public string CustomGame(string json) => Call<CustomGameSignal>(json, s => games.CustomGame(Me, s.CustomGameDescription));
        public string CustomGameReply(string json) => Call<CustomGameReplySignal>(json, s => games.CustomGameReply(Me, s));
        public string Game(string json) => Call<GameSignal>(json, s => games.Game(Me, s.GameId));
        public string MultipleGames(string json) => Call<ListSignal<Guid>>(json, s => games.MultipleGames(Me, s.Values));
        public string MyGamesAsTurnSteps(string json) => Call<EmptySignal>(json, s => games.MyGamesAsTurnSteps(Me));
        public string MyRunningGamesWithMyTurnCount(string json) => Call<EmptySignal>(json, s => new IntegerSignal { Integer = games.MyTurns(Me).Values.Count });
        public string MyRunningGamesIdWhereItsMyTurn(string json) => Call<EmptySignal>(json, s => games.MyTurns(Me));
        public string SurrenderGame(string json) => Call<GuidSignal>(json, s => games.Surrender(Me, s.Guid));
        public string EndGameBecauseOfDueTime(string json) => Call<GuidSignal>(json, s => games.DueTime(Me, s.Guid));
        public string ArchiveGame(string json) => Call<GuidSignal>(json, s => games.Archive(Me, s.Guid));
        public string ChatInGame(string json) => Call<ChatInGameSignal>(json, s => games.Chat(Me, s));
        public string RequestChatThreadForGame(string json) => Call<GuidSignal>(json, s => games.ChatThread(Me, s.Guid));
        public string Ranking(string json) => Call<GuidSignal>(json, s => accounts.Ranking(s.Guid));
        public string Statistics(string json) => Call<GuidSignal>(json, s => new StatisticsReplySignal { GameStatistics = accounts.Get(s.Guid).Statistics });
        public string MyAchievementsForGame(string json) => Call<EmptySignal>(json, s => games.Achievements(Me));
        public string ReportOnline(string json) => Call<StringSignal>(json, s => accounts.ReportOnline(Me));
        public string RequestNotificationsThreadForUser(string json) => Call<StringSignal>(json, s => new ChatThreadSignal { ChatThread = accounts.Get(Me).Notifications });
        public string RemovePersistedNotification(string json) => Call<RemovePersistedNotificationSignal>(json, s => accounts.RemoveNotification(Me, s.MessageId));
        public string Friends(string json) => Call<GuidSignal>(json, s => accounts.Friends(s.Guid));
        public string PublishFriendRequest(string json) => Call<FriendInfoSignal>(json, s => accounts.RequestFriend(Me, s.FriendInfo.garvoVoAccountID));
        public string AnswerFriendRequest(string json) => Call<AnswerFriendRequestSignal>(json, s => accounts.AnswerFriend(Me, s.FriendId, s.Accept));
        public string RemoveFriend(string json) => Call<GuidSignal>(json, s => accounts.AnswerFriend(Me, s.Guid, false));
        public string SearchForUsersWithDisplayName(string json) => Call<StringSignal>(json, s => accounts.Search(s.String));
        public string SetDisplayName(string json) => Call<SetProfileNameAndImageSignal>(json, s => accounts.SetName(Me, s.DisplayName));
        public string SetProfileImage(string json) => Call<SetProfileNameAndImageSignal>(json, s => accounts.SetImage(Me, s.ProfilePicUrl));
        public string Profile(string json) => Call<GuidSignal>(json, s => new UsersSignal { Users = new List<garvoVoAccountInfo> { accounts.Get(s.Guid).Info } });
        public string MyChatThreadInfosWithFriends(string json) => Call<EmptySignal>(json, s => new ChatThreadInfosSignal { ChatThreadWithFriendInfos = new List<ChatThread>() });
        public string Replays(string json) => Call<GuidAndPrefixSignal>(json, s => games.Replays(s.Guid));
        public string ConcreteReplay(string json) => Call<GuidSignal>(json, s => new GameReplayDataSignal { Replay = games.Replay(Me, s.Guid) });
        public string RemoveReplayFromAccount(string json) => Call<RemoveReplayFromAccountSignal>(json, s => games.RemoveReplay(Me, s.GameId));
    }
}
