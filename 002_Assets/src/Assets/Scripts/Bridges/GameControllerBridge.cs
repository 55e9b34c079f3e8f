/*
 * Static pass-throughs from scene scripts into the game logic controllers. Starting a game goes
 * through a new BackendGameLogicController instance. Surrender, AI takeover and end-turn requests
 * call static GameLogicController methods with the given game data.
 */
using garvoVo.BaseLogic.BaseController.Backend;
using garvoVo.Logic.INS.Controller;

namespace Assets.Scripts.Bridges
{
    public static class GameControllerBridge
    {
        #region Public Methods and Operators

        public static void StartGame(garvoVo.Logic.INS.Model.Game game, garvoVo.BaseLogic.BaseController.IMessageManagerBase mm)
        {
            new BackendGameLogicController().StartGame(game, mm);
        }

        public static void Surrender(garvoVo.Logic.INS.Model.Game data, System.Guid surrenderid, MessageManager instance)
        {
            GameLogicController.Surrender(data, surrenderid, instance);
        }

        public static void AiTakeOver(garvoVo.Logic.INS.Model.Game data, System.Guid takeOverId, MessageManager instance)
        {
            GameLogicController.AITakeOver(data, takeOverId, instance);
        }

        public static void RequestEndTurn(garvoVo.Logic.INS.Model.Game data, System.Guid msgPlayerId)
        {
            // Passes a new INSDummyMessageManager instead of a live manager, unlike Surrender and
            // AiTakeOver, which take the caller's MessageManager.
            GameLogicController.RequestEndTurn(data, msgPlayerId, new garvoVo.Logic.INS.Model.INSDummyMessageManager());
        }
        #endregion
    }
}
