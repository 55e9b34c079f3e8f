/*
 * Shows this object only while some direct child is active itself, rechecked each manager update.
 */
using UnityEngine;

public class ActivatableElementGroup : ActivityUpdater
{
	public override void UpdateActivity()
	{
		bool activate = false;
		foreach (Transform trans in transform)
		{
			if (trans.gameObject.activeSelf)
			{
				activate = true;
				break;
			}
		}
		gameObject.SetActive(activate);
	}
}
