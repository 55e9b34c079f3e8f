/*
 * Records one piece placement: the move itself (piece, bag slot, orientation, flip, start cell and
 * source player) plus a set of fields named for undo, from bag contents and treasures to a forest
 * floor and an unsigned 64-bit Zobrist key.
 */
using System;
using System.Collections.Generic;

namespace garvoVo.Logic.INS.Model.Actions
{
    [Serializable]
    public class PlacePieceAction : INSActionBase
    {
        public PlacePieceAction()
        {
            // The constructor sets only Type; every other property stays at its default, so the
            // lists, the array and UndoFloor start out null.
            Type = ActionType.PlacePiece;
        }

        public Guid FromPlayerId { get; set; }
        public int PieceId { get; set; }
        public int BagIndex { get; set; }
        public int Orientation { get; set; }
        public bool Flipped { get; set; }
        public Coordinate StartCoordinate { get; set; }
        public List<int> PiecesInBagUndo { get; set; }
        public bool SquirrelUndo { get; set; }
        public bool MushroomUndo { get; set; }
        public bool FeatherUndo { get; set; }
        public int PlacedUndo { get; set; }
        public int[] UndoTreasures { get; set; }
        public ForestFloor UndoFloor { get; set; }
        public List<Guid> UndoMushroomPlayers { get; set; }
        public List<int> UndoForestPath { get; set; }
        public bool AddedToEndTurnUndo { get; set; }
        public ulong UndoZobristKey { get; set; }

        public bool EndAfterRoundUndo { get; set; }
    }
}
