using System;
using System.Collections.Generic;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// A game with its own game, player and statistics types.
    /// </summary>
    public interface IBaseGame<TGame, TPlayer, TStatistics> : IBaseGameBase
        where TPlayer : IBasePlayer<TPlayer, TStatistics>
        where TStatistics : IGameStatistics
    {
        Guid TIdPre { get; set; }
        Guid TIdPost { get; set; }
        NetworkGameInfos NetworkGameInfos { get; set; }
        new List<TurnStep> TurnSteps { get; set; }
        List<garvoVoMessageBase> GameSteps { get; set; }
        Guid CurrentPlayer { get; set; }
        List<Guid> PlayerOrder { get; set; }
        List<Guid> AwaitingInputFromPlayers { get; set; }
        Guid PlayerOneID { get; set; }
        Guid PlayerTwoID { get; set; }
        List<Guid> PlayerGuidsSorted { get; set; }

        /// <summary>
        /// Drops what need not travel (caches, undo history) before the game is sent.
        /// </summary>
        void StripGameForSending();

        List<TurnStep> GetAllTurnSteps();

        Dictionary<Guid, IBasePlayerBase> BasePlayersDict();
    }
}
