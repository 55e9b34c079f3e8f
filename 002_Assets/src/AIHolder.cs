/*
 * Binds the generic AI holder base to this game's AI type and Game model, adding no behaviour.
 */
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.INS.AI;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;
using UnityEngine;
using garvoVo.Logic.INS.Messages.Signals;

public class AIHolder : AIHolderBase<IAIObject<IINSAI, Game>, IINSAI, Game>
{
    public AIHolder()
    {
    }
}
