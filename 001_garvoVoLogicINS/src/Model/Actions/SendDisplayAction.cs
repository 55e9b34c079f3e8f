/*
 * An action tagged SendDisplay whose only payload is Display, of type Action.
 */
using System;

namespace garvoVo.Logic.INS.Model.Actions
{
    public class SendDisplayAction : INSActionBase
    {
        public Action Display { get; set; }

        public SendDisplayAction()
        {
            this.Type = ActionType.SendDisplay;
        }
    }
}
