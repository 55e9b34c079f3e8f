/*
 * Base for components whose activity ActivityManager decides; they register in Awake and
 * unregister when destroyed.
 */
using UnityEngine;

public abstract class ActivityUpdater : MonoBehaviour
{
	public abstract void UpdateActivity();

	public void Awake()
	{
		zfMonoBehaviourSingleton<ActivityManager>.Instance.Add(this);
	}

	private void OnDestroy()
	{
		zfMonoBehaviourSingleton<ActivityManager>.Instance.Remove(this);
	}
}
