/*
 * A serializable action tagged SkipPlayer that names a player by PlayerId and keeps a phase, a
 * Player object and two round indexes under Undo names.
 */
using System;

namespace garvoVo.Logic.INS.Model.Actions
{
    [Serializable]
    public class SkipPlayerAction : INSActionBase
    {
        public Guid PlayerId { get; set; }
        public GamePhase UndoGamePhase { get; set; }
        public Player UndoActivePlayer { get; set; }
        public int UndoCurrentRoundIndex { get; set; }
        public int UndoCurrentRegularRoundIndex { get; set; }

        public SkipPlayerAction()
        {
            this.Type = ActionType.SkipPlayer;
        }
    }
}
