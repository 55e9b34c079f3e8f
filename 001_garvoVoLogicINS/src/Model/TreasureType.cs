/*
 * Serializable treasure kinds, where COUNT has value 4, the number of kinds listed before it.
 */
using System;

namespace garvoVo.Logic.INS.Model
{
    [Serializable]
    public enum TreasureType
    {
		Berry, Nut, Mushroom, Feather, COUNT
    }
}
