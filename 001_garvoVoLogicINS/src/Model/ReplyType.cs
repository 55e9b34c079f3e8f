/*
 * Serializable kinds of reply value: a coordinate, one or several integers, a boolean, or none.
 */
using System;

namespace garvoVo.Logic.INS.Model
{
    [Serializable]
    public enum ReplyType { Coordinate, Integer, IntegerArray, None, Boolean };
}
