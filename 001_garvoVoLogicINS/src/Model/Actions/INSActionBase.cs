/*
 * The shared base for the game's actions. It carries an ActionType tag, which each subclass
 * constructor shown here sets, plus lists of preconditions and follow-up actions.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.INS.Model.Precondition;

namespace garvoVo.Logic.INS.Model.Actions
{
    [Serializable]
    public class INSActionBase : ActionBase
    {
        public ActionType Type { get; set; }
        public List<PreconditionBase> Preconditions { get; set; }
        public List<INSActionBase> FollowUpActions { get; set; }
        public bool wasEnqueued { get; set; }
        public Guid UndoPlayer { get; set; }

        public INSActionBase()
        {
            // Both lists start empty rather than null, so callers can add to them at once.
            this.Preconditions = new List<PreconditionBase>();
            this.FollowUpActions = new List<INSActionBase>();
        }

    }
}
