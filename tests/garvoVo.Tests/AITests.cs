using System.Globalization;
using garvoVo.Logic.INS;
using garvoVo.Logic.INS.AI;
using garvoVo.Logic.INS.Messages;
using garvoVo.Logic.INS.Model;
using Xunit;

namespace garvoVo.Tests
{
    public class AITests
    {
        /// <summary>
        /// The AI plays the first seat's whole turn: its requests go through a manager that applies
        /// them to the rules, which refuse any illegal one.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AI_PlaysALegalTurn(bool treeSearch)
        {
            Game game = TestGames.Started();
            var a = TestGames.Ids[0];
            IINSAI ai = treeSearch ? new INSTreeSearchAI(false, true, 0.1, 0) : new RandomAI();
            var mm = new ReloadMessageManager { Game = game };

            for (int i = 0; game.CurrentPlayer == a && i < 20; i++)
            {
                if (game.AwaitingEndTurnFromPlayers.Contains(a)) { ai.DoEndTurn(game, mm, a); }
                else { ai.DoPlayerTurn(game, mm, a); }
            }

            Assert.Equal(TestGames.Ids[1], game.CurrentPlayer);
            Assert.NotEqual(0, BB9x8.bitcount(game.AllForestFloors[game.Players[a].BoardId].OccupiedBB));
        }

        /// <summary>The AI's weights are read alike where the machine's culture writes a decimal comma.</summary>
        [Fact]
        public void AI_ReadsItsWeightsAlikeUnderADecimalCommaCulture()
        {
            new INSTreeSearchAI(false, true, 0.1, 0);
            double[] weights = (double[])INSTreeSearchAI.aiParameterEarly.Clone();
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                new INSTreeSearchAI(false, true, 0.1, 0);
                Assert.Equal(weights, INSTreeSearchAI.aiParameterEarly);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
