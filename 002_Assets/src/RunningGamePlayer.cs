/*
 * Shows one seat of a running-games row: name and profile picture, plus, for a full game, an
 * activity-colored name and a minimap.
 */
using System;
using System.Linq;
using garvoVo.Logic.INS.Model;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Playerinformation of a running game.
/// </summary>
public class RunningGamePlayer : MonoBehaviour
{
	[SerializeField] private RawImage profileImage;
	[SerializeField] private Text playerName;
	[SerializeField] private Color inactivePlayer;
	[SerializeField] private Color activePlayer;
	[SerializeField] private BoardGO minimap;


	public void SetData(Player player, Game game)
	{
		// Names containing a parenthesis are checked as AI names. If the trimmed name is in
		// AINames, its index picks a built-in picture, so index 2 gives AI_2. This overwrites
		// ImageUrl on the Player itself.
		if (player.Name.Contains("("))
		{
			string ainame = ParameterHolder.TrimAIName(player.Name);
			if (ParameterHolder.@_.AINames.Contains(ainame))
			{
				int index = Array.IndexOf(ParameterHolder.@_.AINames,ainame);
				player.ImageUrl = "AI_" + index;
			}
		}
			
		ProfilePicsRepo.Instance.GetProfilePic(player.ImageUrl).Done(delegate(zfTuple<string, Texture2D> tuple) { profileImage.texture = tuple.Item2; });
		playerName.text = player.Name;
		// The name uses the active color while this player is in AwaitingInputFromPlayers.
		playerName.color = game.AwaitingInputFromPlayers.Contains(player.Id)
			? activePlayer
			: inactivePlayer;
		minimap.UpdateContent(player.Id, game);
		minimap.gameObject.SetActive(true);
	}

	/// <summary>
	/// Invitation variant with no Game, so the name is always shown in the inactive color and the
	/// minimap is hidden.
	/// </summary>
	public void SetData(string playername, string imageurl)
	{
			if (playername.Contains("("))
		{
			string ainame = ParameterHolder.TrimAIName(playername);
			if (ParameterHolder.@_.AINames.Contains(ainame))
			{
				int index = Array.IndexOf(ParameterHolder.@_.AINames,ainame);
				imageurl = "AI_" + index;
			}
		}
		ProfilePicsRepo.Instance.GetProfilePic(imageurl).Done(delegate(zfTuple<string, Texture2D> tuple) { profileImage.texture = tuple.Item2; });
		playerName.text = playername;
		playerName.color = inactivePlayer;
		minimap.gameObject.SetActive(false);
	}
}
