/*
 * A serializable end-turn action. Its constructor sets Type to ActionType.EndTurn, and its
 * properties hold a player-id list, a game phase and two round indexes under Undo names.
 */
using System;
using System.Collections.Generic;

namespace garvoVo.Logic.INS.Model.Actions
{
    [Serializable]
    public class EndTurnAction : INSActionBase
    {
        public List<Guid> UndoAwaitingEndTurnFromPlayers { get; set; }
        public GamePhase UndoGamePhase { get; set; }
        public int UndoCurrentRoundIndex { get; set; }
        public int UndoCurrentRegularRoundIndex { get; set; }

        public EndTurnAction()
        {
            this.Type = ActionType.EndTurn;
        }
    }
}
