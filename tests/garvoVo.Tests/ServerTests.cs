/*
 * Tests the server side of the game through BackendGameLogicController. Each test builds a started
 * game from TestGames and gets a ServerMessageManager for it, whose outgoing messages are
 * collected in received. It then drives signals, a surrender, a passed due time or AI turns
 * through the backend, and checks the game state and the messages passed on. xUnit makes a new
 * class instance for every test, so backend and received start empty in each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.BaseLogic.Profile;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS;
using garvoVo.Logic.INS.AI;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Messages.Manager;
using garvoVo.Logic.INS.Messages.Messages;
using garvoVo.Logic.INS.Messages.Signals;
using garvoVo.Logic.INS.Model;
using Xunit;

namespace garvoVo.Tests
{
    public class ServerTests
    {
        static readonly Guid A = TestGames.Ids[0], B = TestGames.Ids[1];
        readonly BackendGameLogicController backend = new BackendGameLogicController();
        /// <summary>
        /// Holds each (receiver, message) pair in the order the manager raises MessageForReceiver;
        /// the tests index into this order.
        /// </summary>
        readonly List<KeyValuePair<Guid, garvoVoMessageBase>> received = new List<KeyValuePair<Guid, garvoVoMessageBase>>();

        /// <summary>
        /// The server's manager for the game, every message it passes on recorded.
        /// </summary>
        ServerMessageManager Manager(Game game)
        {
            // The cast throws InvalidCastException unless the backend hands back a
            // ServerMessageManager; the receivers are the game's players in sorted order.
            var manager = (ServerMessageManager)backend.CreateServerMessageManager(game, game.PlayerGuidsSorted);
            manager.MessageForReceiver += (id, message) => received.Add(new KeyValuePair<Guid, garvoVoMessageBase>(id, message));
            return manager;
        }

        /// <summary>
        /// Asks to place the first piece of the player's bag at coordinate (4, 4).
        /// </summary>
        static RequestPlacePieceSignal PlaceSignal(Game game, Guid id) =>
            new RequestPlacePieceSignal(game.Id, game.Players[id].PiecesInBag[0], 0, 0, false, new Coordinate(4, 4), id);

        [Fact]
        public void ServerMessageManager_AppliesAPlayersSignalOnceAndPassesItToEveryReceiver()
        {
            Game game = TestGames.Started();
            ServerMessageManager manager = Manager(game);

            // The signal goes through the end-turn switch that the backend builds for seat A and
            // this manager; RequestEndTurn then closes A's turn.
            backend.CreateServerEndTurnTypeSwitch(game, A, manager).Switch(PlaceSignal(game, A));
            ((IINSMessageManager)manager).RequestEndTurn(A);

            Assert.Equal(4, game.Players[A].PiecesInBag.Count);
            Assert.Equal(B, game.CurrentPlayer);
            // Two messages, each sent to A and then to B: the placement first, then the end of
            // turn. So indices 1 and 3 are the copies sent to B.
            Assert.Equal(new[] { A, B, A, B }, received.Select(r => r.Key));
            var placed = Assert.IsType<RequestPlacePieceMessage>(received[1].Value);
            Assert.Equal(A, placed.PlayerId);
            Assert.Equal(game.Id, placed.GameId);
            Assert.NotEqual(Guid.Empty, placed.MessageID);
            Assert.Equal(A, Assert.IsType<NotifyEndTurnMessage>(received[3].Value).PlayerId);
            // Distinct folds the two receivers' entries of one message object into one, so the
            // turn step must record exactly the placement and the end of turn, in that order.
            Assert.Equal(received.Select(r => r.Value).Distinct(), game.TurnSteps.Last().Actions);
        }

        [Fact]
        public void ReloadByTurnSteps_RebuildsTheSameGameFromItsSeedAndMessages()
        {
            Game game = TestGames.Started();
            ServerMessageManager manager = Manager(game);
            // A trades a Nut for a Berry, places a piece and ends the turn; B then refills in a
            // turn that is still open, so the reload has to cover a turn in progress.
            backend.CreateServerEndTurnTypeSwitch(game, A, manager).Switch(new RequestExchangeTreasureSignal(game.Id, TreasureType.Nut, TreasureType.Berry));
            backend.CreateServerEndTurnTypeSwitch(game, A, manager).Switch(PlaceSignal(game, A));
            ((IINSMessageManager)manager).RequestEndTurn(A);
            backend.CreateServerEndTurnTypeSwitch(game, B, manager).Switch(new RequestRefillBagSignal(game.Id));

            Game reloaded = backend.ReloadByTurnSteps(game);

            // Equal Zobrist keys say the positions hash alike; the later asserts compare the path,
            // the treasures, the bags and the seat to move directly.
            Assert.Equal(game.GetZobrist().zobristKey, reloaded.GetZobrist().zobristKey);
            Assert.Equal(game.ForestPath, reloaded.ForestPath);
            Assert.Equal(game.Players.Values.Select(p => p.Treasures), reloaded.Players.Values.Select(p => p.Treasures));
            Assert.Equal(game.Players.Values.Select(p => p.PiecesInBag), reloaded.Players.Values.Select(p => p.PiecesInBag));
            Assert.Equal(B, reloaded.CurrentPlayer);
        }

        [Fact]
        public void CreateRankedGame_DealsForTheQueuedPlayersFromTheSeed()
        {
            var requests = TestGames.Ids.Take(2).Select(id => new MatchMakingQueueRequest { UserInfo = new garvoVoAccountInfo { garvoVoId = id } }).ToList();

            // Seed 11 is also given to TestGames.Create below, so equal forest paths show that the
            // deal depends only on the seed.
            var created = backend.CreateRankedGame(requests, new INSAdditionalData { RandomSeed = 11, TurnTimeInMinutes = 5 });

            var game = (Game)created.Key;
            Assert.Equal(TestGames.Ids.Take(2), game.PlayerGuidsSorted);
            Assert.Equal(TestGames.Create(11).ForestPath, game.ForestPath);
        }

        [Fact]
        public void SurrenderOnServer_HandsTheSeatToTheServerAI_WhichPlaysItsTurn()
        {
            // Three seats: after A drops out the test still expects the game not to have ended.
            Game game = TestGames.Started(players: 3);
            ServerMessageManager manager = Manager(game);
            manager.AI = new INSTreeSearchAI(false, true, 0.1, 0);

            backend.SurrenderExecuteOnServer(game, A, manager);
            Assert.True(game.Players[A].IsAI && game.Players[A].DroppedOut);
            // At most ten AI runs, so an AI that never ends the turn fails the assert instead of
            // looping forever.
            for (int i = 0; game.CurrentPlayer == A && i < 10; i++)
            {
                backend.RunServerAI(game, manager, manager.AI);
            }

            Assert.Equal(B, game.CurrentPlayer);
            Assert.NotEqual(0, BB9x8.bitcount(game.AllForestFloors[game.Players[A].BoardId].OccupiedBB));
            Assert.Equal(A, Assert.IsType<NotifyEndTurnMessage>(received.Last().Value).PlayerId);
            Assert.False(game.MetaGameInfos.GameEnded);
        }

        /// <summary>
        /// Casual with forfeit and ranked without forfeit let the AI take over; ranked with forfeit
        /// does not, and then the call must throw, because takesOver is checked against thrown
        /// being null.
        /// </summary>
        [Theory]
        [InlineData(GameType.CasualGame, CustomGameTimeoutMode.ForfeitOutcome, true)]
        [InlineData(GameType.RankedGame, CustomGameTimeoutMode.NoForfeitOutcome, true)]
        [InlineData(GameType.RankedGame, CustomGameTimeoutMode.ForfeitOutcome, false)]
        public void DueTimePassed_TheAITakesOverWhereTheModeAllows(GameType type, CustomGameTimeoutMode mode, bool takesOver)
        {
            Game game = TestGames.Started(players: 3);
            game.MetaGameInfos.GameType = type;
            game.NetworkGameInfos.AdditionalGameData.CustomGameTimeoutMode = mode;
            // A due time one second in the past has already passed when the check runs.
            game.MetaGameInfos.PlayerDueTimes[A] = DateTime.UtcNow.AddSeconds(-1);
            ServerMessageManager manager = Manager(game);

            Exception thrown = Record.Exception(() => backend.InteractWithGameBecauseOfDueTimeExecuteOnServer(game, A, manager));

            Assert.Equal(takesOver, thrown == null);
            Assert.Equal(takesOver, game.Players[A].IsAI);
            Assert.False(game.Players[B].IsAI);
        }

        [Fact]
        public void ServerAchievements_UnlockOnlyPastTheirThresholds()
        {
            var achievements = backend.CreateServerAchievementsManager();
            // A's statistics hold 99 nuts and B's hold 100, so Nutcracker is unlocked for B only;
            // DavidGoliath comes for B from ExecuteEloQuentAchievement alone.
            var combined = backend.CreateEmptyStatistics().Combine(new Statistics { WonMatches = 600, NutsCollected = 99, FeathersCollected = 1 }, new Statistics { WonMatches = 400, FeathersCollected = 2 });

            achievements.CheckStatisticsAchievements(combined, A);
            achievements.CheckStatisticsAchievements(new Statistics { NutsCollected = 100, FeathersCollected = 3 }, B);
            achievements.ExecuteEloQuentAchievement(B);

            Assert.Equal(new[] { "Noob", "Champion", "Simpleton" }, achievements.TriggeredAchievements[A]["ins"].Keys);
            Assert.Equal(new[] { "Noob", "Nutcracker", "Simpleton", "DavidGoliath" }, achievements.TriggeredAchievements[B]["ins"].Keys);
        }
    }
}
