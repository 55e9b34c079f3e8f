/*
 * Extra game data that carries only the seed for random numbers.
 */
using System;
using garvoVo.BaseLogic.BaseModel;

namespace garvoVo.Logic.INS.Model
{
    [Serializable]
    public class INSAdditionalData : IAdditionalGameData
    {
        public int RandomSeed { get; set; }
    }
}
