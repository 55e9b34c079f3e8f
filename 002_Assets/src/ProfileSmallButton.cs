/*
 * Fills a small profile card for a friend or for any account, and opens the full profile when the
 * card is clicked. Both Init overloads load the picture asynchronously, set the name and
 * optionally a last-online label, and store the account ID. Once the friend list resolves, they
 * decide whether the full profile should offer a friend request. Clicked fetches the profile for
 * the stored ID and passes those flags along, so the flags keep their defaults if it runs before
 * the friend-list callback.
 */
using System;
using System.Collections.Generic;
using Assets._GarvoVoSharedScripts.UI.MenuScreen;
using garvoVo.BaseLogic.Profile;
using garvoVo.Logic.Base.garvoVoMessaging;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ProfileSmallButton : MonoBehaviour
{
	public RawImage Image;

	public Text Name;

	public Text LastOnline;

	public Text LastOnlineLabel;

	public BadgeTuple[] Badges;

	private Guid ID;

	/// <summary>
	/// Set asynchronously: true when the ID is neither a known friend nor the local player.
	/// </summary>
	private bool showfriendbutton;

	/// <summary>
	/// Only the friend overload sets this; for other accounts it stays false.
	/// </summary>
	private bool showAcceptRejectFriend;

	public void Init(FriendInfo friend, bool displaylastonline)
	{
		ProfileManagerBase.GetProfileImage(friend.ProfilePicUrl).Done(delegate(Texture d)
		{
			this.Image.texture = d;
		});
		this.Name.text = friend.DisplayName;
		if (displaylastonline)
		{
			this.LastOnline.gameObject.SetActive(true);
			this.LastOnlineLabel.gameObject.SetActive(true);
			// Measured against the server clock. For example, 150 minutes gives TotalHours 2.5,
			// which Math.Round's default round-half-to-even turns into 2.
			TimeSpan timeSpan = zfMonoBehaviourSingleton<ServerTimeHolder>.Instance.Time - friend.GamesInfo.LastOnlineGlobalUTC;
			// In this overload, under five minutes counts as online; the account overload uses two
			// minutes.
			if (timeSpan.TotalMinutes < 5.0)
			{
				this.LastOnline.color = new Color(0.9647059f, 0.6588235f, 0.1058824f);
				this.LastOnline.text = ScriptLocalization.Get("Online now");
			}
			else
			{
				this.LastOnline.color = new Color(0.5294118f, 0.5294118f, 0.5294118f);
				if (timeSpan.TotalMinutes < 60.0)
				{
					this.LastOnline.text = string.Format(ScriptLocalization.Get("% minutes ago"), Math.Round(timeSpan.TotalMinutes));
				}
				else if (timeSpan.TotalHours < 24.0)
				{
					this.LastOnline.text = string.Format(ScriptLocalization.Get("% hours ago"), Math.Round(timeSpan.TotalHours));
				}
				else if (timeSpan.TotalDays < 100000.0)
				{
					this.LastOnline.text = string.Format(ScriptLocalization.Get("% days ago"), Math.Round(timeSpan.TotalDays));
				}
				else
				{
					// A gap of 100000 days or more leaves the label empty.
					this.LastOnline.text = string.Empty;
				}
			}
			// Each badge is shown in the active colour when the friend's game list contains its
			// prefix, and in the inactive colour otherwise.
			foreach (BadgeTuple badgeTuple in this.Badges)
			{
				badgeTuple.Image.gameObject.SetActive(true);
				if (friend.GamesInfo.Games.Contains(badgeTuple.Prefix))
				{
					badgeTuple.Image.color = zfMonoBehaviourSingleton<ParameterHolder>.Instance.BadgeActiveColor;
				}
				else
				{
					badgeTuple.Image.color = zfMonoBehaviourSingleton<ParameterHolder>.Instance.BadgeInactiveColor;
				}
			}
		}
		else
		{
			BadgeTuple[] badges = this.Badges;
			for (int i = 0; i < badges.Length; i++)
			{
				badges[i].Image.gameObject.SetActive(false);
			}
			this.LastOnline.gameObject.SetActive(false);
			this.LastOnlineLabel.gameObject.SetActive(false);
		}
		// Runs after the branch above, so a friend with no games loses the badges even when
		// last-online is displayed.
		if (friend.GamesInfo.Games.Count == 0)
		{
			BadgeTuple[] badges = this.Badges;
			for (int i = 0; i < badges.Length; i++)
			{
				badges[i].Image.gameObject.SetActive(false);
			}
		}
		// The suffix follows the request state: Pending Reply when the other side has not
		// accepted, Reply needed when they have but the local side has not.
		if (!friend.AcceptedOther)
		{
			this.Name.text += " (Pending Reply)";
		}
		else if (!friend.AcceptedSelf)
		{
			this.Name.text += " (Reply needed)";
		}
		this.ID = friend.garvoVoAccountID;
		zfMonoBehaviourSingleton<ProfileRepo>.Instance.MyFriends.Done(delegate(Dictionary<Guid, FriendInfo> infos)
		{
			this.showfriendbutton = !infos.ContainsKey(this.ID) && this.ID != zfMonoBehaviourSingleton<ProfileManagerBase>.Instance.myID;
			// Accept and reject are offered only for a listed friend or self whom the local side
			// has not yet accepted.
			this.showAcceptRejectFriend = !this.showfriendbutton && !friend.AcceptedSelf;
		});
	}

	public void Init(garvoVoAccountInfo user, bool displaylastonline)
	{
		ProfileManagerBase.GetProfileImage(user.ProfilePicUrl).Done(delegate(Texture d)
		{
			this.Image.texture = d;
		});
		this.Name.text = user.DisplayName;
		if (displaylastonline)
		{
			this.LastOnline.gameObject.SetActive(true);
			this.LastOnlineLabel.gameObject.SetActive(true);
			// Unlike the friend overload, the stored time is first converted to UTC. The colour is
			// set only in the online case, so the other cases keep the last colour assigned.
			TimeSpan timeSpan = zfMonoBehaviourSingleton<ServerTimeHolder>.Instance.Time - user.GamesInfo.LastOnlineGlobalUTC.ToUniversalTime();
			if (timeSpan.TotalMinutes < 2.0)
			{
				this.LastOnline.color = new Color(0.9647059f, 0.6588235f, 0.1058824f);
				this.LastOnline.text = ScriptLocalization.Get("Online now");
			}
			else if (timeSpan.TotalMinutes < 60.0)
			{
				this.LastOnline.text = string.Format(ScriptLocalization.Get("% minutes ago"), Math.Round(timeSpan.TotalMinutes));
			}
			else if (timeSpan.TotalHours < 24.0)
			{
				this.LastOnline.text = string.Format(ScriptLocalization.Get("% hours ago"), Math.Round(timeSpan.TotalHours));
			}
			else if (timeSpan.TotalDays < 100000.0)
			{
				this.LastOnline.text = string.Format(ScriptLocalization.Get("% days ago"), Math.Round(timeSpan.TotalDays));
			}
			else
			{
				this.LastOnline.text = string.Empty;
			}
		}
		else
		{
			this.LastOnline.gameObject.SetActive(false);
			this.LastOnlineLabel.gameObject.SetActive(false);
		}
		this.ID = user.garvoVoId;
		zfMonoBehaviourSingleton<ProfileRepo>.Instance.MyFriends.Done(delegate(Dictionary<Guid, FriendInfo> infos)
		{
			this.showfriendbutton = !infos.ContainsKey(this.ID) && this.ID != zfMonoBehaviourSingleton<ProfileManagerBase>.Instance.myID;
			// Accounts that can still be added as friends move to the top of their parent and
			// others move to the bottom, in the order their callbacks complete.
			if (!this.showfriendbutton)
			{
				base.transform.SetAsLastSibling();
			}
			else
			{
				base.transform.SetAsFirstSibling();
			}
		});
	}

	public void Clicked()
	{
		// Fetches the profile again on each click; the own-profile flag compares myID with the
		// stored ID.
		zfMonoBehaviourSingleton<ProfileRepo>.Instance.Profile(this.ID).Done(delegate(garvoVoAccountInfo info)
		{
			zfMonoBehaviourSingleton<ProfileManagerBase>.Instance.Init(info, zfMonoBehaviourSingleton<ProfileManagerBase>.Instance.myID == this.ID, this.showfriendbutton, this.showAcceptRejectFriend);
		});
	}
}
