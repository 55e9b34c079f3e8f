using System;

namespace garvoVo.BaseLogic.garvoVoApiCommands.Replys
{
    /// <summary>
    /// An answer carrying one id.
    /// </summary>
    [Serializable]
    public class GuidApiReply
    {
        public GuidApiReply()
        {
        }

        public GuidApiReply(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; set; }
    }
}
