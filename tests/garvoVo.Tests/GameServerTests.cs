using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GameServer;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS.Messages.Messages;
using garvoVo.Logic.INS.Messages.Signals;
using garvoVo.Logic.INS.Model;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace garvoVo.Tests
{
    /// <summary>
    /// The game-server stand-in on a free loopback port, called through its hub by two players as
    /// the client calls it: the signal's JSON in, the reply's JSON out, messages pushed as
    /// "StreamMessage".
    /// </summary>
    public class GameServerTests : IAsyncLifetime
    {
        class Player
        {
            public Guid Id = Guid.NewGuid();
            public HubConnection Connection;
            public List<garvoVoMessageBase> Pushed = new List<garvoVoMessageBase>();

            public async Task<T> Call<T>(string method, object signal)
            {
                return JsonConvert.DeserializeObject<T>(await Connection.InvokeAsync<string>(method, JsonConvert.SerializeObject(signal, ServerHost.Json)), ServerHost.Json);
            }

            /// <summary>Waits up to ten seconds for a pushed message of the type.</summary>
            public async Task<T> Get<T>() where T : garvoVoMessageBase
            {
                for (int i = 0; i < 100; i++)
                {
                    lock (Pushed)
                    {
                        if (Pushed.OfType<T>().Any())
                        {
                            return Pushed.OfType<T>().First();
                        }
                    }
                    await Task.Delay(100);
                }
                throw new TimeoutException(typeof(T).Name);
            }
        }

        WebApplication server;
        readonly Player a = new Player(), b = new Player();

        public async Task InitializeAsync()
        {
            server = ServerHost.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            foreach (Player player in new[] { a, b })
            {
                player.Connection = new HubConnectionBuilder().WithUrl(server.Urls.First() + "/garvoVoGameINSHub?garvoVoId=" + player.Id).Build();
                player.Connection.On<string>("StreamMessage", json =>
                {
                    Type type = typeof(Game).Assembly.GetType((string)JObject.Parse(json)["MessageType"]) ?? typeof(garvoVoMessageBase).Assembly.GetType((string)JObject.Parse(json)["MessageType"]);
                    lock (player.Pushed)
                    {
                        player.Pushed.Add((garvoVoMessageBase)JsonConvert.DeserializeObject(json, type, ServerHost.Json));
                    }
                });
                await player.Connection.StartAsync();
            }
        }

        public async Task DisposeAsync()
        {
            await a.Connection.DisposeAsync();
            await b.Connection.DisposeAsync();
            await server.StopAsync();
            await server.DisposeAsync();
        }

        /// <summary>Both players join the ranked queue; the game they get, as the first player sees it.</summary>
        async Task<Game> RankedGame()
        {
            await a.Call<EmptySignal>("JoinQueue", new JoinQueueSignal { GameRequestCount = 1 });
            await b.Call<EmptySignal>("JoinQueue", new JoinQueueSignal { GameRequestCount = 1 });
            Guid gameId = (await a.Get<MatchMakedGameCreatedStreamMessage>()).GameId;
            return (await a.Call<GameReplySignal<Game>>("Game", new GameSignal { GameId = gameId })).Game;
        }

        [Fact]
        public async Task JoinQueue_PairsTwoPlayersInOneGameListedForBoth()
        {
            Game game = await RankedGame();

            MatchMakedGameCreatedStreamMessage toB = await b.Get<MatchMakedGameCreatedStreamMessage>();
            Assert.Equal(game.Id, toB.GameId);
            Assert.Equal(new[] { 0, 1 }, new[] { (await a.Get<MatchMakedGameCreatedStreamMessage>()).OwnPlayerIndex, toB.OwnPlayerIndex });
            Assert.Equal(new[] { a.Id, b.Id }, game.PlayerGuidsSorted);
            Assert.Equal(new[] { a.Id }, game.AwaitingInputFromPlayers);
            MyGamesAsTurnStepsReply mine = await b.Call<MyGamesAsTurnStepsReply>("MyGamesAsTurnSteps", new EmptySignal());
            Assert.Equal(b.Id, mine.UserId);
            Assert.Equal(game.Id, mine.Games.Single().AdditionalGameData.GameId);
            Assert.Equal(game.RandomSeed, ((INSAdditionalData)mine.Games.Single().AdditionalGameData).RandomSeed);
        }

        [Fact]
        public async Task EndTurn_AppliesTheMovesAndSendsThemToTheOtherPlayer()
        {
            Game game = await RankedGame();
            Piece shape = game.GetAllPieces()[game.Players[a.Id].PiecesInBag[0]];
            RequestPlacePieceSignal move = new RequestPlacePieceSignal { GameId = game.Id, PieceId = shape.ID, Bagindex = 0, StartCoordinate = new Coordinate(shape.MinX(), shape.MinY()), FromPlayer = a.Id };

            GameCommandReplySignal reply = await a.Call<GameCommandReplySignal>("EndTurn", new EndTurnSignal { GameId = game.Id, Signals = new List<IddNetSignal> { move } });

            Assert.Null(reply.Error);
            Assert.Equal(shape.ID, (await b.Get<RequestPlacePieceMessage>()).PieceId);
            Assert.Equal(a.Id, (await b.Get<RequestEndTurnMessage>()).PlayerId);
            Assert.Empty(a.Pushed.OfType<RequestPlacePieceMessage>());
            Game after = (await b.Call<GameReplySignal<Game>>("Game", new GameSignal { GameId = game.Id })).Game;
            Assert.Equal(new[] { b.Id }, after.AwaitingInputFromPlayers);
            Assert.Equal(4, after.Players[a.Id].PiecesInBag.Count);
            Assert.Equal("Wrong player", (await a.Call<GameCommandReplySignal>("EndTurn", new EndTurnSignal { GameId = game.Id, Signals = new List<IddNetSignal> { move } })).Error);
        }

        [Fact]
        public async Task SurrenderGame_EndsTheGameAndRatesTheOtherPlayerTheWinner()
        {
            Game game = await RankedGame();

            await b.Call<GameCommandReplySignal>("SurrenderGame", new GuidSignal(game.Id));

            Assert.Equal(b.Id, (await a.Get<NotifyAiTakeOverMessage>()).PlayerId);
            Game ended = (await a.Call<GameReplySignal<Game>>("Game", new GameSignal { GameId = game.Id })).Game;
            Assert.True(ended.MetaGameInfos.GameEnded);
            Assert.Equal(a.Id, ended.MetaGameInfos.WinnerId);
            Assert.Equal(1016, ended.NetworkGameInfos.EloMatchResults.Single(result => result.AccountId == a.Id).NewPlayerRank.PublicRating);
            Statistics statistics = (Statistics)(await b.Call<StatisticsReplySignal>("Statistics", new GuidSignal(a.Id))).GameStatistics;
            Assert.Equal(new[] { 1, 1, 1016 }, new[] { statistics.PlayedMatches, statistics.WonMatches, statistics.CurrentELOScore });
            Assert.Equal(a.Id, (await b.Call<RankingReplySignal>("Ranking", new GuidSignal(b.Id))).RankingInfo.Top10[0].AccountId);
        }
    }
}
