// Stand-in for the game's server: the players' accounts, friends, notifications and ratings,
// kept in memory while the server runs. Signing in is not checked: a connection is the account
// it names.
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics;
using garvoVo.BaseLogic.Profile;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS.Model;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;

namespace GameServer
{
    public class Account
    {
        public garvoVoAccountInfo Info;

        /// <summary>The player's statistics; CurrentELOScore is the rating.</summary>
        public Statistics Statistics = new Statistics { CurrentELOScore = Accounts.StartRating, HighestELOScore = Accounts.StartRating };

        public Dictionary<Guid, FriendInfo> Friends = new Dictionary<Guid, FriendInfo>();

        /// <summary>Notifications kept until the player removes them, such as game invitations.</summary>
        public ChatThread Notifications = new ChatThread();
    }

    /// <summary>
    /// The accounts; every member locks this object, which is also the lock of the games list.
    /// </summary>
    public class Accounts
    {
        public const int StartRating = 1000;
        public const string Prefix = "ins";
        private readonly Dictionary<Guid, Account> accounts = new Dictionary<Guid, Account>();
        private readonly IHubContext<GameHub> hub;

        public Accounts(IHubContext<GameHub> hub)
        {
            this.hub = hub;
        }

        public Account Get(Guid id)
        {
            lock (this)
            {
                if (!accounts.ContainsKey(id))
                {
                    accounts[id] = new Account { Info = new garvoVoAccountInfo { garvoVoId = id, DisplayName = "Player " + id.ToString().Substring(0, 4), ProfilePicUrl = "", GamesInfo = new GamesInfo { Games = { Prefix }, LastOnlineGlobalUTC = DateTime.UtcNow } } };
                }
                return accounts[id];
            }
        }

        /// <summary>Sends the message to the account's connections as "StreamMessage".</summary>
        public void Push(Guid id, garvoVoMessageBase message)
        {
            hub.Clients.Group(id.ToString()).SendAsync("StreamMessage", JsonConvert.SerializeObject(message, ServerHost.Json));
        }

        /// <summary>Keeps the notification in the account's notifications and sends it.</summary>
        public void Notify(Guid id, garvoVoNotificationBase notification, Guid sender)
        {
            notification.GamePrefix = Prefix;
            notification.MessageID = Guid.NewGuid();
            lock (this)
            {
                Get(id).Notifications.ChatMessages.Add(new ChatThreadMessage { Sender = sender, Notification = notification });
            }
            Push(id, notification);
        }

        public EmptySignal RemoveNotification(Guid id, Guid messageId)
        {
            lock (this)
            {
                Get(id).Notifications.ChatMessages.RemoveAll(message => message.Notification != null && message.Notification.MessageID == messageId);
            }
            return new EmptySignal();
        }

        public EmptySignal ReportOnline(Guid id)
        {
            Get(id).Info.GamesInfo.LastOnlineGlobalUTC = DateTime.UtcNow;
            return new EmptySignal();
        }

        /// <summary>The account's friends, with each friend's name and picture as they are now.</summary>
        public FriendInfosSignal Friends(Guid id)
        {
            lock (this)
            {
                foreach (FriendInfo friend in Get(id).Friends.Values)
                {
                    friend.DisplayName = Get(friend.garvoVoAccountID).Info.DisplayName;
                    friend.ProfilePicUrl = Get(friend.garvoVoAccountID).Info.ProfilePicUrl;
                }
                return new FriendInfosSignal { Friends = Get(id).Friends.Values.ToList() };
            }
        }

        /// <summary>
        /// Asks the other account for friendship: each side lists the other, accepted by the asking
        /// side only, until the other answers.
        /// </summary>
        public BoolSignal RequestFriend(Guid id, Guid friendId)
        {
            lock (this)
            {
                Friend(id, friendId).AcceptedSelf = true;
                Friend(friendId, id).AcceptedOther = true;
            }
            return new BoolSignal(true);
        }

        /// <summary>
        /// Accepts a friendship, or refuses or ends one; the other account is told.
        /// </summary>
        public EmptySignal AnswerFriend(Guid id, Guid friendId, bool accept)
        {
            lock (this)
            {
                if (accept)
                {
                    Friend(id, friendId).AcceptedSelf = true;
                    Friend(friendId, id).AcceptedOther = true;
                }
                else
                {
                    Get(id).Friends.Remove(friendId);
                    Get(friendId).Friends.Remove(id);
                }
            }
            Notify(friendId, accept ? (garvoVoNotificationBase)new NotifyFriendRequestAnswer() : new NotifyRemovedFromFriendList(), id);
            return new EmptySignal();
        }

        private FriendInfo Friend(Guid id, Guid friendId)
        {
            garvoVoAccountInfo info = Get(friendId).Info;
            if (!Get(id).Friends.ContainsKey(friendId))
            {
                Get(id).Friends[friendId] = new FriendInfo { garvoVoAccountID = friendId, DisplayName = info.DisplayName, ProfilePicUrl = info.ProfilePicUrl, GamesInfo = info.GamesInfo };
            }
            return Get(id).Friends[friendId];
        }

        public UsersSignal Search(string name)
        {
            lock (this)
            {
                return new UsersSignal { Users = accounts.Values.Select(account => account.Info).Where(info => info.DisplayName.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0).ToList() };
            }
        }

        /// <summary>Renames the account; a name that another account has is refused as "taken".</summary>
        public SetDisplayNameReplySignal SetName(Guid id, string name)
        {
            lock (this)
            {
                if (accounts.Values.Any(account => account.Info.garvoVoId != id && string.Equals(account.Info.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
                {
                    return new SetDisplayNameReplySignal { ErrorCode = "taken" };
                }
                Get(id).Info.DisplayName = name;
            }
            return new SetDisplayNameReplySignal { Done = true, DisplayName = name };
        }

        public EmptySignal SetImage(Guid id, string picture)
        {
            Get(id).Info.ProfilePicUrl = picture;
            return new EmptySignal();
        }

        /// <summary>
        /// The ten best rated players and the five around the account. The rank name is "Rank"
        /// and the tier of the rating, one per hundred points above the start rating.
        /// </summary>
        public RankingReplySignal Ranking(Guid id)
        {
            lock (this)
            {
                int rating = Get(id).Statistics.CurrentELOScore;
                List<RankingEntry> all = accounts.Values.OrderByDescending(account => account.Statistics.CurrentELOScore)
                    .Select((account, index) => new RankingEntry { Rank = index + 1, EloScore = account.Statistics.CurrentELOScore, DisplayName = account.Info.DisplayName, AccountId = account.Info.garvoVoId }).ToList();
                int mine = all.FindIndex(entry => entry.AccountId == id);
                return new RankingReplySignal { RankingInfo = new RankingInfo { MyRankName = "Rank" + Math.Max(0, (rating - StartRating) / 100), Top10 = all.Take(10).ToList(), MySegment = all.Skip(Math.Max(0, mine - 2)).Take(5).ToList() } };
            }
        }
    }
}
