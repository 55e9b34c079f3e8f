using System;

namespace garvoVo.BaseLogic.garvoVoApiCommands.Replys
{
    /// <summary>
    /// The key that merges another device's account into this one.
    /// </summary>
    [Serializable]
    public class MergeKeySetReply
    {
        public AccountMergeKeySet AccountMergeKeySet { get; set; }
    }
}
