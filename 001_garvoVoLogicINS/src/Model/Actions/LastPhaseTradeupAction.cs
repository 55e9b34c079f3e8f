/*
 * A serializable action tagged LastPhaseTradeup for the player in PlayerId, with one player-id
 * list kept under an Undo name.
 */
using System;
using System.Collections.Generic;

namespace garvoVo.Logic.INS.Model.Actions
{
    [Serializable]
    public class LastPhaseTradeupAction : INSActionBase
    {
        public Guid PlayerId { get; set; }

        public List<Guid> UndoAwaitingInputFromPlayers { get; set; }
        
        public LastPhaseTradeupAction()
        {
            this.Type = ActionType.LastPhaseTradeup;
        }
    }
}
