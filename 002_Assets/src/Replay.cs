/*
 * Shows one stored game replay in a list. Init displays both players' names and pictures in
 * PlayerOrder, plus the start and end times, and keeps the game ID. Deleting and playing send that
 * ID to the social service. On success, delete removes the entry through the profile manager, and
 * play moves to the loading screen to show the replay.
 */
using System;
using System.Linq;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using garvoVo.Logic.Base;
using UnityEngine;
using UnityEngine.UI;

public class Replay : MonoBehaviour
{
	public Text StartTime;

	public Text EndTime;

	public Button DeleteButton;

	public RawImage Player1Image;

	public RawImage Player2Image;

	public Text Player1Name;

	public Text Player2Name;

	[HideInInspector]
	public Guid ReplayId;

	public void Init(GameReplayData data)
	{
		// Needs at least two entries in PlayerOrder, each of which is a key of PlayerDict.
		ReplayPlayerInfo replayPlayerInfo = data.PlayerDict[data.PlayerOrder[0]];
		ReplayPlayerInfo replayPlayerInfo2 = data.PlayerDict[data.PlayerOrder[1]];
		Player1Name.text = replayPlayerInfo.Name;
		Player2Name.text = replayPlayerInfo2.Name;
		zfMonoBehaviourSingleton<ProfilePicsRepo>.Instance.GetProfilePic(replayPlayerInfo.ProfilePic).Done(delegate(zfTuple<string, Texture2D> tuple)
		{
			Player1Image.texture = tuple.Item2;
		});
		zfMonoBehaviourSingleton<ProfilePicsRepo>.Instance.GetProfilePic(replayPlayerInfo2.ProfilePic).Done(delegate(zfTuple<string, Texture2D> tuple)
		{
			Player2Image.texture = tuple.Item2;
		});
		// The "g" format is the current culture's short date and short time, applied here to the
		// UTC value.
		StartTime.text = data.GameStartTime.ToUniversalTime().ToString("g");
		EndTime.text = data.GameEndTime.ToUniversalTime().ToString("g");
		// The delete button shows only when the local account is the first or last key of
		// PlayerDict and the profile being viewed is the local player's own.
		DeleteButton.gameObject.SetActive((data.PlayerDict.Keys.First() == zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id || data.PlayerDict.Keys.Last() == zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id) && zfMonoBehaviourSingleton<ProfileManagerBase>.Instance.ID == zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id);
		ReplayId = data.GameId;
	}

	public void DeleteReplay()
	{
		Assets._GarvoVoLibs.Net.Net.Social.RemoveReplayFromAccount(new RemoveReplayFromAccountSignal(zfMonoBehaviourSingleton<garvoVoIdentityManager>._.GamePrefix, ReplayId)).Done(delegate(EmptySignal signal)
		{
			zfMonoBehaviourSingleton<ProfileManagerBase>.Instance.RemoveReplay(ReplayId);
		});
	}

	public void Clicked()
	{
		Assets._GarvoVoLibs.Net.Net.Social.ConcreteReplay(new GuidSignal(ReplayId)).Done(delegate(GameReplayDataSignal signal)
		{
			zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ToLoadingScreen", delegate
			{
				zfMonoBehaviourSingleton<MessageManager>.Instance.DisplayReplayGame(signal.Replay);
			});
		});
	}
}
