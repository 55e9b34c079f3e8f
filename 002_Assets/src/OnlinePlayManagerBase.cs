/*
 * Keeps a scroll list of running games filled and navigable in a Unity menu. GetOnlineGames runs
 * two login steps and then calls the subclass's MyGamesAPICall. Games arrive through
 * AddSerializedGame on thread-pool threads, each tagged with a stream id and a category, and wait
 * in three concurrent queues. Update adds them on the main thread one per frame in a fixed order:
 * unseen ended, then my turn, then other turn. Fill builds the list from ready lists as a
 * coroutine, and Clear empties it.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Messages;
using garvoVo.BaseLogic.Helpers;
using I2.Loc;
using Promises;
using UnityEngine.UI;
using _GarvoVoLibs;
using Assets._GarvoVoSharedScripts.BaseInterfaces;
using _GarvoVoSharedScripts.Helpers;
using NotifyCustomTwoPlayerGameCreated = garvoVo.BaseLogic.garvoVoMessaging.NotifyCustomTwoPlayerGameCreated;

#pragma warning disable 108,114

public abstract partial class OnlinePlayManagerBase<T, Q, R> : zfMonoBehaviourSingleton<OnlinePlayManagerBase<T, Q, R>>, IOnlinePlayManagerBase where T : IBaseGame<T, Q, R> where Q : IBasePlayer<Q, R> where R : IGameStatistics
{
  /// <summary>
  /// Scene references for the entry prefab, the list container, its scroll view and the two
  /// controls whose controller navigation is pointed at the first entry.
  /// </summary>
  public GameObject RunningGamePrefab;
  public Transform RunningGamesContent;
  public ScrollRect RunningGamesRect;

  public Toggle ReplayToggle;
  public Button ReloadOnlineGamesButton;

  protected Dictionary<Guid, T> allgames = new Dictionary<Guid, T>();
  private List<T> games = new List<T>();
  /// <summary>
  /// Holds up to 10 stream ids that finished or were abandoned, so late items tagged with them are
  /// dropped.
  /// </summary>
  private LogRingBuffer<Guid> oldStreamIds = new LogRingBuffer<Guid>(10);

  public GameObject LoadingWheel;

  /// <summary>
  /// Stream currently being drained; Guid.Empty means none, and Update does nothing then.
  /// </summary>
  private Guid cgnGuid = Guid.Empty;
  /// <summary>
  /// Items still expected per category for the current stream, set from the first item of a stream
  /// and decremented as Update adds each game.
  /// </summary>
  private int cgnMyTurnCount;
  private int cgnOtherTurnCount;
  private int cgnUnseenEndedCount;

  /// <summary>
  /// Written from thread-pool work items in AddSerializedGame and read only in Update.
  /// </summary>
  private ConcurrentQueue<T> gamesMyTurnToAdd = new ConcurrentQueue<T>();
  private ConcurrentQueue<T> gamesOtherTurnToAdd = new ConcurrentQueue<T>();
  private ConcurrentQueue<T> gamesUnseenEndedToAdd = new ConcurrentQueue<T>();

  /// <summary>
  /// Category Update drains next; it advances only when the current queue is empty.
  /// </summary>
  private NotifyGameType cgnFillPhase = NotifyGameType.UnseenEnded;
  /// <summary>
  /// Set for two seconds after a manual reload so repeated clicks start only one load.
  /// </summary>
  private bool getOnlineBlock = false;

  protected OnlinePlayManagerBase()
  {
  }

  protected void Update()
  {
    // Work continues only while a stream is active.
    if (this.cgnGuid != Guid.Empty)
    {
      switch (this.cgnFillPhase)
      {
        case NotifyGameType.UnseenEnded:
          // Waits until every expected item of this category has arrived. With 3 expected, nothing
          // happens until the queue holds 3. Each frame then removes one and decrements the count,
          // so the counts stay equal (3/3, 2/2, 1/1, 0/0). With 0 expected the phase moves on at
          // once.
          if (this.cgnUnseenEndedCount == this.gamesUnseenEndedToAdd.Count)
          {
            T g;
            if (this.gamesUnseenEndedToAdd.TryDequeue(out g))
            {
              this.AddGame(g, Guid.Empty);
              this.cgnUnseenEndedCount--;
            }
            if (this.gamesUnseenEndedToAdd.Count == 0)
              this.cgnFillPhase = NotifyGameType.MyTurn;
          }
          break;
        case NotifyGameType.MyTurn:
          if (this.cgnMyTurnCount == this.gamesMyTurnToAdd.Count)
          {
            T g;
            if (this.gamesMyTurnToAdd.TryDequeue(out g))
            {
              this.AddGame(g, Guid.Empty);
              this.cgnMyTurnCount--;
            }
            if (this.gamesMyTurnToAdd.Count == 0)
              this.cgnFillPhase = NotifyGameType.OtherTurn;
          }
          break;
        case NotifyGameType.OtherTurn:
          if (this.cgnOtherTurnCount == this.gamesOtherTurnToAdd.Count)
          {
            T g;
            if (this.gamesOtherTurnToAdd.TryDequeue(out g))
            {
              this.AddGame(g, Guid.Empty);
              this.cgnOtherTurnCount--;
            }
            // The last category is done: the stream id is recorded so stray items are ignored, the
            // phase returns to its start, and clearing cgnGuid stops further processing.
            if (this.gamesOtherTurnToAdd.Count == 0)
            {
              this.oldStreamIds.Enqueue(this.cgnGuid);
              this.cgnFillPhase = NotifyGameType.UnseenEnded;
              if (this.LoadingWheel != null)
                this.LoadingWheel.SetActive(false);
              this.cgnGuid = Guid.Empty;
            }
          }
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
      // Re-wires controller navigation each frame while filling, because the first entry can
      // change as games are added.
      if (InputTypeHelper.Controller && this.RunningGamesContent.childCount > 0)
      {
        Transform child = this.RunningGamesContent.GetChild(0);
        if (child.GetComponent<Selectable>())
        {
          NavigationHelper.Set((Selectable) this.ReplayToggle, child.GetComponent<Selectable>(), null, child.GetComponent<Selectable>(), null);
          NavigationHelper.Set((Selectable) this.ReloadOnlineGamesButton, child.GetComponent<Selectable>(), null, null, child.GetComponent<Selectable>());
        }
      }
    }
  }

  /// <summary>
  /// Stores the choice as 1 or 0 under "WatchReplay".
  /// </summary>
  public void ToggleReplay(bool value)
  {
    if (value)
      PPrefs.SetInt("WatchReplay", 1);
    else
      PPrefs.SetInt("WatchReplay", 0);
  }

  public void GetOnlineGames(Guid focusid)
  {
    // A stream still in progress is retired so AddSerializedGame drops anything it still delivers.
    if (this.cgnGuid != Guid.Empty)
      this.oldStreamIds.Enqueue(this.cgnGuid);
    this.cgnGuid = Guid.Empty;
    this.cgnMyTurnCount = 0;
    this.cgnOtherTurnCount = 0;
    this.cgnUnseenEndedCount = 0;
    this.gamesUnseenEndedToAdd.Clear();
    this.gamesMyTurnToAdd.Clear();
    this.gamesOtherTurnToAdd.Clear();
    LoadingBlockerManager.Instance.ShowBlock(ScriptLocalization.Get("Login"), (string) null, (Action) null, 0.0f, false);
    // Identity login comes first, then the LPManager login; either failing path logs out and
    // returns to the play screen.
    garvoVoIdentityManager.Instance.RegisterOrLogin().Done((Action) (() =>
    {
      LoadingBlockerManager.Instance.ShowBlock(ScriptLocalization.Get("Login"), (string) null, (Action) null, 0.0f, false);
      LPManager.@_.Login().Done((Action<string>) (s =>
      {
        // While loading, the blocker offers Cancel, which also logs out and returns to the play
        // screen.
        LoadingBlockerManager.Instance.ShowBlock(ScriptLocalization.Get("Loading running games"), ScriptLocalization.Get("Cancel"),
        (Action) (() =>
        {
          garvoVoIdentityManager.Instance.Logout();
          MenuScreenManagerBase<T, Q, R>.Instance.PlayClicked();
        }),
        7f, false);
        if ((UnityEngine.Object) this.LoadingWheel != (UnityEngine.Object) null)
          this.LoadingWheel.SetActive(true);
        this.MyGamesAPICall(focusid);
        NetHelpers.CheckForOpenGamesWhereItIsMyTurn();
      })).Fail((Action<string>) (s =>
      {
        garvoVoIdentityManager.Instance.Logout();
        MenuScreenManagerBase<T, Q, R>.Instance.PlayClicked();
      }));
    }));
  }

  /// <summary>
  /// Button handler. It plays a click, needs a network connection and reloads with no focus game.
  /// </summary>
  public void GetOnlineGames()
  {
    MonoBehaviourSingleton<SoundManager>.Instance.Play("Click", -1f);
    if (!MonoBehaviourSingleton<MenuScreenManagerBase<T, Q, R>>.Instance.CheckNetworkConnection())
      return;
    if (!this.getOnlineBlock)
    {
      this.getOnlineBlock = true;
      this.GetOnlineGames(Guid.Empty);
      Run.After(2f,  () => this.getOnlineBlock = false);
    }
  }

  /// <summary>
  /// Coroutine that rebuilds the list and adds one item per frame in this order: online games,
  /// invites, offline games, AI games.
  /// </summary>
  public IEnumerator Fill(List<T> onlinegames, List<T> offlinegames, List<T> aigames, List<NotifyCustomTwoPlayerGameCreated> invitenotifications, Guid focusguid)
  {
    this.Clear();
    foreach (T game in onlinegames)
    {
      this.AddGame(game, focusguid);
      yield return null;
    }
    foreach (NotifyCustomTwoPlayerGameCreated notification in invitenotifications)
    {
      this.AddNotification(notification);
      yield return null;
    }
    foreach (T game in offlinegames)
    {
      this.AddGame(game, focusguid);
      yield return null;
    }
    foreach (T game in aigames)
    {
      this.AddGame(game, focusguid);
      yield return null;
    }
    // Delayed by 0.1 s, presumably to let the layout settle before the scroll position is set.
    Run.After(0.1f, () => this.RunningGamesRect.normalizedPosition = new Vector2(1f, 1f));
    if (InputTypeHelper.Controller)
    {
      if (this.RunningGamesContent.childCount > 0)
      {
        Transform child = this.RunningGamesContent.GetChild(0);
        if (child.GetComponent<Selectable>())
        {
          NavigationHelper.Set((Selectable) this.ReplayToggle, child.GetComponent<Selectable>(), null, child.GetComponent<Selectable>(), null);
          NavigationHelper.Set((Selectable) this.ReloadOnlineGamesButton, child.GetComponent<Selectable>(), null, null, child.GetComponent<Selectable>());
        }
      }
      this.UpdateSelectedGameObject();
    }
  }

  /// <summary>
  /// Adds an invite as a list entry, reset to unit scale and zero local position under the content
  /// transform.
  /// </summary>
  private void AddNotification(NotifyCustomTwoPlayerGameCreated invitenotification)
  {
    GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.RunningGamePrefab);
    RunningGameBase<T, Q, R> component = gameObject.GetComponent<RunningGameBase<T, Q, R>>();
    component.Init(invitenotification);
    gameObject.transform.SetParent(this.RunningGamesContent);
    gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
    gameObject.transform.localPosition = new Vector3();
    Run.After(0.1f,  () => this.RunningGamesRect.normalizedPosition = new Vector2(0.0f, 0.0f));
  }

  /// <summary>
  /// Coroutine that reads each file under "/games" one per frame. Names collected in todelete are
  /// removed only after the loop, so the list being read is not changed mid-loop.
  /// </summary>
  private IEnumerator ReadAllGames()
  {
    string[] files = UnifiedIO.Directory.EnumerateFiles("/games");
    List<string> todelete = new List<string>();
    foreach (string gf in files)
    {
      Db.Log("File: " + gf, null);
      string ser = UnifiedIO.File.ReadText("/games/" + gf);
      this.LoadGameFromDisk(ser, todelete, gf);
      yield return null;
    }
    foreach (string deletefile in todelete)
    {
      var dataPath = Application.persistentDataPath + "/games/";
      UnifiedIO.File.Delete(dataPath + deletefile);
    }
  }

  public void Clear()
  {
    this.games.Clear();
    List<GameObject> go = new List<GameObject>();
    // Children are copied to a list first so despawning does not change the hierarchy while it is
    // being enumerated.
    foreach (Transform child in this.RunningGamesContent)
      go.Add(child.gameObject);
    foreach (GameObject gameObject in go)
      TrashMan.despawn(gameObject);
    // With a controller, navigation of the two controls is reset because the entries it pointed to
    // are gone.
    if (!InputTypeHelper.Controller)
      return;
    NavigationHelper.Reset((Selectable) this.ReplayToggle, true, false, true, false);
    NavigationHelper.Reset((Selectable) this.ReloadOnlineGamesButton, true, false, false, true);
  }

  public void GoToLastGame()
  {
    this.RunningGamesRect.normalizedPosition = new Vector2(1f, 1f);
  }

  /// <summary>
  /// Hides the open-games counter when the number is 0, otherwise shows the number. It always goes
  /// through the menu manager built on the concrete INS model types.
  /// </summary>
  public void SetOpenOnlineGames(long number)
  {
    if (number == 0L)
    {
      MenuScreenManagerBase<garvoVo.Logic.INS.Model.Game, garvoVo.Logic.INS.Model.Player, garvoVo.Logic.INS.Model.Statistics>.Instance.RunningOnlineGamesText.gameObject.SetActive(false);
    }
    else
    {
      MenuScreenManagerBase<garvoVo.Logic.INS.Model.Game, garvoVo.Logic.INS.Model.Player, garvoVo.Logic.INS.Model.Statistics>.Instance.RunningOnlineGamesText.gameObject.SetActive(true);
      MenuScreenManagerBase<garvoVo.Logic.INS.Model.Game, garvoVo.Logic.INS.Model.Player, garvoVo.Logic.INS.Model.Statistics>.Instance.RunningOnlineGamesText.text = number.ToString();
    }
  }

  /// <summary>
  /// Called by GetOnlineGames after login with the focus id.
  /// </summary>
  public abstract void MyGamesAPICall(Guid focusid);

  public void AddSerializedGame(
    Guid streamId,
    NotifyGameType type,
    int myTurnCount,
    int otherTurnCount,
    int unseenCount,
    IBaseGameBase game)
  {
    // When all three counts are 0 and a loading wheel exists, the wheel is hidden and the game is
    // not queued.
    if (myTurnCount == 0 && otherTurnCount == 0 && unseenCount == 0 && this.LoadingWheel != null)
      this.LoadingWheel.SetActive(false);
    else
      ThreadPool.QueueUserWorkItem(o =>
      {
        try
        {
          // Items from retired streams are ignored.
          if (this.oldStreamIds.Contains(streamId))
            return;
          // While another stream is active, items from a different stream are ignored.
          if (!(this.cgnGuid == Guid.Empty) && !(this.cgnGuid == streamId))
            return;
          // The first item of a new stream claims it and sets the totals that Update waits for.
          if (this.cgnGuid == Guid.Empty)
          {
            this.cgnGuid = streamId;
            this.cgnMyTurnCount = myTurnCount;
            this.cgnOtherTurnCount = otherTurnCount;
            this.cgnUnseenEndedCount = unseenCount;
          }
          T g = (T) game;
          switch (type)
          {
            case NotifyGameType.UnseenEnded:
              this.gamesUnseenEndedToAdd.Enqueue(g);
              break;
            case NotifyGameType.MyTurn:
              this.gamesMyTurnToAdd.Enqueue(g);
              break;
            case NotifyGameType.OtherTurn:
              this.gamesOtherTurnToAdd.Enqueue(g);
              break;
            default:
              // An unknown type, like a failed cast to T, ends up in the log below rather than
              // escaping the work item.
              throw new ArgumentOutOfRangeException("type", (object) type, (string) null);
          }
        }
        catch (Exception ex)
        {
          Debug.LogError((object) ("AddSerializedGame: " + (object) ex));
        }
      }, null);
  }

  protected abstract void RefitGame(T g);

  /// <summary>
  /// Selects the first entry if it is Selectable and does nothing if it is not. With an empty list
  /// it falls back to the reload button when one is assigned.
  /// </summary>
  public virtual void UpdateSelectedGameObject()
  {
    if (this.RunningGamesContent.childCount > 0)
    {
      if (!this.RunningGamesContent.GetChild(0).GetComponent<Selectable>())
        return;
      InputTypeHelper.Instance.SetNextSelectedGameObject(this.RunningGamesContent.GetChild(0).GetComponent<Selectable>().gameObject);
    }
    else
    {
      if (!this.ReloadOnlineGamesButton)
        return;
      InputTypeHelper.Instance.SetNextSelectedGameObject(this.ReloadOnlineGamesButton.gameObject);
    }
  }
}
