using System;

namespace garvoVo.Logic.INS.Model.Actions
{
    [Serializable]
    public class PlaceAnimalAction : INSActionBase
    {
        public int AnimalId { get; set; }
        public int Orientation { get; set; }
        public bool Flipped { get; set; }

        /// <summary>
        /// Index 0 refers to the coordinate in the bitboard where X = 0 and Y = 0
        /// 1D index 0 refers to the coordinate in the bitboard where X = 0 and Y = 0
        /// </summary>
        public Coordinate StartCoordinate { get; set; }

        /// <summary>
        /// State captured before the placement, so undo can restore the treasures, tile count,
        /// floor and stats.
        /// </summary>
        public int[] UndoTreasures { get; set; }
        public int UndoAnimalTiles { get; set; }
        public ForestFloor UndoFloor { get; set; }
        public Statistics UndoStats { get; set; }

        public PlaceAnimalAction()
        {
            this.Type = ActionType.PlaceAnimal;
        }
    }
}
