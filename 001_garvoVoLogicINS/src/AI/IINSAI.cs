/*
 * Contract for an AI player that acts on the end-turn and player-turn steps, given the game, a
 * message manager and its player id.
 */
using System;
using garvoVo.Logic.INS.Model.Actions;
using garvoVo.Logic.INS.Model;
using garvoVo.BaseLogic.AI;

namespace garvoVo.Logic.INS.AI
{
    public interface IINSAI : IBaseAi
    {
        void DoEndTurn(Game game, IINSMessageManager messageManager, System.Guid playerId);

        void DoPlayerTurn(Game game, IINSMessageManager messageManager, System.Guid playerId);
    }
}
