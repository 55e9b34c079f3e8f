/*
 * Builds and refreshes the client's list of online games from the game hub. Games are not taken as
 * server snapshots: each one is rebuilt locally with GameLogicController from its creation
 * settings and then replayed through its turn steps. MyGamesAPICall chains login, the games
 * request and the notifications thread request, and hands both replies to FillLists. FillLists
 * merges the rebuilt games into allgames, collects game-created notifications, and hands
 * everything to the base class's Fill coroutine. UpdateGame refreshes a single cached game in
 * place.
 */
using Assets.Scripts.INSHubs;
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;
using _GarvoVoLibs;
using I2.Loc;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OnlinePlayManager : OnlinePlayManagerBase<Game, Player, Statistics>
{
    /// <summary>
    /// Only games already in GameHolder's cache are refreshed; unknown ids are logged and ignored
    /// without a request.
    /// </summary>
    public override void UpdateGame(Guid gameid)
    {
        if (!GameHolder.Instance.Games.ContainsKey(gameid))
        {
            Db.LogError("OnlinePlayManagerBase::UpdateGame with GameId that is not in gameslist.");
            return;
        }

        MessageManager.GameHub.Game(new GameSignal { GameId = gameid })
            .Done(reply =>
        {
            // Checked again because the cache may change while the request is pending, and the
            // indexer below would throw for a removed id.
            if (!GameHolder.Instance.Games.ContainsKey(gameid))
            {
                Db.LogError("OnlinePlayManagerBase::UpdateGame::MessageManager.GameHub.Game::Done with GameId that is not in gameslist.");
                return;
            }
            RefitGame(reply.Game);

            GameHolder.Instance.Games[gameid].Data = reply.Game;
            // The base update runs only after the new data is stored, so it sees the refreshed
            // game.
            base.UpdateGame(gameid);
            if (GameHolder.Instance.CurrentGameGuid != Guid.Empty)
            {
                GoToNextGameManager.Instance.UpdateData();
            }
        });
    }

    public override void MyGamesAPICall(Guid focusid)
    {
        // Order is login, show blocker, fetch games, fetch notifications thread, fill lists; the
        // blocker's Cancel restarts the whole app rather than aborting the request.
        garvoVoIdentityManager.Instance.RegisterOrLogin()
            .Done(() =>
        {            
            LoadingBlockerManager.Instance.ShowBlock(LocalizationManager.GetTermTranslation("Loading running games"), LocalizationManager.GetTermTranslation("Cancel"), () =>
            {
                MessageManager._.RestartApp();
            }, 7);
            
            MessageManager.GameHub.MyGamesAsTurnSteps(new EmptySignal()).Done(mygamessignal =>
            {
                Assets._GarvoVoLibs.Net.Net.Social.RequestNotificationsThreadForUser(new StringSignal(garvoVoIdentityManager.Instance.GamePrefix))
                .Done(chatThreadSignal =>
                {
                    FillLists(focusid, mygamessignal, chatThreadSignal);
                });
            }).Always(() =>
            {
                LoadingBlockerManager.Instance.HideBlock();
            });
        });
    }

    protected override void RefitGame(Game g) { }

    /// <summary>
    /// Rebuilds game objects from turn steps and sorts them into lists. All replays share one
    /// GameLogicController and one INSDummyMessageManager, but each game gets its own
    /// ReloadMessageManager.
    /// </summary>
    void FillLists(Guid focusid, MyGamesAsTurnStepsReply mygamessignal, ChatThreadSignal chatThreadSignal)
    {
        var gamestatlist = new List<Game>();
        List<Game> gamelist = new List<Game>();
        var emptygamelist = new List<Game>();

        var dummymessagemanager = new INSDummyMessageManager();

        var gamelogiccontrol = new GameLogicController();
        // Ended games are rebuilt for statistics; a game that fails to cast or replay is logged
        // and skipped, so one bad game does not stop the rest.
        foreach (var sigunarchived in mygamessignal.UnarchivedEndedGames)
        {
            try
            {
                var additdata = (INSAdditionalData)sigunarchived.AdditionalGameData;
                var game = GameLogicController.CreateNewGame(additdata.GameType, additdata.GameId, additdata.TurnTimeInMinutes, additdata.SortedPlayerNamePairs, additdata.CustomGameTimeoutMode, additdata.RandomSeed);
                var reloadmessagemanager = new ReloadMessageManager(false)
                { Game = game };
                RepopulateGameByTurnsteps(gamelogiccontrol, game, dummymessagemanager, sigunarchived, reloadmessagemanager, additdata.PlayerDueTimes);
                gamestatlist.Add(game);
            }
            catch (Exception e)
            {
                Db.LogException(e.Message, e);
            }
        }
        foreach (var unarchived in mygamessignal.Games)
        {
            try
            {
                var additdata = (INSAdditionalData)unarchived.AdditionalGameData;
                var game = GameLogicController.CreateNewGame(additdata.GameType, additdata.GameId, additdata.TurnTimeInMinutes, additdata.SortedPlayerNamePairs, additdata.CustomGameTimeoutMode, additdata.RandomSeed);
                var reloadmessagemanager = new ReloadMessageManager(false)
                { Game = game };
                RepopulateGameByTurnsteps(gamelogiccontrol, game, dummymessagemanager, unarchived, reloadmessagemanager, additdata.PlayerDueTimes);
                gamelist.Add(game);
            }
            catch (Exception e)
            {
                Db.LogException(e.Message, e);
            }
        }

        foreach (var unarchived in mygamessignal.GamesWithPlayerIsAi)
        {
            var additdata = (INSAdditionalData)unarchived.AdditionalGameData;
            var game = GameLogicController.CreateNewGame(additdata.GameType, additdata.GameId, additdata.TurnTimeInMinutes, additdata.SortedPlayerNamePairs, additdata.CustomGameTimeoutMode, additdata.RandomSeed);
            game.MetaGameInfos.GameType = GameType.LocalGame;
            game.Players[garvoVoIdentityManager.Instance.garvoVoId].IsAI = true;
        }


        ServerTimeHolder.Instance.Time = mygamessignal.ServerTime.ToUniversalTime();


        AccountInformationHolder.Instance.Id = mygamessignal.UserId;
        var ddid = garvoVoIdentityManager.Instance.garvoVoId;
        // Drops ended games, then orders by whether the game waits for this user (true sorts
        // first). LINQ ordering is stable, so games A waiting, B not, C waiting become A, C, B.
        gamelist = gamelist
            .Where(game => !game.MetaGameInfos.GameEnded)
            .OrderByDescending(game => game.AwaitingInputFromPlayers.Contains(ddid)).ToList();

        var onlinegamelist = new List<Game>();
        // Taken from allgames before the merge below, so it holds the online games known before
        // this refresh.
        foreach (var kvp in allgames)
        {
            if (kvp.Value.MetaGameInfos.GameType == GameType.OnlineGame)
            {
                onlinegamelist.Add(kvp.Value);
            }
        }
        // Ended games come first, then running ones; each replaces any allgames entry with the
        // same Id.
        var gamestartlist = new List<Game>(gamestatlist.Concat(gamelist).ToList());
        foreach (var g in gamestartlist)
        {
            RefitGame(g);
            allgames[g.Id] = g;
        }

        var onlinegemestarted = new List<NotifyCustomTwoPlayerGameCreated>();
        // Keeps only game-created notifications whose message type name matches and whose
        // GamePrefix equals this app's prefix.
        foreach (var c in chatThreadSignal.ChatThread.ChatMessages)
        {
            if (null != c.Notification &&
                c.Notification.MessageType == typeof(NotifyCustomTwoPlayerGameCreated).ToString())
            {
                var gamestarted = (c.Notification as NotifyCustomTwoPlayerGameCreated);

                if (gamestarted.GamePrefix != ParameterHolder._.Prefix)
                    continue;
                onlinegemestarted.Add(gamestarted);
            }
        };

        StartCoroutine(Fill(gamestartlist, onlinegamelist, emptygamelist, onlinegemestarted, focusid));
    }
}
