/*
 * Singleton per game type that keeps held games in a dictionary by id and tracks the current one.
 * Setting CurrentGameGuid copies the id, and whether that game is local, into LPManager. The
 * current-game lookups return null when no game is current or the id is not held.
 */
using System;
using System.Collections.Generic;
using Assets._GarvoVoSharedScripts.BaseInterfaces;
using UnityEngine;
using garvoVo.BaseLogic.BaseModel;

public class GameHolderBase<T, Q, R> : zfMonoBehaviourSingleton<GameHolderBase<T, Q, R>>,IGameHolderBase
    where T : IBaseGame<T, Q, R>
    where Q : IBasePlayer<Q, R>
    where R : IGameStatistics
{
    private Guid currentGameGuid;

    public Guid CurrentGameGuid
    {
        get { return currentGameGuid; }
        set { currentGameGuid = value;
            // The Empty check runs last and overrides: Guid.Empty counts as local although it is
            // never held, a held id copies its IsLocal, and any other id counts as not local.
            if (Games.ContainsKey(currentGameGuid))
            {
                LPManager.Instance.CurrentGameIsLocal = Games[currentGameGuid].IsLocal;
            }
            else
            {
                LPManager.Instance.CurrentGameIsLocal = false;
            }
            if (currentGameGuid == Guid.Empty)
            {
                LPManager.Instance.CurrentGameIsLocal = true;
            }

            LPManager.Instance.CurrentGameID = currentGameGuid;
        }
    }

    /// <summary>
    /// Readonly only fixes the dictionary instance; callers add and replace entries through Games.
    /// </summary>
    private readonly Dictionary<Guid, GameData<T, Q, R>> _games =
        new Dictionary<Guid, GameData<T, Q, R>>();

    public GameData<T, Q, R> GetCurrentGameData()
    {
        if (CurrentGameGuid == Guid.Empty || !Games.ContainsKey(CurrentGameGuid))
        {
            return null;
        }

        return Games[CurrentGameGuid];
    }
    public IBaseGameBase GetGurrentBaseGame()
    {
        if (CurrentGameGuid == Guid.Empty || !Games.ContainsKey(CurrentGameGuid)) 
        {
            return null;
        }
        return Games[CurrentGameGuid].BaseGameData;
    }   

    public Guid CurrentGameID()
    {
        return CurrentGameGuid;
    }

    public Dictionary<Guid, GameData<T, Q, R>> Games
    {
        get { return _games; }
    }
}
