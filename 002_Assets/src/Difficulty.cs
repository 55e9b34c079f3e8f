/// <summary>
/// The AI levels, as indexes into ParameterHolder.AINames.
/// </summary>
public enum Difficulty
{
    Easy,
    Medium
}
