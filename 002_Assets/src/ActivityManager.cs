/*
 * Drives every ActivityUpdater: each registers itself in its Awake, and this manager calls
 * UpdateActivity on all registered updaters from its own Update. Because the manager runs the
 * loop, objects that switch themselves off are still checked and can switch back on. Its Awake
 * also applies the inspector lists of objects to activate and deactivate.
 */
using UnityEngine;
using System.Collections.Generic;

[ScriptOrder(-100)]
public class ActivityManager : zfMonoBehaviourSingleton<ActivityManager>
{
	private List<ActivityUpdater> updaters = new List<ActivityUpdater>();

	public List<GameObject> activateOnAwake = new List<GameObject>();
	public List<GameObject> deactivateOnAwake = new List<GameObject>();

	protected override void Awake()
	{
		base.Awake();

		foreach (GameObject go in activateOnAwake)
		{
			go.SetActive(true);
		}

		foreach (GameObject go in deactivateOnAwake)
		{
			go.SetActive(false);
		}
	}

	private void Update()
	{
		// Iterates a copy so an updater can remove itself during the loop, as ActivateOnPlay does.
		foreach (ActivityUpdater updater in updaters.ToArray())
		{
			updater.UpdateActivity();
		}
	}

	public void Add(ActivityUpdater updater)
	{
		updaters.Add(updater);
	}

	public void Remove(ActivityUpdater updater)
	{
		updaters.Remove(updater);
	}
}
