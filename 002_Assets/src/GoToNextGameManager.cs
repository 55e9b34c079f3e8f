/*
 * Shows a shortcut to another online game where the local player must act, choosing the one whose
 * next turn is due soonest. UpdateData asks the game hub for games awaiting this player and
 * fetches any not yet cached in GameHolder. It then scans the cached games, stores the chosen
 * game's id and the opponent's name and picture, and sets the shared active flag. UpdateHUD reads
 * that flag and the current game's state to pick the large, small or exit transition, and Clicked
 * switches to the stored game.
 */
using System.Linq;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.Logic.INS.Model;
using Promises;
using UnityEngine;
using UnityEngine.UI;

public class GoToNextGameManager : zfMonoBehaviourSingleton<GoToNextGameManager>
{
    [SerializeField] private RawImage profilePic;
    [SerializeField] private Text title;
	
    /// <summary>
    /// Set by UpdateData when a candidate game exists; UpdateHUD reads it to choose between
    /// entering and exiting.
    /// </summary>
    private bool active;

    public void Init()
    {
        active = false;

        // Any transition in progress is cancelled before jumping to the exit state.
        GetComponent<zfUGUITweener>().CancelTransition();
        GetComponent<zfUGUITweener>().GoToTransition("Exit");
    }

    public void UpdateData()
    {
        if (!SRManager.Instance.IsOnline)
        {
            active = false;
            UpdateHUD();
            return;
        }

        Game nextgame = null;

        MessageManager.GameHub.MyRunningGamesIdWhereItsMyTurn(new EmptySignal()).Done(signal =>
        {
            // Resolved whether or not the fetch succeeds, so the scan below runs either way, using
            // whatever games are cached.
            Deferred def = new Deferred();

            var missing =
                signal.Values.Where(pointer => !GameHolder.Instance.Games.ContainsKey(pointer.GameId))
                    .Select(pointer => pointer.GameId).ToList();
            if (missing.Any())
            {
                MessageManager.GameHub.MultipleGames(new ListSignal<System.Guid>{Values =  missing})
                    .Done(games =>
                    {
                        foreach (var game in games.Games)
                        {
                            // Fetched games are cached by id, replacing any entry with the same
                            // key.
                            GameHolder.Instance.Games[game.Id] = new GameData<Game, Player, Statistics>
                            {
                                Data = game,
                            };
                        }

                    }).Always(() =>
                    {
                        def.Resolve();
                    });
            }
            else
            {
                def.Resolve();
            }

            def.Promise()
            .Always(() =>
            {
                foreach (var keyValuePair in GameHolder.Instance.Games)
                {
                    // Skips local games, tutorials and the game already open, then games not
                    // waiting on this player, everything while in the tutorial, and ended games.
                    if (keyValuePair.Value.IsLocal || keyValuePair.Value.Data.MetaGameInfos.GameType == GameType.Tutorial || keyValuePair.Key == GameHolder.Instance.CurrentGameGuid)
                    {
                        continue;
                    }

                    if (!keyValuePair.Value.Data.AwaitingInputFromPlayers.Contains(garvoVoIdentityManager.Instance.garvoVoId))
                    {
                        continue;
                    }

                    if (MainGameScreenManager.Instance.InTutorial)
                    {
                        continue;
                    }

                    if (keyValuePair.Value.Data.MetaGameInfos.GameEnded)
                    {
                        continue;
                    }

                    // Keeps the earliest NextTurnDueTime: with games due in 5 and 2 hours, the
                    // 2-hour one wins; on a tie the first one seen stays.
                    if (nextgame == null || nextgame.MetaGameInfos.NextTurnDueTime > keyValuePair.Value.Data.MetaGameInfos.NextTurnDueTime)
                    {
                        nextgame = keyValuePair.Value.Data;
                    }
                }                

                if (nextgame == null)
                {
                    active = false;
                    UpdateHUD();
                    return;
                }

                active = true;

                var player = nextgame.Players.Values.First(p => p.Id != garvoVoIdentityManager.Instance.garvoVoId);
                // The picture is applied only when its download completes, which can be after the
                // name and HUD have updated.
                ProfilePicsRepo.Instance.GetProfilePic(player.ImageUrl)
                    .Done(tuple => { profilePic.texture = tuple.Item2; });
                title.text = player.Name;
                chosenGameGuid = nextgame.Id;
				
                UpdateHUD();
            });
        });
    }

    public void UpdateHUD()
    {
        if (GameHolder.Instance.GetCurrentGameData() == null)
        {
            return;
        }
            
        var game = GameHolder.Instance.GetCurrentGameData().Data;
        // The local player's in-game id comes from the first PlayerInfos entry.
        var myIdInGame = MainGameScreenManager.Instance.PlayerInfos[0].PlayerId;
        if (active)
        {
            // The large, clickable form shows only when the current game is not waiting on this
            // player and that player is the selected local one.
            if (!game.AwaitingInputFromPlayers.Contains(myIdInGame) && MainGameScreenManager.Instance.IsSelectedLocalPlayer(myIdInGame))
            {
                EnterLarge();
            }
            else
            {
                EnterSmall();
            }
        }
        else
        {
			Exit();
        }
    }
	
	public void EnterLarge()
	{
		GetComponent<zfUGUITweener>().StartTransition("Enter_Large");
		
		Go.to(title, 0.5f, new GoTweenConfig().setEaseType(GoEaseType.ExpoInOut).colorProp("color", new Color(0.125f, 0.125f, 0.125f), false));
        GetComponent<Button>().interactable = true;
	}
	
	public void EnterSmall()
	{
		GetComponent<zfUGUITweener>().StartTransition("Enter_Small");
		
		Go.to(title, 0.5f, new GoTweenConfig().setEaseType(GoEaseType.ExpoInOut).colorProp("color", new Color(0.125f, 0.125f, 0.125f, 0.0f), false));
        GetComponent<Button>().interactable = false;
	}
	
	public void Exit()
	{
		GetComponent<zfUGUITweener>().StartTransition("Exit");
		
		// Same dark grey as EnterLarge but with zero alpha, so the title fades out.
		Go.to(title, 0.5f, new GoTweenConfig().setEaseType(GoEaseType.ExpoInOut).colorProp("color", new Color(0.125f, 0.125f, 0.125f, 0.0f), false));
        GetComponent<Button>().interactable = false;
	}

	public Button Button;

	/// <summary>
	/// Set by UpdateData to the chosen game; stays Guid.Empty until a candidate is found.
	/// </summary>
	private System.Guid chosenGameGuid = System.Guid.Empty;

    public void Clicked()
    {
        // An ended current game is archived on the server and dropped from the cache before
        // switching away.
        if (GameHolder.Instance.GetCurrentGameData().Data.MetaGameInfos.GameEnded)
        {
            MessageManager.GameHub.ArchiveGame(new GuidSignal(GameHolder.Instance.CurrentGameGuid));
            GameHolder.Instance.Games.Remove(GameHolder.Instance.CurrentGameGuid);
        }

        MessageManager.Instance.RequestChangeGame(chosenGameGuid);
    }
}
