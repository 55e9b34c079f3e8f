/*
 * On submit, or on a button click when OnClick is set, asks the input helper to select the
 * assigned Selectable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectOnSubmit : MonoBehaviour, ISubmitHandler, IEventSystemHandler
{
	public Selectable Selectable;

	public bool OnClick = true;

	public void OnSubmit(BaseEventData eventData)
	{
		if (Selectable)
		{
			zfMonoBehaviourSingleton<InputTypeHelper>.Instance.SetNextSelectedGameObject(Selectable.gameObject);
		}
	}

	public void Awake()
	{
		if (OnClick && GetComponent<Button>())
		{
			GetComponent<Button>().onClick.AddListener(delegate
			{
				// A click passes null event data, which OnSubmit never reads.
				OnSubmit(null);
			});
		}
	}
}
