using System;
using System.Collections;
using System.Collections.Generic;
using Assets._GarvoVoLibs.Net;
using Assets._GarvoVoSharedScripts.MessageManagerNamespace;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.Logic.Base.garvoVoMessaging;
using UnityEngine;
using UnityEngine.UI;
using _GarvoVoLibs;

/// <summary>
/// The rows of the running games list. Each listed game is held in the game holder, and a click on
/// its row opens it.
/// </summary>
public abstract partial class OnlinePlayManagerBase<T, Q, R>
{
  /// <summary>
  /// Opens the list: the games saved on this device are read first, then the player's games are
  /// loaded from the server, with the game focusId focused.
  /// </summary>
  public IEnumerator Init(Guid focusId)
  {
    this.ReplayToggle.isOn = PPrefs.GetInt("WatchReplay", 0) == 1;
    IEnumerator read = this.ReadAllGames();
    while (read.MoveNext())
      yield return read.Current;
    this.GetOnlineGames(focusId);
  }

  /// <summary>
  /// Adds the game's row and holds the game, so its messages and updates find it. A game saved on
  /// this device is held as a local one, seated as StartLocalPlay seats it: its pure AI players play
  /// on this device and its other players are the local ones.
  /// </summary>
  public void AddGame(T game, Guid focusId)
  {
    GameHolderBase<T, Q, R> holder = zfMonoBehaviourSingleton<GameHolderBase<T, Q, R>>.Instance;
    if (!holder.Games.ContainsKey(game.Id))
    {
      GameData<T, Q, R> data = new GameData<T, Q, R> { AiPlayers = new List<Guid>(), IsLocal = game.MetaGameInfos.GameType == GameType.LocalPlay };
      if (data.IsLocal)
      {
        foreach (Guid seat in game.PlayerGuidsSorted)
          (game.NetworkGameInfos.PureAIPlayers.Contains(seat) ? data.AiPlayers : data.LocalPlayers).Add(seat);
      }
      else
        data.LocalPlayers.Add(garvoVoIdentityManager.Instance.garvoVoId);
      holder.Games[game.Id] = data;
    }
    holder.Games[game.Id].Data = game;
    this.games.Add(game);

    GameObject row = UnityEngine.Object.Instantiate<GameObject>(this.RunningGamePrefab);
    row.GetComponent<RunningGameBase<T, Q, R>>().Init(game, game.Id == focusId);
    row.transform.SetParent(this.RunningGamesContent);
    row.transform.localScale = new Vector3(1f, 1f, 1f);
    row.transform.localPosition = new Vector3();
    Guid id = game.Id;
    if (row.GetComponent<Button>())
      row.GetComponent<Button>().onClick.AddListener(() => MenuScreenManagerBase<T, Q, R>.Instance.ReloadGame(holder.Games[id].Data));
  }

  /// <summary>
  /// Shows the held state of a listed game in its row.
  /// </summary>
  public virtual void UpdateGame(Guid gameid)
  {
    T game = zfMonoBehaviourSingleton<GameHolderBase<T, Q, R>>.Instance.Games[gameid].Data;
    this.allgames[gameid] = game;
    RunningGameBase<T, Q, R> row = this.FindRow(gameid);
    if (row != null)
      row.Init(game, row.Focus.activeSelf);
  }

  public void RemoveGame(Guid gameid)
  {
    this.allgames.Remove(gameid);
    this.games.RemoveAll(g => g.Id == gameid);
    RunningGameBase<T, Q, R> row = this.FindRow(gameid);
    if (row != null)
      UnityEngine.Object.Destroy(row.gameObject);
  }

  private RunningGameBase<T, Q, R> FindRow(Guid gameid)
  {
    foreach (RunningGameBase<T, Q, R> row in this.RunningGamesContent.GetComponentsInChildren<RunningGameBase<T, Q, R>>())
    {
      if (row.game != null && row.game.Id == gameid)
        return row;
    }
    return null;
  }

  /// <summary>
  /// Rebuilds a game the server sent as turn steps: the new game is started and every recorded
  /// action is applied through the rules, then it keeps the steps, the additional data and the
  /// players' due times (ticks, UTC).
  /// </summary>
  protected void RepopulateGameByTurnsteps(GameLogicControllerBase<T, Q, R> controller, T game, IMessageManagerBase messageManager, TurnStepAdditionalDataTuple tuple, ReloadMessageManagerBase<T> reloadMessageManager, Dictionary<Guid, long> dueTimes)
  {
    // The rules read the additional data while the game is rebuilt.
    game.NetworkGameInfos = game.NetworkGameInfos ?? new NetworkGameInfos();
    game.NetworkGameInfos.AdditionalGameData = tuple.AdditionalGameData;
    controller.StartGame(game, messageManager);
    foreach (TurnStep step in tuple.TurnSteps)
    {
      foreach (garvoVoMessageBase action in step.Actions)
        reloadMessageManager.HandleMessage(action);
    }
    game.TurnSteps = tuple.TurnSteps;
    if (dueTimes != null)
    {
      foreach (KeyValuePair<Guid, long> due in dueTimes)
        game.MetaGameInfos.PlayerDueTimes[due.Key] = new DateTime(due.Value, DateTimeKind.Utc);
    }
  }

  /// <summary>
  /// Takes in a game saved on this device. A file that can't be read, or holds an ended game, is
  /// marked for deletion.
  /// </summary>
  public void LoadGameFromDisk(string json, List<string> todelete, string fileName)
  {
    T game;
    try
    {
      game = JsonHelper.Deserialize<T>(json);
    }
    catch (Exception e)
    {
      Db.LogException("Saved game " + fileName + " can't be read", e);
      todelete.Add(fileName);
      return;
    }
    if (game == null || game.MetaGameInfos.GameEnded)
    {
      todelete.Add(fileName);
      return;
    }
    this.RefitGame(game);
    this.allgames[game.Id] = game;
  }
}
