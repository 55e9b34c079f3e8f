using System;
using garvoVo.BaseLogic.BaseModel;

namespace garvoVo.BaseLogic.BaseController
{
    /// <summary>
    /// Keeps each player's turn clock in MetaGameInfos: the time quota a player gets for a turn
    /// and the due time by which the running turn must end.
    /// </summary>
    public static class TurnTimeHelper
    {
        /// <summary>
        /// Grants the player a full turn time for the next turn.
        /// </summary>
        public static void SetPlayerTimeQuota(IBaseGameBase game, Guid playerId)
        {
            game.MetaGameInfos.PlayerTurnTimeQuotas[playerId] = game.MetaGameInfos.TimeForTurn;
        }

        /// <summary>
        /// Starts the player's turn now: the due time is now plus the player's quota.
        /// </summary>
        public static void SetPlayerDueTime(IBaseGameBase game, Guid playerId)
        {
            MetaGameInfos infos = game.MetaGameInfos;
            TimeSpan quota;
            if (!infos.PlayerTurnTimeQuotas.TryGetValue(playerId, out quota))
            {
                quota = infos.TimeForTurn;
            }
            infos.PlayerDueTimes[playerId] = DateTime.UtcNow + quota;
            infos.NextTurnDueTime = infos.PlayerDueTimes[playerId];
        }
    }
}
