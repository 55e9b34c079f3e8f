using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;

namespace garvoVo.Tests
{
    /// <summary>
    /// Games made as the server makes them: from a description whose additional data holds the
    /// seed, with the network data the host attaches, started by the backend controller.
    /// </summary>
    static class TestGames
    {
        public static readonly Guid[] Ids = { new Guid(1, 0, 0, new byte[8]), new Guid(2, 0, 0, new byte[8]), new Guid(3, 0, 0, new byte[8]) };

        public static Game Create(int seed = 11, int players = 2)
        {
            List<PlayerIdNamePic> pairs = Ids.Take(players).Select(id => new PlayerIdNamePic { Id = id, Name = "P" + id }).ToList();
            var data = new INSAdditionalData { RandomSeed = seed, TurnTimeInMinutes = 5, SortedPlayerNamePairs = pairs };
            Game game = new BackendGameLogicController().CreateNewGame(new CustomGameDescription
            {
                GameId = new Guid(9, 0, 0, new byte[8]), GameType = GameType.CasualGame, SortedPlayerNamePairs = pairs,
                AdditionalGameData = data, TurnTimeInMinutes = 5
            });
            game.NetworkGameInfos = new NetworkGameInfos { AdditionalGameData = data };
            return game;
        }

        public static Game Started(int seed = 11, int players = 2)
        {
            Game game = Create(seed, players);
            new BackendGameLogicController().StartGame(game, null);
            return game;
        }
    }
}
