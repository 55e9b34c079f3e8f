/*
 * Adapts the INS game rules to a generic backend base class. It creates games, statistics,
 * achievement managers, AIs and message managers on request, and sends server-side actions
 * (surrender, overdue turns, AI takeover, end turn) to the static GameLogicController. Client
 * request signals go through a TypeSwitch that first applies each request to the game and then
 * passes the same request to the INS message manager. Nearly every method casts its base-typed
 * game, message manager or additional data to the concrete INS type, so a non-INS argument fails
 * with an InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.AI;
using garvoVo.BaseLogic.Achievements;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseController.Backend;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.BaseLogic.Tools;
using garvoVo.Logic.INS.AI;
using garvoVo.Logic.INS.Messages;
using garvoVo.Logic.INS.Messages.Manager;
using garvoVo.Logic.INS.Messages.Signals;
using garvoVo.Logic.INS.Model;

namespace garvoVo.Logic.INS.Controller
{
    public class BackendGameLogicController :
        BackendGameLogicControllerBase<GameLogicController, Game, Player, Statistics>
    {
        public override IAdditionalGameData GetAdditionalGameData(Game game)
        {
            // The cast throws if the stored data is not INSAdditionalData. Only the random seed is
            // copied into the new object; every other field of the returned data keeps its default
            // value.
            var data = (INSAdditionalData) game.NetworkGameInfos.AdditionalGameData;
            return new INSAdditionalData {RandomSeed = data.RandomSeed};
        }

        public override IGameStatistics CreateEmptyStatistics()
        {
            return new Statistics();
        }

        public override ServerAchievementManagerBase CreateServerAchievementsManager()
        {
            return new ServerAchievementsManager();
        }

        public override Game CreateNewGame(CustomGameDescription gameDescription)
        {
            // The random seed comes from the description's additional data, which must be
            // INSAdditionalData for this cast to succeed.
            return GameLogicController.CreateNewGame(gameDescription.GameType, gameDescription.GameId, gameDescription.TurnTimeInMinutes,
                gameDescription.SortedPlayerNamePairs, gameDescription.CustomGameTimeoutMode, ((INSAdditionalData) gameDescription.AdditionalGameData).RandomSeed);
        }

        public override void SetCasualAIPlayers<TMessageManager>(Game game, List<Guid> Ais, TMessageManager mm)
        {

            // Each listed id is handed to the AI in list order; an empty list changes nothing. The
            // message manager is cast through object because the generic TMessageManager has no
            // compile-time relation to IINSMessageManager.
            foreach (var id in Ais)
            {
                GameLogicController.AITakeOver(game, id, (IINSMessageManager) (object) mm);
            }
        }

        public override void RunServerAI<TMessageManager>(Game game, TMessageManager mm, IBaseAi ai)
        {
            var insai = (INSTreeSearchAI) ai;
            var insmm = (IINSMessageManager) mm;
            // Only the first player in AwaitingInputFromPlayers is played per call; First() throws
            // InvalidOperationException when nobody is awaiting input.
            insai.DoPlayerTurn(game, insmm, game.AwaitingInputFromPlayers.First());
        }

        public override IBaseAi CreateServerAI(Game game)
        {
            // A new tree-search AI with fixed constructor settings is built on every call, so no
            // AI state carries over between calls.
            return new INSTreeSearchAI(false, true, 5.0, 0);
        }

        public override ServerMessageManagerBase CreateServerMessageManagerImpl(IBaseGameBase game, List<Guid> receivers)
        {
            // ToArray copies the receiver list, so later changes to the caller's list do not reach
            // this message manager.
            return new ServerMessageManager {Game = game, ReceiverIds = receivers.ToArray()};
        }

        public override IReloadMessageManager CreateReloadMessageManager(IBaseGameBase game)
        {
            return new ReloadMessageManager() {Game = (Game) game};
        }

        public override IBaseGameBase CreateNewGameForReloadByTurnSteps(IBaseGameBase original)
        {
            // The game is rebuilt with the original id, type and the stored settings, including
            // the random seed, so the replay of turn steps starts from a game created with that
            // same seed.
            var additionaldata = ((Game) original).NetworkGameInfos.AdditionalGameData as INSAdditionalData;
            return GameLogicController.CreateNewGame(original.MetaGameInfos.GameType, original.Id, additionaldata.TurnTimeInMinutes,
                additionaldata.SortedPlayerNamePairs, additionaldata.CustomGameTimeoutMode, additionaldata.RandomSeed);
        }

        public override void PostReloadByTurnStepsAction(IBaseGameBase original, IBaseGameBase newgame)
        {
            //NOOP
        }

        public override KeyValuePair<IBaseGameBase, IAdditionalGameData> CreateRankedGame(
            List<MatchMakingQueueRequest> requests, IAdditionalGameData additionalGameDataFromBaseNetworkSettings)
        {
            // One player entry is created per queue request, in request order. The game type is
            // CasualGame, so surrenders and overdue turns in these games take the casual
            // AI-takeover path below. The cast of the additional data throws if it is not
            // INSAdditionalData.
            var desc = new CustomGameDescription
            {
                GameId = Guid.NewGuid(),
                GameType = GameType.CasualGame,
                SortedPlayerNamePairs = requests.Select(request => new PlayerIdNamePic
                {
                    Id = request.UserInfo.garvoVoId,
                    ImageUrl = request.UserInfo.ProfilePicUrl,
                    Name = request.UserInfo.DisplayName,
                }).ToList(),
                AdditionalGameData = (INSAdditionalData) additionalGameDataFromBaseNetworkSettings,
                TurnTimeInMinutes = additionalGameDataFromBaseNetworkSettings.TurnTimeInMinutes,
                RankedGameTimeMode = RankedGameTimeMode.GameTime,
            };
            // A separate controller instance is created only to call CreateNewGame; the additional
            // data is returned unchanged next to the new game.
            var newgame = new BackendGameLogicController().CreateNewGame(desc);

            return new KeyValuePair<IBaseGameBase, IAdditionalGameData>(newgame, additionalGameDataFromBaseNetworkSettings);
        }

        public override IAdditionalGameData ValidateAndPopulateAdditionalDataForCustomGame(Guid descCreator,
            IAdditionalGameData descAdditionalGameData, List<string> durableiaps, bool OwnsAllIAPs)
        {
            // The description's data is passed through as is; the creator, the IAP list and the
            // ownership flag are not consulted.
            return descAdditionalGameData;
        }

        public override IAdditionalGameData FinalizeAdditionalDataForCustomGame(IBaseGameBase game,
            IAdditionalGameData descAdditionalGameData)
        {
            // Returns the incoming data unchanged; the game is not read.
            return descAdditionalGameData;
        }

        public override void SurrenderExecuteOnServer(IBaseGameBase game, Guid surrenderid, ServerMessageManagerBase mm)
        {
            var g = (Game) game;
            var sm = (ServerMessageManager) mm;
            // In casual games the surrendering player is shown as taken over and then handed to
            // the AI. Ranked games support only NoForfeitOutcome, which does the same; the other
            // modes throw. Any other game type falls through and nothing happens.
            if (g.MetaGameInfos.GameType == GameType.CasualGame)
            {
                sm.DisplayAITakeover(surrenderid);
                GameLogicController.AITakeOver(g, surrenderid, sm);
                return;
            }
            if (g.MetaGameInfos.GameType == GameType.RankedGame)
            {
                switch (g.NetworkGameInfos.AdditionalGameData.CustomGameTimeoutMode)
                {
                    case CustomGameTimeoutMode.UntilGameOver:
                        throw new NotImplementedException("mode not yet planned");
                    case CustomGameTimeoutMode.NoForfeitOutcome:
                        sm.DisplayAITakeover(surrenderid);
                        GameLogicController.AITakeOver(g, surrenderid, sm);
                        return;
                    case CustomGameTimeoutMode.ForfeitOutcome:
                        throw new NotImplementedException("mode not yet planned");
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public override void InteractWithGameBecauseOfDueTimeExecuteOnServer(IBaseGameBase game, Guid callingPlayer, ServerMessageManagerBase mm)
        {
            var g = (Game) game;
            var sm = (ServerMessageManager) mm;
            // The awaiting players are copied into a HashSet first, so AI takeovers that change
            // AwaitingInputFromPlayers during the loop do not disturb the enumeration. A player is
            // selected once UtcNow is past their due time; for example a due time of 12:00 and a
            // current time of 12:01 selects that player.
            foreach (var cp in new HashSet<Guid>(g.AwaitingInputFromPlayers).Where(guid => DateTime.UtcNow > g.MetaGameInfos.PlayerDueTimes[guid]))
            {
                // Players already marked as AI are skipped even when overdue.
                if (g.Players[cp].IsAI == false)
                {
                    if (g.MetaGameInfos.GameType == GameType.CasualGame)
                    {
                        sm.DisplayAITakeover(cp);
                        GameLogicController.AITakeOver(g, cp, sm);
                        continue;
                    }
                    if (g.MetaGameInfos.GameType == GameType.RankedGame)
                    {
                        switch (g.NetworkGameInfos.AdditionalGameData.CustomGameTimeoutMode)
                        {
                            case CustomGameTimeoutMode.UntilGameOver:
                                throw new NotImplementedException("mode not yet planned");
                            case CustomGameTimeoutMode.NoForfeitOutcome:
                                sm.DisplayAITakeover(cp);
                                GameLogicController.AITakeOver(g, cp, sm);
                                // break leaves only the switch, so the loop goes on to the next
                                // overdue player.
                                break;
                            case CustomGameTimeoutMode.ForfeitOutcome:
                                throw new NotImplementedException("mode not yet planned");
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
            }
        }

        public override void IAITakeOver(IBaseGameBase game, Guid userId, IMessageManagerBase mm)
        {
            // Thin wrapper that casts the base types to the INS game and message manager.
            GameLogicController.AITakeOver((Game) game, userId, (IINSMessageManager) mm);
        }

        public override TypeSwitch CreateServerEndTurnTypeSwitch<TMessageManager>(Game game, Guid garvoVoAccountId, TMessageManager msgman)
        {
            var innergame = game;
            var innerinsmessagemanager = (IINSMessageManager) msgman;
            // Each case applies the request to the game first and then sends it through the
            // message manager. If GameLogicController throws, the message is never sent. The game
            // and message manager are captured by the lambdas, so the switch stays bound to this
            // game.
            return new TypeSwitch()
                .Case<RequestPlaceAnimalSignal>(step =>
                {
                    GameLogicController.RequestPlaceAnimal(innergame, garvoVoAccountId, innerinsmessagemanager, step.AnimalId, step.Orientation,
                        step.Flipped, step.StartCoordinate);
                    innerinsmessagemanager.RequestPlaceAnimal(garvoVoAccountId, step.AnimalId, step.Orientation, step.Flipped,
                        step.StartCoordinate);
                })
                .Case<RequestExchangeTreasureSignal>(step =>
                {
                    {
                        GameLogicController.RequestExchangeTreasure(innergame, garvoVoAccountId, innerinsmessagemanager,
                            step.FromTreasure,
                            step.ToTreasure);
                        innerinsmessagemanager.RequestExchangeTreasure(garvoVoAccountId, step.FromTreasure, step.ToTreasure);
                    }
                })
                .Case<RequestPlacePieceSignal>(step =>
                {
                    {
                        GameLogicController.RequestPlacePiece(innergame, garvoVoAccountId, innerinsmessagemanager, step.PieceId, step.Bagindex,
                            step.Orientation, step.Flipped, step.StartCoordinate, step.FromPlayer);
                        innerinsmessagemanager.RequestPlacePiece(garvoVoAccountId, step.PieceId, step.Bagindex, step.Orientation, step.Flipped,
                            step.StartCoordinate, step.FromPlayer);
                    }
                })
                .Case<RequestPlaceSquirrelSignal>(step =>
                {
                    {
                        GameLogicController.RequestPlaceSquirrel(innergame, garvoVoAccountId, innerinsmessagemanager, step.StartCoordinate,
                            step.UseNut);
                        innerinsmessagemanager.RequestPlaceSquirrel(garvoVoAccountId, step.StartCoordinate, step.UseNut);
                    }
                })
                .Case<RequestRefillBagSignal>(step =>
                {
                    {
                        GameLogicController.RequestRefillBag(innergame, garvoVoAccountId, innerinsmessagemanager);
                        innerinsmessagemanager.RequestRefillBag(garvoVoAccountId);
                    }
                });
        }

        public override void ServerEndTurn<TMessageManager>(Game game, Guid playerId, TMessageManager messageManager)
        {
            // Ending a turn is delegated completely to GameLogicController.
            GameLogicController.RequestEndTurn(game, playerId, (IINSMessageManager) messageManager);
        }
    }
}
