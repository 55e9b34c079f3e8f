/// <summary>
/// Saving the game on this device, as /games/&lt;id&gt;.gam, where the running games list reads
/// it back.
/// </summary>
public abstract partial class IMainGameScreenManagerBase<T, TGame, TPlayer, TStatistics>
{
    /// <summary>
    /// Saves the game as it stood at the start of the turn, or as it stands when no turn has
    /// begun.
    /// </summary>
    public void SaveLocalGame()
    {
        WriteGame(LastStadium ?? zfMonoBehaviourSingleton<GameHolderBase<TGame, TPlayer, TStatistics>>.Instance.GetCurrentGameData().Data);
    }

    /// <summary>
    /// Saves the game as it stands now.
    /// </summary>
    public void SaveGameCopy()
    {
        WriteGame(zfMonoBehaviourSingleton<GameHolderBase<TGame, TPlayer, TStatistics>>.Instance.GetCurrentGameData().Data);
    }

    private static void WriteGame(TGame game)
    {
        UnifiedIO.Directory.Create("/games");
        UnifiedIO.File.WriteText("/games/" + game.Id + ".gam", Assets._GarvoVoLibs.Net.JsonHelper.Serialize(game));
    }
}
