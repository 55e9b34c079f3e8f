namespace garvoVo.BaseLogic.BaseModel
{
    public enum GameType
    {
        CasualGame,
        RankedGame,

        /// <summary>
        /// A game on this device only; a downloaded game saved as a local one gets this value.
        /// </summary>
        LocalPlay,
        Tutorial,
        Online,
        AI,
        CustomGameOnline,
        CustomTwoPlayer,
        HardCut,
        INS,
        Invitational,
        MultiPlayer,
        OneVsOne,
        OpenTwoPlayer,
        Quick,
        RankedMatchMaking,
        RealTime,
        SinglePlayer_RandomAI,
        StandardTwoPlayer,
        Synced,
        garvoVoTest,

        // The client reads these names for the values above that its games are created with; the
        // running games list takes the games saved on this device as OnlineGame.
        Casual = CasualGame,
        Local = LocalPlay,
        LocalGame = LocalPlay,
        OnlineGame = LocalPlay,
    }
}
