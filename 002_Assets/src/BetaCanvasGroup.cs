/*
 * Each frame, makes the group fully visible and clickable if AnyPlayer is set or the saved profile
 * name is listed; otherwise it dims the group to Alpha and turns off interaction and raycast
 * blocking.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BetaCanvasGroup : MonoBehaviour
{
	public CanvasGroup Group;
	public float Alpha;
	public List<String> Players;
	public Boolean AnyPlayer;

	private Boolean active;
	
	void Update()
	{
		active = AnyPlayer || Players.Contains(PPrefs.GetString("ProfileName", string.Empty));
		Group.alpha = active ? 1f : Alpha;
		Group.interactable = active;
		Group.blocksRaycasts = active;
	}
}
