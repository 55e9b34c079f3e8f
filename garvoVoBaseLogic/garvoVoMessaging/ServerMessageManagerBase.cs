using System;
using System.Linq;
using garvoVo.BaseLogic.AI;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.BaseLogic.garvoVoMessaging
{
    /// <summary>
    /// The server's message manager for one game: it stamps each message with the game and a new
    /// message id, records it in the game's action stream and hands it to every receiver.
    /// </summary>
    public abstract class ServerMessageManagerBase : IMessageManagerBase
    {
        IBaseGameBase game;

        /// <summary>
        /// Setting the game also builds the server AI for it.
        /// </summary>
        public IBaseGameBase Game
        {
            get { return game; }
            set
            {
                game = value;
                InitializeAI();
            }
        }

        /// <summary>
        /// The players the game's messages go to.
        /// </summary>
        public Guid[] ReceiverIds { get; set; }

        public IBaseAi AI { get; set; }

        /// <summary>
        /// Raised once per receiver and message; the host that carries messages to the players
        /// listens here.
        /// </summary>
        public event Action<Guid, garvoVoMessageBase> MessageForReceiver;

        /// <summary>
        /// Applies an end turn to the game; BackendGameLogicControllerBase.CreateServerMessageManager
        /// points it at the game's ServerEndTurn.
        /// </summary>
        public Action<Guid> EndTurnHandler { get; set; }

        /// <summary>
        /// Builds the computer player for Game.
        /// </summary>
        protected abstract void InitializeAI();

        public void ProcessReceivers(garvoVoMessageBase message, bool skipActionStream, bool skipReceivers)
        {
            message.GameId = Game.Id;
            message.MessageID = Guid.NewGuid();
            if (!skipActionStream)
            {
                Game.TurnSteps.Last().Actions.Add(message);
            }
            if (!skipReceivers && MessageForReceiver != null)
            {
                foreach (Guid receiverId in ReceiverIds)
                {
                    MessageForReceiver(receiverId, message);
                }
            }
        }

        /// <summary>
        /// Broadcasts the end turn and applies it to the game.
        /// </summary>
        public void RequestEndTurn(Guid playerId)
        {
            ProcessReceivers(new NotifyEndTurnMessage { PlayerId = playerId }, false, false);
            EndTurnHandler(playerId);
        }
    }
}
