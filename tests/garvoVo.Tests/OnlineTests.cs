/*
 * Drives the client's scene end to end against a game server started in this process, while a
 * second hub connection plays the other seat. OnlineTestBase.Start must run first in each test: it
 * builds and starts the server, connects the other seat and records every StreamMessage pushed to
 * it, then loads the client's scene, points it at the server and, when online, waits for the
 * signed-in name. Tests act on the client through Host text commands (Do, Show, Listed) and poll
 * with Until while client frames run. They act as the other seat with Call and check its pushes
 * with Pushed. Dispose tears everything down in reverse.
 */
extern alias client;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using GameServer;
using client::garvoVo.Example;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.BaseLogic.Profile;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS.Messages.Messages;
using garvoVo.Logic.INS.Messages.Signals;
using garvoVo.Logic.INS.Model;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace garvoVo.Tests
{
    /// <summary>
    /// The client, as the start joins it, against the game-server stand-in on a free loopback
    /// port; the other player is a second connection that calls the hub as a client does.
    /// </summary>
    public abstract class OnlineTestBase : IDisposable
    {
        /// <summary>
        /// Set only by Start, so Dispose reaches it through null-conditional calls and still runs
        /// if Start failed early.
        /// </summary>
        protected WebApplication server;
        protected HubConnection other;
        protected readonly Guid otherId = Guid.NewGuid();
        /// <summary>
        /// Filled on the hub connection's callback thread and read by Pushed on the test thread, so
        /// every access locks on the list itself. Messages are never removed, so a message that
        /// arrived before Pushed is asked for is still found.
        /// </summary>
        readonly List<garvoVoMessageBase> pushed = new List<garvoVoMessageBase>();

        /// <summary>Starts the server with the turn time of matchmade games, the other seat's connection and the client's scene; online, the client signs in through the online game.</summary>
        protected void Start(int turnTimeInMinutes = 1440, bool online = true)
        {
            // Port 0 lets the operating system choose a free port; server.Urls then reports the
            // address actually bound, which is used below. The due-time check interval is an hour,
            // far longer than any test runs.
            server = ServerHost.Build(new[] { "--urls", "http://127.0.0.1:0", "--TurnTimeInMinutes", turnTimeInMinutes.ToString(), "--DueTimeCheckSeconds", "3600" });
            server.StartAsync().Wait();
            // The other seat's id goes in the garvoVoId query string, so the hub treats this
            // connection as account otherId.
            other = new HubConnectionBuilder().WithUrl(server.Urls.First() + "/garvoVoGameINSHub?garvoVoId=" + otherId).Build();
            other.On<string>("StreamMessage", json =>
            {
                // The type name comes from the message's own MessageType field. The next lines
                // look it up first in Game's assembly, then in garvoVoMessageBase's, and
                // deserialize into that type with the server's JSON settings.
                string type = (string)JObject.Parse(json)["MessageType"];
                lock (pushed)
                {
                    pushed.Add((garvoVoMessageBase)JsonConvert.DeserializeObject(json, typeof(Game).Assembly.GetType(type) ?? typeof(garvoVoMessageBase).Assembly.GetType(type), ServerHost.Json));
                }
            });
            other.StartAsync().Wait();
            // A fresh temporary folder per test keeps data the client saves in one test out of the
            // next.
            Application.persistentDataPath = Directory.CreateTempSubdirectory("garvoVo").FullName;
            // Loading scene 0 now builds the client scene, and one frame step lets its objects
            // start before the address is set.
            SceneManager.SceneBuilder = index => Scene.Build();
            SceneManager.LoadScene(0);
            PlayerLoop.Step(0.1f);
            // The client is given the server's real bound address, which is only known after
            // StartAsync.
            client::SRManager.Instance.ServerAddress = server.Urls.First() + "/";
            Host.Settle(1);
            Do("click OptionsButton", "type SpeedSlider 20");
            if (online)
            {
                Do("click NewGameButton", "click OnlineGameButton");
                // Sign-in counts as done when the name shows "Player " plus the first four
                // characters of the client's id, e.g. an id beginning 3f2a shows "Player 3f2a".
                Until(() => Show().Contains("NameText: Player " + MyId.ToString().Substring(0, 4)));
            }
        }

        /// <summary>Stops the server; the settings outlive the data folder in this process, so the profile's name goes back to none.</summary>
        public void Dispose()
        {
            // The scene is replaced with an empty one and stepped once before the hub connection
            // and the server are closed, in that order.
            PlayerPrefs.SetString("ProfileName", "");
            SceneManager.SceneBuilder = index => { };
            SceneManager.LoadScene(0);
            PlayerLoop.Step(0.1f);
            other?.DisposeAsync().AsTask().Wait();
            server?.StopAsync().Wait();
            server?.DisposeAsync().AsTask().Wait();
        }

        /// <summary>
        /// Read fresh on each use, so it follows a new account after a logout.
        /// </summary>
        protected static Guid MyId => client::garvoVoIdentityManager.Instance.garvoVoId;

        /// <summary>
        /// Throws if the client holds no current game, which is why the Until conditions test
        /// GetCurrentGameData for null before reading it.
        /// </summary>
        protected static Game Game => client::GameHolder.Instance.GetCurrentGameData().Data;

        protected static void Do(params string[] lines)
        {
            foreach (string line in lines)
            {
                // Host.Do returns an empty string on success. Any other text fails the test at
                // that command, and the remaining commands don't run.
                Assert.Equal("", Host.Do(line));
            }
        }

        protected static string Show() => Host.Show();

        /// <summary>
        /// Takes the first screen line starting "what: " and splits the rest on ", ", so "click:
        /// Confirm, Cancel" gives Confirm and Cancel. With no matching line the group is empty and
        /// the list holds one empty string rather than none.
        /// </summary>
        protected static List<string> Listed(string what) => Regex.Match(Show(), "^" + what + ": (.*)$", RegexOptions.Multiline).Groups[1].Value.Split(", ").ToList();

        /// <summary>Runs the client's frames until the condition holds, for up to twenty seconds.</summary>
        protected static void Until(Func<bool> condition)
        {
            // Each round sleeps 100 ms of wall time and runs 0.2 s of client time. After 100
            // rounds the condition is checked once more, so the assertion reports the final state.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
                Host.Settle(0.2f);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// Sends the signal as JSON with the server's settings, invokes the hub method as the other
        /// seat, and blocks on the string reply before deserializing it into T. A failing hub call
        /// surfaces from .Result as an exception.
        /// </summary>
        protected T Call<T>(string method, object signal) =>
            JsonConvert.DeserializeObject<T>(other.InvokeAsync<string>(method, JsonConvert.SerializeObject(signal, ServerHost.Json)).Result, ServerHost.Json);

        protected T Pushed<T>(Func<T, bool> match = null) where T : garvoVoMessageBase
        {
            // Returns the first pushed message of type T that the optional filter accepts, waiting
            // through Until. Because the list is kept, a second call can return the same message
            // again, so tests that expect a later one filter it out.
            T found = null;
            Until(() =>
            {
                lock (pushed)
                {
                    found = pushed.OfType<T>().FirstOrDefault(m => match == null || match(m));
                }
                return found != null;
            });
            return found;
        }

        /// <summary>The client joins the ranked queue from its matchmaker panel, the other seat over the hub; the client opens the game.</summary>
        protected Guid RankedGame()
        {
            // The client queues first, then the other seat asks for one game. The new game's id is
            // taken from the push the other seat receives.
            Do("click MatchmakerButton", "click JoinQueueButton");
            Call<EmptySignal>("JoinQueue", new JoinQueueSignal { GameRequestCount = 1 });
            Guid id = Pushed<MatchMakedGameCreatedStreamMessage>().GameId;
            Do("click RunningGameButton");
            Until(() => Show().Contains("RunningGamePrefab/Gametype"));
            return id;
        }

        /// <summary>The other seat invites the client to a custom game.</summary>
        protected Guid InvitedToCustomGame()
        {
            // Both seats are listed as invitees. The fixed random seed of 7 gives the game a known
            // start, and the reply's Guid is the new game's id.
            CustomGameDescription description = new CustomGameDescription
            {
                Invitees = new List<FriendInfo> { new FriendInfo { garvoVoAccountID = otherId }, new FriendInfo { garvoVoAccountID = MyId } },
                AdditionalGameData = new INSAdditionalData { RandomSeed = 7 },
            };
            return Call<GuidSignal>("CustomGame", new CustomGameSignal(description)).Guid;
        }

        protected void Open(int row = 1)
        {
            // Rows are addressed as RunningGamePrefab#1, #2 and so on. Opening waits for both the
            // game data and the drawn board.
            Do("click RunningGamePrefab#" + row);
            Until(() => client::GameHolder.Instance.GetCurrentGameData() != null && Show().Contains("board Canvas/Game/P0/Board"));
        }

        /// <summary>Drags the client's first bag tile to a cell where it fits, confirms it and ends the turn.</summary>
        protected static void PlayATile()
        {
            // The turn that reached the client is shown before its tiles may be dragged.
            Until(() => Listed("drag").Any(ClientTests.Own));
            // Takes the first draggable tile that ClientTests.Own accepts as the client's own.
            string tile = Listed("drag").First(ClientTests.Own);
            // The cells are tried in this order. Confirm is offered only when the drop fits;
            // otherwise Cancel undoes the drop before the next cell. If no cell fits, the test
            // fails naming the tile.
            foreach ((int x, int y) in new[] { (4, 4), (4, 3), (3, 4), (2, 2), (6, 2) })
            {
                Do("drag " + tile + " cell " + x + " " + y);
                if (Listed("click").Contains("Confirm"))
                {
                    Do("click Confirm", "click EndTurn");
                    return;
                }
                Do("click Cancel");
            }
            Assert.Fail(tile + " fits nowhere");
        }

        /// <summary>The other seat places the first piece of its bag at its lowest corner and ends its turn.</summary>
        protected void OtherPlaysATile(Guid gameId)
        {
            // The game is fetched from the server. The piece id at bag index 0 of the other seat's
            // bag selects its shape, and the move starts at the shape's minimum X and Y.
            Game game = Call<GameReplySignal<Game>>("Game", new GameSignal { GameId = gameId }).Game;
            Piece shape = game.GetAllPieces()[game.Players[otherId].PiecesInBag[0]];
            RequestPlacePieceSignal move = new RequestPlacePieceSignal { GameId = gameId, PieceId = shape.ID, Bagindex = 0, StartCoordinate = new Coordinate(shape.MinX(), shape.MinY()), FromPlayer = otherId };
            // The placement travels inside the EndTurn signal's list rather than as its own call.
            // A null Error means the server accepted the turn.
            Assert.Null(Call<GameCommandReplySignal>("EndTurn", new EndTurnSignal { GameId = gameId, Signals = new List<IddNetSignal> { move } }).Error);
        }

        /// <summary>The live scoreboard of an ended ranked game of two new accounts: the winner's rating rises by 16, the loser's falls by 16.</summary>
        protected static bool RatingChangesShow()
        {
            string screen = Show();
            return screen.Contains("Scoreboard/Ranks0/elo: ▲ 16") && screen.Contains("Scoreboard/Ranks1/elo: ▼ 16");
        }

        /// <summary>
        /// Counts the pieces on the player's board in the client's copy of the game, so it shows
        /// what has reached the client.
        /// </summary>
        protected static int Pieces(Guid player) => Game.AllForestFloors[Game.Players[player].BoardId].PieceTuples.Count;

    }

    /// <summary>Online play: the other seat is played over the hub.</summary>
    [Collection("Engine")]
    public class OnlineTests : OnlineTestBase
    {
        [Fact]
        public void TheRankedQueuePairsTheClientAndListsTheGame()
        {
            Start();
            Guid id = RankedGame();
            // Checked on the server's copy of the game; the next assertion checks the client's
            // running-games list.
            Assert.Equal(new[] { MyId, otherId }, Call<GameReplySignal<Game>>("Game", new GameSignal { GameId = id }).Game.PlayerGuidsSorted);
            Assert.Contains("Menu/Running/RunningGamePrefab/runningGamePlayers1/playerName: Player " + otherId.ToString().Substring(0, 4), Show());
        }

        [Fact]
        public void MovesReachTheOtherPlayerAndBack()
        {
            Start();
            Guid id = RankedGame();
            Open();
            PlayATile();
            // The client's turn reaches the other seat as an end-turn message and a place-piece
            // message for the same game.
            Assert.Equal(MyId, Pushed<RequestEndTurnMessage>().PlayerId);
            Assert.Equal(id, Pushed<RequestPlacePieceMessage>().GameId);
            OtherPlaysATile(id);
            // The other seat's move has reached the client once that board holds one piece; the
            // turn then waits on the client again.
            Until(() => Pieces(otherId) == 1);
            Assert.Contains(MyId, Game.AwaitingInputFromPlayers);
        }

        [Fact]
        public void AReopenedGameIsRebuiltFromItsTurnSteps()
        {
            Start();
            Guid id = RankedGame();
            Open();
            PlayATile();
            OtherPlaysATile(id);
            Do("click MenuButton", "click ToRunningGames");
            Until(() => Show().Contains("RunningGamePrefab/Gametype"));
            Open();
            // After reopening, each board holds the one piece placed before, loaded again from the
            // server.
            Assert.Equal(new[] { 1, 1 }, new[] { Pieces(MyId), Pieces(otherId) });
            Assert.Contains(MyId, Game.AwaitingInputFromPlayers);
        }

        [Fact]
        public void TheClientSwitchesBetweenRunningGames()
        {
            Start();
            Guid first = RankedGame();
            Do("click MatchmakerButton", "click JoinQueueButton");
            Call<EmptySignal>("JoinQueue", new JoinQueueSignal { GameRequestCount = 1 });
            // The filter skips the first game's creation push, which is still in the list.
            Guid second = Pushed<MatchMakedGameCreatedStreamMessage>(m => m.GameId != first).GameId;
            Do("click ReloadOnlineGamesButton");
            Until(() => Host.Find("RunningGamePrefab#2") != null);
            Open(1);
            Guid opened = Game.Id;
            Do("click MenuButton", "click ToRunningGames");
            Until(() => Host.Find("RunningGamePrefab#2") != null);
            Open(2);
            // Both lists are sorted before comparing, so the order of rows in the running-games
            // list isn't asserted.
            Assert.Equal(new[] { first, second }.OrderBy(g => g), new[] { opened, Game.Id }.OrderBy(g => g));
        }

        [Fact]
        public void ACustomGameWithAFriendStartsOnceTheFriendAccepts()
        {
            Start();
            string friend = "Player " + otherId.ToString().Substring(0, 4);
            Do("click ProfileButton", "type SearchInputField " + friend, "click SearchButton");
            Until(() => Listed("click").Contains(friend));
            Do("click " + friend, "click AddButton");
            Until(() => Listed("click").Contains(friend + " (Pending Reply)"));
            // The other seat accepts the client's pending request, making them friends.
            Call<EmptySignal>("AnswerFriendRequest", new AnswerFriendRequestSignal(true, false, MyId));
            Do("click NewGameButton", "click OnlineGameButton");
            Until(() => Listed("click").Contains(friend));
            Do("click " + friend);
            // The server takes three seconds of the clock to make the game (its accounts are held),
            // within the fifteen that the client waits for the reply.
            object accounts = server.Services.GetService(typeof(Accounts));
            // The event is set inside the lock, so the click below happens only once the server's
            // Accounts object is held. The thread then keeps it for 3000 ms.
            var held = new ManualResetEventSlim();
            new Thread(() => { lock (accounts) { held.Set(); Thread.Sleep(3000); } }).Start();
            held.Wait();
            Do("click PlayButton");
            // No error on screen means the client waited through the held accounts instead of
            // failing the request.
            Assert.DoesNotContain("garvoVoGameError", Show());
            Guid id = Pushed<NotifyCustomTwoPlayerGameCreated>().GameId;
            // The other seat accepts the invitation, which starts the game.
            Call<EmptySignal>("CustomGameReply", new CustomGameReplySignal(true, id));
            Until(() => Show().Contains("RunningGamePrefab/Gametype"));
            Open();
            Assert.Equal(id, Game.Id);
            Assert.Equal(new[] { MyId, otherId }.OrderBy(p => p), Game.PlayerGuidsSorted.OrderBy(p => p));
            // The server's copy shows neither seat was handed to the AI.
            Assert.DoesNotContain(Call<GameReplySignal<Game>>("Game", new GameSignal { GameId = id }).Game.Players.Values, p => p.IsAI);
        }

        [Fact]
        public void AnInvitationRejectedInTheRunningGamesLeavesTheSeatToTheAI()
        {
            Start();
            Guid id = InvitedToCustomGame();
            Do("click RunningGameButton");
            Until(() => Listed("click").Contains("RejectButton"));
            Do("click RejectButton");
            // The rejection is checked on the server: the client's seat becomes an AI seat.
            Until(() => Call<GameReplySignal<Game>>("Game", new GameSignal { GameId = id }).Game.Players[MyId].IsAI);
            Assert.DoesNotContain("RejectButton", Listed("click"));
        }

        [Fact]
        public void MessagesAsAFreshAccountsFirstOnlineStepOpenTheMessages()
        {
            // Without signing in first, the messages tab is the account's first online step.
            Start(online: false);
            Do("click MessagesButton");
            Until(() => client::MenuManager.Instance.Tab == client::MenuManager.MenuTab.Messages && !Show().Contains("LoadingBlocker"));
            // A fresh account has no chat threads.
            Assert.Equal(0, client::ChatThreadsManager.Instance.Content.childCount);
        }

        [Fact]
        public void AnInvitationAcceptedInTheMessagesOpensTheRunningGamesWithItsGame()
        {
            Start();
            // The friendship is made before the invitation, so the invitation appears among the
            // messages.
            Call<EmptySignal>("AnswerFriendRequest", new AnswerFriendRequestSignal(true, false, MyId));
            Guid id = InvitedToCustomGame();
            Do("click MessagesButton");
            Until(() => Show().Contains("MessagePrefab/CreatorName: Player " + otherId.ToString().Substring(0, 4)));
            Assert.Equal(2, client::ChatThreadsManager.Instance.Content.childCount);
            Do("click AcceptButton");
            Until(() => Show().Contains("RunningGamePrefab/Gametype"));
            Assert.DoesNotContain("AcceptButton", Listed("click"));
            Do("click RunningGamePrefab");
            Until(() => client::GameHolder.Instance.GetCurrentGameData() != null && Game.Id == id);
        }

        [Fact]
        public void ChatInAGameReachesTheOtherPlayer()
        {
            Start();
            Guid id = RankedGame();
            Open();
            Do("type ChatInput hello forest", "type ChatInput and again");
            // The server's thread for the game must hold the client's two messages in the order
            // they were typed.
            Until(() => Call<ChatThreadSignal>("RequestChatThreadForGame", new GuidSignal(id)).ChatThread.ChatMessages.Where(m => m.Sender == MyId).Select(m => m.Message).SequenceEqual(new[] { "hello forest", "and again" }));
            Assert.Contains("MessageText: hello forest", Show());
        }

        [Fact]
        public void SurrenderHandsTheSeatToTheAIAndEndsTheGame()
        {
            Start();
            Guid id = RankedGame();
            Open();
            Do("click MenuButton", "click Surrender", "click Yes");
            // The surrender reaches the other seat as an AI take-over of the client's seat.
            Assert.Equal(MyId, Pushed<NotifyAiTakeOverMessage>().PlayerId);
            // The other seat is ranked first on the scoreboard.
            Until(() => Show().Contains("Scoreboard/Ranks0/playerName: Player " + otherId.ToString().Substring(0, 4)));
            Until(RatingChangesShow);
            Assert.Equal(otherId, Call<GameReplySignal<Game>>("Game", new GameSignal { GameId = id }).Game.MetaGameInfos.WinnerId);
        }

        [Fact]
        public void AnEndedGameShowsItsRankingAndTheNewRatings()
        {
            Start();
            Guid id = RankedGame();
            Open();
            // This time the other seat surrenders, so the client wins.
            Call<GameCommandReplySignal>("SurrenderGame", new GuidSignal(id));
            string me = "Scoreboard/Ranks0/playerName: Player " + MyId.ToString().Substring(0, 4);
            Until(() => Show().Contains(me));
            Until(RatingChangesShow);
            Do("click MenuButton", "click ToRunningGames");
            Until(() => Show().Contains("RunningGamePrefab/ActionPending: Game Ended"));
            Do("click RunningGamePrefab");
            Until(() => Show().Contains(me));
            Do("click QuitButton", "click ProfileButton");
            // The winner shows 1016 and the loser has 984: 1016 − 16 and 984 + 16 both give 1000,
            // the rating of a new account.
            Until(() => Show().Contains("Menu/Profile/ELOText: 1016"));
            Assert.Equal(984, ((Statistics)Call<StatisticsReplySignal>("Statistics", new GuidSignal(otherId)).GameStatistics).CurrentELOScore);
        }

        /// <summary>The fast queue's buttons, drawn by OnGUI, pair the client with the next queued player and open the game at once.</summary>
        [Fact]
        public void TheFastQueueOpensItsGameAtOnce()
        {
            Start();
            Do("click JoinFastQueue");
            // The other seat joins the fast queue after the client, which pairs them.
            Call<EmptySignal>("FastQueue", new BoolSignal(true));
            Guid id = Pushed<MatchMakedGameCreatedStreamMessage>().GameId;
            Until(() => client::GameHolder.Instance.GetCurrentGameData() != null && Show().Contains("board Canvas/Game/P0/Board"));
            Assert.Equal(id, Game.Id);
        }

        /// <summary>A push notification about a game, opened in the menu, opens that game, and the own seat plays in it; one about a missing game opens nothing and holds up no later request.</summary>
        [Fact]
        public void APushNotificationOpensItsGame()
        {
            Start();
            Guid id = RankedGame();
            // The first notification names a random id with no game; the real game's notification
            // after it still opens.
            Do("notify " + Guid.NewGuid(), "notify " + id);
            Until(() => client::GameHolder.Instance.GetCurrentGameData() != null && Show().Contains("board Canvas/Game/P0/Board"));
            Assert.Equal(id, Game.Id);
            PlayATile();
            Assert.Equal(MyId, Pushed<RequestEndTurnMessage>().PlayerId);
        }

        /// <summary>The server's due-time check is the one the other player's claim starts (the timer's is off in these tests).</summary>
        [Fact]
        public void ATurnPastItsDueTimeIsTakenOverByTheAI()
        {
            // A turn time of 0 minutes makes the client's turn due at once, and the other seat's
            // call starts the check.
            Start(0);
            Guid id = RankedGame();
            Open();
            Call<GameCommandReplySignal>("EndGameBecauseOfDueTime", new GuidSignal(id));
            Until(() => Game.Players[MyId].IsAI);
            Assert.Equal(MyId, Pushed<NotifyAiTakeOverMessage>().PlayerId);
        }
    }
}
