/*
 * Serializable animal kinds, numbered upward from 61, so Squirrel1 has value 68.
 */
using System;

namespace garvoVo.Logic.INS.Model
{
    [Serializable]
    public enum AnimalType : int
    {
        Bird3=61,Butterfly3, Gecko4, Hedgehog4, Weasel4, Fox4, Badger4, Squirrel1
    }
}
