using System;
using System.Collections.Generic;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Games
{
    /// <summary>
    /// The player's games as their streams of moves, from which the client rebuilds each game.
    /// </summary>
    [Serializable]
    public class MyGamesAsTurnStepsReply : garvoVoBaseSignal<MyGamesAsTurnStepsReply>
    {
        public List<TurnStepAdditionalDataTuple> Games { get; set; }
        public List<TurnStepAdditionalDataTuple> UnarchivedEndedGames { get; set; }
        public List<TurnStepAdditionalDataTuple> GamesWithPlayerIsAi { get; set; }
        public DateTime ServerTime { get; set; }
        public Guid UserId { get; set; }
    }
}
