/*
 * Fills one row of the running-games list, either from a full Game, ongoing or ended, or from an
 * invitation notification. Init(Game) sets the buttons, then a status label chosen by game type,
 * end state and whose input is awaited, then the player seats. UpdateTime refreshes the countdown.
 * When the first awaited player and another awaited player besides the local account are both past
 * due, it swaps Surrender for Victory. Init(invite) shows Accept and Reject with the invitees and
 * loads the creator's picture asynchronously. The additional-info hooks are empty in this
 * subclass.
 */
using System;
using System.Linq;
using Assets._GarvoVoSharedScripts.MessageManagerNamespace;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.Logic.INS.Model;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the display of a single game (both ongoing and open invites).
/// </summary>
public class RunningGame : RunningGameBase<Game, Player, Statistics>
{
	[SerializeField] private RunningGamePlayer[] runningGamePlayers;

	public override void Init(Game g, bool infocus)
	{
		SetVisibilityAdditionalElements(true);
		updatetime = true;
		AcceptButton.gameObject.SetActive(false);
		RejectButton.gameObject.SetActive(false);
		SurrenderButton.gameObject.SetActive(true);
		VictoryButton.gameObject.SetActive(false);
		Focus.SetActive(infocus);
		game = g;
		Gametype.text = ScriptLocalization.Get(g.MetaGameInfos.GameType.ToString());

		// garvoVoTest games hide the timer, turn, surrender and victory controls and only show a
		// waiting notice.
		if (game.MetaGameInfos.GameType == GameType.garvoVoTest)
		{
			TimeLeft.gameObject.SetActive(false);
			ActionPending.color = Color.cyan;
			ActionPending.text = ScriptLocalization.Get("Waiting for game to end");
			VictoryButton.gameObject.SetActive(false);
			SurrenderButton.gameObject.SetActive(false);
			Gametype.gameObject.SetActive(false);
			Turn.gameObject.SetActive(false);
		}
		else if (game.MetaGameInfos.GameType != GameType.OpenTwoPlayer)
		{
			if (!game.MetaGameInfos.GameEnded)
			{
				TimeLeft.gameObject.SetActive(true);
				ActionPending.gameObject.SetActive(true);
				// The label reads Waiting for Action in green when the local account is in
				// AwaitingInputFromPlayers, otherwise Waiting for Opponent in white.
				bool yourtime = game.AwaitingInputFromPlayers.Contains(garvoVoIdentityManager.Instance.garvoVoId);
				if (yourtime)
				{
					ActionPending.text = ScriptLocalization.Get("Waiting for Action");
					ActionPending.color = Color.green;
				}
				else
				{
					ActionPending.text = ScriptLocalization.Get("Waiting for Opponent");
					ActionPending.color = Color.white;
				}
			}
			else
			{
				TimeLeft.gameObject.SetActive(false);
				ActionPending.gameObject.SetActive(true);
				ActionPending.color = Color.cyan;
				ActionPending.text = ScriptLocalization.Get("Game Ended");
			}
		}
		else
		{
			// OpenTwoPlayer games show neither countdown nor status, and UpdateTime is skipped for
			// them below.
			TimeLeft.gameObject.SetActive(false);
			ActionPending.gameObject.SetActive(false);
		}

		if (game.MetaGameInfos.GameType != GameType.OpenTwoPlayer)
		{
			UpdateTime();
		}

		// The loop always visits four seats, so runningGamePlayers needs at least four entries;
		// seat i shows the player at PlayerGuidsSorted[i]. With two players, seats 0 and 1 are
		// filled and seats 2 and 3 are hidden.
		for (int i = 0; i < 4; i++)
		{
			if (game.Players.Count > i)
			{
				runningGamePlayers[i].gameObject.SetActive(true);
				runningGamePlayers[i].SetData(game.Players[game.PlayerGuidsSorted[i]], game);
			}
			else
			{
				runningGamePlayers[i].gameObject.SetActive(false);
			}
		}

		// Turn text is cleared after setup, leaving it empty for every game type.
		Turn.text = string.Empty;
	}

