/*
 * A serializable record of one piece placement: piece id, orientation, flip flag and a Coordinate
 * that stays null until it is set.
 */
using System;

namespace garvoVo.Logic.INS.Model
{
    [Serializable]
    public class PieceCoordinateTuple
    {
        public int PieceId { get; set; }
        public int Orientation { get; set; } // O = neutral, 1 = clockwise from original, 2 = 180 deg, 3 = 270 deg
        public bool Flipped { get; set; }
        public Coordinate Coordinate { get; set; }

        public PieceCoordinateTuple()
        {
        }
    }
}
