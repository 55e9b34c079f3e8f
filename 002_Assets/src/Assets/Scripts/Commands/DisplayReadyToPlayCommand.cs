/*
 * Supplies the steps that the ready-to-play base command calls: the start animation is skipped,
 * extra menu backgrounds are hidden, and the held game is started through the bridge with its
 * first turn deadline set.
 */
using Assets.Scripts.Bridges;
using garvoVo.BaseLogic.BaseController.Backend;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;
using Promises;
using System;

namespace Assets.Scripts.Commands
{
    public class DisplayReadyToPlayCommand : DisplayReadyToPlayCommandBase
    {
        public DisplayReadyToPlayCommand(Guid gameid) : base(gameid)
        {
        }

        protected override Promise StartGameAnimation()
        {
            // Resolved at once, so anything waiting on the animation promise continues
            // immediately.
            Deferred def = new Deferred();
            def.Resolve();
            return def;
        }

        protected override void AdditionalSetup()
        {
            // The backgrounds object may be unset, and the null check keeps setup from throwing.
            if (((MenuManager)MenuManager.Instance).AdditionalBackgrounds != null)
            {
                ((MenuManager)MenuManager.Instance).AdditionalBackgrounds.SetActive(false);
            }
        }

        protected override Promise StartGame()
        {
            Deferred def = new Deferred();
            GameControllerBridge.StartGame(GameHolder.Instance.Games[gameId].Data, MessageManager.Instance);
            // The deadline is the current server time plus the game's turn length. For example, a
            // time of 1000 plus a turn length of 60 gives 1060, in whatever unit both fields
            // share.
            GameHolder.Instance.Games[gameId].Data.MetaGameInfos.NextTurnDueTime = ServerTimeHolder.Instance.Time + GameHolder.Instance.Games[gameId].Data.MetaGameInfos.TimeForTurn;
            def.Resolve();
            return def;
        }
    }
}
