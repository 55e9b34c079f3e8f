using garvoVo.Logic.INS.Model;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Messages.Server;
using garvoVo.BaseLogic.Base.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.ActionTypes;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;

/// <summary>
/// Binds the generic DLC manager to this game's model types.
/// </summary>
public class DLCManager : DLCManagerBase<Game, Player, Statistics>
{
    public DLCManager()
    {
    }
}
