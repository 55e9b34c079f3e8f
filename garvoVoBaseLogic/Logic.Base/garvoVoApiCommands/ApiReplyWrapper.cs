using System;

namespace garvoVo.Logic.Base.garvoVoApiCommands
{
    /// <summary>
    /// The answer of a web API call: the reply, or the error the client met.
    /// </summary>
    [Serializable]
    public class ApiReplyWrapper<T>
    {
        public T Reply { get; set; }
        public string ClientError { get; set; }
    }
}
