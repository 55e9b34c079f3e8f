namespace garvoVo.BaseLogic.garvoVoMessaging.Messages
{
    /// <summary>
    /// Which list a game of the player belongs in.
    /// </summary>
    public enum NotifyGameType
    {
        UnseenEnded,
        MyTurn,
        OtherTurn
    }
}
