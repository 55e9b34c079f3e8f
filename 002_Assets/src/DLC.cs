/*
 * Concrete DLC entry. When the base class runs its activation action, it initialises the DLC
 * manager singleton.
 */
using Assets.Scripts.AIBehaveRuntime;
using Assets.Scripts.Bridges;
using Assets.Scripts.Commands;
using garvoVo.BaseLogic.BaseController.Backend;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;
using Promises;

public class DLC : DLCBase
{
    public DLC()
    {
    }

    protected override void ActivateAction()
    {
        // Init runs on the shared instance, so every activation goes through the same manager.
        DLCManager.Instance.Init();
    }
}
