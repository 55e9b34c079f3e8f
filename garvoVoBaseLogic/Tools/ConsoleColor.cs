namespace garvoVo.BaseLogic.Tools
{
    /// <summary>
    /// Colours for ConsoleWriter; each has its namesake in System.ConsoleColor.
    /// </summary>
    public enum ConsoleColor
    {
        Black,
        White,
    }
}
