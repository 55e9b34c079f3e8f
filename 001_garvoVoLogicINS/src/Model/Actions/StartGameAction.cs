/*
 * A serializable action with no payload beyond the StartGame tag that its constructor sets.
 */
using System;

namespace garvoVo.Logic.INS.Model.Actions
{
    [Serializable]
    public class StartGameAction : INSActionBase
    {
        public StartGameAction()
        {
            this.Type = ActionType.StartGame;
        }
    }
}
