using System;
using System.Collections.Generic;

namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// A game of any kind, as the server and the message managers see it.
    /// </summary>
    public interface IBaseGameBase
    {
        Guid Id { get; }
        MetaGameInfos MetaGameInfos { get; }

        /// <summary>
        /// The recorded action stream, one step after another; the last step is the one being
        /// played.
        /// </summary>
        List<TurnStep> TurnSteps { get; }
    }
}
