using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.Mechanics.ELO_Rating;
using garvoVo.Logic.INS.Messages.Signals;
using garvoVo.Logic.INS.Model;
using Newtonsoft.Json;
using Xunit;

namespace garvoVo.Tests
{
    public class BaseLogicTests
    {
        [Fact]
        public void EloMovesRatingsByPlaceAndStrength()
        {
            Guid a = Guid.NewGuid(), b = Guid.NewGuid(), c = Guid.NewGuid();
            var even = ELOCalculator.Calculate(new Dictionary<Guid, int> { [a] = 1, [b] = 0 }, new Dictionary<Guid, int> { [a] = 1000, [b] = 1000 });
            Assert.Equal(1016, even.Single(r => r.AccountId == a).NewPlayerRank.PublicRating);
            Assert.Equal(984, even.Single(r => r.AccountId == b).RankingPoints);
            Assert.Equal(1000, even.Single(r => r.AccountId == b).CurrentPlayerRank.PublicRating);

            // Beating a stronger player moves the ratings much more; equal places between equals count
            // for nothing.
            var three = ELOCalculator.Calculate(new Dictionary<Guid, int> { [a] = 1, [b] = 1, [c] = 0 }, new Dictionary<Guid, int> { [a] = 1000, [b] = 1000, [c] = 1400 });
            Assert.Equal(1015, three.Single(r => r.AccountId == a).RankingPoints);
            Assert.Equal(1371, three.Single(r => r.AccountId == c).RankingPoints);
        }

        [Fact]
        public void EndTurnSignalKeepsEachMoveThroughJson()
        {
            Guid game = Guid.NewGuid();
            var signal = new EndTurnSignal
            {
                GameId = game,
                Signals = new List<IddNetSignal> { new RequestPlaceSquirrelSignal(game, new Coordinate(3, 4), true), new RequestRefillBagSignal() }
            };

            var read = JsonConvert.DeserializeObject<EndTurnSignal>(JsonConvert.SerializeObject(signal));

            Assert.Equal(game, read.GameId);
            var squirrel = Assert.IsType<RequestPlaceSquirrelSignal>(read.Signals[0]);
            Assert.Equal(game, squirrel.GameId);
            Assert.Equal(4, squirrel.StartCoordinate.Y);
            Assert.True(squirrel.UseNut);
            Assert.IsType<RequestRefillBagSignal>(read.Signals[1]);
        }
    }
}
