using System;

namespace garvoVo.Logic.INS.Model.Actions
{
    [Serializable]
    public class PlaceSquirrelAction : INSActionBase
    {
        /// <summary>
        /// Index 0 refers to the coordinate in the bitboard where X = 0 and Y = 0
        /// 1D index 0 refers to the coordinate in the bitboard where X = 0 and Y = 0
        /// </summary>
        public Coordinate StartCoordinate { get; set; }
        public bool UseNut { get; set; }
        public int[] UndoTreasures { get; set; }
        public bool UndoSquirrel { get; set; }
        public bool UndoFeather { get; set; }
        /// <summary>
        /// Floor and flags captured before the placement. The last two record queue changes made
        /// for the end of the turn and the round.
        /// </summary>
        public ForestFloor UndoForestFloor { get; set; }
        public bool AddedToEndTurnUndo { get; set; }
        public bool EndAfterRoundUndo { get; set; }

        public PlaceSquirrelAction()
        {
            this.Type = ActionType.PlaceSquirrel;
        }
    }
}
