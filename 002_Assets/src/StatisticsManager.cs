using garvoVo.BaseLogic.BaseModel;
using UnityEngine.UI;

/// <summary>
/// The statistics panel. Its callers fill the four shared fields; a game adds its own figures in
/// AdditionalStats.
/// </summary>
public abstract class StatisticsManager<TStatistics> : zfMonoBehaviourSingleton<StatisticsManager<TStatistics>>
    where TStatistics : IGameStatistics
{
    public Text HighestELOText;
    public Text WonMatchesText;
    public Text LostMatchesText;
    public Text PlayedMatchesText;

    /// <summary>
    /// Shows the game's own figures; nothing when the statistics are of another kind (null).
    /// </summary>
    public void Init(TStatistics statistics)
    {
        if (statistics != null)
        {
            AdditionalStats(statistics);
        }
    }

    public void Clear()
    {
        HighestELOText.text = string.Empty;
        WonMatchesText.text = string.Empty;
        LostMatchesText.text = string.Empty;
        PlayedMatchesText.text = string.Empty;
        ClearAdditional();
    }

    protected abstract void AdditionalStats(TStatistics statistics);

    protected abstract void ClearAdditional();
}
