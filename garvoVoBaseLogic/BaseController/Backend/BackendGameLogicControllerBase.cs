using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.Achievements;
using garvoVo.BaseLogic.AI;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.BaseLogic.Tools;
using garvoVo.Logic.Base.garvoVoMessaging;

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
        /// <summary>
        /// Starts the game with its rules; a game created without network data gets an empty one,
        /// as the rules read it when the game ends.
        /// </summary>
        public void StartGame(TGame game, IMessageManagerBase messageManager)
        {
            if (game.NetworkGameInfos == null)
            {
                game.NetworkGameInfos = new NetworkGameInfos();
            }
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

        /// <summary>
        /// Rebuilds a game: a fresh game made like the original is started and every message of
        /// the original's turn steps is replayed on it. The rebuilt game keeps the original's
        /// network data and action stream, so play can go on with it.
        /// </summary>
        public TGame ReloadByTurnSteps(TGame original)
        {
            TGame newGame = (TGame)CreateNewGameForReloadByTurnSteps(original);
            newGame.NetworkGameInfos = original.NetworkGameInfos;
            StartGame(newGame, null);
            IReloadMessageManager reloadMessageManager = CreateReloadMessageManager(newGame);
            foreach (TurnStep step in original.GetAllTurnSteps())
            {
                foreach (garvoVoMessageBase message in step.Actions)
                {
                    reloadMessageManager.HandleMessage(message);
                }
            }
            newGame.TurnSteps = original.TurnSteps;
            PostReloadByTurnStepsAction(original, newGame);
            return newGame;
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
