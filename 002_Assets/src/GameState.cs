/// <summary>
/// What the top panel shows: the menu, a game, its end, a score calculation or a skipped turn.
/// </summary>
public enum GameState
{
    InMenu,
    InGame,
    GameEnded,
    Calculation,
    Skip
}
