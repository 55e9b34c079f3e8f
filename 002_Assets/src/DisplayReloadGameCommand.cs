using Assets.Scripts.Commands;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;
using Newtonsoft.Json;
using Promises;
using garvoVo.BaseLogic.BaseController;

/// <summary>
/// Reloads a saved game and refreshes the HUD once the base reload is done.
/// </summary>
public class DisplayReloadGameCommand : DisplayReloadGameCommandBase<Game, Player, Statistics>
{
    public DisplayReloadGameCommand(object game, bool isLocal) : base((Game)game, isLocal)
    {
    }

    protected override void AdditonalSetup()
    {
    }

    protected override Promise AdditionalStartGameAnimations()
    {
        Deferred def = new Deferred();
        // The promise resolves only after the HUD update completes, so callers wait on it.
        MainGameScreenManager.Instance.UpdateHUDInfos(false, null, true).Done(() =>
        {
            def.Resolve();
        });
        return def;
    }
}
