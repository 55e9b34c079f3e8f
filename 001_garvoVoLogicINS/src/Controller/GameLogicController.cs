/*
 * Builds and runs one game. CreateNewGame sets up a seeded Game with its players, forest floors,
 * dealt pieces and a shuffled forest path, and StartGame then runs the start action and sets the
 * turn timers. Each Request method checks the game phase and that the caller is one the game is
 * waiting for. It then hands a new action object to ActionController, which applies it to the
 * shared Game. Surrender and AITakeOver turn a player into an AI and call EndPhase once fewer than
 * two humans remain. EndPhase scores the players and ranks them through CalculateEloPosition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.BaseLogic.Tools;
using garvoVo.Logic.INS.Model;
using garvoVo.Logic.INS.Model.Actions;

namespace garvoVo.Logic.INS.Controller
{
    public class GameLogicController : GameLogicControllerBase<Game, Player, Statistics>
    {
        /// <summary>
        /// Runs after CreateNewGame. The start action is executed first, with the first entry of
        /// Players. Then every id in PlayerGuidsSorted gets a time quota, and only the first
        /// Players key gets a due time. A null manager is replaced by an INSDummyMessageManager.
        /// Any other manager must implement IINSMessageManager, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public override void StartGame(Game game, IMessageManagerBase messageManager)
        {
            game.CurrentPlayer = game.Players.First().Value.Id;
            if (messageManager == null)
            {
                messageManager = new INSDummyMessageManager();
            }
            ActionController.CheckAndExecuteAction(new StartGameAction(), game, game.Players.First().Value as Player, (IINSMessageManager)messageManager);

            foreach (Guid playerGuid in game.PlayerGuidsSorted)
            {
                TurnTimeHelper.SetPlayerTimeQuota(game, playerGuid);
            }

            TurnTimeHelper.SetPlayerDueTime(game, game.Players.First().Key);
        }

        public override Dictionary<Guid, int> GetCurrentGamePosition(Game game)
        {
            return null;
        }

        public static Game CreateNewGame(GameType gameType, Guid gameId, int turnTimeInMinutes, List<PlayerIdNamePic> sortedPlayerNamePairs, CustomGameTimeoutMode customGameTimeoutMode)
        {
            // The seed is the number of milliseconds since local midnight. Ticks are 100 ns, so
            // dividing by 10000 gives ms: 01:00:00.500 gives 3,600,500. The largest value, just
            // under 86,400,000, fits in an int.
            int randomSeed = (int)((DateTime.Now.Ticks - DateTime.Today.Ticks) / 10000);
			return CreateNewGame(gameType, gameId, turnTimeInMinutes, sortedPlayerNamePairs, customGameTimeoutMode, randomSeed);
		}

		/// <summary>
		/// RandGenerator is built from randomSeed and serves the floors, the piece deal and the
		/// path shuffle. The seed is also stored on the game. Players are added in list order, and
		/// that order becomes PlayerGuidsSorted.
		/// </summary>
		public static Game CreateNewGame(GameType gameType, Guid gameId, int turnTimeInMinutes, List<PlayerIdNamePic> sortedPlayerNamePairs, CustomGameTimeoutMode customGameTimeoutMode, int randomSeed)
        {
            Game retgame = new Game
            {
                Id = gameId,
                MetaGameInfos =
                    new MetaGameInfos{ GameType = gameType ,
                        TimeForTurn = TimeSpan.FromMinutes(turnTimeInMinutes),
                        GameStartDate = DateTime.UtcNow
                    },
                RandGenerator = new CoreClrRandom(randomSeed),
                TurnSteps = new List<TurnStep>(),
                Players = new Dictionary<Guid, Player>(),
                PlayerGuidsSorted = new List<Guid>(),
                RoundDescription = new ActiveRoundDescription(),
                PlayedActionList = new List<INSActionBase>(),
                Copy = false,
                RandomSeed = randomSeed,
                AwaitingInputFromPlayers = new List<Guid>(),
                AwaitingEndTurnFromPlayers = new List<Guid>(),
                AnimalTiles = new[] {7,7,2,1,1,1,1 },

                UndoActionsBase = new List<ActionBase>(),
                MushroomPlayers = new List<Guid>(),
            };
            // Every player starts with a due time one turn length from now. ToDictionary throws
            // ArgumentException if two entries share an Id, before any player is created.
            retgame.MetaGameInfos.PlayerDueTimes = sortedPlayerNamePairs.Select(pic => pic.Id).ToDictionary(guid => guid, guid => (DateTime.UtcNow + retgame.MetaGameInfos.TimeForTurn));
            retgame.MetaGameInfos.NextTurnDueTime = DateTime.UtcNow + retgame.MetaGameInfos.TimeForTurn;
            retgame.TurnSteps.Add(new TurnStep());
            foreach (PlayerIdNamePic pair in sortedPlayerNamePairs)
            {
                retgame.Players[pair.Id] = PlayerController.CreatePlayer(pair.Name, pair.Id);
                retgame.Players[pair.Id].ImageUrl = pair.ImageUrl;
                retgame.PlayerGuidsSorted.Add(pair.Id);
            }

            retgame.GamePhase = GamePhase.PlayerTurnPhase;
            // One forest floor is requested per player, and it draws from the shared generator
            // before any piece is dealt.
            retgame.AllForestFloors = GameComponentsCreator.CreateForestFloors(sortedPlayerNamePairs.Count, retgame.RandGenerator);

            // Boards are paired with players by position: the i-th key of AllForestFloors goes to
            // the i-th id in PlayerGuidsSorted. There can be no more floors than players, or the
            // index throws.
            List<int> boardIds = new List<int>(retgame.AllForestFloors.Keys);
            List<int> allGreenPieces = GameComponentsCreator.AllGreenPieces();

            List<int> allYellowPieces = GameComponentsCreator.AllYellowPieces();
            List<int> allRedPieces = GameComponentsCreator.AllRedPieces();

            // Each player draws two green, two yellow and one red piece without replacement.
            // Next(count) picks an index in 0..count-1, and RemoveAt takes that piece out of the
            // pool. With 3 players, 6 green, 6 yellow and 3 red pieces leave the pools, so each
            // pool must hold at least that many.
            for (int i = 0; i < boardIds.Count; i++)
            {
                retgame.Players[retgame.PlayerGuidsSorted[i]].BoardId = boardIds[i];

                int randomIndex = retgame.RandGenerator.Next(allGreenPieces.Count);

                retgame.Players[retgame.PlayerGuidsSorted[i]].PiecesInBag.Add(allGreenPieces[randomIndex]);
                allGreenPieces.RemoveAt(randomIndex);


				randomIndex = retgame.RandGenerator.Next(allGreenPieces.Count);

                retgame.Players[retgame.PlayerGuidsSorted[i]].PiecesInBag.Add(allGreenPieces[randomIndex]);
                allGreenPieces.RemoveAt(randomIndex);


				randomIndex = retgame.RandGenerator.Next(allYellowPieces.Count);

                retgame.Players[retgame.PlayerGuidsSorted[i]].PiecesInBag.Add(allYellowPieces[randomIndex]);
                allYellowPieces.RemoveAt(randomIndex);


				randomIndex = retgame.RandGenerator.Next(allYellowPieces.Count);

                retgame.Players[retgame.PlayerGuidsSorted[i]].PiecesInBag.Add(allYellowPieces[randomIndex]);
                allYellowPieces.RemoveAt(randomIndex);


				randomIndex = retgame.RandGenerator.Next(allRedPieces.Count);

                retgame.Players[retgame.PlayerGuidsSorted[i]].PiecesInBag.Add(allRedPieces[randomIndex]);
                allRedPieces.RemoveAt(randomIndex);
            }

            // The leftover pieces of all three colours are merged into allGreenPieces. They are
            // shuffled into ForestPath by sorting on one random key per piece. Every draw here and
            // above uses the one seeded generator, so reordering these steps changes the layout a
            // given seed produces.
            allGreenPieces.AddRange(allYellowPieces);
            allGreenPieces.AddRange(allRedPieces);

			retgame.ForestPath = allGreenPieces.OrderBy(a => retgame.RandGenerator.Next()).ToList();
            retgame.StopContinuing = false;
            retgame.CurrentPlayer = retgame.Players.First().Value.Id;

            // The Zobrist data is refreshed last, after players, boards and the path are in place.
            retgame.GetZobrist().refreshZobrist(retgame);

            return retgame;
        }

        /// <summary>
        /// The Request methods share one gate. A game in EndPhase is ignored silently, a wrong
        /// phase throws, and playerId must be in AwaitingInputFromPlayers. Pieces cannot be placed
        /// in LastRoundPhase. The move itself is checked and applied by CheckAndExecuteAction.
        /// </summary>
        public static void RequestPlacePiece(Game game, Guid playerId, IINSMessageManager messageManager, int pieceId, int bagindex, int orientation, bool flipped, Coordinate startCoordinate, Guid fromPlayer)
        {
            if (game.GamePhase == GamePhase.EndPhase) { return; }

			if (game.GamePhase == GamePhase.LastRoundPhase)
            {
                throw new Exception("Can't place piece in last round");
            }
			if (game.GamePhase != GamePhase.PlayerTurnPhase)
            {
				throw new Exception("Game is not in PlayerTurnPhase but in " + game.GamePhase);
			}

            if (!game.AwaitingInputFromPlayers.Contains(playerId))
            {
                throw new Exception("Wrong player");
            }

            Player player = game.Players[playerId];

            ActionController.CheckAndExecuteAction(new PlacePieceAction
                                                          {
                                                              PieceId = pieceId,
                                                              BagIndex = bagindex,
                                                              Orientation = orientation,
                                                              Flipped = flipped,
                                                              StartCoordinate = startCoordinate,
                                                              FromPlayerId = fromPlayer
                                                          }, game, player, messageManager);
        }


        /// <summary>
        /// Unlike the other requests, a squirrel may also be placed in LastRoundPhase, but only
        /// when useNut is true.
        /// </summary>
        public static void RequestPlaceSquirrel(Game game, Guid playerId, IINSMessageManager messageManager, Coordinate startCoordinate, bool useNut)
        {
			if (game.GamePhase == GamePhase.EndPhase) { return; }

			if (game.GamePhase == GamePhase.LastRoundPhase && !useNut)
			{
				throw new Exception("Can't place squirrel without nut in last round");
			}
			if (game.GamePhase != GamePhase.PlayerTurnPhase && game.GamePhase != GamePhase.LastRoundPhase)
			{
				throw new Exception("Game is not in PlayerTurnPhase or LastRoundPhase but in " + game.GamePhase);
			}

			if (!game.AwaitingInputFromPlayers.Contains(playerId))
			{
				throw new Exception("Wrong player");
			}

			Player player = game.Players[playerId];

			ActionController.CheckAndExecuteAction(new PlaceSquirrelAction
				{
					StartCoordinate = startCoordinate,
					UseNut = useNut
			    }
				, game, player, messageManager);
        }

        public static void RequestPlaceAnimal(Game game, Guid playerId, IINSMessageManager messageManager, int animalId, int orientation, bool flipped, Coordinate startCoordinate)
        {
			if (game.GamePhase == GamePhase.EndPhase) { return; }

			if (game.GamePhase == GamePhase.LastRoundPhase)
			{
				throw new Exception("Can't place animal in last round");
			}
			if (game.GamePhase != GamePhase.PlayerTurnPhase)
			{
				throw new Exception("Game is not in PlayerTurnPhase but in " + game.GamePhase);
			}

			if (!game.AwaitingInputFromPlayers.Contains(playerId))
			{
				throw new Exception("Wrong player");
			}

			Player player = game.Players[playerId];

			ActionController.CheckAndExecuteAction(new PlaceAnimalAction
				{
					AnimalId = animalId,
			        Orientation = orientation,
			        Flipped = flipped,
			        StartCoordinate = startCoordinate,
			}, game, player, messageManager);
        }

        /// <summary>
        /// Multiplier is fixed at 1, so each request asks for one exchange.
        /// </summary>
        public static void RequestExchangeTreasure(Game game, Guid playerId, IINSMessageManager messageManager, TreasureType fromTreasure, TreasureType toTreasure)
        {
			if (game.GamePhase == GamePhase.EndPhase) { return; }

			if (game.GamePhase == GamePhase.LastRoundPhase)
			{
				throw new Exception("Can't exchange treasures in last round");
			}
			if (game.GamePhase != GamePhase.PlayerTurnPhase)
			{
				throw new Exception("Game is not in PlayerTurnPhase but in " + game.GamePhase);
			}

			if (!game.AwaitingInputFromPlayers.Contains(playerId))
			{
				throw new Exception("Wrong player");
			}

			Player player = game.Players[playerId];

            ActionController.CheckAndExecuteAction(new ExchangeTreasureAction
			{
                FromTreasure = fromTreasure,
                ToTreasure = toTreasure,
                Multiplier = 1
			}
            , game, player, messageManager);
        }

        public static void RequestRefillBag(Game game, Guid playerId, IINSMessageManager messageManager)
        {
			if (game.GamePhase == GamePhase.EndPhase) { return; }

			if (game.GamePhase == GamePhase.LastRoundPhase)
			{
				throw new Exception("Can't refill bag in last round");
			}
			if (game.GamePhase != GamePhase.PlayerTurnPhase)
			{
				throw new Exception("Game is not in PlayerTurnPhase but in " + game.GamePhase);
			}

			if (!game.AwaitingInputFromPlayers.Contains(playerId))
			{
				throw new Exception("Wrong player");
			}

			Player player = game.Players[playerId];

			ActionController.CheckAndExecuteAction(new RefillBagAction { PlayerId = playerId, UseBerry = true}
			, game, player, messageManager);
        }

        /// <summary>
        /// This request is gated on AwaitingEndTurnFromPlayers rather than
        /// AwaitingInputFromPlayers, and it has no phase check beyond EndPhase. The end-turn action
        /// is stored as the round's ActionToComplete before CompleteAction is called for the
        /// player.
        /// </summary>
        public static void RequestEndTurn(Game game, Guid playerId, IINSMessageManager messageManager)
        {
			if (game.GamePhase == GamePhase.EndPhase) { return; }

			if (!game.AwaitingEndTurnFromPlayers.Contains(playerId))
			{
				throw new Exception("Wrong player");
			}

            game.RoundDescription.ActionToComplete = new EndTurnAction();
            ActionController.CompleteAction(game, game.Players[playerId], messageManager);

        }

        /// <summary>
        /// Undo is last-in first-out: the newest entry of UndoActionsBase is removed and reversed.
        /// An empty list throws, and an entry that is not an INSActionBase makes the cast throw.
        /// When UndoPlayer is Guid.Empty, the undo runs with a null player. It reports to a fresh
        /// INSDummyMessageManager.
        /// </summary>
        public static void RequestUndo(Game game, Guid playerId, IINSMessageManager messageManager)
        {
            if (game.UndoActionsBase.Count == 0)
            {
                throw new Exception("Nothing left to undo");
            }

            var actionToUndo = (INSActionBase)game.UndoActionsBase.Last();
            game.UndoActionsBase.RemoveAt(game.UndoActionsBase.Count() -1 );
            Player undoplayer = null;
            if (actionToUndo.UndoPlayer != Guid.Empty)
            {
                undoplayer = game.Players[actionToUndo.UndoPlayer];
            }
            ActionController.UndoAction(actionToUndo, game, undoplayer, new INSDummyMessageManager());
        }

        // AI Takeover

        public static void Surrender(Game data, Guid surrenderid, IINSMessageManager messageManager)
        {
            data.Players[surrenderid].IsAI = true;
            data.Players[surrenderid].DroppedOut = true;
            data.Players[surrenderid].ImageUrl = "ai_2";
            // The surrendering player is already marked as AI, so the count leaves them out. With
            // fewer than two humans left, the game ends at once.
            int humanplayer = 0;
            foreach (var aplayer in data.Players)
            {
                if (!aplayer.Value.IsAI)
                {
                    humanplayer++;
                }
            }
            if (humanplayer < 2)
            {
                EndPhase(data, messageManager);
            }
            else
            {
                messageManager.DisplayAITakeover(surrenderid);
            }

        }

        /// <summary>
        /// Each player's score is recomputed with UpdateScore. A dropped-out player who is not in
        /// PureAIPlayers gets -1 and so falls below any non-negative score. Scores are shown
        /// highest first. The list is then reversed to lowest first, because CalculateEloPosition
        /// gives rank 0 to the first entry.
        /// </summary>
        public static void EndPhase(Game game, IINSMessageManager messageManager)
        {
            game.GamePhase = GamePhase.EndPhase;
            game.MetaGameInfos.GameEnded = true;
            Dictionary<Guid, float> points = new Dictionary<Guid, float>();
            foreach (var player in game.Players.Values)
            {
                player.UpdateScore(game);
                if (player.DroppedOut &&
                    !game.NetworkGameInfos.PureAIPlayers.Contains(player.Id))
                {
                    player.Score = -1;
                }
                points[player.Id] = player.Score;
            }
            List<KeyValuePair<Guid, float>> sortedScores = points.ToList();
            sortedScores.Sort((pair1, pair2) => pair2.Value.CompareTo(pair1.Value));
            messageManager.DisplayVictory(sortedScores);

            List<KeyValuePair<Guid, float>> reversedSortedScoreList = sortedScores.AsEnumerable().Reverse().ToList();
            game.MetaGameInfos.PlayerIdRankDictionary = CalculateEloPosition(reversedSortedScoreList);
        }

        /// <summary>
        /// Expects scores in ascending order and at least one entry, since First throws on an empty
        /// list. Rank rises by one only when a score is higher than the previous one, so tied
        /// scores share a rank and ranks have no gaps: 3, 5, 5, 9 give 0, 1, 1, 2.
        /// </summary>
        public static Dictionary<Guid, int> CalculateEloPosition(List<KeyValuePair<Guid, float>> points)
        {
            Dictionary<Guid, int> playerIdRank = new Dictionary<Guid, int>();
            int rank = 0;
            float lastScore = points.First().Value;
            foreach (var pair in points)
            {
                if (pair.Value > lastScore)
                {
                    rank++;
                }
                lastScore = pair.Value;
                playerIdRank[pair.Key] = rank;
            }

            return playerIdRank;
        }

        /// <summary>
        /// Once the player is an AI and at least two humans remain, the AI is prompted for what the
        /// game awaits from it. End turn is checked before input, so a player in both lists gets
        /// only the end-turn prompt.
        /// </summary>
        public static void AITakeOver(Game game, Guid userId, IINSMessageManager mm)
        {
            if (game.MetaGameInfos.GameEnded)
            {
                return;
            }
            game.Players[userId].IsAI = true;
            game.Players[userId].DroppedOut = true;
            game.Players[userId].ImageUrl = "ai_2";
            if (game.Players.Values.Count(player => !player.IsAI) < 2)
            {
                EndPhase(game, mm);
            }
            else if (game.AwaitingEndTurnFromPlayers.Contains(userId))
            {
                mm.DisplayFocusPlayer(userId, true);
                mm.InteractionEndTurn(userId);
            }
            else if (game.AwaitingInputFromPlayers.Contains(userId))
            {
                mm.DisplayFocusPlayer(userId, true);
                mm.InteractionPlayerTurn(userId);
            }
        }
        
        /// <summary>
        /// Stopping and resuming AI continuation works only on copies where Copy is true. On the
        /// real game both methods throw and leave StopContinuing as it was.
        /// </summary>
        public static void RequestStopAIContinuing(Game game)
        {
            if (!game.Copy)
            {
                throw new Exception("Can't request stop on real game");
            }
            game.StopContinuing = true;

        }
         public static void RequestResumeAIContinuing(Game game)
        {
            if (!game.Copy)
            {
                throw new Exception("Can't request resume on real game");
            }
            game.StopContinuing = false;
        }

    }
}
