/*
 * Checks an action's preconditions before it runs. CheckAllPreconditions goes through the action's
 * Preconditions list in order and passes each one to EvaluatePrecondition, which branches on the
 * precondition's Type.
 */
using System;
using garvoVo.Logic.INS.Model;
using garvoVo.Logic.INS.Model.Actions;
using garvoVo.Logic.INS.Model.Precondition;

namespace garvoVo.Logic.INS.Controller
{
    public class PreconditionController
    {
        public static bool CheckAllPreconditions(INSActionBase action, Game game, Player player, bool justchecking)
        {
            // Stops at the first failing precondition, so later ones are not evaluated. An empty
            // list gives true.
            foreach (var precondition in action.Preconditions)
            {
                if (!EvaluatePrecondition(precondition, game, player, justchecking))
                {
                    return false;                   

                }
            }            
            return true;         


        }

        public static bool EvaluatePrecondition(PreconditionBase precondition, Game game, Player activePlayer, bool justchecking)
        {            
            switch (precondition.Type)
            {              
                default:
                    throw new Exception("Unknown Precondition:" + precondition.Type);                
            }
        }
    }
}
