using System;
using System.Collections.Generic;

namespace garvoVo.Logic.INS.Model
{
    /// <summary>
    /// Display methods show results that already happened; Request methods ask for an action to be
    /// carried out.
    /// </summary>
    public interface IINSMessageManager : garvoVo.BaseLogic.BaseController.IMessageManagerBase
    {
        /// <summary>
        /// Displays the ai takeover message.
        /// </summary>
        /// <param name="surrenderId">The player's id.</param>
        void DisplayAITakeover(Guid surrenderId);


        /// <summary>
        /// Display the victory overlay.
        /// </summary>
        /// <param name="scoreorder">score/player pairs in the right order.</param>
        void DisplayVictory(List<KeyValuePair<Guid, float>> scoreorder);

        /// <summary>
        /// Displays the treasure used.
        /// </summary>
        /// <param name="playerId">The player's id.</param>
        /// <param name="treasureType">Type of the treasure.</param>
        /// <param name="amount">The amount.</param>
        void DisplayTreasureUsed(Guid playerId, TreasureType treasureType, int amount);

        /// <summary>
        /// Displays the placed piece.
        /// </summary>
        /// <param name="playerId">The player's id.</param>
        /// <param name="pieceId">The piece id.</param>
        /// <param name="bagIndex">Index of the bag.</param>
        /// <param name="orientation">The orientation.</param>
        /// <param name="flipped">if set to <c>true</c> [flipped].</param>
        /// <param name="startCoordinate">The start coordinate.</param>
        /// <param name="fromPlayerId">From player id.</param>
        /// <param name="holeCoordinate">The hole coordinate.</param>
        void DisplayPlacePiece(Guid playerId, int pieceId, int bagIndex, int orientation, bool flipped, Coordinate startCoordinate, Guid fromPlayerId, Coordinate holeCoordinate);

        /// <summary>
        /// Displays the floor completed.
        /// </summary>
        /// <param name="playerId">The player's id.</param>
        void DisplayFloorCompleted(Guid playerId);

        /// <summary>
        /// Displays the forest section completed.
        /// </summary>
        /// <param name="playerId">The player's id.</param>
        /// <param name="sectionIndex">Index of the section.</param>
        /// <param name="newTreasures">The new treasures.</param>
        void DisplayForestSectionCompleted(Guid playerId, int sectionIndex, int[] newTreasures);

        /// <summary>
        /// Displays the refill bag.
        /// </summary>
        /// <param name="playerId">The player's id.</param>
        /// <param name="newpieces">The newpieces.</param>
        void DisplayRefillBag(Guid playerId, List<int> newpieces);

        /// <summary>
        /// Displays the placed squirrel.
        /// </summary>
        /// <param name="playerId">The player's id.</param>
        /// <param name="startCoordinate">The start coordinate.</param>
        /// <param name="useNut">if set to <c>true</c> [use nut].</param>
        void DisplayPlaceSquirrel(Guid playerId, Coordinate startCoordinate, bool useNut);

        /// <summary>
        /// Shown when a player gains treasure, as opposed to DisplayTreasureUsed, which is shown
        /// when a player spends it.
        /// </summary>
        void DisplayTreasureEarned(Guid playerId, TreasureType treasureType, int amount);

        /// <summary>
        /// The amounts given up and received are separate parameters, so an exchange does not have
        /// to be one for one.
        /// </summary>
        void DisplayExchangeTreasure(Guid playerId, TreasureType fromTreasureType, int fromAmount, TreasureType toTreasureType, int toAmount);

        /// <summary>
        /// newTreasures carries the treasure amounts given by this placement, in the same form as a
        /// completed forest section.
        /// </summary>
        void DisplayPlaceAnimalPiece(Guid playerId, int animalId, int orientation, bool flipped, Coordinate startCoordinate, int[] newTreasures);

        /// <summary>
        /// newTurn tells whether focus is moving because a new turn began, not just to show a
        /// player.
        /// </summary>
        void DisplayFocusPlayer(Guid playerId, bool newTurn);

        void InteractionEndTurn(Guid playerId);

        void InteractionPlayerTurn(Guid playerId);

        /// <summary>
        /// Unlike DisplayPlacePiece, this takes no hole coordinate; fromPlayer names the player the
        /// piece is taken from.
        /// </summary>
        void RequestPlacePiece(Guid playerId, int pieceId, int bagindex, 
            int orientation, bool flipped, Coordinate startCoordinate, Guid fromPlayer);

        /// <summary>
        /// useNut says whether a nut treasure is spent to place this squirrel.
        /// </summary>
        void RequestPlaceSquirrel(Guid playerId, Coordinate startCoordinate, bool useNut);

        void RequestPlaceAnimal(Guid playerId, int animalId, int orientation, 
            bool flipped, Coordinate startCoordinate);

        /// <summary>
        /// Only the treasure kinds are passed; the amounts exchanged are not set by the caller.
        /// </summary>
        void RequestExchangeTreasure(Guid playerId, TreasureType fromTreasure, TreasureType toTreasure);

        void RequestRefillBag(Guid playerId);

        void RequestEndTurn(Guid playerId);

        /// <summary>
        /// Asks to take back the player's last action.
        /// </summary>
        void RequestUndo(Guid playerId);

        void DisplayAIThinking(string message);
    }
}
