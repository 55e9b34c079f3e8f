using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;

namespace garvoVo.BaseLogic.BaseController
{
    /// <summary>
    /// The rules of one game kind.
    /// </summary>
    public abstract class GameLogicControllerBase<TGame, TPlayer, TStatistics>
        where TGame : IBaseGame<TGame, TPlayer, TStatistics>
        where TPlayer : IBasePlayer<TPlayer, TStatistics>
        where TStatistics : IGameStatistics
    {
        public abstract void StartGame(TGame game, IMessageManagerBase messageManager);

        /// <summary>
        /// Rank per player in a running game, as in MetaGameInfos.PlayerIdRankDictionary.
        /// </summary>
        public abstract Dictionary<Guid, int> GetCurrentGamePosition(TGame game);
    }
}
