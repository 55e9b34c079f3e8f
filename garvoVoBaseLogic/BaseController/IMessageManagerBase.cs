namespace garvoVo.BaseLogic.BaseController
{
    /// <summary>
    /// Receives what a game's rules report and request; each game kind declares its own calls.
    /// </summary>
    public interface IMessageManagerBase
    {
    }
}
