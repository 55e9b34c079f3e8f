/*
 * Binds the generic DLC manager base to this game's Game, Player and Statistics types, adding no
 * behaviour.
 */
using garvoVo.Logic.INS.Model;
using garvoVo.Logic.INS.Controller;
using garvoVo.BaseLogic.garvoVoMessaging;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;

public class DLCManager : DLCManagerBase<Game, Player, Statistics>
{
    public DLCManager()
    {
    }
}
