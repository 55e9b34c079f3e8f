/*
 * Runs the server side of a game's message traffic. Each Request method builds a request message
 * and hands it to ProcessReceivers from ServerMessageManagerBase. When the acting player is
 * flagged as AI, it also applies the move at once through GameLogicController, passing this
 * manager along. Most Display and Interaction callbacks are empty. DisplayAITakeover broadcasts a
 * notice, and InteractionEndTurn lets the AI end its turn. The AI field and the Game property come
 * from the base class, and each path that reads Game casts it to this module's Game type.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;
using garvoVo.Logic.INS.AI;
using garvoVo.Logic.INS.Messages.Messages;

namespace garvoVo.Logic.INS.Messages.Manager
{
    /// <summary>
    /// Every request path passes this instance to GameLogicController as the manager, so the
    /// controller's callbacks land on the methods of this class.
    /// </summary>
    public class ServerMessageManager : ServerMessageManagerBase, IINSMessageManager
    {
        /// <summary>
        /// The empty Display methods drop their events; among the Display methods here, only
        /// DisplayAITakeover sends anything.
        /// </summary>
        public void DisplayAIThinking(string message)
        {
        }

        public void DisplayExchangeTreasure(Guid playerId, TreasureType fromTreasureType, Int32 fromAmount, 
            TreasureType toTreasureType, Int32 toAmount)
        {
        }

        public void DisplayFloorCompleted(Guid playerId)
        {
        }

        public void DisplayFocusPlayer(Guid playerId, Boolean newTurn)
        {
        }

        public void DisplayForestSectionCompleted(Guid playerId, Int32 sectionIndex, Int32[] newTreasures)
        {
        }

        public void DisplayPlaceAnimalPiece(Guid playerId, Int32 animalId, Int32 orientation, Boolean flipped,
                                            Coordinate startCoordinate, Int32[] newTreasures)
        {
        }

        public void DisplayPlacePiece(Guid playerId, Int32 pieceId, Int32 bagIndex, Int32 orientation,
                                      Boolean flipped, Coordinate startCoordinate, 
                                      Guid fromPlayerId, Coordinate holeCoordinate)
        {
        }

        public void DisplayPlaceSquirrel(Guid playerId, Coordinate startCoordinate, Boolean useNut)
        {
        }

        public void DisplayRefillBag(Guid playerId, System.Collections.Generic.List<Int32> newpieces)
        {
        }

        public void DisplayTreasureEarned(Guid playerId, TreasureType treasureType, Int32 amount)
        {
        }

        public void DisplayTreasureUsed(Guid playerId, TreasureType treasureType, Int32 amount)
        {
        }

        /// <summary>
        /// Tells the game's players that the computer takes the seat over.
        /// </summary>
        public void DisplayAITakeover(Guid surrenderId)
        {
            // Sends with both flags false, as every Request method here does; the message carries
            // just the player id.
            ProcessReceivers(new NotifyAiTakeOverMessage { PlayerId = surrenderId }, false, false);
        }

        public void DisplayVictory(System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Guid, Single>> scoreorder)
        {
        }

        public void InteractionEndTurn(Guid playerId)
        {
            // Assumes the base Game is this module's Game; any other type makes the cast throw
            // InvalidCastException.
            Game game = (Game) Game;

            // Human players get nothing from this hook; for an AI seat, the AI made in
            // InitializeAI is asked to end the turn and is given the game and this manager.
            if (game.Players[playerId].IsAI)
            {
                ((IINSAI) AI).DoEndTurn(game, this, playerId);
            }
        }

        public void InteractionPlayerTurn(Guid playerId)
        {
        }
        public void RequestExchangeTreasure(Guid playerId, TreasureType fromTreasure, TreasureType toTreasure)
        {
            Game game = (Game) Game;

            RequestExchangeTreasureMessage msg = new RequestExchangeTreasureMessage(playerId, fromTreasure, toTreasure);
            // The message goes out before the move is applied, so receivers get it even if the
            // controller call below throws.
            ProcessReceivers(msg,false,false);
            
            // Only AI moves are applied here; for a human player this method forwards the message
            // and changes nothing.
            if (game.Players[playerId].IsAI)
            {
                GameLogicController.RequestExchangeTreasure(game, playerId, this, fromTreasure, toTreasure);
            }
        }

        /// <summary>
        /// Same send-then-apply-for-AI order as RequestExchangeTreasure; the message fields match
        /// the parameters one to one.
        /// </summary>
        public void RequestPlaceAnimal(Guid playerId, Int32 animalId, Int32 orientation, Boolean flipped, Coordinate startCoordinate)
        {
            Game game = (Game) Game;

            RequestPlaceAnimalMessage msg = new RequestPlaceAnimalMessage(playerId, animalId, orientation, flipped, startCoordinate);
            ProcessReceivers(msg,false,false);
            
            if (game.Players[playerId].IsAI)
            {
                GameLogicController.RequestPlaceAnimal(game, playerId, this, animalId, orientation, flipped, startCoordinate);
            }
        }

        /// <summary>
        /// fromPlayer and bagindex pass unchanged into both the message and the controller call.
        /// </summary>
        public void RequestPlacePiece(Guid playerId, Int32 pieceId, Int32 bagindex, Int32 orientation,
                                      Boolean flipped, Coordinate startCoordinate, Guid fromPlayer)
        {
            Game game = (Game) Game;

            RequestPlacePieceMessage msg = new RequestPlacePieceMessage(playerId, pieceId, bagindex, orientation, flipped, startCoordinate, fromPlayer);
            ProcessReceivers(msg,false,false);
            
            if (game.Players[playerId].IsAI)
            {
                GameLogicController.RequestPlacePiece(game, playerId, this, pieceId, bagindex, orientation, flipped, startCoordinate, fromPlayer);
            }
        }

        public void RequestPlaceSquirrel(Guid playerId, Coordinate startCoordinate, Boolean useNut)
        {
            Game game = (Game) Game;

            RequestPlaceSquirrelMessage msg = new RequestPlaceSquirrelMessage(playerId, startCoordinate, useNut);
            ProcessReceivers(msg,false,false);
            
            if (game.Players[playerId].IsAI)
            {
                GameLogicController.RequestPlaceSquirrel(game, playerId, this, startCoordinate, useNut);
            }
        }

        /// <summary>
        /// The request names no pieces, only the player.
        /// </summary>
        public void RequestRefillBag(Guid playerId)
        {
            Game game = (Game) Game;

            RequestRefillBagMessage msg = new RequestRefillBagMessage(playerId);
            ProcessReceivers(msg,false,false);
            
            if (game.Players[playerId].IsAI)
            {
                GameLogicController.RequestRefillBag(game, playerId, this);
            }
        }

        /// <summary>
        /// Empty: on this manager an undo request is neither sent nor applied.
        /// </summary>
        public void RequestUndo(Guid playerId)
        {
        }

        /// <summary>
        /// Reads Game, so the game must be assigned before this runs, and the cast requires it to
        /// be this module's Game.
        /// </summary>
        protected override void InitializeAI()
        {
            AI = new BackendGameLogicController().CreateServerAI((Game)Game);
        }

        #region Implementation of IINSMessageManager

        
        /// <summary>
        /// Explicit implementation, reached only through an IINSMessageManager reference,
        /// forwarding to the base class's RequestEndTurn.
        /// </summary>
        void IINSMessageManager.RequestEndTurn(Guid playerId)
        {
            base.RequestEndTurn(playerId);
        }
        
        #endregion
    }
}
