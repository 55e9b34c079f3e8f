namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// A player of any game.
    /// </summary>
    public interface IBasePlayerBase
    {
        string Name { get; set; }
        string ImageUrl { get; set; }
    }
}
