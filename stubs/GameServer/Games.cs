// Stand-in for the game's server: the games, run by the rules part's BackendGameLogicController
// and ServerMessageManager, the matchmaking queues and the end of games with ratings, statistics
// and achievements. Kept in memory while the server runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.EtagWrapper;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.BaseLogic.Mechanics.ELO_Rating;
using garvoVo.BaseLogic.Profile;
using garvoVo.BaseLogic.Tools;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Messages.Manager;
using garvoVo.Logic.INS.Messages.Messages;
using garvoVo.Logic.INS.Messages.Signals;
using garvoVo.Logic.INS.Model;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace GameServer
{
    /// <summary>
    /// A running or ended game with its message manager. Its members are used under its own lock.
    /// </summary>
    public class GameRecord
    {
        public Game Game;
        public ServerMessageManagerBase MessageManager;

        /// <summary>The player whose call is being answered; that player is sent none of its messages.</summary>
        public Guid Sender;

        /// <summary>The player whose due time was set last.</summary>
        public Guid Awaited;

        /// <summary>Made by the ranked queue: its end changes the players' ratings.</summary>
        public bool Rated;
        public bool Finished;
        public bool Thinking;
        public HashSet<Guid> Invited = new HashSet<Guid>();
        public HashSet<Guid> Archived = new HashSet<Guid>();

        /// <summary>The players who removed the game's replay from their profile.</summary>
        public HashSet<Guid> ReplayRemoved = new HashSet<Guid>();
        public DateTime EndTime;
        public ChatThread Chat = new ChatThread();
    }

    public class Games
    {
        private readonly BackendGameLogicController controller = new BackendGameLogicController();
        private readonly ServerAchievementsManager achievements;
        private readonly Dictionary<Guid, GameRecord> games = new Dictionary<Guid, GameRecord>();
        private readonly List<MatchMakingQueueRequest>[] queues = { new List<MatchMakingQueueRequest>(), new List<MatchMakingQueueRequest>() };
        private readonly Accounts accounts;
        private readonly int turnTimeInMinutes;

        public Games(Accounts accounts, IConfiguration configuration)
        {
            this.accounts = accounts;
            achievements = (ServerAchievementsManager)controller.CreateServerAchievementsManager();
            turnTimeInMinutes = configuration.GetValue("TurnTimeInMinutes", 1440);
        }

        /// <summary>
        /// Puts the player in the ranked or the fast queue for that many games, or takes it out
        /// with 0. Queued players are paired in the order they came; each pair gets a game.
        /// </summary>
        public EmptySignal Queue(Guid id, int count, bool fast)
        {
            List<List<MatchMakingQueueRequest>> pairs = new List<List<MatchMakingQueueRequest>>();
            lock (accounts)
            {
                List<MatchMakingQueueRequest> queue = queues[fast ? 1 : 0];
                queues[0].RemoveAll(request => request.UserInfo.garvoVoId == id);
                queues[1].RemoveAll(request => request.UserInfo.garvoVoId == id);
                if (count <= 0)
                {
                    return new EmptySignal();
                }
                queue.Add(new MatchMakingQueueRequest { UserInfo = accounts.Get(id).Info, RequestedGamesCount = count });
                accounts.Push(id, new MatchMakingQueueJoinedStreamMessage { ServerTime = DateTime.UtcNow, GamePrefix = Accounts.Prefix });
                while (queue.Count > 1)
                {
                    pairs.Add(new List<MatchMakingQueueRequest> { queue[0], queue[1] });
                    queue.RemoveAll(request => pairs.Last().Contains(request) && --request.RequestedGamesCount <= 0);
                }
            }
            foreach (List<MatchMakingQueueRequest> pair in pairs)
            {
                INSAdditionalData data = new INSAdditionalData { RandomSeed = Random.Shared.Next(), TurnTimeInMinutes = turnTimeInMinutes, CustomGameTimeoutMode = CustomGameTimeoutMode.NoForfeitOutcome };
                Game game = (Game)controller.CreateRankedGame(pair, data).Key;
                Start(game, data, new List<Guid>(), true);
                for (int i = 0; i < 2; i++)
                {
                    Guid player = pair[i].UserInfo.garvoVoId;
                    accounts.Push(player, new MatchMakedGameCreatedStreamMessage { GameId = game.Id, GamePrefix = Accounts.Prefix, OwnPlayerIndex = i, OwnPlayerInfo = pair[i].UserInfo, OtherPlayerInfo = pair[1 - i].UserInfo, TurnTimeInMinutes = turnTimeInMinutes, AdditionalGameData = data, FastQueue = fast });
                    accounts.Push(player, new StartGameStreamMessage { GameId = game.Id, GamePrefix = Accounts.Prefix });
                }
            }
            return new EmptySignal();
        }

        public MatchMakingRequestInfoSignal QueueInfo(Guid id)
        {
            lock (accounts)
            {
                MatchMakingQueueRequest request = queues[0].Concat(queues[1]).FirstOrDefault(r => r.UserInfo.garvoVoId == id);
                return new MatchMakingRequestInfoSignal { MatchMakingQueueRequest = request ?? new MatchMakingQueueRequest { UserInfo = accounts.Get(id).Info } };
            }
        }

        /// <summary>
        /// Makes the game of the description's invitees, the caller among them; AI invitees get
        /// seats of their own, run by the server AI. The game starts at once; the other invited
        /// players are sent an invitation and see the game once they accept it.
        /// </summary>
        public GuidSignal CustomGame(Guid id, CustomGameDescription description)
        {
            IAdditionalGameData data = description.AdditionalGameData ?? JsonConvert.DeserializeObject<INSAdditionalData>(description.SerializedAdditionalGameData, ServerHost.Json);
            data = controller.ValidateAndPopulateAdditionalDataForCustomGame(id, data, new List<string>(), false);
            data.TurnTimeInMinutes = data.TurnTimeInMinutes > 0 ? data.TurnTimeInMinutes : turnTimeInMinutes;
            List<Guid> ais = new List<Guid>();
            description.GameId = Guid.NewGuid();
            description.SortedPlayerNamePairs = description.Invitees.Select(invitee =>
            {
                Guid player = invitee.IsAI ? Guid.NewGuid() : invitee.garvoVoAccountID;
                garvoVoAccountInfo info = invitee.IsAI ? new garvoVoAccountInfo { DisplayName = invitee.DisplayName, ProfilePicUrl = invitee.ProfilePicUrl } : accounts.Get(player).Info;
                if (invitee.IsAI)
                {
                    ais.Add(player);
                }
                return new PlayerIdNamePic { Id = player, Name = info.DisplayName, ImageUrl = info.ProfilePicUrl, isAI = invitee.IsAI };
            }).ToList();
            description.AdditionalGameData = data;
            description.TurnTimeInMinutes = data.TurnTimeInMinutes;
            description.CustomGameTimeoutMode = data.CustomGameTimeoutMode;
            Game game = controller.CreateNewGame(description);
            data = controller.FinalizeAdditionalDataForCustomGame(game, data);
            List<Guid> invited = game.PlayerGuidsSorted.Where(player => player != id && !ais.Contains(player)).ToList();
            Start(game, data, ais, false).Invited.UnionWith(invited);
            garvoVoAccountInfo creator = accounts.Get(id).Info;
            foreach (Guid player in invited)
            {
                accounts.Notify(player, new NotifyCustomTwoPlayerGameCreated { GameId = game.Id, PlayerIdNamePics = description.SortedPlayerNamePairs, AdditionalGameData = data, CreatorID = id, CreatorName = creator.DisplayName, CreatorPicture = creator.ProfilePicUrl }, id);
            }
            return new GuidSignal(game.Id);
        }

        /// <summary>An invited player joins the game, or leaves its seat to the server AI.</summary>
        public EmptySignal CustomGameReply(Guid id, CustomGameReplySignal reply)
        {
            InGame(id, reply.GameId, record =>
            {
                record.Invited.Remove(id);
                if (!reply.Accepted)
                {
                    controller.SurrenderExecuteOnServer(record.Game, id, record.MessageManager);
                }
                return 0;
            });
            return new EmptySignal();
        }

        /// <summary>
        /// Sets up and starts a game on the server: its network data, its message manager, which
        /// sends each message to the game's players, and its AI seats.
        /// </summary>
        private GameRecord Start(Game game, IAdditionalGameData data, List<Guid> ais, bool rated)
        {
            data.GameId = game.Id;
            data.GameType = game.MetaGameInfos.GameType;
            data.SortedPlayerNamePairs = game.PlayerGuidsSorted.Select(player => new PlayerIdNamePic { Id = player, Name = game.Players[player].Name, ImageUrl = game.Players[player].ImageUrl, isAI = ais.Contains(player) }).ToList();
            game.NetworkGameInfos = new NetworkGameInfos { AdditionalGameData = data, PlayerIds = game.PlayerGuidsSorted.ToList(), PureAIPlayers = ais };
            GameRecord record = new GameRecord { Game = game, Rated = rated };
            record.MessageManager = controller.CreateServerMessageManager(game, game.PlayerGuidsSorted);
            record.MessageManager.MessageForReceiver += (player, message) =>
            {
                if (player != record.Sender)
                {
                    accounts.Push(player, ForClient(message));
                }
            };
            lock (accounts)
            {
                games[game.Id] = record;
            }
            InGame(Guid.Empty, game.Id, r =>
            {
                controller.StartGame(game, r.MessageManager);
                foreach (Guid ai in ais)
                {
                    ((ServerMessageManager)r.MessageManager).DisplayAITakeover(ai);
                }
                controller.SetCasualAIPlayers(game, ais, r.MessageManager);
                return 0;
            });
            return record;
        }

        /// <summary>
        /// The message as the clients' message feed takes it: the game's stream records an end turn
        /// as NotifyEndTurnMessage, as reloads read it; the feed listens for RequestEndTurnMessage.
        /// </summary>
        private static garvoVoMessageBase ForClient(garvoVoMessageBase message)
        {
            NotifyEndTurnMessage endTurn = message as NotifyEndTurnMessage;
            return endTurn == null ? message : new RequestEndTurnMessage(endTurn.PlayerId) { GameId = endTurn.GameId, MessageID = endTurn.MessageID };
        }

        /// <summary>
        /// Answers a call on a game under the game's lock. A call that fails leaves the game as
        /// its recorded messages rebuild it. Afterwards the server AI plays the seats it runs, the
        /// player the game awaits gets a due time, and an ended game is scored.
        /// </summary>
        private T InGame<T>(Guid id, Guid gameId, Func<GameRecord, T> answer)
        {
            GameRecord record;
            lock (accounts)
            {
                if (!games.TryGetValue(gameId, out record))
                {
                    throw new ArgumentException("No game " + gameId);
                }
            }
            lock (record)
            {
                record.Sender = id;
                try
                {
                    return answer(record);
                }
                catch
                {
                    record.Game = controller.ReloadByTurnSteps(record.Game);
                    record.MessageManager.Game = record.Game;
                    throw;
                }
                finally
                {
                    record.Sender = Guid.Empty;
                    Settle(record);
                }
            }
        }

        private static bool AITurn(Game game)
        {
            Guid next = game.AwaitingInputFromPlayers.FirstOrDefault();
            return !game.MetaGameInfos.GameEnded && next != Guid.Empty && game.Players[next].IsAI;
        }

        private void Settle(GameRecord record)
        {
            Game game = record.Game;
            Guid next = game.AwaitingInputFromPlayers.FirstOrDefault();
            if (AITurn(game))
            {
                if (!record.Thinking)
                {
                    record.Thinking = true;
                    // An AI move that fails leaves the game waiting rather than trying it again.
                    Task.Run(() => InGame(Guid.Empty, game.Id, r =>
                    {
                        if (AITurn(r.Game))
                        {
                            controller.RunServerAI(r.Game, r.MessageManager, r.MessageManager.AI);
                        }
                        r.Thinking = false;
                        return 0;
                    })).ContinueWith(run => Console.WriteLine("Server AI of game " + game.Id + ": " + run.Exception.GetBaseException().Message), TaskContinuationOptions.OnlyOnFaulted);
                }
                return;
            }
            if (next != record.Awaited)
            {
                record.Awaited = next;
                if (next != Guid.Empty)
                {
                    TurnTimeHelper.SetPlayerDueTime(game, next);
                    // The push notification the player would be sent; the client's start opens it with its notify line.
                    Console.WriteLine("Push to " + next + ": your turn in game " + game.Id);
                }
            }
            if (game.MetaGameInfos.GameEnded && !record.Finished)
            {
                record.Finished = true;
                record.EndTime = DateTime.UtcNow;
                Finish(game, record.Rated);
            }
        }

        /// <summary>
        /// Applies a player's turn: its moves in order, then its end of turn.
        /// </summary>
        public GameCommandReplySignal EndTurn(Guid id, EndTurnSignal signal)
        {
            return InGame(id, signal.GameId, record =>
            {
                TypeSwitch moves = controller.CreateServerEndTurnTypeSwitch(record.Game, id, record.MessageManager)
                    .Case<RequestUndoSignal>(undo =>
                    {
                        GameLogicController.RequestUndo(record.Game, id, ((IINSMessageManager)record.MessageManager));
                        record.MessageManager.ProcessReceivers(new RequestUndoMessage(id), false, false);
                    });
                foreach (IddNetSignal move in signal.Signals ?? new List<IddNetSignal>())
                {
                    moves.Switch(move);
                }
                ((IINSMessageManager)record.MessageManager).RequestEndTurn(id);
                return new GameCommandReplySignal { GameId = signal.GameId };
            });
        }

        public GameCommandReplySignal Surrender(Guid id, Guid gameId)
        {
            return InGame(id, gameId, record =>
            {
                controller.SurrenderExecuteOnServer(record.Game, id, record.MessageManager);
                return new GameCommandReplySignal { GameId = gameId };
            });
        }

        /// <summary>
        /// The server AI takes the seats whose due time has passed; the caller, who waits on them,
        /// is sent the takeover too.
        /// </summary>
        public GameCommandReplySignal DueTime(Guid id, Guid gameId)
        {
            return InGame(Guid.Empty, gameId, record =>
            {
                controller.InteractWithGameBecauseOfDueTimeExecuteOnServer(record.Game, id, record.MessageManager);
                return new GameCommandReplySignal { GameId = gameId };
            });
        }

        /// <summary>Called on a timer: handles each running game whose awaited player is past its due time.</summary>
        public void CheckDueTimes()
        {
            List<GameRecord> all;
            lock (accounts)
            {
                all = games.Values.ToList();
            }
            foreach (GameRecord record in all)
            {
                try
                {
                    InGame(Guid.Empty, record.Game.Id, r =>
                    {
                        Game game = r.Game;
                        if (!game.MetaGameInfos.GameEnded && game.AwaitingInputFromPlayers.Any(player => !game.Players[player].IsAI && DateTime.UtcNow > game.MetaGameInfos.PlayerDueTimes[player]))
                        {
                            controller.InteractWithGameBecauseOfDueTimeExecuteOnServer(game, Guid.Empty, r.MessageManager);
                        }
                        return 0;
                    });
                }
                catch (Exception e)
                {
                    Console.WriteLine("Due time of game " + record.Game.Id + ": " + e.Message);
                }
            }
        }

        /// <summary>
        /// Scores an ended game for its players' accounts: the winner, the new ratings of a rated
        /// game, the statistics and the achievements they earn.
        /// </summary>
        private void Finish(Game game, bool rated)
        {
            Dictionary<Guid, int> ranks = game.MetaGameInfos.PlayerIdRankDictionary
                .Where(rank => !game.NetworkGameInfos.PureAIPlayers.Contains(rank.Key)).ToDictionary(rank => rank.Key, rank => rank.Value);
            int best = ranks.Values.Max();
            Guid winner = ranks.First(rank => rank.Value == best).Key;
            game.MetaGameInfos.WinnerId = winner;
            lock (accounts)
            {
                Dictionary<Guid, int> ratings = ranks.ToDictionary(rank => rank.Key, rank => accounts.Get(rank.Key).Statistics.CurrentELOScore);
                if (rated)
                {
                    game.NetworkGameInfos.EloMatchResults = ELOCalculator.Calculate(ranks, ratings);
                    foreach (Guid player in ranks.Keys)
                    {
                        accounts.Push(player, new EloMatchResultsStreamMessage { GameId = game.Id, GamePrefix = Accounts.Prefix, EloMatchResults = game.NetworkGameInfos.EloMatchResults });
                    }
                    if (ratings.Values.Max() > ratings[winner])
                    {
                        achievements.ExecuteEloQuentAchievement(winner);
                    }
                }
                foreach (Guid player in ranks.Keys)
                {
                    Statistics statistics = accounts.Get(player).Statistics;
                    bool won = ranks[player] == best;
                    if (rated)
                    {
                        statistics.PlayedMatches++;
                        statistics.WonMatches += won ? 1 : 0;
                        statistics.LostMatches += won ? 0 : 1;
                        statistics.CurrentELOScore = game.NetworkGameInfos.EloMatchResults.First(result => result.AccountId == player).NewPlayerRank.PublicRating;
                        statistics.HighestELOScore = Math.Max(statistics.HighestELOScore, statistics.CurrentELOScore);
                    }
                    else
                    {
                        statistics.PlayedFriendlyMatches++;
                        statistics.WonFriendlyMatches += won ? 1 : 0;
                        statistics.LostFriendlyMatches += won ? 0 : 1;
                    }
                    statistics.NutsCollected += game.Players[player].Stats.NutsCollected;
                    statistics.FeathersCollected += game.Players[player].Stats.FeathersCollected;
                    achievements.CheckStatisticsAchievements(statistics, player);
                }
            }
        }

        /// <summary>A deep copy made under the game's lock, so that the server AI can go on meanwhile.</summary>
        private static T Copy<T>(T value)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value, ServerHost.Json), ServerHost.Json);
        }

        public GameReplySignal<Game> Game(Guid id, Guid gameId)
        {
            return new GameReplySignal<Game> { GameId = gameId, Game = InGame(id, gameId, record => Copy(record.Game)) };
        }

        public MyGamesReplySignal<Game> MultipleGames(Guid id, List<Guid> gameIds)
        {
            return new MyGamesReplySignal<Game> { ServerTime = DateTime.UtcNow, Games = gameIds.Select(gameId => InGame(id, gameId, record => Copy(record.Game))).ToList() };
        }

        private List<GameRecord> GamesOf(Guid id)
        {
            lock (accounts)
            {
                return games.Values.Where(record => record.Game.Players.ContainsKey(id) && !record.Invited.Contains(id)).ToList();
            }
        }

        /// <summary>
        /// The player's games as their recorded messages and the data to rebuild them from: the
        /// running ones, those whose seat the server AI has taken, and the ended ones not archived.
        /// </summary>
        public MyGamesAsTurnStepsReply MyGamesAsTurnSteps(Guid id)
        {
            MyGamesAsTurnStepsReply reply = new MyGamesAsTurnStepsReply { Games = new List<TurnStepAdditionalDataTuple>(), UnarchivedEndedGames = new List<TurnStepAdditionalDataTuple>(), GamesWithPlayerIsAi = new List<TurnStepAdditionalDataTuple>(), ServerTime = DateTime.UtcNow, UserId = id };
            foreach (GameRecord game in GamesOf(id))
            {
                InGame(id, game.Game.Id, record =>
                {
                    Game g = record.Game;
                    g.NetworkGameInfos.AdditionalGameData.PlayerDueTimes = g.MetaGameInfos.PlayerDueTimes.ToDictionary(due => due.Key, due => due.Value.Ticks);
                    TurnStepAdditionalDataTuple tuple = Copy(new TurnStepAdditionalDataTuple { TurnSteps = g.TurnSteps, AdditionalGameData = g.NetworkGameInfos.AdditionalGameData });
                    if (g.MetaGameInfos.GameEnded)
                    {
                        if (!record.Archived.Contains(id))
                        {
                            reply.UnarchivedEndedGames.Add(tuple);
                        }
                    }
                    else
                    {
                        (g.Players[id].IsAI ? reply.GamesWithPlayerIsAi : reply.Games).Add(tuple);
                    }
                    return 0;
                });
            }
            return reply;
        }

        /// <summary>The running games that await the player's move.</summary>
        public ListSignal<GameEtagPointer> MyTurns(Guid id)
        {
            List<GameEtagPointer> mine = GamesOf(id).Where(game => InGame(id, game.Game.Id, record => !record.Game.MetaGameInfos.GameEnded && record.Game.AwaitingInputFromPlayers.Contains(id)))
                .Select(game => new GameEtagPointer { GameId = game.Game.Id }).ToList();
            return new ListSignal<GameEtagPointer> { Values = mine };
        }

        public EmptySignal Archive(Guid id, Guid gameId)
        {
            return InGame(id, gameId, record =>
            {
                record.Archived.Add(id);
                return new EmptySignal();
            });
        }

        public EmptySignal Chat(Guid id, ChatInGameSignal signal)
        {
            return InGame(id, signal.GameId, record =>
            {
                record.Chat.ChatMessages.Add(new ChatThreadMessage { Sender = id, Message = signal.Message });
                return new EmptySignal();
            });
        }

        public ChatThreadSignal ChatThread(Guid id, Guid gameId)
        {
            return InGame(id, gameId, record => new ChatThreadSignal { ChatThread = Copy(record.Chat) });
        }

        /// <summary>
        /// The replay of an ended game: its players with their ratings after it (-1 unrated) and
        /// its recorded messages as the clients' feed plays them; null while the game runs.
        /// </summary>
        public GameReplayData Replay(Guid id, Guid gameId)
        {
            return InGame(id, gameId, record =>
            {
                Game game = record.Game;
                List<ELOMatchResult> results = game.NetworkGameInfos.EloMatchResults ?? new List<ELOMatchResult>();
                return !record.Finished ? null : Copy(new GameReplayData
                {
                    GameId = game.Id, PlayerOrder = game.PlayerGuidsSorted, AdditionalGameData = game.NetworkGameInfos.AdditionalGameData,
                    GameStartTime = game.MetaGameInfos.GameStartDate, GameEndTime = record.EndTime, Version = game.NetworkGameInfos.Version,
                    TurnSteps = game.TurnSteps.Select(step => new TurnStep { Actions = step.Actions.Select(ForClient).ToList() }).ToList(),
                    PlayerDict = game.PlayerGuidsSorted.ToDictionary(player => player, player => new ReplayPlayerInfo
                    {
                        Name = game.Players[player].Name, ProfilePic = game.Players[player].ImageUrl,
                        Elo = results.Where(result => result.AccountId == player).Select(result => result.RankingPoints).DefaultIfEmpty(-1).First()
                    })
                });
            });
        }

        /// <summary>The replays of the account's ended games that it has not removed.</summary>
        public ReplaysSignal Replays(Guid id)
        {
            return new ReplaysSignal { Replays = GamesOf(id).Where(game => !game.ReplayRemoved.Contains(id)).Select(game => Replay(id, game.Game.Id)).Where(replay => replay != null).ToList() };
        }

        public EmptySignal RemoveReplay(Guid id, Guid gameId)
        {
            return InGame(id, gameId, record =>
            {
                record.ReplayRemoved.Add(id);
                return new EmptySignal();
            });
        }

        /// <summary>The achievements the player has earned in this game kind.</summary>
        public AchievementsInfoSignal Achievements(Guid id)
        {
            lock (accounts)
            {
                Dictionary<string, Dictionary<string, bool>> earned;
                achievements.TriggeredAchievements.TryGetValue(id, out earned);
                return new AchievementsInfoSignal { AchievementInfo = new AchievementInfo { TriggeredAchievements = (earned ?? new Dictionary<string, Dictionary<string, bool>>())
                    .ToDictionary(game => game.Key, game => game.Value.Where(a => a.Value).ToDictionary(a => a.Key, a => default(DateTime))) } };
            }
        }
    }
}
