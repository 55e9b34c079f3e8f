namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// A player of any game.
    /// </summary>
    public interface IBasePlayerBase
    {
    }
}
