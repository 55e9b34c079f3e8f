/*
 * Checks the game rules directly on the controller, without network or client. Each test builds a
 * fresh started two-player game through TestGames, in which A holds the first turn, and calls the
 * static GLC request methods with a dummy message manager. Refused moves show up as exceptions
 * whose messages the tests compare. Place, Squirrel and Move turn a short move name into the
 * matching request, so one theory can run the same check over several kinds of move. Occupied
 * reads back a player's floor.
 */
using System;
using System.Linq;
using garvoVo.Logic.INS;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;
using Xunit;
using GLC = garvoVo.Logic.INS.Controller.GameLogicController;

namespace garvoVo.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// One dummy manager serves every request in every test; the tests check only the game's
        /// own state, never what was sent.
        /// </summary>
        static readonly IINSMessageManager Mm = new INSDummyMessageManager();
        /// <summary>
        /// The first two ids, seated in this order, so A is the player whose turn opens the game.
        /// </summary>
        static readonly Guid A = TestGames.Ids[0], B = TestGames.Ids[1];

        /// <summary>
        /// Places a piece unturned in the board's lower left or upper right corner; the two never
        /// overlap. Without a source the player's own first piece is taken.
        /// </summary>
        static void Place(Game game, Guid id, bool upperRight = false, int? piece = null, Guid? from = null)
        {
            Piece shape = game.GetAllPieces()[piece ?? game.Players[id].PiecesInBag[0]];
            // Anchoring at the shape's own min or max coordinate puts it flush in a corner, with
            // the other arguments left at 0, 0 and false. Guid.Empty as the source stands for the
            // forest path, as Move's path case uses it.
            GLC.RequestPlacePiece(game, id, Mm, shape.ID, 0, 0, false,
                upperRight ? new Coordinate(shape.MaxX(), shape.MaxY()) : new Coordinate(shape.MinX(), shape.MinY()), from ?? id);
        }

        static void Squirrel(Game game, Guid id, int x, bool useNut = false)
        {
            // Squirrels always go in row 0, with x picking the column; useNut asks to pay with a
            // nut instead of using the free placement.
            GLC.RequestPlaceSquirrel(game, id, Mm, new Coordinate(x, 0), useNut);
        }

        static void Move(string move, Game game, Guid id)
        {
            // A name not listed here makes no request at all.
            switch (move)
            {
                case "piece": Place(game, id); break;
                // Takes the path's first piece, with Guid.Empty as the source instead of a
                // player's bag.
                case "path": Place(game, id, false, game.ForestPath[0], Guid.Empty); break;
                case "animal": GLC.RequestPlaceAnimal(game, id, Mm, 62, 0, false, new Coordinate(4, 4)); break;
                // Nut to feather is the dearest nut trade in the exchange table, at four nuts.
                case "exchange": GLC.RequestExchangeTreasure(game, id, Mm, TreasureType.Nut, TreasureType.Feather); break;
                case "refill": GLC.RequestRefillBag(game, id, Mm); break;
                case "squirrel": Squirrel(game, id, 4); break;
                // Same square as the free squirrel, but paid with a nut.
                case "nut": Squirrel(game, id, 4, true); break;
            }
        }

        static BB9x8 Occupied(Game game, Guid id) => game.AllForestFloors[game.Players[id].BoardId].OccupiedBB;

        [Fact]
        public void CreateNewGame_SameSeedDealsSameBoardsBagsAndPath()
        {
            // Seed 5 twice must deal identically; seed 6 must at least give a different path.
            Game first = TestGames.Create(5), second = TestGames.Create(5), other = TestGames.Create(6);

            Assert.Equal(first.AllForestFloors.Keys, second.AllForestFloors.Keys);
            Assert.Equal(first.Players.Values.Select(p => p.PiecesInBag), second.Players.Values.Select(p => p.PiecesInBag));
            Assert.Equal(first.ForestPath, second.ForestPath);
            Assert.NotEqual(first.ForestPath, other.ForestPath);
            // Two green, two yellow and one red piece a bag; the leading digit of an id is its colour.
            Assert.All(first.Players.Values, p => Assert.Equal("33445", string.Concat(p.PiecesInBag.Select(id => id.ToString()[0]))));
            // Bags and path hold the three piles, each piece once.
            var piles = GameComponentsCreator.AllGreenPieces().Concat(GameComponentsCreator.AllYellowPieces()).Concat(GameComponentsCreator.AllRedPieces());
            // 17 + 28 + 29 = 74 pieces in all; with two bags of five, the path keeps the other 64.
            Assert.Equal((17, 28, 29), (GameComponentsCreator.AllGreenPieces().Count, GameComponentsCreator.AllYellowPieces().Count, GameComponentsCreator.AllRedPieces().Count));
            // Sorting both sides makes this a multiset check: every pile piece appears exactly
            // once across path and bags, with none lost or doubled.
            Assert.Equal(piles.OrderBy(id => id), first.ForestPath.Concat(first.Players.Values.SelectMany(p => p.PiecesInBag)).OrderBy(id => id));
        }

        [Fact]
        public void StartGame_GivesTheFirstSeatItsTurn()
        {
            Game game = TestGames.Started();

            Assert.Equal(GamePhase.PlayerTurnPhase, game.GamePhase);
            Assert.Equal(new[] { A }, game.AwaitingInputFromPlayers);
            Assert.Equal(A, game.CurrentPlayer);
            // TestGames sets five-minute turns, so the deadline lies more than four minutes ahead
            // right after the start.
            Assert.True(game.MetaGameInfos.NextTurnDueTime > DateTime.UtcNow.AddMinutes(4));
        }

        [Fact]
        public void PlacePiece_FromOwnBagCoversTheBoardAndAwaitsEndTurn()
        {
            Game game = TestGames.Started();
            Player a = game.Players[A];
            int piece = a.PiecesInBag[0];

            // Anchored at (4, 4) with arguments 0, 1 and true; the same values are passed to getBB
            // and getHoleBB below.
            GLC.RequestPlacePiece(game, A, Mm, piece, 0, 1, true, new Coordinate(4, 4), A);

            Assert.Equal(4, a.PiecesInBag.Count);
            // The floor was empty, so its occupied cells must equal exactly the piece's cells at
            // that spot.
            Assert.True(game.GetAllPieces()[piece].getBB(1, true, new Coordinate(4, 4)) == Occupied(game, A));
            Assert.True(game.GetAllPieces()[piece].getHoleBB(1, true, new Coordinate(4, 4)) == game.AllForestFloors[a.BoardId].OpenholesBB);
            // A placement doesn't end the turn by itself; A now owes an end turn.
            Assert.Equal(new[] { A }, game.AwaitingEndTurnFromPlayers);
        }

        [Theory]
        [InlineData(1, null)]
        [InlineData(0, "Can't place two pieces without a feather")]
        public void PlacePiece_SecondOwnPieceCostsAFeather(int feathers, string error)
        {
            Game game = TestGames.Started();
            // Feathers are set to 1 or 0: with one, the second placement spends it; with none, it
            // is refused.
            game.Players[A].Treasures[(int)TreasureType.Feather] = feathers;
            Place(game, A);

            // Upper right keeps the second piece clear of the first, so only the feather rule can
            // refuse it. Record.Exception returns null when nothing is thrown, which matches the
            // null error of the paying case.
            Exception thrown = Record.Exception(() => Place(game, A, true));

            Assert.Equal(error, thrown?.Message);
            Assert.Equal(0, game.Players[A].Treasures[(int)TreasureType.Feather]);
            // From a bag of five: 3 after two placements, or 4 when the second was refused.
            Assert.Equal(feathers == 1 ? 3 : 4, game.Players[A].PiecesInBag.Count);
        }

        [Fact]
        public void PlacePiece_MushroomTakesThePathTileAndThenTheOpponents()
        {
            Game game = TestGames.Started();
            Player a = game.Players[A], b = game.Players[B];
            int pathCount = game.ForestPath.Count;

            Move("path", game, A);
            // After a path tile, A is not yet asked for an end turn and may place again, here from
            // B's bag.
            Assert.Empty(game.AwaitingEndTurnFromPlayers);
            Place(game, A, true, b.PiecesInBag[0], B);

            Assert.Equal(0, a.Treasures[(int)TreasureType.Mushroom]);
            Assert.Equal(pathCount - 1, game.ForestPath.Count);
            // B's bag, not A's, lost the second piece.
            Assert.Equal(4, b.PiecesInBag.Count);
            Assert.Equal(new[] { A }, game.AwaitingEndTurnFromPlayers);
        }

        [Fact]
        public void PlacePiece_EmptyingTheBagRefillsItFromThePathForFree()
        {
            Game game = TestGames.Started();
            Player a = game.Players[A];
            // Leaves a single piece, so the next placement empties the bag.
            a.PiecesInBag.RemoveRange(1, 4);
            // Captured before the placement, since the refill takes these five off the path.
            var drawn = game.ForestPath.Take(5).ToList();

            Place(game, A);

            Assert.Equal(drawn, a.PiecesInBag);
            // The berry count stays at one: this refill costs nothing, unlike RequestRefillBag,
            // which spends a berry.
            Assert.Equal(1, a.Treasures[(int)TreasureType.Berry]);
        }

        [Theory]
        [InlineData(62, -1)]
        [InlineData(65, (int)TreasureType.Berry)]
        [InlineData(66, (int)TreasureType.Nut)]
        [InlineData(67, (int)TreasureType.Feather)]
        public void PlaceAnimal_OnOpenHolesEarnsTheTreasuresBeneathAndItsBonus(int animal, int bonus)
        {
            Game game = TestGames.Started();
            Player a = game.Players[A];
            // A known starting value for the statistic, so the nuts gained can be checked against
            // it.
            a.Stats.NutsCollected = 5;
            ForestFloor floor = game.AllForestFloors[a.BoardId];
            BB9x8 cells = game.GetAllPieces()[animal].getBB(0, false, new Coordinate(4, 4));
            // Makes the animal's cells exactly the floor's occupied, open-hole and nut cells, with
            // no other treasures, so each cell under it yields one nut.
            floor.OccupiedBB = floor.OpenholesBB = floor.NutsBB = cells;
            floor.BerriesBB = floor.MushroomsBB = floor.FeathersBB = new BB9x8();
            // Start treasures are 1, 1, 1, 0; one nut per covered cell is added at index 1, then
            // the bonus. For animal 62 on, say, three cells this gives 1, 4, 1, 0.
            int[] expected = { 1, 1 + BB9x8.bitcount(cells), 1, 0 };
            if (bonus >= 0) { expected[bonus]++; }

            GLC.RequestPlaceAnimal(game, A, Mm, animal, 0, false, new Coordinate(4, 4));

            Assert.Equal(expected, a.Treasures);
            // expected[1] already holds the start's one nut, so 4 + expected[1] is the preset 5
            // plus the nuts gained.
            Assert.Equal(4 + expected[1], a.Stats.NutsCollected);
            Assert.True(floor.CoveredholesBB == cells);
            // The supply is indexed by animal id minus 61; placing takes one tile, leaving 6 of
            // animal 62 and none of 65 to 67.
            Assert.Equal(new[] { 6, 6, 1, 0, 0, 0, 0 }[animal - 61], game.AnimalTiles[animal - 61]);

            // The undo gives back the tile and restores treasures and statistics.
            GLC.RequestUndo(game, A, Mm);
            // Back to the start treasures, with any bonus taken back as well.
            Assert.Equal(new[] { 1, 1, 1, 0 }, a.Treasures);
            Assert.Equal(5, a.Stats.NutsCollected);
            Assert.True(floor.CoveredholesBB == new BB9x8());
            // One tile returns to the supply: 7 for animal 62, 1 each for 65 to 67.
            Assert.Equal(new[] { 7, 7, 2, 1, 1, 1, 1 }[animal - 61], game.AnimalTiles[animal - 61]);
        }

        [Fact]
        public void PlaceSquirrel_OnceFreeBeforeAnyPieceThenOnlyForANut()
        {
            Game game = TestGames.Started();

            Squirrel(game, A, 4);
            Assert.True(new BB9x8(new Coordinate(4, 0)) == Occupied(game, A));
            Assert.Equal(new[] { A }, game.AwaitingEndTurnFromPlayers);
            // A second free squirrel is refused, and so is a piece once a squirrel was placed this
            // turn.
            Assert.Equal("Squirrel already placed regularly", Assert.Throws<Exception>(() => Squirrel(game, A, 5)).Message);
            Assert.Equal("Already placed a squirrel", Assert.Throws<Exception>(() => Place(game, A, true)).Message);

            // A nut-paid squirrel is still allowed after the free one, spending A's only nut.
            Squirrel(game, A, 5, true);
            Assert.Equal(0, game.Players[A].Treasures[(int)TreasureType.Nut]);
            Assert.Equal(2, BB9x8.bitcount(Occupied(game, A)));
        }

        /// <summary>
        /// Upward trades double per step (feather = 2 mushrooms = 4 nuts = 8 berries), while each
        /// listed downward trade costs one.
        /// </summary>
        [Theory]
        [InlineData(TreasureType.Feather, TreasureType.Berry, 1)]
        [InlineData(TreasureType.Mushroom, TreasureType.Feather, 2)]
        [InlineData(TreasureType.Mushroom, TreasureType.Nut, 1)]
        [InlineData(TreasureType.Nut, TreasureType.Feather, 4)]
        [InlineData(TreasureType.Nut, TreasureType.Mushroom, 2)]
        [InlineData(TreasureType.Nut, TreasureType.Berry, 1)]
        [InlineData(TreasureType.Berry, TreasureType.Feather, 8)]
        [InlineData(TreasureType.Berry, TreasureType.Mushroom, 4)]
        [InlineData(TreasureType.Berry, TreasureType.Nut, 2)]
        public void ExchangeTreasure_PaysByTheTableAndRefusesWhatCantBePaid(TreasureType from, TreasureType to, int cost)
        {
            Game game = TestGames.Started();
            Player a = game.Players[A];
            // Eight of each, enough for the dearest trade in the table, eight berries for a
            // feather.
            a.Treasures = new[] { 8, 8, 8, 8 };

            GLC.RequestExchangeTreasure(game, A, Mm, from, to);
            // Worked for berry to feather: 8 - 8 = 0 berries left, and 9 feathers.
            Assert.Equal(8 - cost, a.Treasures[(int)from]);
            Assert.Equal(9, a.Treasures[(int)to]);

            // One short of the price: refused, and the target keeps its 9.
            a.Treasures[(int)from] = cost - 1;
            Assert.Equal("Not enough treasures", Assert.Throws<Exception>(() => GLC.RequestExchangeTreasure(game, A, Mm, from, to)).Message);
            Assert.Equal(9, a.Treasures[(int)to]);
        }

        [Fact]
        public void RefillBag_SpendsABerryForOneMorePieceUntilTheBagIsFull()
        {
            Game game = TestGames.Started();
            Player a = game.Players[A];
            // Captured first, since the refill takes the path's front piece.
            int next = game.ForestPath[0], pathCount = game.ForestPath.Count;

            GLC.RequestRefillBag(game, A, Mm);

            Assert.Equal(next, a.PiecesInBag.Last());
            Assert.Equal(6, a.PiecesInBag.Count);
            Assert.Equal(pathCount - 1, game.ForestPath.Count);
            Assert.Equal(0, a.Treasures[(int)TreasureType.Berry]);
            // A berry is given back so the refusal below comes from the full bag of six, not from
            // the missing berry.
            a.Treasures[(int)TreasureType.Berry] = 1;
            Assert.Equal("Player bag is already full", Assert.Throws<Exception>(() => GLC.RequestRefillBag(game, A, Mm)).Message);
        }

        [Theory]
        [InlineData("path", "Player doesn't have enough mushrooms")]
        [InlineData("exchange", "Not enough treasures")]
        [InlineData("refill", "No more berries left to refill")]
        [InlineData("nut", "No nuts left")]
        public void Moves_ThatCantBePaid_AreRefused(string move, string error)
        {
            Game game = TestGames.Started();
            // All four treasures are zeroed, so every paid move lacks its price.
            game.Players[A].Treasures = new int[4];

            Assert.Equal(error, Assert.Throws<Exception>(() => Move(move, game, A)).Message);
            // A refused move leaves the floor empty.
            Assert.Equal(0, BB9x8.bitcount(Occupied(game, A)));
        }

        [Theory]
        [InlineData("piece", "Can't place piece in last round")]
        [InlineData("animal", "Can't place animal in last round")]
        [InlineData("exchange", "Can't exchange treasures in last round")]
        [InlineData("refill", "Can't refill bag in last round")]
        [InlineData("squirrel", "Can't place squirrel without nut in last round")]
        public void Moves_OutOfTurnOrPhase_AreRefusedOrIgnored(string move, string lastRoundError)
        {
            Game game = TestGames.Started();

            // On A's turn B may not move, and A's end-turn request is refused with the same
            // message.
            Assert.Equal("Wrong player", Assert.Throws<Exception>(() => Move(move, game, B)).Message);
            Assert.Equal("Wrong player", Assert.Throws<Exception>(() => GLC.RequestEndTurn(game, A, Mm)).Message);
            // Set directly: in the last round each of these moves has its own refusal.
            game.GamePhase = GamePhase.LastRoundPhase;
            Assert.Equal(lastRoundError, Assert.Throws<Exception>(() => Move(move, game, A)).Message);
            // Once the game is in its end phase, neither the move nor B's end turn throws, and the
            // undo list then holds a single entry.
            game.GamePhase = GamePhase.EndPhase;
            Move(move, game, A);
            GLC.RequestEndTurn(game, B, Mm);
            Assert.Single(game.UndoActionsBase);
        }

        [Fact]
        public void Undo_TakesBackTheEndTurnThenThePiece()
        {
            Game game = TestGames.Started();
            var bag = game.Players[A].PiecesInBag.ToList();
            // The position hash before the move, to check that undo restores the game exactly, not
            // just bag and floor.
            ulong key = game.GetZobrist().zobristKey;
            Place(game, A);

            // The first undo clears the awaited end turn; bag, floor and hash are checked after
            // the second.
            GLC.RequestUndo(game, A, Mm);
            Assert.Empty(game.AwaitingEndTurnFromPlayers);
            GLC.RequestUndo(game, A, Mm);

            Assert.Equal(bag, game.Players[A].PiecesInBag);
            Assert.True(new BB9x8() == Occupied(game, A));
            Assert.Equal(key, game.GetZobrist().zobristKey);
            // A third undo still succeeds; only the fourth finds nothing left.
            GLC.RequestUndo(game, A, Mm);
            Assert.Equal("Nothing left to undo", Assert.Throws<Exception>(() => GLC.RequestUndo(game, A, Mm)).Message);
        }

        [Fact]
        public void EndTurn_AfterAFullFloorRunsTheLastRoundToScoringAndRanking()
        {
            Game game = TestGames.Started();
            // Every cell but (0, 0) is occupied, so one squirrel there fills the floor.
            game.AllForestFloors[game.Players[A].BoardId].OccupiedBB = BB9x8.ALL_MASK ^ new BB9x8(new Coordinate(0, 0));

            Squirrel(game, A, 0);
            // Filling the floor marks the game to end after this round, but play still passes to
            // B.
            Assert.True(game.EndAfterRound);
            GLC.RequestEndTurn(game, A, Mm);
            Assert.Equal(new[] { B }, game.AwaitingInputFromPlayers);
            Squirrel(game, B, 0);
            GLC.RequestEndTurn(game, B, Mm);

            // Last round: each trades its mushroom into a nut; A, whose floor is full, is skipped,
            // and B places squirrels for nuts until no treasure is worth another.
            Assert.Equal(GamePhase.LastRoundPhase, game.GamePhase);
            Assert.Equal(new[] { B }, game.AwaitingInputFromPlayers);
            Squirrel(game, B, 1, true);
            // After a nut-paid squirrel in the last round, B is not asked to end the turn, so it
            // can place another.
            Assert.Empty(game.AwaitingEndTurnFromPlayers);
            Squirrel(game, B, 2, true);
            GLC.RequestEndTurn(game, B, Mm);

            Assert.True(game.MetaGameInfos.GameEnded);
            // A's 74.5 beats B's 3.5, yet A ranks 1 and B 0: the larger rank number is the better
            // place, as the surrender test also shows.
            Assert.Equal(72 + 2 + 0.5f, game.Players[A].Score);
            Assert.Equal(3 + 0.5f, game.Players[B].Score);
            Assert.Equal(1, game.MetaGameInfos.PlayerIdRankDictionary[A]);
            Assert.Equal(0, game.MetaGameInfos.PlayerIdRankDictionary[B]);
        }

        [Theory]
        [InlineData(false, -1f, 1)]
        [InlineData(true, 1.5f, 0)]
        public void Surrender_OfOneOfTwoEndsTheGameWithTheSurrendererScoredOut(bool pureAI, float score, int rankOfB)
        {
            Game game = TestGames.Started();
            if (pureAI) { game.NetworkGameInfos.PureAIPlayers.Add(A); }

            GLC.Surrender(game, A, Mm);

            // The surrenderer is turned into an AI and marked as dropped out.
            Assert.True(game.Players[A].IsAI && game.Players[A].DroppedOut);
            Assert.True(game.MetaGameInfos.GameEnded);
            Assert.Equal(score, game.Players[A].Score);
            Assert.Equal(0, game.MetaGameInfos.PlayerIdRankDictionary[A]);
            Assert.Equal(rankOfB, game.MetaGameInfos.PlayerIdRankDictionary[B]);
        }
    }
}
