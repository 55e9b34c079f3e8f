/*
 * A serializable action tagged RefillBag for one player, with a UseBerry choice. Its Undo
 * properties keep treasures, a feather flag, the forest path, the bag's pieces and a 64-bit
 * Zobrist key.
 */
using System;
using System.Collections.Generic;

namespace garvoVo.Logic.INS.Model.Actions
{
    [Serializable]
    public class RefillBagAction : INSActionBase
    {
        public Guid PlayerId { get; set; }
        public bool UseBerry { get; set; }

        public int[] UndoTreasures { get; set; }
        public bool UndoFeather { get; set; }
        public List<int> UndoForestPath { get; set; }
        public List<int> UndoPiecesInBag { get; set; }
        public ulong UndoZobristKey { get; set; }

        public RefillBagAction()
        {
            this.Type = ActionType.RefillBag;
        }
    }
}
