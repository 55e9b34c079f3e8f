/*
 * Serializable signal asking to undo in a game, identified only by its game id.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;

namespace garvoVo.Logic.INS.Messages.Signals
{
    [Serializable]
    public class RequestUndoSignal : garvoVoBaseSignal<RequestUndoSignal>
    {
        public RequestUndoSignal()
        {
        }
        public RequestUndoSignal(Guid gameId)
        {
            GameId = gameId;
        }
    }
}