	public override void UpdateTime()
    {
		// Ended games only reset the Surrender and Victory buttons and get no countdown.
		if (game.MetaGameInfos.GameEnded)
		{
			SurrenderButton.gameObject.SetActive(true);
			VictoryButton.gameObject.SetActive(false);
			return;
		}

		// Skipped when the local player's seat is controlled by the AI, or the account has no seat
		// (a local game, whose seats are its own).
		if (!game.Players.ContainsKey(garvoVoIdentityManager.@_.garvoVoId) || game.Players[garvoVoIdentityManager.@_.garvoVoId].IsAI)
		{
			return;
		}

			// The countdown follows the first player in AwaitingInputFromPlayers, comparing that
			// player's due time, converted to UTC, against the server clock.
			Guid id = game.AwaitingInputFromPlayers.First();
			DateTime duetime = game.MetaGameInfos.PlayerDueTimes[id];
			TimeSpan timeleft = duetime.ToUniversalTime() - ServerTimeHolder.Instance.Time;

			// Once past due, the label turns red and updatetime is cleared. If some awaited player
			// other than the local account is also past due, Victory replaces Surrender.
			if (timeleft.TotalMilliseconds < 0)
			{
				TimeLeft.color = Color.red;
				updatetime = false;
				TimeLeft.text = ScriptLocalization.Get("Out of Time");
			Guid opponent = game.AwaitingInputFromPlayers.FirstOrDefault(other=>other!= garvoVoIdentityManager.@_.garvoVoId);
			if (opponent!=Guid.Empty && game.MetaGameInfos.PlayerDueTimes[opponent].ToUniversalTime() < ServerTimeHolder.Instance.Time)
			{
				SurrenderButton.gameObject.SetActive(false);
				VictoryButton.gameObject.SetActive(true);
			}
			
			}
			else
			{
				TimeLeft.color = Color.white;
				// Hours come from TotalHours, so they can exceed 23: 1 day, 2 h, 5 min and 3 s
				// left shows as 26:05:03.
				TimeLeft.text = ScriptLocalization.Get("Time Left") + " " + ((int) timeleft.TotalHours).ToString("00") + ":" +
				            timeleft.Minutes.ToString("00") + ":" + timeleft.Seconds.ToString("00");
			}
	}

	/// <summary>
	/// Invitation rows always label the game as StandardTwoPlayer. Unlike Init(Game), they fill as
	/// many seats as runningGamePlayers has, in the order of PlayerIdNamePics.
	/// </summary>
	public override void Init(NotifyCustomTwoPlayerGameCreated invitenotification)
	{
		AcceptButton.gameObject.SetActive(true);
		RejectButton.gameObject.SetActive(true);
		VictoryButton.gameObject.SetActive(false);
		SurrenderButton.gameObject.SetActive(false);
		notification = invitenotification;

		Gametype.text = LocalizationManager.GetTermTranslation(GameType.StandardTwoPlayer.ToString());
		ActionPending.text = ScriptLocalization.Get("Invited");
		ActionPending.color = Color.yellow;
		Focus.SetActive(false);

		for (int i = 0; i < runningGamePlayers.Length; i++)
		{
			if (invitenotification.PlayerIdNamePics.Count > i)
			{
				runningGamePlayers[i].gameObject.SetActive(true);
				runningGamePlayers[i].SetData(invitenotification.PlayerIdNamePics[i].Name,invitenotification.PlayerIdNamePics[i].ImageUrl);
			}
			else
			{
				runningGamePlayers[i].gameObject.SetActive(false);
			}
		}

		if (Turn != null)
		{
			Turn.gameObject.SetActive(false);
		}

		TimeLeft.gameObject.SetActive(false);
		SurrenderButton.gameObject.SetActive(false);
		VictoryButton.gameObject.SetActive(false);
		SetVisibilityAdditionalElements(false);
		AddAdditionalInfo(invitenotification.AdditionalGameData);
		string otherpic = invitenotification.CreatorPicture;

		// The creator picture loads asynchronously, and the texture is assigned whenever the
		// promise completes.
		ProfileManagerBase.GetProfileImage(otherpic).Done(delegate (Texture tex) { OpponentRawImage.texture = tex; });
		
	}

	protected override void AddAdditionalInfo(IAdditionalGameData additionalGameData)
	{
	}

	protected override void SetVisibilityAdditionalElements(bool visible)
	{
	}

	protected override void RemoveNotes()
	{
	}
}
