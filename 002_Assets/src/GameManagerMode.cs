/// <summary>
/// Whether the new game screen sets up a game on this device or an online one.
/// </summary>
public enum GameManagerMode
{
    Local,
    Online
}
