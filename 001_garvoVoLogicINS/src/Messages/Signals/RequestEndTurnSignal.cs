/*
 * Serializable signal asking to end the turn; it carries only the game id, set by the second
 * constructor.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;

namespace garvoVo.Logic.INS.Messages.Signals
{
    [Serializable]
    public class RequestEndTurnSignal : garvoVoBaseSignal<RequestEndTurnSignal>
    {
        public RequestEndTurnSignal()
        {
        }
        public RequestEndTurnSignal(Guid gameId)
        {
            GameId = gameId;
        }
    }
}
