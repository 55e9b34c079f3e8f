using System;

namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// A player with the game's own statistics type.
    /// </summary>
    public interface IBasePlayer<TPlayer, TStatistics> : IBasePlayerBase
        where TStatistics : IGameStatistics
    {
        Guid Id { get; set; }
        float Score { get; set; }
        bool IsAI { get; set; }
        bool DroppedOut { get; set; }
        TStatistics Stats { get; set; }

        IGameStatistics BaseStatistics();

        void ValueCopy(TPlayer playerCopy);
    }
}
