/*
 * Serializable kinds of game action, from starting the game and placing pieces to turn steps,
 * scoring and display; None has value 0.
 */
using System;

namespace garvoVo.Logic.INS.Model.Actions
{
    [Serializable]
    public enum ActionType
    {
        None, Optional, StartGame, PlacePiece, 
        PlayerTurn, RefillBag, ForestSectionComplete, EndTurn, 
        ScoringAndEndGame, PlaceSquirrel, ExchangeTreasure, PlaceAnimal, LastPhaseTradeup, SkipPlayer, SendDisplay
    }
}
