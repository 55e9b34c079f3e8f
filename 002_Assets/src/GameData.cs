/*
 * Per-game record holding the game model, its local flag and local and AI seat ids; BaseGameData
 * returns Data as IBaseGameBase.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;

public class GameData<T, Q, R>
    where T : IBaseGame<T, Q, R>
    where Q : IBasePlayer<Q, R>
    where R : IGameStatistics
{
    public bool IsLocal;
    public List<Guid> LocalPlayers = new List<Guid>();
    public List<Guid> AiPlayers;
    public T Data { get; set; }

    public IBaseGameBase BaseGameData
    {
        get { return Data; }
    }
}
