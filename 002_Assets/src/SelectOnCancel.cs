/*
 * On cancel, asks the input helper to select the assigned Selectable, and does nothing when none
 * is assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectOnCancel : MonoBehaviour, ICancelHandler, IEventSystemHandler
{
	public Selectable Selectable;

	public void OnCancel(BaseEventData eventData)
	{
		if (Selectable)
		{
			zfMonoBehaviourSingleton<InputTypeHelper>.Instance.SetNextSelectedGameObject(Selectable.gameObject);
		}
	}
}
