using System;
using System.Collections.Generic;

namespace garvoVo.BaseLogic.Profile
{
    /// <summary>
    /// The messages between a player and others, oldest first.
    /// </summary>
    [Serializable]
    public class ChatThread
    {
        public List<ChatThreadMessage> ChatMessages { get; set; } = new List<ChatThreadMessage>();
    }
}
