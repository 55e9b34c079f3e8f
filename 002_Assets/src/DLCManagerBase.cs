using garvoVo.BaseLogic.BaseModel;

/// <summary>
/// The menu's DLC screen. Packs are sold and unlocked through the app store, which this program
/// has no part of, so opening the screen sets nothing up beyond its scene objects.
/// </summary>
public abstract class DLCManagerBase<TGame, TPlayer, TStatistics> : zfMonoBehaviourSingleton<DLCManagerBase<TGame, TPlayer, TStatistics>>
    where TGame : IBaseGame<TGame, TPlayer, TStatistics>
    where TPlayer : IBasePlayer<TPlayer, TStatistics>
    where TStatistics : IGameStatistics
{
    public void Init()
    {
    }
}
