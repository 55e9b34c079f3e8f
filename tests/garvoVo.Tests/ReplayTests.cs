/*
 * Drives a client and the server through a ranked game to its end, then checks the profile's
 * replay tab. Playing a replay must reach the server's final boards, and deleting one must remove
 * it from the server's list as well as from the screen. EndedGame does the shared setup and hands
 * back the server's copy of the finished game, which each test then compares against.
 */
extern alias client;
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using garvoVo.Logic.INS.Messages.Signals;
using garvoVo.Logic.INS.Model;
using Xunit;

namespace garvoVo.Tests
{
    /// <summary>The replays of ended games, listed on the profile's replay tab.</summary>
    [Collection("Engine")]
    public class ReplayTests : OnlineTestBase
    {
        /// <summary>Both players move, then the other surrenders; the client opens its profile's replays. Returns the server's ended game.</summary>
        private Game EndedGame()
        {
            Guid id = RankedGame();
            Open();
            PlayATile();
            OtherPlaysATile(id);
            // Waits for the other player's tile to be counted before playing again, so the moves
            // alternate.
            Until(() => Pieces(otherId) == 1);
            PlayATile();
            Call<GameCommandReplySignal>("SurrenderGame", new GuidSignal(id));
            Until(() => Show().Contains("Scoreboard/Ranks0/playerName"));
            Do("click MenuButton", "click ToMainMenu", "click ProfileButton", "click ReplayTab");
            Until(() => Show().Contains("ReplayPrefab"));
            // Fetched only after the replay list shows, so the server's game is already the ended
            // one.
            return Call<GameReplySignal<Game>>("Game", new GameSignal { GameId = id }).Game;
        }

        [Fact]
        public void AFinishedGamesReplayPlaysItsTurnStepsToTheServersBoards()
        {
            Start();
            Game ended = EndedGame();
            Do("click ReplayPrefab");
            // The replay has finished once its step index reaches the server's count of turn
            // steps.
            Until(() => client::ReplayManager.Instance.TurnStepIndex == ended.TurnSteps.Count);
            Assert.Equal(ended.Id, Game.Id);
            Assert.True(Game.MetaGameInfos.GameEnded);
            foreach (Guid player in ended.PlayerGuidsSorted)
            {
                // Strict equivalence: each player's client pieces must match the server's, with
                // nothing extra on either side.
                Assert.Equivalent(ended.AllForestFloors[ended.Players[player].BoardId].PieceTuples, Game.AllForestFloors[Game.Players[player].BoardId].PieceTuples, true);
            }
        }

        [Fact]
        public void ADeletedReplayLeavesTheProfile()
        {
            Start();
            EndedGame();
            Do("click DeleteButton");
            Until(() => !Show().Contains("ReplayPrefab"));
            Assert.Empty(Call<ReplaysSignal>("Replays", new GuidAndPrefixSignal(MyId, "ins")).Replays);
        }
    }
}
