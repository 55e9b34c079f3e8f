/*
 * Drives the whole client through the host's text commands ("click", "drag", "type", "press",
 * "focus", "wait") and checks the text the host prints for the screen and the game the client's
 * GameHolder holds. Each command must answer with an empty string, so any refusal from the host
 * fails the test at once. Show gives the screen as lines, and Listed reads one "name: a, b, c"
 * line of it, such as the clickable or draggable objects. The constructor gives every test a fresh
 * scene, data folder and quit flag, then sets the speed option and opens the new-game tab. The
 * static built flag and the engine's single scene are shared by all tests, which is why they run
 * one at a time in the Engine collection.
 */
extern alias client;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using client::Assets.Scripts;
using client::garvoVo.Example;
using GameServer;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;
using I2.Loc;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace garvoVo.Tests
{
    /// <summary>The engine stand-in runs one scene per process, so the tests that drive it run one at a time.</summary>
    [CollectionDefinition("Engine")]
    public class EngineCollection
    {
    }

    /// <summary>
    /// The client as the start joins it: its scene, then typed actions through the engine's event
    /// system, checked on what the screen shows and on the game the client holds.
    /// </summary>
    [Collection("Engine")]
    public class ClientTests
    {
        /// <summary>
        /// Kept for the whole process: the first test builds the scene directly, and every later
        /// one reloads scene 0 so the previous test's objects are destroyed first.
        /// </summary>
        static bool built;

        public ClientTests()
        {
            // A new temporary folder for each test, so a file a test looks for, such as the saved
            // game in LosingFocusSavesTheLocalGame, can only have been written by that test.
            Application.persistentDataPath = Directory.CreateTempSubdirectory("garvoVo").FullName;
            // Reset through reflection, so a quit clicked in an earlier test does not leave the
            // flag true for the next.
            typeof(PlayerLoop).GetProperty(nameof(PlayerLoop.QuitRequested)).SetValue(null, false);
            // Set again on every construction because
            // ASavedLocalGameResumesFromTheRunningGamesList replaces it with an empty builder in
            // its finally block.
            SceneManager.SceneBuilder = index => Scene.Build();
            if (built)
            {
                // LoadScene only queues the root objects for destruction and records the index;
                // the Step runs that frame, which destroys them and has the builder create the new
                // scene.
                SceneManager.LoadScene(0);
                PlayerLoop.Step(0.1f);
            }
            else
            {
                Scene.Build();
                built = true;
            }
            // Lets the new scene run before the first input is given.
            Host.Settle(1);
            // Every test starts from speed 20 on the new-game tab;
            // AnUnreadableNumberIsAnsweredWithTheUsageAndChangesNothing relies on that value still
            // showing as SpeedSlider=20.
            Do("click OptionsButton", "type SpeedSlider 20", "click NewGameButton");
        }

        static void Do(params string[] lines)
        {
            foreach (string line in lines)
            {
                Assert.Equal("", Host.Do(line));
            }
        }

        static string Show() => Host.Show();

        /// <summary>
        /// Finds the line that starts with the given word and a colon and splits its rest at ", ".
        /// For example, "click: Confirm, Cancel" gives [Confirm, Cancel]. When no such line is
        /// shown, the group is empty and the list holds one empty string, so Contains checks fail
        /// rather than throw.
        /// </summary>
        static List<string> Listed(string what) => Regex.Match(Show(), "^" + what + ": (.*)$", RegexOptions.Multiline).Groups[1].Value.Split(", ").ToList();

        /// <summary>
        /// Read anew on every use, so after a scene reload or a resumed game these refer to the
        /// game the client now holds.
        /// </summary>
        static Game Game => client::GameHolder.Instance.GetCurrentGameData().Data;

        static Player Me => Game.Players[client::GameHolder.Instance.GetCurrentGameData().LocalPlayers[0]];

        static Player Ai => Game.Players[client::GameHolder.Instance.GetCurrentGameData().AiPlayers[0]];

        /// <summary>Seats the given players besides the local one (or without it) and starts the game.</summary>
        static void StartGame(bool human, params string[] seats)
        {
            Do("click LocalGameButton");
            // With human false, "Local Player" is clicked before the seats are chosen;
            // AFinishedGameShowsTheRanking uses this so that only AIs play and the game runs to
            // its end without input.
            if (!human)
            {
                Do("click Local Player");
            }
            foreach (string seat in seats)
            {
                Do("click " + seat);
            }
            Do("click PlayButton");
        }

        /// <summary>Drags the object to board cells, then does the actions, until the placement may be confirmed, and confirms it.</summary>
        static void Place(string tile, params string[] actions)
        {
            // Cells are tried in this order. When a drag and its actions do not offer Confirm,
            // Cancel undoes the try before the next cell; for example, if (4,4) fails, the tile is
            // dragged again to (4,3).
            foreach ((int x, int y) in new[] { (4, 4), (4, 3), (3, 4), (5, 5), (2, 2), (6, 2), (2, 5) })
            {
                Do("drag " + tile + " cell " + x + " " + y);
                // The actions are repeated after every drag, so turning and flipping are applied
                // to each try.
                Do(actions);
                if (Listed("click").Contains("Confirm"))
                {
                    Do("click Confirm");
                    return;
                }
                Do("click Cancel");
            }
            Assert.Fail(tile + " fits nowhere");
        }

        /// <summary>The first own bag tile, once the turn (after an AI's, which takes real time) lets it be dragged.</summary>
        static string OwnTile
        {
            get
            {
                // Polls at most 100 times, sleeping 100 ms of real time and settling 0.2 each
                // round, because an AI turn runs in real time. If no own tile appears by then,
                // First throws and the test fails.
                for (int i = 0; i < 100 && !Listed("drag").Any(Own); i++)
                {
                    System.Threading.Thread.Sleep(100);
                    Host.Settle(0.2f);
                }
                return Listed("drag").First(Own);
            }
        }

        /// <summary>
        /// True for the name of an object on the own seat's panel (P0). The start prints P0/ before a
        /// name only where that tells it from the others, so two like tiles in the bag print as
        /// Tile33#1 and Tile33#2 and a tile found nowhere else as Tile33.
        /// </summary>
        internal static bool Own(string name)
        {
            // Walks up from the named object through its parents. A name that Find does not
            // resolve gives false.
            for (Transform t = Host.Find(name)?.transform; t != null; t = t.parent)
            {
                if (t.name == "P0")
                {
                    return true;
                }
            }
            return false;
        }

        static int Pieces(Player player) => Game.AllForestFloors[player.BoardId].PieceTuples.Count;

        [Fact]
        public void TheMenuLeadsToTheLocalGameSetup()
        {
            Assert.Contains("LocalGameButton", Listed("click"));
            Do("click LocalGameButton");
            Assert.Contains("Rabbit Easy", Listed("click"));
            Assert.Contains("Menu/NewGame/DropHandlers0/MenuPlayerDragPrefab/NameText: Local Player", Show());
        }

        /// <summary>
        /// With controller input on, the menu is walked by keys alone: the triggers and bumpers switch
        /// the tab, Tab moves the focus, Submit enters the player list and seats an AI, Cancel goes back
        /// to the list's panel, and Submit on the play button starts the game.
        /// </summary>
        [Fact]
        public void KeysAloneStartALocalGameAgainstAnAI()
        {
            client::InputTypeHelper.Instance.EnableControllerInput = true;
            Do("press Left Trigger");
            Assert.Equal(client::MenuManager.MenuTab.MoreGames, client::MenuManager.Instance.Tab);
            Do("press Right Bumper");
            Assert.Equal("EnterRankedGameButton", Selected.name);
            Do("press Tab");
            Assert.Equal("LocalGameButton", Selected.name);
            Do("press Submit", "press Submit", "press Down");
            Assert.Equal("Rabbit Easy", Selected.GetComponentInChildren<UnityEngine.UI.Text>().text);
            Do("press Submit", "press Cancel");
            Assert.Equal("PlayerPanel", Selected.name);
            Do("press Tab", "press Submit");
            // The names are sorted so the check does not depend on the order in which the seats
            // were filled.
            Assert.Equal(new[] { "Local Player", "Rabbit Easy" }, Game.Players.Values.Select(p => p.Name).OrderBy(n => n));
        }

        static GameObject Selected => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

        [Fact]
        public void QuittingFromTheMenuEndsTheProgram()
        {
            Do("click QuitButton");
            Assert.True(PlayerLoop.QuitRequested);
        }

        [Fact]
        public void ALocalGameSeatsTheChosenHumansAndAIs()
        {
            StartGame(true, "Guest", "Rabbit Easy", "Fox Medium");
            // Four players: the local one plus the three chosen seats, two of which are AIs, while
            // Guest is counted as human.
            Assert.Equal(4, Game.Players.Count);
            Assert.Equal(2, client::GameHolder.Instance.GetCurrentGameData().AiPlayers.Count);
            Assert.Equal(new[] { "Fox Medium", "Guest", "Local Player", "Rabbit Easy" }, Game.Players.Values.Select(p => p.Name).OrderBy(n => n));
            Assert.Contains("P3/minimap", Listed("click"));
            Assert.Contains("board Canvas/Game/P0/Board:", Show());
        }

        [Fact]
        public void ATileDraggedFromTheBagAndConfirmedLiesOnTheBoard()
        {
            StartGame(true, "Rabbit Easy");
            int bag = Me.PiecesInBag.Count;
            // The piece id is taken as the first run of digits in the object's name; for a tile
            // printed as Tile33#1 that is 33, which the pieces line must then show as "33@".
            string tile = OwnTile, piece = Regex.Match(Host.Find(tile).name, "\\d+").Value;
            Place(tile);
            Assert.Equal(1, Pieces(Me));
            Assert.Equal(bag - 1, Me.PiecesInBag.Count);
            Assert.Matches("pieces: " + piece + "@", Show());
            Assert.Contains("EndTurn", Listed("click"));
        }

        [Fact]
        public void ATurnedAndFlippedTileIsPlacedSo()
        {
            StartGame(true, "Rabbit Easy");
            // TurnRight followed by Flip must leave the placed piece with orientation 1 and show
            // "turned 1 flipped" on the screen.
            Place(OwnTile, "click TurnRight", "click Flip");
            Assert.Contains("turned 1 flipped", Show());
            Assert.Equal(1, Game.AllForestFloors[Me.BoardId].PieceTuples.Single().Orientation);
        }

        [Fact]
        public void ATileDroppedOffTheBoardGoesBackToTheBag()
        {
            StartGame(true, "Rabbit Easy");
            string tile = OwnTile;
            // Dropped at plain coordinates 100 100 instead of a "cell" target, so the tile must go
            // back to the draggable list and offer no Confirm.
            Do("drag " + tile + " 100 100");
            Assert.Contains(tile, Listed("drag"));
            Assert.DoesNotContain("Confirm", Listed("click"));
            Assert.Equal(0, Pieces(Me));
        }

        [Fact]
        public void TheMushroomTakesTheFirstTileOfAnotherBag()
        {
            StartGame(true, "Rabbit Easy");
            int first = Ai.PiecesInBag[0];
            // The first tile of the AI's bag is taken from its P1 panel. Afterwards the mushroom
            // count is 0 and no P1 object may be dragged any more.
            Place("P1/Tile" + first);
            Assert.Equal(0, Me.Treasures[(int)TreasureType.Mushroom]);
            Assert.Equal(first, Game.AllForestFloors[Me.BoardId].PieceTuples[0].PieceId);
            Assert.DoesNotContain(Listed("drag"), d => d.StartsWith("P1/"));
        }

        [Fact]
        public void ATileTakenFromThePathLiesOnTheBoard()
        {
            StartGame(true, "Rabbit Easy");
            int first = Game.ForestPath[0];
            Place("CommonPath/Tile" + first);
            Assert.Equal(first, Game.AllForestFloors[Me.BoardId].PieceTuples[0].PieceId);
        }

        [Fact]
        public void ASquirrelFromTheSupplyLiesOnTheBoard()
        {
            StartGame(true, "Rabbit Easy");
            Place("MainSupplySpawnContainer/Squirrel");
            // 68 is the same piece id that TheSupplySquirrelCanBeDraggedLateInAGame passes to
            // PlacePiece for the supply squirrel.
            Assert.Equal(68, Game.AllForestFloors[Me.BoardId].PieceTuples[0].PieceId);
            Assert.Contains("pieces: 68@", Show());
        }

        [Fact]
        public void AnAnimalFromItsPanelSitsOnOpenHoles()
        {
            StartGame(true, "Rabbit Easy");
            if (Host.Find("Animals/Tile61") == null)
            {
                Do("click AnimalsButton");
            }
            ForestFloor floor = Game.AllForestFloors[Me.BoardId];
            // Opens holes by OR-ing piece 61's cells at (4,4) into the board. UpdateTileStates
            // then lets the animal panel see them, which is why the placement must show "61@4,4".
            floor.OpenholesBB |= Game.GetAllPieces()[61].currentBB(new Coordinate(4, 4));
            client::AnimalsManager.Instance.UpdateTileStates(Game);
            Place("Animals/Tile61");
            Assert.Equal(61, floor.AnimalTuples.Single().PieceId);
            Assert.Contains("pieces: 61@4,4", Show());
        }

        [Fact]
        public void TheHelpOverlayFromTheBagClosesOnAClick()
        {
            StartGame(true, "Rabbit Easy");
            Do("click HelpButton");
            Assert.Contains("HelpScreen", Listed("click"));
            Do("click HelpScreen");
            Assert.DoesNotContain("HelpScreen", Listed("click"));
        }

        [Fact]
        public void AnAvatarOpensThatPlayersSmallProfileWhichClosesOnAClick()
        {
            StartGame(true, "Rabbit Easy");
            Do("click P1/avatarLink");
            Assert.Contains("SmallProfile/NameText: " + Ai.Name, Show());
            Do("click SmallProfile");
            Assert.DoesNotContain("SmallProfile/NameText", Show());
        }

        /// <summary>A placement effect goes back to its pool after its life time, also when its pooled copy is spawned again.</summary>
        [Fact]
        public void APlacementEffectGoesBackToItsPoolEachTime()
        {
            GameObject prefab = client::Prefabholder.Instance.GetGreenLeafParticleEffect();
            for (int i = 0; i < 2; i++)
            {
                GameObject effect = TrashMan.spawn(prefab);
                // After 2 of settling, the spawned effect must be inactive on both the first spawn
                // and the reused one.
                Host.Settle(2);
                Assert.False(effect.activeSelf);
            }
        }

        [Fact]
        public void ATradeOfferConfirmedExchangesTheTreasures()
        {
            StartGame(true, "Rabbit Easy");
            Do("drag TreasureCounter/Mushroom Tokens1");
            Assert.Contains("ConfirmTrade", Listed("click"));
            Do("click ConfirmTrade");
            Assert.Equal(new[] { 1, 2, 0, 0 }, Me.Treasures.Take(4));
        }

        [Fact]
        public void ABerryDroppedInTheBagRefillsIt()
        {
            StartGame(true, "Rabbit Easy");
            int bag = Me.PiecesInBag.Count, path = Game.ForestPath.Count;
            Do("drag TreasureCounter/Berry Bag");
            Assert.Equal(0, Me.Treasures[(int)TreasureType.Berry]);
            // The bag grows by exactly the tiles the path lost. For example, with a bag of 5 and a
            // path of 10 that drops to 7, the bag must hold 8.
            Assert.Equal(bag + path - Game.ForestPath.Count, Me.PiecesInBag.Count);
            Assert.True(Me.PiecesInBag.Count > bag);
        }

        [Fact]
        public void UndoTakesTheTurnBack()
        {
            StartGame(true, "Rabbit Easy");
            List<int> bag = Me.PiecesInBag.ToList();
            Place(OwnTile);
            Do("click UndoButton");
            Assert.Equal(0, Pieces(Me));
            Assert.Equal(bag, Me.PiecesInBag);
            Assert.DoesNotContain("pieces: 3", Show());
        }

        /// <summary>A tile placed turned and flipped, taken back by an undo and placed again unturned, shows as the game holds it.</summary>
        [Fact]
        public void AfterAnUndoATileIsShownInItsNewOrientation()
        {
            StartGame(true, "Rabbit Easy");
            string tile = OwnTile;
            Place(tile, "click TurnRight", "click Flip");
            Do("click UndoButton");
            Place(tile);
            PieceCoordinateTuple placed = Game.AllForestFloors[Me.BoardId].PieceTuples.Single();
            Assert.Equal((0, false), (placed.Orientation, placed.Flipped));
            // The newline right after the coordinates fails the match if "turned" or "flipped"
            // text, as seen in ATurnedAndFlippedTileIsPlacedSo, still follows the piece.
            Assert.Matches("pieces: " + placed.PieceId + "@\\d,\\d\n", Show());
        }

        [Fact]
        public void AfterTheEndOfTurnTheAIPlaysItsTurn()
        {
            StartGame(true, "Rabbit Easy");
            Place(OwnTile);
            Do("click EndTurn");
            // By the time "click EndTurn" has answered, the AI has played, so round 1 is reached
            // with only the local player awaited.
            Assert.Equal(1, Game.CurrentRoundIndex);
            Assert.Equal(Me.Id, Game.AwaitingInputFromPlayers.Single());
            Assert.NotEqual(0, Pieces(Ai));
            Assert.Contains(Listed("drag"), Own);
        }

        /// <summary>A game played on past round 15 with a squirrel from the supply each turn, in the first cell where it fits.</summary>
        [Fact]
        public void TheSupplySquirrelCanBeDraggedLateInAGame()
        {
            StartGame(true, "Rabbit Easy");
            while (Game.CurrentRoundIndex <= 15)
            {
                // Read only to wait until the local player may drag again.
                _ = OwnTile;
                ForestFloor floor = Game.AllForestFloors[Me.BoardId];
                // Scans the 72 cells row by row, with x = i % 9 and y = i / 9 (i = 10 gives
                // (1,1)), and takes the first for which PlacePiece called with true succeeds for
                // piece 68.
                Coordinate cell = Enumerable.Range(0, 72).Select(i => new Coordinate(i % 9, i / 9)).First(c => ForestFloorController.PlacePiece(floor, Game.GetAllPieces()[68], c, true));
                Do("drag MainSupplySpawnContainer/Squirrel cell " + cell.X + " " + cell.Y);
                Assert.True(Listed("click").Contains("Confirm"), "no squirrel in round " + Game.CurrentRoundIndex);
                Do("click Confirm", "click EndTurn");
            }
        }

        [Fact]
        public void AMoveOutOfTurnIsRefused()
        {
            StartGame(true, "Rabbit Easy");
            // Asked in the AI's name while the local player is the one awaited; after settling,
            // the AI's board must still be empty.
            MessageManager.Instance.RequestPlacePiece(Ai.Id, Ai.PiecesInBag[0], 0, 0, false, new Coordinate(4, 4), Ai.Id);
            Host.Settle(1);
            Assert.Equal(0, Pieces(Ai));
            Assert.Equal(Me.Id, Game.AwaitingInputFromPlayers.Single());
        }

        [Fact]
        public void AFinishedGameShowsTheRanking()
        {
            StartGame(false, "Rabbit Easy", "Fox Medium");
            // At most 20 settles of 10 each for the two AIs to finish the game.
            for (int i = 0; i < 20 && !Game.MetaGameInfos.GameEnded; i++)
            {
                Host.Settle(10);
            }
            string screen = Show();
            Assert.True(Game.MetaGameInfos.GameEnded);
            // Both scores are read from the ranking text; the first rank must not score below the
            // second.
            int first = int.Parse(Regex.Match(screen, "Ranks0/score: (\\d+)").Groups[1].Value), second = int.Parse(Regex.Match(screen, "Ranks1/score: (\\d+)").Groups[1].Value);
            Assert.True(first >= second);
            Assert.Equal(Game.Players.Values.OrderByDescending(p => p.Score).First().Name, Regex.Match(screen, "Ranks0/playerName: (.*)").Groups[1].Value);
            Do("click QuitButton");
            Assert.Contains("NewGameButton", Listed("click"));
        }

        [Fact]
        public void LosingFocusSavesTheLocalGame()
        {
            StartGame(true, "Rabbit Easy");
            string file = Path.Combine(Application.persistentDataPath, "games", Game.Id + ".gam");
            Do("focus false");
            Assert.True(File.Exists(file));
        }

        [Fact]
        public async Task ASavedLocalGameResumesFromTheRunningGamesList()
        {
            // Port 0 on the loopback address lets the system pick a free port; server.Urls gives
            // the real address once the server has started.
            WebApplication server = ServerHost.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            try
            {
                StartGame(true, "Fox Medium");
                Place(OwnTile);
                // Losing focus saves the game, as LosingFocusSavesTheLocalGame shows, before the
                // scene is reloaded.
                Do("click EndTurn", "focus false");
                Guid id = Game.Id;
                // The board's pieces line is kept so that it can be found again on the screen
                // after the resume.
                string board = Regex.Match(Show(), "pieces: .*").Value;
                SceneManager.LoadScene(0);
                PlayerLoop.Step(0.1f);
                // The trailing slash is added to the server address given to the client.
                client::SRManager.Instance.ServerAddress = server.Urls.First() + "/";
                Host.Settle(1);
                Do("click RunningGameButton");
                // Waits at most 20 "wait 1" steps for an entry to appear in the running games
                // list.
                for (int i = 0; i < 20 && Host.Find("RunningGamePrefab") == null; i++)
                {
                    Do("wait 1");
                }
                Do("click RunningGamePrefab");
                Assert.Equal(id, Game.Id);
                Assert.Equal(1, Pieces(Me));
                Assert.Contains(board, Show());
                // The AI seat's index among the sorted player ids picks its AI, which must be the
                // tree search one after the resume.
                Assert.IsType<client::TreeSearchAI>(client::AIHolder.Instance.SelectedAI(Game.PlayerGuidsSorted.IndexOf(Ai.Id)));
                Place(OwnTile);
                Do("click EndTurn");
                Assert.Equal(2, Pieces(Me));
                Assert.Equal(2, Game.CurrentRoundIndex);
            }
            finally
            {
                // The empty builder leaves no scene behind when the reload runs; the next test's
                // constructor installs Scene.Build again before its own reload.
                SceneManager.SceneBuilder = index => { };
                SceneManager.LoadScene(0);
                PlayerLoop.Step(0.1f);
                await server.StopAsync();
                await server.DisposeAsync();
            }
        }

        [Fact]
        public void AnUnreadableNumberIsAnsweredWithTheUsageAndChangesNothing()
        {
            Do("click OptionsButton");
            // The answer to an unreadable number ends with the host's usage text, and the slider
            // keeps the 20 the constructor set.
            Assert.EndsWith(Host.Usage, Host.Do("type SpeedSlider fast"));
            Assert.Contains("SpeedSlider=20", Listed("click"));
        }

        [Fact]
        public void TheOptionsSetLanguageSpeedQualityAndDesktopView()
        {
            Do("click OptionsButton", "click German", "type SpeedSlider 4");
            Assert.Equal("German", LocalizationManager.CurrentLanguage);
            Assert.Equal(4, PlayerPrefs.GetInt("SpeedSlider", 0));
            bool quality = client::QualityManager.Instance.QualitySetting, desktop = client::DesktopViewManager.Instance.DesktopViewEnabled;
            Do("click Quality", "click DesktopView");
            Assert.NotEqual(quality, client::QualityManager.Instance.QualitySetting);
            Assert.NotEqual(desktop, client::DesktopViewManager.Instance.DesktopViewEnabled);
        }

        [Fact]
        public void AfterARestartTheOptionsShowTheKeptQualityAndLanguage()
        {
            Do("click OptionsButton", "click German");
            bool quality = client::QualityManager.Instance.QualitySetting;
            Do("click Quality");
            SceneManager.LoadScene(0);
            PlayerLoop.Step(0.1f);
            Host.Settle(1);
            Do("click OptionsButton");
            List<string> controls = Listed("click");
            // The quality option was toggled before the restart, so one that was on must now show
            // as Quality[off], and the other way round.
            Assert.Contains(quality ? "Quality[off]" : "Quality[on]", controls);
            Assert.Contains("German[on]", controls);
            Assert.Contains("English[off]", controls);
        }
    }
}
