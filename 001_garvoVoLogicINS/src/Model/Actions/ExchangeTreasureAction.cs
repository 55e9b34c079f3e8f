/*
 * A serializable action whose constructor tags it ExchangeTreasure. It names a source and a target
 * TreasureType and a Multiplier, and keeps two amounts under Undo names.
 */
using System;

namespace garvoVo.Logic.INS.Model.Actions
{
    [Serializable]
    public class ExchangeTreasureAction : INSActionBase
    {
        public TreasureType FromTreasure { get; set; }
        public TreasureType ToTreasure { get; set; }
        public int Multiplier { get; set; }

        public int UndoFromAmount { get; set; }
        public int UndoToAmount { get; set; }

        public ExchangeTreasureAction()
        {
            this.Type = ActionType.ExchangeTreasure;
        }
    }
}
