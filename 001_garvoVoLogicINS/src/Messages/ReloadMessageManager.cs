/*
 * Replays a stored stream of game messages onto a Game by turning each message back into a call on
 * GameLogicController. SetGame must run first, since every handler passes the Game field to the
 * controller. HandleMessage gives an incoming object to a TypeSwitch, which picks the handler by
 * the message's runtime type. Each handler goes straight to the controller with this manager as
 * the callback target. Nothing is broadcast and every Display and Interaction callback is empty,
 * so replay changes game state without producing output.
 */
using System;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.Tools;
using garvoVo.Logic.INS.Messages.Messages;

namespace garvoVo.Logic.INS.Messages
{
    public class ReloadMessageManager : IINSMessageManager, IReloadMessageManager
    {
        /// <summary>
        /// Built once in the constructor; maps each message class to the method that replays it.
        /// </summary>
        private TypeSwitch ts;
        /// <summary>
        /// Public and null until SetGame assigns it; the handlers use it without a null check.
        /// </summary>
        public Game Game;
        public ReloadMessageManager()
        {
            // Each Case unpacks the message's fields in the order the target method takes them.
            // End turns and AI takeovers are replayed from Notify messages rather than request
            // messages, and the surrender notice supplies SurrenderId as the player.
            ts = new TypeSwitch()
                .Case<RequestPlaceAnimalMessage>(step => { RequestPlaceAnimal(step.PlayerId, step.AnimalId, step.Orientation, step.Flipped, step.StartCoordinate); })
                .Case<RequestExchangeTreasureMessage>(step => { RequestExchangeTreasure(step.PlayerId, step.FromTreasure, step.ToTreasure); })
                .Case<RequestPlacePieceMessage>(step => { RequestPlacePiece(step.PlayerId, step.PieceId, step.Bagindex,step.Orientation,step.Flipped,step.StartCoordinate,step.FromPlayer); })
                .Case<RequestPlaceSquirrelMessage>(step => { RequestPlaceSquirrel(step.PlayerId, step.StartCoordinate, step.UseNut); })
                .Case<RequestRefillBagMessage>(step => { RequestRefillBag(step.PlayerId); })
                .Case<RequestUndoMessage>(step => { RequestUndo(step.PlayerId); })
                .Case<NotifyAiTakeOverMessage>(step => { RequestAITakeOver(step.PlayerId); })
                .Case<NotifyEndTurnMessage>(step => { RequestEndTurn(step.PlayerId); })
                .Case<NotifySurrenderActionStreamMessage>(step => { RequestSurrender(step.SurrenderId); })
                ;
        }

        /// <summary>
        /// Replays an AI takeover, such as the NotifyAiTakeOverMessage that
        /// ServerMessageManager.DisplayAITakeover sends, through GameLogicController.AITakeOver.
        /// </summary>
        private void RequestAITakeOver(Guid playerId)
        {
            GameLogicController.AITakeOver(Game, playerId, this);
        }

        /// <summary>
        /// Private, so surrender is reachable only through the TypeSwitch.
        /// </summary>
        private void RequestSurrender(Guid stepSurrenderId)
        {
            GameLogicController.Surrender(Game, stepSurrenderId, this);
        }

        /// <summary>
        /// Display callbacks are empty, so replay stays silent while the controller reports results
        /// back to this manager.
        /// </summary>
        public void DisplayVictory(System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Guid, Single>> scoreorder)
        {
        }

        public void DisplayTreasureUsed(Guid playerId, TreasureType treasureType, Int32 amount)
        {
        }

        public void DisplayPlacePiece(Guid playerId, Int32 pieceId, Int32 bagIndex, Int32 orientation, Boolean flipped, Coordinate startCoordinate, Guid fromPlayerId, Coordinate holeCoordinate)
        {
        }

        public void DisplayFloorCompleted(Guid playerId)
        {
        }

        public void DisplayForestSectionCompleted(Guid playerId, Int32 sectionIndex, Int32[] newTreasures)
        {
        }

        public void DisplayRefillBag(Guid playerId, System.Collections.Generic.List<Int32> newpieces)
        {
        }

        public void DisplayPlaceSquirrel(Guid playerId, Coordinate startCoordinate, Boolean useNut)
        {
        }

        public void DisplayTreasureEarned(Guid playerId, TreasureType treasureType, Int32 amount)
        {
        }

        public void DisplayExchangeTreasure(Guid playerId, TreasureType fromTreasureType, Int32 fromAmount, TreasureType toTreasureType, Int32 toAmount)
        {
        }

        public void DisplayPlaceAnimalPiece(Guid playerId, Int32 animalId, Int32 orientation, Boolean flipped, Coordinate startCoordinate, Int32[] newTreasures)
        {
        }

        public void DisplayFocusPlayer(Guid playerId, Boolean newTurn)
        {
        }

        /// <summary>
        /// Interaction hooks are empty too: no AI end-turn is triggered during replay, unlike in
        /// ServerMessageManager.InteractionEndTurn.
        /// </summary>
        public void InteractionEndTurn(Guid playerId)
        {
        }

        public void InteractionPlayerTurn(Guid playerId)
        {
        }

        /// <summary>
        /// The Request methods here skip the AI check the server manager makes and apply every
        /// recorded move, whoever made it.
        /// </summary>
        public void RequestPlacePiece(Guid playerId, Int32 pieceId, Int32 bagindex, int orientation, Boolean flipped, Coordinate startCoordinate, Guid fromPlayer)
        {
            GameLogicController.RequestPlacePiece(Game, playerId, this, pieceId, bagindex, orientation, flipped, startCoordinate, fromPlayer);
        }

        public void RequestPlaceSquirrel(Guid playerId, Coordinate startCoordinate, Boolean useNut)
        {
            GameLogicController.RequestPlaceSquirrel(Game, playerId, this, startCoordinate, useNut);
        }

        public void RequestPlaceAnimal(Guid playerId, Int32 animalId, Int32 orientation, Boolean flipped, Coordinate startCoordinate)
        {
            GameLogicController.RequestPlaceAnimal(Game, playerId, this, animalId, orientation, flipped, startCoordinate);
        }

        public void RequestExchangeTreasure(Guid playerId, TreasureType fromTreasure, TreasureType toTreasure)
        {
            GameLogicController.RequestExchangeTreasure(Game, playerId, this, fromTreasure, toTreasure);
        }

        public void RequestRefillBag(Guid playerId)
        {
            GameLogicController.RequestRefillBag(Game, playerId, this);
        }

        public void RequestEndTurn(Guid playerId)
        {
            GameLogicController.RequestEndTurn(Game, playerId, this);
        }

        public void RequestUndo(Guid playerId)
        {
            GameLogicController.RequestUndo(Game, playerId, this);
        }

        /// <summary>
        /// Dispatch is by runtime type, so the argument must be one of the classes registered in
        /// the constructor to reach a handler.
        /// </summary>
        public void HandleMessage(object concreteStreamMessage)
        {
            ts.Switch(concreteStreamMessage);
        }

        /// <summary>
        /// The cast requires this module's Game; any other IBaseGameBase type throws
        /// InvalidCastException.
        /// </summary>
        public void SetGame(IBaseGameBase game)
        {
            Game = (Game) game;
        }

        public void DisplayAIThinking(string message)
        {
        }

        public void DisplayAITakeover(Guid playerId)
        {
        }
    }
}
