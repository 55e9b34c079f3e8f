/*
 * Implements the message manager with empty methods: each display call and each interaction or
 * request call returns at once without changing any state. A request sent here raises nothing, so
 * no action follows from it, and no player is prompted for input or told of a result. The class
 * holds no state, so one instance can serve any number of games.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseController;
using garvoVo.Logic.INS.Model;

namespace garvoVo.Logic.INS.Model
{
    /// <summary>
    /// A message manager that does nothing. It is used where no display or input is needed, such as
    /// for moves applied to a game that is not on screen, or a game started before it is shown.
    /// </summary>
    public class INSDummyMessageManager : IINSMessageManager
    {
        #region displaying
        /// <summary>
        /// The score order is ignored; nothing is shown or stored, so a caller that needs the
        /// result must keep it itself.
        /// </summary>
        public void DisplayVictory(List<KeyValuePair<Guid, float>> scoreorder)
        {
        }

        public void DisplayTreasureUsed(Guid playerId, TreasureType treasureType, int amount)
        {
        }

        public void DisplayPlacePiece(Guid playerId, int pieceId, int bagIndex, int orientation, bool flipped, Coordinate startCoordinate, Guid fromPlayerId, Coordinate holeCoordinate)
        {
        }

        public void DisplayFloorCompleted(Guid playerId)
        {
        }

        public void DisplayForestSectionCompleted(Guid playerId, int sectionIndex, int[] newTreasures)
        {
        }

        public void DisplayRefillBag(Guid playerId, List<int> newpieces)
        {
        }

        public void DisplayPlaceSquirrel(Guid playerId, Coordinate startCoordinate, bool useNut)
        {
        }

        public void DisplayTreasureEarned(Guid playerId, TreasureType treasureType, int amount)
        {
        }

        public void DisplayExchangeTreasure(Guid playerId, TreasureType fromTreasureType, int fromAmount, TreasureType toTreasureType, int toAmount)
        {
        }

        public void DisplayPlaceAnimalPiece(Guid playerId, int animalId, int orientation, bool flipped, Coordinate startCoordinate, int[] newTreasures)
        {
        }

        public void DisplayFocusPlayer(Guid playerId, bool newTurn)
        {
        }
        #endregion

        #region User Interaction

        /// <summary>
        /// InteractionEndTurn and InteractionPlayerTurn likewise do nothing, so turn changes are
        /// not announced to anyone.
        /// </summary>
        public void InteractionEndTurn(Guid playerId)
        {
        }

        public void InteractionPlayerTurn(Guid playerId)
        {
        }

        /// <summary>
        /// Requests are dropped, not queued: a placement, exchange, refill, end of turn or undo
        /// sent here is never passed on.
        /// </summary>
        public void RequestPlacePiece(Guid playerId, int pieceId, int bagindex, int orientation, bool flipped, Coordinate startCoordinate, Guid fromPlayer)
        {
        }

        public void RequestPlaceSquirrel(Guid playerId, Coordinate startCoordinate, bool useNut)
        {
        }

        public void RequestPlaceAnimal(Guid playerId, int animalId, int orientation, bool flipped, Coordinate startCoordinate)
        {
        }

        public void RequestExchangeTreasure(Guid playerId, TreasureType fromTreasure, TreasureType toTreasure)
        {
        }

        public void RequestRefillBag(Guid playerId)
        {
        }

        public void RequestEndTurn(Guid playerId)
        {
        }

        public void RequestUndo(Guid playerId)
        {
        }

        /// <summary>
        /// AI progress messages and takeovers are discarded too.
        /// </summary>
        public void DisplayAIThinking(string message)
        {
        }

        public void DisplayAITakeover(Guid playerId)
        {
        }
        #endregion
    }
}
