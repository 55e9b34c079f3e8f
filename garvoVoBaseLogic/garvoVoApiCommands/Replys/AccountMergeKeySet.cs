using System;

namespace garvoVo.BaseLogic.garvoVoApiCommands.Replys
{
    /// <summary>
    /// An account name and the key to merge it.
    /// </summary>
    [Serializable]
    public class AccountMergeKeySet
    {
        public string AccountName { get; set; }
        public string Key { get; set; }
    }
}
