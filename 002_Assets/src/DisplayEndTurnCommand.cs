/*
 * Command that ends the given player's turn in the current game through the logic controller, then
 * resolves its promise right away.
 */
using Assets.Scripts.Commands;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseController.Backend;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;
using Promises;
using System;

public class DisplayEndTurnCommand : ICommand
{
    public DisplayEndTurnCommand(Guid playerid)
    {
        this.PlayerId = playerid;
    }

    public Guid PlayerId { get; set; }

    public Promise<Exception> Execute()
    {
        Deferred<Exception> def = new Deferred<Exception>();

        // Unlike the bridge's RequestEndTurn, this passes MessageManager.Instance rather than a
        // dummy manager.
        GameLogicController.RequestEndTurn(GameHolder.Instance.GetCurrentGameData().Data, this.PlayerId, MessageManager.Instance);
        def.Resolve();
        return def;
    }

    public string MessageAsString()
    {
        return string.Empty;
    }
}
