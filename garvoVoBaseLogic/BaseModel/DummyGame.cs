using System;

namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// Reads only the id of a game stored as JSON.
    /// </summary>
    [Serializable]
    public class DummyGame
    {
        public Guid Id { get; set; }
    }
}
