using System;

namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// A player as a replay shows them.
    /// </summary>
    [Serializable]
    public class ReplayPlayerInfo
    {
        public string Name { get; set; }
        public string ProfilePic { get; set; }

        /// <summary>
        /// The rating after the game; -1 when the game was not rated.
        /// </summary>
        public int Elo { get; set; }
    }
}
