namespace garvoVo.BaseLogic.AI
{
    /// <summary>
    /// A computer player; each game kind declares how it is asked to move.
    /// </summary>
    public interface IBaseAi
    {
    }
}
