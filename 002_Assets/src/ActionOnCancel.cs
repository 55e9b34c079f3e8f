/*
 * Runs the assigned Action callback on a UI cancel event, if set.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;


public class ActionOnCancel : MonoBehaviour, ICancelHandler {
	public System.Action Action;

	public void OnCancel(BaseEventData eventData)
	{
		if(Action != null) Action();
	}
}
