/*
 * Switches the UI between pointer mode and controller navigation as a singleton polled each frame.
 * Update turns pointer mode off when any listed axis passes 0.1 and turns it on when the mouse
 * moves, and the mouse wins within a frame. On a switch it toggles the cursor, stores or restores
 * the selection, flips the raycast blocker and sends pointer enter or exit to selectables under
 * the mouse. Other components request selections through SetNextSelectedGameObject. In controller
 * mode a selection change tweens the enclosing ScrollRect to that element.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputTypeHelper : zfMonoBehaviourSingleton<InputTypeHelper>
{
	public bool EnableControllerInput = false;

	public string[] Axes;

	public bool PointerActive;

	public Vector3 lastMousePosition;

	public GameObject NextSelectedGameObject;

	public GameObject LastSelectedGameObject;

	public CanvasGroup RaycastBlocker;

	public bool OutputSelected;

	private bool forceEnablePointer;

	/// <summary>
	/// Returns false when no instance exists, so callers can read it at any time.
	/// </summary>
	public static bool Controller
	{
		get
		{
			if (zfMonoBehaviourSingleton<InputTypeHelper>.Instance)
			{
				return zfMonoBehaviourSingleton<InputTypeHelper>.Instance.EnableControllerInput;
			}
			return false;
		}
	}

	private void Update()
	{
		// Holds the previous frame's mode, which is compared after the input checks to detect a
		// switch.
		bool pointerActive = PointerActive;
		foreach (string axisName in Axes)
		{
			if (Mathf.Abs(Input.GetAxis(axisName)) > 0.1f)
			{
				PointerActive = false;
			}
		}
		if (Input.mousePosition != lastMousePosition)
		{
			PointerActive = true;
		}
		lastMousePosition = Input.mousePosition;
		// Runs after the axis and mouse tests, so a forced request overrides axis movement this
		// frame. The request is used up after one frame.
		if (forceEnablePointer)
		{
			PointerActive = true;
			forceEnablePointer = false;
		}
		if (EventSystem.current.currentSelectedGameObject)
		{
			if (LastSelectedGameObject != EventSystem.current.currentSelectedGameObject)
			{
				UpdateScrollRect(EventSystem.current.currentSelectedGameObject);
			}
			LastSelectedGameObject = EventSystem.current.currentSelectedGameObject;
		}
		if (PointerActive != pointerActive)
		{
			if (PointerActive)
			{
				Cursor.visible = true;
				// Remembers the selection so it is restored when controller input takes over
				// again.
				NextSelectedGameObject = LastSelectedGameObject;
				SetSelectedGameObject(null);
				RaycastBlocker.blocksRaycasts = false;
				EnablePointer();
			}
			else
			{
				Cursor.visible = false;
				SetSelectedGameObject(NextSelectedGameObject);
				NextSelectedGameObject = null;
				DisablePointer();
				RaycastBlocker.blocksRaycasts = true;
			}
		}
		// While in pointer mode, a selected Button or Toggle is cleared again each frame, so those
		// controls stay unselected while the mouse is in use.
		if (PointerActive && EventSystem.current.currentSelectedGameObject && (EventSystem.current.currentSelectedGameObject.GetComponent<Button>() || EventSystem.current.currentSelectedGameObject.GetComponent<Toggle>()))
		{
			SetSelectedGameObject(null);
		}
		pointerActive = PointerActive;
		if (OutputSelected && EventSystem.current.currentSelectedGameObject != null)
		{
			Debug.Log(GetGameObjectPath(EventSystem.current.currentSelectedGameObject.transform));
		}
	}

	public GameObject GetCurrentSelectedGameObject()
	{
		return EventSystem.current.currentSelectedGameObject;
	}

	public void SetNextSelectedGameObject(GameObject gameObject)
	{
		NextSelectedGameObject = gameObject;
		LastSelectedGameObject = gameObject;
		// In pointer mode the object is only stored, and Update selects it when controller input
		// resumes.
		if (!PointerActive)
		{
			SetSelectedGameObject(NextSelectedGameObject);
			NextSelectedGameObject = null;
		}
	}

	private void SetSelectedGameObject(GameObject gameObject)
	{
		EventSystem.current.SetSelectedGameObject(gameObject);
		UpdateScrollRect(gameObject);
	}

	public void DisablePointer()
	{
		PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
		pointerEventData.position = Input.mousePosition;
		List<RaycastResult> list = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointerEventData, list);
		if (list.Count <= 0)
		{
			return;
		}
		foreach (RaycastResult item in list)
		{
			if (item.gameObject.GetComponent<Selectable>())
			{
				item.gameObject.GetComponent<Selectable>().OnPointerExit(pointerEventData);
			}
		}
	}

	public void EnablePointer()
	{
		PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
		pointerEventData.position = Input.mousePosition;
		List<RaycastResult> list = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointerEventData, list);
		if (list.Count <= 0)
		{
			return;
		}
		foreach (RaycastResult item in list)
		{
			if (item.gameObject.GetComponent<Selectable>())
			{
				item.gameObject.GetComponent<Selectable>().OnPointerEnter(pointerEventData);
			}
		}
	}

	/// <summary>
	/// Prepends parent names up to the root. For example, Play under Menu under Canvas yields
	/// Canvas/Menu/Play.
	/// </summary>
	public static string GetGameObjectPath(Transform transform)
	{
		string text = transform.name;
		while (transform.parent != null)
		{
			transform = transform.parent;
			text = transform.name + "/" + text;
		}
		return text;
	}

	public void ForceEnablePointer(bool enable)
	{
		forceEnablePointer = enable;
	}

	public void UpdateScrollRect(GameObject gameObject)
	{
		// Skips scrolling in pointer mode and for null or destroyed objects.
		if (!gameObject || PointerActive)
		{
			return;
		}
		if (gameObject.GetComponentInParent<ScrollRect>())
		{
			ScrollToElement(scrollRect: gameObject.GetComponentInParent<ScrollRect>(), target: gameObject.GetComponent<RectTransform>());
		}
	}

	public void ScrollToElement(ScrollRect scrollRect, RectTransform target)
	{
		// Earlier tweens on the content are stopped first. The new anchoredPosition is the content
		// position minus the target position, both in ScrollRect local space, and it is tweened
		// over half of GUIMovementDuration.
		Go.killAllTweensWithTarget(scrollRect.content);
		Go.to(scrollRect.content, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().vector2Prop("anchoredPosition", scrollRect.transform.InverseTransformPoint(scrollRect.content.position) - scrollRect.transform.InverseTransformPoint(target.position)));
	}
}
