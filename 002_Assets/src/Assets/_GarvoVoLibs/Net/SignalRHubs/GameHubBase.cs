/*
 * Client-side wrapper for a SignalR game hub: each public method sends a typed request signal to a
 * named server method through garvoVoSignalRHubRunner.Execute, with a fresh Guid per call, and
 * returns a Promise of the typed reply. Game, MyGamesAsTurnSteps, MyGames and Statistics check
 * ParameterHolder.Instance.IsddNetVNext. When it is set, the server data arrives as JSON strings,
 * which are deserialized on a thread-pool thread, and the local Deferred is settled back on the
 * Unity main thread through UnityMainThreadDispatcher. The three type parameters fix which
 * concrete game, statistics and additional-data types that deserialization produces.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Promises;

using BestHTTP.SignalR.Hubs;

using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;

using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.EtagWrapper;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.IAP;
using Signals = garvoVo.BaseLogic.garvoVoMessaging.Signals;

namespace Assets._GarvoVoLibs.Net.SignalRHubs
{
    /// <summary>
    /// Generic hub base whose type arguments choose the deserialization targets.
    /// TAdditionalGameData must also have a parameterless constructor.
    /// </summary>
    public abstract class GameHubBase<TGame, TStatistics, TAdditionalGameData> : Hub, IGameHubBase where TGame : IBaseGameBase
        where TStatistics : IGameStatistics
        where TAdditionalGameData : IAdditionalGameData, new()
    {
        /// <summary>
        /// The name is handed to the BestHTTP Hub base, which uses it as the hub name when invoking
        /// server methods.
        /// </summary>
        public GameHubBase(string name)
            : base(name)
        { }

        /// <summary>
        /// All game commands go through EndTurn signal as it is now
        /// </summary>
        protected Promise<GameCommandReplySignal> ConvertLegacySignalAndExecute(garvoVo.BaseLogic.garvoVoMessaging.Signals.IddNetSignal signal)
        {
            // Any single legacy signal is wrapped, so the server only ever receives it inside an
            // EndTurn call.
            var wrapSignal = this.CreateNewEndTurnSignal(signal);

            // The reply type is GameCommandReplySignal whatever the wrapped signal was, so callers
            // cannot get a signal-specific reply type through this path.
            return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal, EndTurnSignal>(this, "EndTurn", wrapSignal, Guid.NewGuid(), false, false);
        }

        protected EndTurnSignal CreateNewEndTurnSignal(garvoVo.BaseLogic.garvoVoMessaging.Signals.IddNetSignal signal)
        {
            // The wrapper's list always holds exactly one signal, the one passed in; a null signal
            // is put into the list as it is.
            return new EndTurnSignal() { Signals = new List<garvoVo.BaseLogic.garvoVoMessaging.Signals.IddNetSignal>() { signal } };
        }

        public Promise<Signals.EmptySignal> JoinQueue(garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking.JoinQueueSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<garvoVo.BaseLogic.garvoVoMessaging.Signals.EmptySignal, garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking.JoinQueueSignal>(this, "JoinQueue", signal, Guid.NewGuid(), false, false);
        }

        public Promise<Signals.EmptySignal> FastQueue(garvoVo.BaseLogic.garvoVoMessaging.Signals.BoolSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<garvoVo.BaseLogic.garvoVoMessaging.Signals.EmptySignal, garvoVo.BaseLogic.garvoVoMessaging.Signals.BoolSignal>(this, "FastQueue", signal, Guid.NewGuid(), false, false);
        }

        public Promise<Signals.EmptySignal> SetReady(garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<garvoVo.BaseLogic.garvoVoMessaging.Signals.EmptySignal, garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal>(this, "SetReady", signal, Guid.NewGuid(), false, false);
        }

        public Promise<Signals.EmptySignal> CancelMatchMaking(garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking.CancelMatchMakingSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<garvoVo.BaseLogic.garvoVoMessaging.Signals.EmptySignal, garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking.CancelMatchMakingSignal>(this, "CancelMatchMaking", signal, Guid.NewGuid(), false, false);
        }

        public Promise<GameReplySignal<TGame>> Game(GameSignal signal)
        {
            // The Deferred is used only on the VNext branch. The else branch returns the runner's
            // promise directly, so the return at the end of the method is reached only on the
            // VNext path.
            var deffered = new Deferred<GameReplySignal<TGame>>();

            if (ParameterHolder.Instance.IsddNetVNext)
            {
                // On VNext the server method is SerializedGame rather than Game. The reply is a
                // StringSignal carrying the game as JSON, not a ready GameReplySignal.
                garvoVoSignalRHubRunner.Execute<StringSignal, GameSignal>(this, "SerializedGame", signal, Guid.NewGuid(), false, false).Done(server =>
                {
                    // The JSON parse runs on a pool thread instead of the thread that ran the Done
                    // callback. Settling the promise is then queued back to the main thread, so
                    // Done and Fail handlers attached by callers run there.
                    System.Threading.ThreadPool.QueueUserWorkItem(o =>
                    {
                        try
                        {
                            // Deserializes into the concrete TGame chosen by the subclass, so a
                            // mismatch between that type and the server JSON ends up in the catch
                            // below.
                            TGame deser = JsonHelper.Deserialize<TGame>(server.String);
                            UnityMainThreadDispatcher.Instance.Enqueue(() =>
                                {
                                    deffered.Resolve(new GameReplySignal<TGame>() { Game = deser });
                                });
                        }
                        catch (Exception e)
                        {
                            UnityMainThreadDispatcher.Instance.Enqueue(() =>
                                {
                                    // On a parse failure the reply carries only the exception
                                    // message in Error. Its Game is left unset.
                                    deffered.Reject(new GameReplySignal<TGame>() { Error = e.Message});
                                });
                        }
                    });
                }).Fail(server =>
                    {
                        // A failure of the request itself rejects straight from the Fail callback,
                        // with no hop through the dispatcher, and copies only the server's Error
                        // text.
                        deffered.Reject(new GameReplySignal<TGame>() { Error = server.Error });
                    });
            }
            else
            {
                return garvoVoSignalRHubRunner.Execute<GameReplySignal<TGame>, GameSignal>(this, "Game", signal, Guid.NewGuid(), false, false);
            }
            // Returns at once, before the request has finished. The promise is settled later from
            // the dispatcher or from the Fail callback.
            return deffered.Promise();
        }

        public Promise<MyGamesReplySignal<TGame>> MultipleGames(garvoVo.BaseLogic.garvoVoMessaging.Signals.ListSignal<Guid> signal)
        {
            return garvoVoSignalRHubRunner.Execute<MyGamesReplySignal<TGame>, garvoVo.BaseLogic.garvoVoMessaging.Signals.ListSignal<Guid>>(this, "MultipleGames", signal, Guid.NewGuid(), false, false);
        }

        public Promise<MyGamesAsTurnStepsReply> MyGamesAsTurnSteps(EmptySignal signal)
        {
            var deffered = new Deferred<MyGamesAsTurnStepsReply>();

            // Both modes send the same MyGamesAsTurnSteps request. Only what happens to the reply
            // differs: in VNext mode its serialized fields are expanded before resolving.
            garvoVoSignalRHubRunner.Execute<MyGamesAsTurnStepsReply, EmptySignal>(this, "MyGamesAsTurnSteps", signal, Guid.NewGuid(), false, false).Done(reply =>
            {
                if (ParameterHolder.Instance.IsddNetVNext)
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(o =>
                    {
                        // The three lists are filled in place on the same reply object, one after
                        // another, and only after all three is the reply resolved. Callers
                        // therefore never see a partly populated reply through this promise.
                        DeserializeAndPopulateTurnstepsAndAdditionalData(reply.Games);
                        DeserializeAndPopulateTurnstepsAndAdditionalData(reply.UnarchivedEndedGames);
                        DeserializeAndPopulateTurnstepsAndAdditionalData(reply.GamesWithPlayerIsAi);
                        UnityMainThreadDispatcher.Instance.Enqueue(() =>
                            {
                                deffered.Resolve(reply);
                            });
                    });
                }
                else
                {
                    // In legacy mode the reply is resolved as received, with no deserialization.
                    // TurnSteps and AdditionalGameData are then whatever the transport filled in.
                    deffered.Resolve(reply);
                }
            }).Fail(reply =>
                {
                    // A failure passes the runner's reply object through to the caller unchanged.
                    deffered.Reject(reply);
                });

            return deffered.Promise();
        }

        /// <summary>
        /// Each entry is parsed inside its own try, so one bad entry is logged and the loop goes on
        /// to the next. If the turn steps parse but the additional data does not, TurnSteps is
        /// already assigned while AdditionalGameData keeps its previous value. Nothing here rejects
        /// the caller's promise.
        /// </summary>
        private static void DeserializeAndPopulateTurnstepsAndAdditionalData(List<TurnStepAdditionalDataTuple> games)
        {
            foreach (var game in games)
            {
                try
                {
                    game.TurnSteps = JsonHelper.Deserialize<List<TurnStep>>(game.SerializedTurnSteps);
                    game.AdditionalGameData = JsonHelper.Deserialize<TAdditionalGameData>(game.SerializedAdditionalGameData);
                }
                catch (Exception e)
                {
                    // Only the log records the failure; the entry stays in the list that is later
                    // resolved.
                    global::_GarvoVoLibs.Db.LogException("Error while deserializing game or adddata", e, null);
                }
            }
        }

        [Obsolete("this can potentially download huge amount of data")]
        public Promise<MyGamesReplySignal<TGame>> MyGames(EmptySignal signal)
        {
            var deffered = new Deferred<MyGamesReplySignal<TGame>>();

            // The VNext path asks SerializedGames for JSON strings and builds the
            // MyGamesReplySignal itself. The legacy path below calls MyGames and gets that reply
            // type directly.
            if (ParameterHolder.Instance.IsddNetVNext)
            {
                garvoVoSignalRHubRunner.Execute<SerializedGamesReply, EmptySignal>(this, "SerializedGames", signal, Guid.NewGuid(), false, false).Done(sergamesreply =>
                {
                    // The holder is read on the callback thread before queueing, and the
                    // pool-thread work only reads the captured lists.
                    var sergame = sergamesreply.SerializedGamesHolder;
                    System.Threading.ThreadPool.QueueUserWorkItem(o =>
                    {
                        try
                        {
                            // My-turn games come first in the combined Games list, followed by the
                            // others. For example, 2 my-turn games and 3 other games give a Games
                            // list of 5 whose first 2 entries are the my-turn games.
                            List<TGame> games = sergame.MyTurnGames.Concat(sergame.OtherGames).Select(JsonHelper.Deserialize<TGame>).ToList();
                            // Ended games are kept apart and end up in UnarchivedEndedGames rather
                            // than Games.
                            List<TGame> endedgames = sergame.EndedGames.Select(JsonHelper.Deserialize<TGame>).ToList();

                            UnityMainThreadDispatcher.Instance.Enqueue(() =>
                                {
                                    // ServerTimeUTC is passed to the DateTime constructor that
                                    // takes ticks, marked as UTC.
                                    deffered.Resolve(new MyGamesReplySignal<TGame>() { ServerTime = new DateTime(sergamesreply.ServerTimeUTC, DateTimeKind.Utc), Games = games, UnarchivedEndedGames = endedgames });
                                });
                        }
                        catch (Exception e)
                        {
                            UnityMainThreadDispatcher.Instance.Enqueue(() =>
                                {
                                    // Unlike DeserializeAndPopulateTurnstepsAndAdditionalData, one
                                    // game that fails to parse here rejects the whole reply, and
                                    // Games stays unset.
                                    deffered.Reject(new MyGamesReplySignal<TGame>() { Error = e.Message });
                                });
                        }
                    });
                }).Fail(server =>
                    {
                        deffered.Reject(new MyGamesReplySignal<TGame>() { Error = server.Error });
                    });
            }
            else
            {
                return garvoVoSignalRHubRunner.Execute<MyGamesReplySignal<TGame>, EmptySignal>(this, "MyGames", signal, Guid.NewGuid(), false, false);
            }
            return deffered.Promise();
        }

        /// <summary>
        /// Has no VNext branch, so the reply is used exactly as the runner delivers it.
        /// </summary>
        public Promise<MyGamesReplySignal<TGame>> MyGamesStreamingWithoutSerialization(garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<MyGamesReplySignal<TGame>, garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal>(this, "MyGamesStreamingWithoutSerialization", signal, Guid.NewGuid(), false, false);
        }


        public Promise<GameCommandReplySignal> SurrenderGame(garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal, garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal>(this, "SurrenderGame", signal, Guid.NewGuid(), false, false);
        }


        public Promise<Signals.EmptySignal> CustomGameReply(garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking.CustomGameReplySignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<garvoVo.BaseLogic.garvoVoMessaging.Signals.EmptySignal, garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking.CustomGameReplySignal>(this, "CustomGameReply", signal, Guid.NewGuid(), false, false);
        }

        public Promise<garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal> CustomGame(garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking.CustomGameSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal, garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking.CustomGameSignal>(this, "CustomGame", signal, Guid.NewGuid(), false, false);
        }


        public Promise<GameCommandReplySignal> EndGameBecauseOfDueTime(garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal, garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal>(this, "EndGameBecauseOfDueTime", signal, Guid.NewGuid(), false, false);
        }


        public Promise<RankingReplySignal> Ranking(garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<RankingReplySignal, garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal>(this, "Ranking", signal, Guid.NewGuid(), false, false);
        }

        public Promise<RankNameReplySignal> RankName(garvoVo.BaseLogic.garvoVoMessaging.Signals.EmptySignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<RankNameReplySignal, garvoVo.BaseLogic.garvoVoMessaging.Signals.EmptySignal>(this, "RankName", signal, Guid.NewGuid(), false, false);
        }

        public Promise<StatisticsReplySignal> Statistics(garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal signal)
        {
            // Both branches call the same Statistics server method. In VNext mode the reply also
            // carries SerializedStatistics, which is parsed into GameStatistics.
            if (ParameterHolder.Instance.IsddNetVNext)
            {
                var deffered = new Deferred<StatisticsReplySignal>();
                garvoVoSignalRHubRunner.Execute<StatisticsReplySignal, garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal>(this, "Statistics", signal, Guid.NewGuid(), false, false).Done(replySignal =>
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(o =>
                    {
                        try
                        {
                            TStatistics deser = JsonHelper.Deserialize<TStatistics>(replySignal.SerializedStatistics);
                            // The typed statistics are stored on the same reply object that gets
                            // resolved, so the caller receives the runner's reply with
                            // GameStatistics filled in.
                            replySignal.GameStatistics = deser;
                            UnityMainThreadDispatcher.Instance.Enqueue(() =>
                            {
                                deffered.Resolve(replySignal);
                            });
                        }
                        catch (Exception e)
                        {
                            // On a parse failure the same reply object is rejected with Error
                            // overwritten by the exception message. Other fields the server filled
                            // stay in place.
                            replySignal.Error = e.Message;
                            UnityMainThreadDispatcher.Instance.Enqueue(() =>
                            {
                                deffered.Reject(replySignal);
                            });
                        }
                    });
                }).Fail(replySignal =>
                {
                    // A failure of the request itself is forwarded as it is, without the
                    // main-thread hop that the parse paths use.
                    deffered.Reject(replySignal);
                });
                return deffered.Promise();
            }
            else
            {
                return garvoVoSignalRHubRunner.Execute<StatisticsReplySignal, garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal>(this, "Statistics", signal, Guid.NewGuid(), false, false);
            }
        }


        public Promise<garvoVo.BaseLogic.garvoVoMessaging.Signals.EmptySignal> ChatInGame(ChatInGameSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<garvoVo.BaseLogic.garvoVoMessaging.Signals.EmptySignal, ChatInGameSignal>(this, "ChatInGame", signal, Guid.NewGuid(), false, false);
        }

        public Promise<ChatThreadSignal> RequestChatThreadForGame(garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<ChatThreadSignal, garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal>(this, "RequestChatThreadForGame", signal, Guid.NewGuid(), false, false);
        }


        public Promise<garvoVo.BaseLogic.garvoVoMessaging.Signals.IntegerSignal> MyRunningGamesWithMyTurnCount(garvoVo.BaseLogic.garvoVoMessaging.Signals.EmptySignal signal)
        {
            // Passes true for the first Execute flag, unlike most calls in this class, which pass
            // false for both flags.
            return garvoVoSignalRHubRunner.Execute<garvoVo.BaseLogic.garvoVoMessaging.Signals.IntegerSignal, garvoVo.BaseLogic.garvoVoMessaging.Signals.EmptySignal>(this, "MyRunningGamesWithMyTurnCount", signal, Guid.NewGuid(), true, false);
        }

        public Promise<garvoVo.BaseLogic.garvoVoMessaging.Signals.ListSignal<GameEtagPointer>> MyRunningGamesIdWhereItsMyTurn(garvoVo.BaseLogic.garvoVoMessaging.Signals.EmptySignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<garvoVo.BaseLogic.garvoVoMessaging.Signals.ListSignal<GameEtagPointer>, garvoVo.BaseLogic.garvoVoMessaging.Signals.EmptySignal>(this, "MyRunningGamesIdWhereItsMyTurn", signal, Guid.NewGuid(), true, false);
        }

        public Promise<garvoVo.BaseLogic.garvoVoMessaging.Signals.IsSuccessSignal> EnableIAP(garvoVo.BaseLogic.garvoVoMessaging.Signals.IAP.SetGameSettingSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<garvoVo.BaseLogic.garvoVoMessaging.Signals.IsSuccessSignal, garvoVo.BaseLogic.garvoVoMessaging.Signals.IAP.SetGameSettingSignal>(this, "EnableIAP", signal, Guid.NewGuid(), false, false);
        }        

        public Promise<garvoVo.BaseLogic.garvoVoMessaging.Signals.StringSignal> GetGameSetting(garvoVo.BaseLogic.garvoVoMessaging.Signals.StringSignal signal)
        {
            // The only call here that passes true for both Execute flags.
            return garvoVoSignalRHubRunner.Execute<garvoVo.BaseLogic.garvoVoMessaging.Signals.StringSignal, garvoVo.BaseLogic.garvoVoMessaging.Signals.StringSignal>(this, "GetGameSetting", signal, Guid.NewGuid(), true, true);
        }

        #region Generic way to store additional game data can contain mask, board skin, etc

        /// <summary>
        /// The additional game data is returned as a raw JSON string. It is not parsed into
        /// TAdditionalGameData here, unlike in DeserializeAndPopulateTurnstepsAndAdditionalData.
        /// </summary>
        public Promise<garvoVo.BaseLogic.garvoVoMessaging.Signals.StringSignal> GetAdditionalGameDataAsJson(garvoVo.BaseLogic.garvoVoMessaging.Signals.EmptySignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<garvoVo.BaseLogic.garvoVoMessaging.Signals.StringSignal, garvoVo.BaseLogic.garvoVoMessaging.Signals.EmptySignal>(this, "GetAdditionalGameDataAsJson", signal, Guid.NewGuid(), false, false);
        }

        #endregion

        /// <summary>
        /// Sends only the game's Guid, and the reply is an EmptySignal, so the promise tells the
        /// caller only whether the call succeeded or failed.
        /// </summary>
        public Promise<garvoVo.BaseLogic.garvoVoMessaging.Signals.EmptySignal> ArchiveGame(garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<garvoVo.BaseLogic.garvoVoMessaging.Signals.EmptySignal, garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal>(this, "ArchiveGame", signal, Guid.NewGuid(), false, false);
        }
    }
}
