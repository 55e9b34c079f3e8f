/*
 * Activates this object at the first manager update, then unregisters from further updates.
 */
using UnityEngine;

public class ActivateOnPlay : ActivityUpdater
{
	public bool activate = true;

	public override void UpdateActivity()
	{
		gameObject.SetActive(true);
		zfMonoBehaviourSingleton<ActivityManager>.Instance.Remove(this);
	}
}
