/*
 * A serializable action tagged ForestSectionComplete that names a SectionId and keeps a treasure
 * array and a Statistics object under Undo names.
 */
using System;

namespace garvoVo.Logic.INS.Model.Actions
{
    [Serializable]
    public class ForestSectionCompleteAction : INSActionBase
    {
        public int SectionId { get; set; }

        public int[] UndoTreasures { get; set; }
        public Statistics UndoStats { get; set; }

        public ForestSectionCompleteAction()
        {
            this.Type = ActionType.ForestSectionComplete;
        }
    }
}
