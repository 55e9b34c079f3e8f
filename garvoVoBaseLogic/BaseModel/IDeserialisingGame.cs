namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// A game that must finish setting itself up after it was read from JSON.
    /// </summary>
    public interface IDeserialisingGame<TGame, TPlayer, TStatistics>
    {
        void Deserialised();
    }
}
