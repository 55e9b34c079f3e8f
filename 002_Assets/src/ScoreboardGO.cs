/*
 * Lays out, fills and animates the end-of-game scoreboard rows, one RankGO per player. Scores
 * arrive sorted as player id and score pairs, and rows are spaced 86.75 units apart with 4 units
 * of margin at each end. UpdateContent sets the final state at once, while AnimateScoring plays a
 * timed sequence in GUIMovementDuration steps and resolves its promise when the sequence ends.
 * QuitClicked and UpdateELO read the current game from the shared game holder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.INS.Model;
using UnityEngine;
using UnityEngine.UI;
using garvoVo.BaseLogic.Mechanics.ELO_Rating;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using Promises;

public class ScoreboardGO : MonoBehaviour
{
    public Transform Content;
    public RankGO[] Ranks;
    public Toggle ReplayToggle;
    public Button RateButton;
    public Button QuitButton;

    public void InitScoreboard()
	{
        // 355 equals 4 * 86.75 + 8, the height UpdateContent computes for four rows.
        this.Ranks[0].transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(670f, 355f);

        for (int i = 0; i < this.Ranks.Length; i++)
        {
            this.Ranks[i].InitRank();
            this.Ranks[i].GetComponent<RectTransform>().anchoredPosition = GetPosition(i);
        }

        GetComponent<zfUGUITweener>().CancelTransition();
        // Cancelling first stops any running transition before jumping to the Exit state.
        GetComponent<zfUGUITweener>().GoToTransition("Exit");
    }

	public void UpdateContent(List<KeyValuePair<Guid, float>> scoreorder, Game game, bool showScore = true)
	{
        // Height is rows times 86.75 plus 4 units of margin above and below.
        this.Ranks[0].transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(670f, scoreorder.Count * 86.75f + 8f);

        // A rank advances only when the next score is strictly lower, so ties share a rank and the
        // next rank skips; scores 10, 10, 7 give ranks 0, 0, 2.
        int yourRank = 0;
		for (int i = 0; i < this.Ranks.Length; i++)
		{
			this.Ranks[i].gameObject.SetActive(i < game.Players.Count);
			if (i < scoreorder.Count)
			{
				var index = zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfoIndex(scoreorder[i].Key);
				// Without scores, rows follow the player info index, and index 0 goes to the last
				// slot; with 4 entries, index 0 lands in slot 3 and index 2 in slot 1.
				this.Ranks[i].GetComponent<RectTransform>().anchoredPosition = GetPosition(showScore ? i : (index == 0 ? scoreorder.Count : index) - 1);
				this.Ranks[i].UpdateContent(scoreorder[i].Key, yourRank, scoreorder[i].Value, game, showScore);
			}

			if (i + 1 < scoreorder.Count)
			{
				if(scoreorder[i+1].Value < scoreorder[i].Value)
				{
					yourRank = i + 1;
				}
			}
		}

		if (showScore)
        {
			this.UpdateELO();
        }

		this.ReplayToggle.gameObject.SetActive((game.MetaGameInfos.GameType == GameType.Casual) || (game.MetaGameInfos.GameType == GameType.AI));
		// RateUsClicked stores 3 under this key, which hides the button from then on.
		this.RateButton.gameObject.SetActive(PlayerPrefs.GetInt("ShowRate") != 3);
	}

	/// <summary>
	/// Timeline in GUIMovementDuration units: rows animate staggered by 0.25 per slot, the result
	/// sound plays at 6, rows move to score order at 12, and ELO updates and the promise resolves
	/// at 14.
	/// </summary>
	public Promise AnimateScoring(List<KeyValuePair<Guid, float>> scoreorder, Game game)
	{
		Deferred def = new Deferred();

		int yourRank = 0;
		// 4 is the starting value and is kept when no local player appears in the score list, so
		// the win sound also plays in that case.
		int finalRank = 4;
		for (int i = 0; i < this.Ranks.Length; i++)
		{
			this.Ranks[i].gameObject.SetActive(i < game.Players.Count);

			var idx = i;
			// Copies are captured so each delayed callback keeps its own row index and rank
			// instead of the loop's final values.
			var rank = yourRank;

			if (i < scoreorder.Count)
			{			
				var index = zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfoIndex(scoreorder[i].Key);
				Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 0.25f * ((index == 0 ? scoreorder.Count : index) - 1), () =>
                {
                    this.Ranks[idx].AnimateScoring(rank, scoreorder[idx].Value, game);
                });

				// if current player is in the local list
				if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().LocalPlayers.Contains(scoreorder[i].Key))
				{
					// Several local players may be present; the best rank among them decides the
					// sound.
					finalRank = Math.Min(yourRank, finalRank);
				}
			}
			this.Ranks[idx].AnimateTrophy(rank, idx, game);

			if (i + 1 < scoreorder.Count)
			{
				if(scoreorder[i+1].Value < scoreorder[i].Value)
				{
					yourRank = i + 1;
				}
			}
		}

        Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 6f, () =>
        {
			if (finalRank == 0 || finalRank == 4)
			{
				MonoBehaviourSingleton<SoundManager>.Instance.Play("GameWon");
			}
			else
			{
				MonoBehaviourSingleton<SoundManager>.Instance.Play("GameLost");
			}
        });

        Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 12f, () =>
			{
				for (int i = 0; i < this.Ranks.Length; i++)
				{
					if (i < scoreorder.Count)
					{
						var index = zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfoIndex(scoreorder[i].Key);
						var index1 = (index == 0 ? scoreorder.Count : index) - 1;
						var j = i;
						var p0 = this.Ranks[i].transform.position;
						// Target is the row's slot in score order, shifted by half the content
						// height, converted to world space for the tween.
						var p1 = this.transform.TransformPoint(GetPosition(i) + new Vector3(0, (scoreorder.Count * 86.75f + 8f) / 2f));
						if (p0 != p1)
						{
							// Rows already in place are not tweened.
							Go.to(
									this.Ranks[i].transform,
									zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2f,
									new GoTweenConfig()
										.setEaseType(GoEaseType.QuadInOut)
										.positionPath(new GoSpline(new [] { p0, p0 + (p1 - p0)/2f + new Vector3(40f, 0f, 0f)*(float)(j-index1), p1 }))
								);
						}
					}
				}
			});

        Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 14f, () =>
        {
			this.UpdateELO();
			def.Resolve();
		});

		return def.Promise();
	}

	/// <summary>
	/// Row centres sit at 4 + 86.75/2 = 47.375 below the top, then one row height apart; row 2 is
	/// at -220.875.
	/// </summary>
	public Vector3 GetPosition(int index)
	{
		return new Vector3(0, -47.375f - 86.75f * index);
	}

	public void Enter()
	{
		this.GetComponent<zfUGUITweener>().StartTransition("Enter");
	}

	public void Exit()
	{
		this.GetComponent<zfUGUITweener>().StartTransition("Exit");
	}

    public void RateUsClicked()
    {
        UniRate.Instance.RateIfNetworkAvailable();
        PlayerPrefs.SetInt("ShowRate", 3);
        RateButton.gameObject.SetActive(false);
    }

	public void QuitClicked()
	{
		// Only AI and Casual games are archived and removed locally. Their replay is dropped from
		// the account only when the toggle is shown and switched off.
		Game game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;
		// Leaving reports the end of the current game, so it comes before the game is removed.
		zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ToMainMenuClicked();
		if ((game.MetaGameInfos.GameType == GameType.AI) || (game.MetaGameInfos.GameType == GameType.Casual))
		{
			MessageManager.GameHub.ArchiveGame(new GuidSignal(game.Id));
			zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games.Remove(game.Id);

			if (this.ReplayToggle.gameObject.activeSelf)
			{
				if (!this.ReplayToggle.isOn)
				{
					Assets._GarvoVoLibs.Net.Net.Social.RemoveReplayFromAccount(new RemoveReplayFromAccountSignal(zfMonoBehaviourSingleton<garvoVoIdentityManager>.Instance.GamePrefix, game.Id));
				}
			}
		}
	}

	/// <summary>
	/// Returns without change when the game has no network info or ELO results. Rows are matched to
	/// results by account id, and rows with no match keep their current values.
	/// </summary>
	public void UpdateELO()
    {
		Game game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;

        if (game.NetworkGameInfos == null)
        {
            return;
        }

        List<ELOMatchResult> results = game.NetworkGameInfos.EloMatchResults;

        if (results == null)
        {
            return;
        }

        foreach (var rank in this.Ranks)
        {
            ELOMatchResult result = Array.Find(results.ToArray(), r => r.AccountId == rank.PlayerId);

            if (result != null)
            {
                rank.UpdateELO(result);
            }
        }
    }
}
