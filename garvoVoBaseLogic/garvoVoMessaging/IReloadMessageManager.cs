using garvoVo.BaseLogic.BaseModel;

namespace garvoVo.BaseLogic.garvoVoMessaging
{
    /// <summary>
    /// Rebuilds a game by replaying its recorded stream messages.
    /// </summary>
    public interface IReloadMessageManager
    {
        void SetGame(IBaseGameBase game);

        void HandleMessage(object concreteStreamMessage);
    }
}
