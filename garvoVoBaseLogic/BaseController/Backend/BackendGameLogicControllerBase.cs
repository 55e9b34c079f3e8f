using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.Achievements;
using garvoVo.BaseLogic.AI;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.BaseLogic.Tools;

namespace garvoVo.BaseLogic.BaseController.Backend
{
    /// <summary>
    /// What the game server needs of one game kind: creating, starting, reloading and ending its
    /// games, applying the players' signals and running its computer players.
    /// </summary>
    public abstract class BackendGameLogicControllerBase<TGameLogicController, TGame, TPlayer, TStatistics>
        where TGameLogicController : GameLogicControllerBase<TGame, TPlayer, TStatistics>, new()
        where TGame : IBaseGame<TGame, TPlayer, TStatistics>
        where TPlayer : IBasePlayer<TPlayer, TStatistics>
        where TStatistics : IGameStatistics
    {
        public void StartGame(TGame game, IMessageManagerBase messageManager)
        {
            new TGameLogicController().StartGame(game, messageManager);
        }

        /// <summary>
        /// The server message manager for a game, with its end turns applied through ServerEndTurn.
        /// </summary>
        public ServerMessageManagerBase CreateServerMessageManager(IBaseGameBase game, List<Guid> receivers)
        {
            ServerMessageManagerBase messageManager = CreateServerMessageManagerImpl(game, receivers);
            messageManager.EndTurnHandler = playerId => ServerEndTurn((TGame)messageManager.Game, playerId, messageManager);
            return messageManager;
        }

        public abstract IAdditionalGameData GetAdditionalGameData(TGame game);

        public abstract IGameStatistics CreateEmptyStatistics();

        public abstract ServerAchievementManagerBase CreateServerAchievementsManager();

        public abstract TGame CreateNewGame(CustomGameDescription gameDescription);

        public abstract void SetCasualAIPlayers<TMessageManager>(TGame game, List<Guid> ais, TMessageManager messageManager);

        /// <summary>
        /// Lets the computer make one move for the first seat the game awaits input from.
        /// </summary>
        public abstract void RunServerAI<TMessageManager>(TGame game, TMessageManager messageManager, IBaseAi ai);

        public abstract IBaseAi CreateServerAI(TGame game);

        public abstract ServerMessageManagerBase CreateServerMessageManagerImpl(IBaseGameBase game, List<Guid> receivers);

        public abstract IReloadMessageManager CreateReloadMessageManager(IBaseGameBase game);

        /// <summary>
        /// A fresh game set up like the original, for replaying the original's turn steps on.
        /// </summary>
        public abstract IBaseGameBase CreateNewGameForReloadByTurnSteps(IBaseGameBase original);

        public abstract void PostReloadByTurnStepsAction(IBaseGameBase original, IBaseGameBase newGame);

        public abstract KeyValuePair<IBaseGameBase, IAdditionalGameData> CreateRankedGame(List<MatchMakingQueueRequest> requests,
            IAdditionalGameData additionalGameDataFromBaseNetworkSettings);

        public abstract IAdditionalGameData ValidateAndPopulateAdditionalDataForCustomGame(Guid descCreator,
            IAdditionalGameData descAdditionalGameData, List<string> durableIaps, bool ownsAllIaps);

        public abstract IAdditionalGameData FinalizeAdditionalDataForCustomGame(IBaseGameBase game, IAdditionalGameData descAdditionalGameData);

        public abstract void SurrenderExecuteOnServer(IBaseGameBase game, Guid surrenderId, ServerMessageManagerBase messageManager);

        /// <summary>
        /// Called when a due time has passed, for the players the game awaits.
        /// </summary>
        public abstract void InteractWithGameBecauseOfDueTimeExecuteOnServer(IBaseGameBase game, Guid callingPlayer,
            ServerMessageManagerBase messageManager);

        public abstract void IAITakeOver(IBaseGameBase game, Guid userId, IMessageManagerBase messageManager);

        /// <summary>
        /// The handlers that apply a player's move signals to the game.
        /// </summary>
        public abstract TypeSwitch CreateServerEndTurnTypeSwitch<TMessageManager>(TGame game, Guid garvoVoAccountId, TMessageManager messageManager);

        public abstract void ServerEndTurn<TMessageManager>(TGame game, Guid playerId, TMessageManager messageManager);
    }
}
