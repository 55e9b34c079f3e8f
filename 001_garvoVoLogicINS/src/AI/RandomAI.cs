/*
 * Plays by picking one listed action code at random with the game's own generator, turning it into
 * an action through a game copy's Zobrist object, and handing it to BaseINSAI.CallActualAction.
 * DoEndTurn reuses the copy that DoPlayerTurn makes, so a player turn must come first.
 */
using System;
using System.Linq;
using System.Security.Permissions;
using garvoVo.Logic.INS.Model;

namespace garvoVo.Logic.INS.AI
{
    public class RandomAI : IINSAI
    {
        #region Fields

        private Game gameCopy;

        #endregion

        #region Methods

        public void DoEndTurn(Game game, IINSMessageManager messageManager, Guid playerId)
        {
            var allActions = BaseINSAI.GetAllEndTurnActions(playerId, game, 0, null);
            // Next(Count) yields an index from 0 to Count-1, so with 4 codes it picks 0, 1, 2 or
            // 3.
            var actionCode = allActions[game.RandGenerator.Next(allActions.Count)];

            BaseINSAI.CallActualAction(playerId, gameCopy.GetZobrist().CodeToAction(gameCopy, actionCode), messageManager);
        }

        public void DoPlayerTurn(Game game, IINSMessageManager messageManager, Guid playerId)
        {
            var allActions = BaseINSAI.GetAllPlayerTurnActions(playerId, game, 0, null);

            if (!game.Copy)
            {
                gameCopy = new Game(game);
            }

            var actionCode = allActions[game.RandGenerator.Next(allActions.Count)];
            BaseINSAI.CallActualAction(playerId, gameCopy.GetZobrist().CodeToAction(gameCopy, actionCode), messageManager);
        }

        #endregion
    }
}
