namespace garvoVo.Logic.INS.Model.Precondition
{
    /// <summary>
    /// Kinds of precondition. No kind is defined yet, so PreconditionController handles none.
    /// </summary>
    public enum PreconditionType
    {
    }
}
