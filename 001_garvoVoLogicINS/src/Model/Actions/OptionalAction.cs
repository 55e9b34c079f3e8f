/*
 * Action with no data of its own; its constructor marks it ActionType.Optional.
 */
using System;

namespace garvoVo.Logic.INS.Model.Actions
{
    [Serializable]
    public class OptionalAction : INSActionBase
    {

        public OptionalAction()
        {
            Type = ActionType.Optional;
        }
    }
}
