using System;

namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// An action of a game, kept on the game's undo stack.
    /// </summary>
    [Serializable]
    public class ActionBase
    {
    }
}
