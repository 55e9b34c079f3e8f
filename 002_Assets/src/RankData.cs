/*
 * Shows one leaderboard row. Init writes the position, rating and name and colours the local
 * player's row differently. Clear blanks the row with X and an empty ID. A click plays a sound
 * and, when the ID is not empty, opens that account's profile.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RankData : MonoBehaviour
{
	public Text PositionText;

	public Text ELOText;

	public Text NameText;

	private Guid id;

	public void Start()
	{
		base.GetComponent<Button>().onClick.AddListener(Clicked);
	}

	public void Init(int position, int elo, string name, Guid id, bool own)
	{
		PositionText.text = position.ToString();
		ELOText.text = elo.ToString();
		NameText.text = name;
		Color color;
		if (own)
		{
			color = new Color(0.8901961f, 0.5921569f, 0.09803922f);
			this.PositionText.color = color;
			this.ELOText.color = color;
			this.NameText.color = color;
		}
		else
		{
			color = new Color(1f, 1f, 1f);
			this.PositionText.color = color;
			this.ELOText.color = color;
			this.NameText.color = color;
		}
		this.id = id;
	}

	public void Clear()
	{
		PositionText.text = "X";
		ELOText.text = "X";
		NameText.text = "X";
		id = Guid.Empty;
	}

	public void Clicked()
	{
		MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
		// A cleared row holds Guid.Empty, so clicking it only plays the sound.
		if (!(id == Guid.Empty))
		{
			zfMonoBehaviourSingleton<ProfileRepo>.Instance.MyFriends.Done(delegate(System.Collections.Generic.Dictionary<Guid, garvoVo.BaseLogic.Profile.FriendInfo> infos)
			{
				// Computed before the menu transition, comparing against
				// AccountInformationHolder's Id rather than the profile manager's myID.
				bool showfriendbutton = !infos.ContainsKey(id) && id != zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id;
				zfMonoBehaviourSingleton<ProfileManagerBase>.Instance.MenuToProfile(delegate
				{
					zfMonoBehaviourSingleton<ProfileRepo>.Instance.Profile(id).Done(delegate(garvoVo.BaseLogic.Profile.garvoVoAccountInfo info)
					{
						zfMonoBehaviourSingleton<ProfileManagerBase>.Instance.Init(info, info.garvoVoId == zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id, showfriendbutton, false);
					});
				});
			});
		}
	}
}
