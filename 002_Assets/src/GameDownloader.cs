/*
 * Debugging component whose actions run from its context menu in the Unity inspector. It fetches a
 * game by GameId from the game hub and adds it as a local debugging game, and can also take on the
 * identity of the first player the game awaits. It can copy the current game, or a logged game
 * fetched over HTTP by BugGuid from a live or dev log server chosen by FromDev, into the local
 * games folder as JSON, and it can delete that folder's contents. It shows a replay, and builds
 * one from the downloaded game when the social service has none stored.
 */
using System;
using System.Linq;
using Assets._GarvoVoLibs.Net;
using BestHTTP;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using garvoVo.Logic.INS.Model;
using JetBrains.Annotations;
using UnifiedIO;
using UnityEngine;

public class GameDownloader : MonoBehaviour
{
    /// <summary>
    /// Each hub action parses this with new Guid, so a malformed string throws FormatException.
    /// </summary>
    public string GameId;
    /// <summary>
    /// Appended as-is to the log server query as the blob name.
    /// </summary>
    public string BugGuid;
    public bool FromDev;
    // Use this for initialization
    void Start ()
    {
		
    }
	
	// Update is called once per frame
    void Update ()
    {
    }

    [ContextMenu("DownloadGame")]
    void DownloadGame()
    {
        MessageManager.GameHub.Game(new GameSignal(Guid.Empty, new Guid(GameId)))
            .Done(signal =>
            {
                // The cast needs the hub to return the concrete Game type; any other type throws
                // InvalidCastException inside the callback.
                var game = (Game)signal.Game;
                // PreviousState is cleared and GameType forced to Online before
                // AddLocalGameForDebugging, so the added game carries these values.
                game.PreviousState = null;
                game.MetaGameInfos.GameType = GameType.Online;
                MessageManager.Instance.AddLocalGameForDebugging(game);
            }
            );
    }

    [ContextMenu("Download Game with Replay")]
    void DownloadGameWithReplay()
    {
        MessageManager.GameHub.Game(new GameSignal(Guid.Empty, new Guid(GameId)))
            .Done(signal =>
            {
                var game = (Game)signal.Game;
                // Unlike DownloadGame, this keeps PreviousState and uses RealTime.
                game.MetaGameInfos.GameType = GameType.RealTime;
                MessageManager.Instance.AddLocalGameForDebugging(game);
                // Takes the first awaiting player as both the identity manager's debug id and the
                // account id; First throws if nobody is awaiting input.
                garvoVoIdentityManager.Instance.SetDebugId( game.AwaitingInputFromPlayers.First());
                AccountInformationHolder.Instance.Id = game.AwaitingInputFromPlayers.First(); ;
            }
            );
    }

    [ContextMenu("Delete all local games")]
    void DeleteAllLocalGames()
    {
        // Same folder that SaveGameFromJsonToLocalDir writes its .gam files into.
        string path = "/games";
        UnifiedIO.Directory.DeleteContents(path);
    }

    void SaveGameFromJsonToLocalDir(string json)
    {
        string path = "/games";
        // Deserialized only to read the game id for the file name; the file body is built from the
        // original JSON text.
        var dummyGame  = JsonHelper.Deserialize<DummyGame>(json);
        Guid guid = dummyGame.Id;
        UnifiedIO.Directory.Create(path);
        // Plain text replacements change GameType values 0, 1 and 4 to 2; they match only the
        // exact form with one space after the colon, so other formatting leaves the value
        // unchanged.
        var newJson = json.Replace("\"GameType\": 0", "\"GameType\": 2");
        newJson = newJson.Replace("\"GameType\": 1", "\"GameType\": 2");
        newJson = newJson.Replace("\"GameType\": 4", "\"GameType\": 2");
        // The file name is the game id in Guid's default 8-4-4-4-12 hyphenated hex form followed
        // by .gam.
        UnifiedIO.File.WriteText(path + "/" + guid + ".gam", newJson);
    }

    [ContextMenu("Copy current open game and save it as local game")]
    void AddCurrentOpenGameAsLocalGame()
    {
        // Throws NullReferenceException with no current game, because GetCurrentGameData returns
        // null then.
        var json = JsonHelper.SerializePretty(GameHolder.Instance.GetCurrentGameData().Data);
        SaveGameFromJsonToLocalDir(json);
    }

