namespace garvoVo.BaseLogic.AI
{
    /// <summary>
    /// A move chosen by a computer player: the action's name and its arguments.
    /// </summary>
    public class AIActionHolder
    {
        public string ActionIdentifier { get; set; }
        public object Arguments { get; set; }
    }
}
