namespace garvoVo.BaseLogic.BaseModel
{
    public enum GameType
    {
        CasualGame,
        RankedGame,
    }
}