    [ContextMenu("Add Local Game From Json")]
    void AddLocalGameFromJson()
    {
        string url;
        if (!FromDev)
        {
            url = "https://live.gamelogs.example:4443/ClientLog/GameAsJson?blobname=" + BugGuid;
        }
        else
        {
            url = "https://dev.gamelogs.example:4443/ClientLog/GameAsJson?blobname=" + BugGuid;
        }

        // The response body text goes to SaveGameFromJsonToLocalDir, which parses it only for the
        // game id.
        var req = new HTTPRequest(new Uri(url), (request, response) =>
        {
            SaveGameFromJsonToLocalDir(response.DataAsText);

        });

        req.Send();
    }

    [ContextMenu("ShowReplay")]
    void ShowReplay()
    {
        // Asks the social service for a stored replay first, and plays the loading-screen
        // transition before either path goes on.
        Assets._GarvoVoLibs.Net.Net.Social.ConcreteReplay(new GuidSignal(new Guid(GameId)))
            .Done(
                (replayInfoSignal) =>
                {
                    zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ToLoadingScreen", () =>
                    {
                        // A stored replay is used only if it exists and has a non-empty GameId;
                        // otherwise the replay is rebuilt from the game itself.
                        if (replayInfoSignal.Replay != null && replayInfoSignal.Replay.GameId != Guid.Empty)
                        {
                            MessageManager.Instance.DisplayReplayGame(replayInfoSignal.Replay);
                        }
                        else
                        {
                            MessageManager.GameHub.Game(new GameSignal(Guid.Empty, new Guid(GameId)))
                            .Done(signal =>
                            {
                                var game = (Game) signal.Game;
                                // Maps each player id to name, picture and ranking points; Elo is
                                // -1 when the game has no Elo results, and First throws if results
                                // exist but none matches that player.
                                var PlayerInfos = game.NetworkGameInfos.PlayerIds.ToDictionary(
                                    guid => guid,
                                    guid =>
                                        new ReplayPlayerInfo
                                        {
                                            Name = game.Players[guid].Name,
                                            ProfilePic = game.Players[guid].ImageUrl,
                                            Elo = game.NetworkGameInfos.EloMatchResults != null
                                                ? game.NetworkGameInfos.EloMatchResults.Where(
                                                    result => result.AccountId == guid)
                                                    .Select(result => result.RankingPoints)
                                                    .First()
                                                : -1
                                        });

                                // GameEndTime is the moment the replay is built, not a time taken
                                // from the game.
                                GameReplayData replayinfo = new GameReplayData
                                {
                                    GameId = game.Id,
                                    PlayerDict = PlayerInfos,
                                    AdditionalGameData = game.NetworkGameInfos.AdditionalGameData,
                                    GameEndTime = DateTime.UtcNow,
                                    GameStartTime = game.MetaGameInfos.GameStartDate,
                                    Version = game.NetworkGameInfos.Version
                                };

                                // The initializer does not set PlayerOrder, so it is created here
                                // if GameReplayData leaves it null.
                                if (replayinfo.PlayerOrder == null)
                                {
                                    replayinfo.PlayerOrder = new System.Collections.Generic.List<Guid>();
                                }

                                // The first two sorted players are added to PlayerOrder.
                                // Throws with fewer than two entries.
                                if (game.PlayerGuidsSorted[0] != Guid.Empty)
                                {
                                    replayinfo.PlayerOrder.Add(game.PlayerGuidsSorted[0]);
                                }

                                if (game.PlayerGuidsSorted[1] != Guid.Empty)
                                {
                                    replayinfo.PlayerOrder.Add(game.PlayerGuidsSorted[1]);
                                }


                                replayinfo.TurnSteps = game.GetAllTurnSteps();

                                // The replay manager is paused, then a second loading-screen
                                // transition plays inside the first one's callback before the
                                // rebuilt replay is displayed.
                                ReplayManager.Instance.Pause();
                                zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ToLoadingScreen", () =>
                                {
                                    MessageManager.Instance.DisplayReplayGame(replayinfo);
                                });
                            });
                        }
                    });
                }

        );
    }
}
