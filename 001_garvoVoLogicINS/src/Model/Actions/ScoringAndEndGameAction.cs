/*
 * A serializable action tagged ScoringAndEndGame that keeps one GamePhase under an Undo name.
 */
using System;

namespace garvoVo.Logic.INS.Model.Actions
{
    [Serializable]
    public class ScoringAndEndGameAction : INSActionBase
    {
        public GamePhase UndoPhase { get; set; }

        public ScoringAndEndGameAction()
        {
            this.Type = ActionType.ScoringAndEndGame;
        }
    }
}
