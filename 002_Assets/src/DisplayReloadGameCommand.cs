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

    /// <summary>
    /// A game saved at the start of a turn is a copy of it; reloaded, it is the real game again,
    /// as when the game screen reverts to that stage.
    /// </summary>
    protected override void AdditonalSetup()
    {
        game.Copy = false;
    }

    /// <summary>A reload already showing on the game screen makes this one do nothing.</summary>
    protected override bool CheckIfReloading()
    {
        return MainGameScreenManager.Instance.Reloading;
    }

    /// <summary>Sets the game back to the state it held before its last turn step, where kept.</summary>
    protected override bool SetToPreviousState()
    {
        if (game.PreviousState == null)
        {
            return false;
        }
        game = game.PreviousState;
        return true;
    }

    /// <summary>Hands the turn to the player the reloaded game awaits, or shows its end.</summary>
    protected override void DisplayReloadedGame()
    {
        if (game.MetaGameInfos.GameEnded)
        {
            MainGameScreenManager.Instance.DisplayEndGame();
            MainGameScreenManager.Instance.ExitMenu();
        }
        else
        {
            MessageManager.Instance.DisplayFocusPlayer(game.AwaitingInputFromPlayers[0], true);
            MessageManager.Instance.InteractionPlayerTurn(game.AwaitingInputFromPlayers[0]);
        }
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
