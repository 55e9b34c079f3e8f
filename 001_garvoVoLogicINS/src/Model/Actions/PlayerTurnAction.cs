/*
 * A serializable action tagged PlayerTurn for the player in PlayerId. Its Undo properties hold two
 * player-id lists, a placed count and three flags: mushroom, feather and squirrel.
 */
using System;
using System.Collections.Generic;

namespace garvoVo.Logic.INS.Model.Actions
{
    [Serializable]
    public class PlayerTurnAction : INSActionBase
    {
        public Guid PlayerId { get; set; }

        public List<Guid> UndoAwaitingInputFromPlayers { get; set; }
        public bool UndoMushroom { get; set; }
        public bool UndoFeather { get; set; }
        public int UndoPlaced { get; set; }
        public bool UndoSquirrel { get; set; }
        public List<Guid> UndoMushroomPlayers { get; set; }

        public PlayerTurnAction()
        {
            this.Type = ActionType.PlayerTurn;
        }
    }
}
