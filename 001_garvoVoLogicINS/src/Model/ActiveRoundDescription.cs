/*
 * Describes the round in progress: which player acts, the action waiting to be completed, further
 * actions queued behind it, and the player's reply, whose kind is given by ReplyType and whose
 * value sits in the matching reply field. ValueCopy writes this state into another instance, and
 * Clear resets the acting player, pending action, queue and reply kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.INS.Model.Actions;

namespace garvoVo.Logic.INS.Model
{
    [Serializable]
    public class ActiveRoundDescription
    {
        public Guid CurrentPlayerID { get; set; }
        public INSActionBase ActionToComplete { get; set; }
        public List<INSActionBase> EnqueuedActions { get; set; }

        public ReplyType ReplyType { get; set; }
        public Coordinate CoordinateReply { get; set; }
        public int[] IntegerArrayReply { get; set; }
        public int IntegerReply { get; set; }
        public int FlowerbedIndexReply { get; set; }
        public bool BooleanReply { get; set; }
        public bool AIFollowUp { get; set; }

        public ActiveRoundDescription()
        {
            EnqueuedActions = new List<INSActionBase>();
        }

        public void ValueCopy(ActiveRoundDescription descCopy)
        {
            descCopy.CurrentPlayerID = CurrentPlayerID;
            descCopy.ActionToComplete = ActionToComplete;
            // A new list, so queuing or removing actions on the copy leaves this queue unchanged;
            // the action objects themselves are shared by both descriptions.
            descCopy.EnqueuedActions = new List<INSActionBase>(EnqueuedActions);
            descCopy.ReplyType = ReplyType;
            descCopy.CoordinateReply = CoordinateReply;
            if (IntegerArrayReply != null)
            {
                // Copied element by element so the two descriptions do not share one array.
                descCopy.IntegerArrayReply = new int[IntegerArrayReply.Count()];
                for (int i = 0; i < IntegerArrayReply.Count(); i++)
                    descCopy.IntegerArrayReply[i] = IntegerArrayReply[i];
            }
            descCopy.IntegerReply = IntegerReply;
            descCopy.FlowerbedIndexReply = FlowerbedIndexReply;
            descCopy.BooleanReply = BooleanReply;
        }

        public void Clear()
        {
            CurrentPlayerID = Guid.Empty;
            ActionToComplete = null;
            EnqueuedActions.Clear();
            ReplyType = ReplyType.None;
        }
    }
}
