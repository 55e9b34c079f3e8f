/*
 * Runs tutorial chapters through the client's text commands. Each chapter is entered from the menu
 * and its scripted steps and speech-bubble taps are played. The test then checks the closing
 * dialog, the saved progress flag and the way back to the menu. One more test checks that a tile
 * dropped off a step's mark isn't accepted.
 */
extern alias client;
using System.Linq;
using client::garvoVo.Example;
using UnityEngine;
using Xunit;

namespace garvoVo.Tests
{
    /// <summary>
    /// The tutorial as the start runs it: a chapter chosen in the menu, its steps followed with typed
    /// actions, left with its exit button.
    /// </summary>
    [Collection("Engine")]
    public class TutorialTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts by opening the tutorial
        /// menu.
        /// </summary>
        public TutorialTests()
        {
            new ClientTests();
            Do("click TutorialButton");
        }

        static void Do(params string[] lines)
        {
            foreach (string line in lines)
            {
                // Each command must get an empty reply from Host.Do; any other reply fails the
                // test at that command.
                Assert.Equal("", Host.Do(line));
            }
        }

        /// <summary>Taps to go on past the given number of speech bubbles.</summary>
        static string[] Taps(int count) => Enumerable.Repeat("click Game/Tutorial", count).ToArray();

        /// <summary>Plays the chapter's steps; its end offers the next step, and the exit button leads to the menu.</summary>
        static void Play(int chapter, string ending, params string[][] steps)
        {
            Do("click Chapter" + chapter);
            foreach (string[] step in steps)
            {
                Do(step);
            }
            // The closing dialog's text names what it offers next: ContinueTutorial after chapters
            // 0 and 1, ContinuePlaying after chapter 2.
            Assert.Contains("YesNo/ContentText: " + ending, Host.Show());
            // Finishing stores 1 under Tutorial plus the chapter number; the default 0 covers a
            // key never written, so the check fails if nothing was stored.
            Assert.Equal(1, PlayerPrefs.GetInt("Tutorial" + chapter, 0));
            // Leaving needs the dialog's Yes as confirmation.
            Do("click exitButton", "click Yes");
            Assert.Contains("TutorialButton", Host.Show());
        }

        [Fact]
        public void TheTilePlacementChapterRunsToItsEnd()
        {
            Play(0, "ContinueTutorial", Taps(4),
                new[] { "drag Tile523 cell 1 2", "click TurnRight", "click Flip", "click Confirm", "click EndTurn" },
                new[] { "drag MainSupplySpawnContainer/Squirrel cell 0 0", "click Confirm", "click EndTurn" }, Taps(1));
        }

        [Fact]
        public void TheForestTreasuresChapterRunsToItsEnd()
        {
            Play(1, "ContinueTutorial", Taps(2),
                new[] { "drag P0/Tile41 cell 3 5", "click Confirm", "drag TreasureCounter/Nut cell 5 4", "click Confirm", "click EndTurn" }, Taps(1),
                new[] { "drag P0/Tile31 cell 3 6", "click TurnRight", "click TurnRight", "click Confirm", "drag TreasureCounter/Berry Bag", "click EndTurn" }, Taps(2),
                new[] { "drag P1/Tile48 cell 3 3", "click TurnLeft", "click Flip", "click Confirm", "drag P2/Tile32 cell 2 7", "click TurnRight", "click TurnRight", "click Confirm", "click EndTurn" },
                new[] { "drag P0/Tile47 cell 5 7", "click TurnLeft", "click Flip", "click Confirm", "click EndTurn" }, Taps(1),
                new[] { "drag P0/Tile523 cell 6 3", "click Confirm", "drag P0/Tile522 cell 0 4", "click TurnLeft", "click Flip", "click Confirm" }, Taps(1),
                new[] { "drag TreasureCounter/Nut TreasureCounter/Mushroom", "click ConfirmTrade", "click EndTurn" }, Taps(3));
        }

        [Fact]
        public void TheAnimalsChapterRunsToItsEnd()
        {
            Play(2, "ContinuePlaying", Taps(6),
                new[] { "drag Tile63#2 cell 3 5", "click TurnLeft", "click Confirm", "drag P0/Tile33 cell 2 1", "click TurnRight", "click Confirm" },
                new[] { "drag Tile34#2 cell 0 2", "click TurnRight", "click Flip", "click Confirm", "click EndTurn" },
                new[] { "click P1/minimap", "click P0/minimap", "drag Tile513 cell 5 2", "click TurnRight", "click Flip", "click Confirm", "click UndoButton" }, Taps(6));
        }

        [Fact]
        public void APlacementOffTheStepsMarkIsRefused()
        {
            Do("click Chapter1");
            Do(Taps(2));
            // Cell 4 5 instead of the 3 5 that the chapter 1 test uses for this tile, so the drop
            // misses the step's mark.
            Do("drag P0/Tile41 cell 4 5");
            // No Confirm is offered among the clickable items, so the off-mark drop can't be
            // committed.
            Assert.DoesNotMatch("click: .*\\bConfirm\\b", Host.Show());
            Do("click Cancel");
            // After Cancel, no piece count is shown at all.
            Assert.DoesNotMatch("pieces: \\d", Host.Show());
        }
    }
}
