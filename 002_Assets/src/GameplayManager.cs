using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.INS.Model;

/// <summary>
/// Opens a game that is under way: it is rebuilt on this client and shown on the game screen.
/// </summary>
public class GameplayManager : MonoBehaviourSingleton<GameplayManager>
{
    public void Init(IBaseGameBase game)
    {
        GameHolderBase<Game, Player, Statistics> holder = GameHolder.Instance;
        bool isLocal = holder.Games.ContainsKey(game.Id) && holder.Games[game.Id].IsLocal;
        MessageManager.Instance.DisplayReloadGame((Game)game, isLocal);
    }
}
