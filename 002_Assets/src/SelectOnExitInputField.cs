/*
 * Moves selection from an input field to the assigned Selectable through the input helper. This
 * happens when editing ends, or when Submit or Cancel is pressed while the field is focused.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectOnExitInputField : MonoBehaviour
{
	public Selectable Selectable;

	private void Update()
	{
		if (GetComponent<InputField>().isFocused && !EventSystem.current.alreadySelecting && (Input.GetButtonDown("Submit") || Input.GetButtonDown("Cancel")))
		{
			zfMonoBehaviourSingleton<InputTypeHelper>.Instance.SetNextSelectedGameObject(Selectable.gameObject);
		}
	}

	private void Awake()
	{
		InputField.SubmitEvent submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(delegate
		{
			if (!EventSystem.current.alreadySelecting)
			{
				zfMonoBehaviourSingleton<InputTypeHelper>.Instance.SetNextSelectedGameObject(Selectable.gameObject);
			}
		});
		// Replaces the whole end-edit event, which drops any listeners set on it before Awake.
		GetComponent<InputField>().onEndEdit = submitEvent;
	}
}
