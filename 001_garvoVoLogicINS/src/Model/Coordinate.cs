/*
 * A mutable, serializable X/Y pair. The empty constructor leaves both values at 0, and the other
 * constructor sets them in order.
 */
using System;
using garvoVo.Logic.INS.Controller;

namespace garvoVo.Logic.INS.Model
{
    [Serializable]
    public class Coordinate
    {
        public int X { get; set; }
        public int Y { get; set; }

        public Coordinate()
        {
        }

        public Coordinate(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
