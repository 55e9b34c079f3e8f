using System;

namespace garvoVo.Logic.Base.garvoVoApiCommands
{
    /// <summary>
    /// Asks for the key that merges another device's account into this one.
    /// </summary>
    [Serializable]
    public class MergeKeySetRequestCommand
    {
    }
}
